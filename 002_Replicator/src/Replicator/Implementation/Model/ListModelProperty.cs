/*
 * Wraps a List as a model property and marks itself changed on mutation. When T is a model
 * property, each element is attached as a child named "<this name>.<index>". An element's name
 * depends on its position, so operations that shift positions (replacing the list, inserting,
 * removing, adding a range) rebind every element to match the current indexes. Contents are
 * encoded as an Int32 count followed by each element through SerializationHelper, and GetProperty
 * lets path lookups step in by numeric index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Replicator.Interface.Model;

namespace Replicator.Implementation.Model
{
    public class ListModelProperty<T> : BaseModelProperty, IModelPropertyContainer, IList<T>, IList
    {
        #region Fields

        /// <summary>
        /// Decided once per instance from T. When it is false, elements are plain data and the bind
        /// and unbind calls do nothing.
        /// </summary>
        private readonly bool _modelElements = typeof(IModelProperty).IsAssignableFrom(typeof(T));
        private List<T> _value;

        #endregion

        #region Constructors

        public ListModelProperty()
        {
            Value = new List<T>();
        }

        public ListModelProperty(IEnumerable<T> collection)
        {
            Value = new List<T>(collection);
        }

        public ListModelProperty(int capacity)
        {
            Value = new List<T>(capacity);
        }

        /// <summary>
        /// Reads the base data, an Int32 count, then that many elements, with the list sized to the
        /// count in advance.
        /// </summary>
        public ListModelProperty(BinaryReader reader)
            : base(reader)
        {
            int count = reader.ReadInt32();
            List<T> value = new List<T>(count);
            for(int i = 0; i < count; ++i)
            {
                value.Add((T)SerializationHelper.DeserializeProperty(typeof(T), reader));
            }
            Value = value;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Must match the BinaryReader constructor: the base data, an Int32 count, then each
        /// element in list order.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            writer.Write(Value.Count);
            foreach(T property in Value)
            {
                SerializationHelper.SerializeProperty(writer, typeof(T), property);
            }
        }
        #endregion

        #region Private methods

        private void BindElement(int index, T element)
        {
            if(_modelElements && element != null)
            {
                IModelProperty modelProperty = (IModelProperty)element;

                // For example, with Name "Items" the element at index 2 becomes "Items.2".
                modelProperty.SetContainer(this, string.Format("{0}.{1}", Name, index), Model);
            }
        }

        private void UnbindElement(int index, T element)
        {
            if(_modelElements && element != null)
            {
                IModelProperty modelProperty = (IModelProperty)element;

                modelProperty.SetContainer(null, string.Format("{0}.{1}", Name, index), null);
            }
        }

        /// <summary>
        /// Binds every element again with its current index, which corrects the names after
        /// positions shift. For example, inserting c at 0 into [a, b] gives c "X.0", a "X.1" and b
        /// "X.2".
        /// </summary>
        private void RebindElements()
        {
            if(_modelElements)
            {
                for(int i = 0; i < Value.Count; ++i)
                {
                    BindElement(i, Value[i]);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The getter returns the live list. Changes made directly on it skip binding and do not
        /// set IsChanged.
        /// </summary>
        public List<T> Value
        {
            get
            {
                return _value;
            }
            set
            {
                if(value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Old elements are detached using their old indexes before the new list replaces
                // them. On the first assignment the field is null and nothing is unbound.
                if(_value != null && _modelElements)
                {
                    // Unbind elements
                    for(int i = 0; i < _value.Count; ++i)
                    {
                        UnbindElement(i, _value[i]);
                    }
                }

                _value = value;
                IsChanged = true;

                RebindElements();
            }
        }

        #endregion

        /// <summary>
        /// When attaching, the base runs first so that Name and Model are set before children build
        /// their names from them. When detaching, children are unbound first while Name is still
        /// valid, and the base is cleared afterwards.
        /// </summary>
        public override void SetContainer(IModelPropertyContainer container, string name, IModel model)
        {
            if(model != null)
            {
                // Set value first if user is going to fetch in order to provide proper map
                base.SetContainer(container, name, model);
            }

            if(_modelElements)
            {
                for(int i = 0; i < Value.Count; ++i)
                {
                    T item = Value[i];
                    if(model == null)
                    {
                        UnbindElement(i, item);
                    }
                    else
                    {
                        BindElement(i, item);
                    }
                }
            }

            if(model == null)
            {
                base.SetContainer(container, name, model);
            }
        }

        #region IModelPropertyContainer implementation

        /// <summary>
        /// A segment that is not a number, is negative or is out of range returns null instead of
        /// throwing, so a path lookup simply ends there.
        /// </summary>
        public object GetProperty(string name)
        {
            int index;
            if(int.TryParse(name, out index) && index >= 0 && index < Value.Count)
            {
                return Value[index];
            }
            return null;
        }
        
        #endregion

        #region Internal methods

        /// <summary>
        /// Flags each model-property element and lets nested containers flag their own children,
        /// which covers the whole subtree.
        /// </summary>
        public void MarkChildrenChanged()
        {
            foreach(T item in Value)
            {
                IModelProperty modelProperty = item as IModelProperty;
                if(modelProperty != null)
                {
                    modelProperty.IsChanged = true;

                    IModelPropertyContainer container = modelProperty as IModelPropertyContainer;
                    if(container != null)
                    {
                        container.MarkChildrenChanged();
                    }
                }
            }
        }
        
        #endregion

        #region IList Implementation

        public IEnumerator<T> GetEnumerator()
        {
            return Value.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)Value).GetEnumerator();
        }

        public void Add(T item)
        {
            // Before the add, Value.Count equals the index the new item will get. With 3 elements,
            // the new one is named "X.3".
            BindElement(Value.Count, item);
            Value.Add(item);
            IsChanged = true;
        }

        public void AddRange(IEnumerable<T> items)
        {
            Value.AddRange(items);
            // Rebinds all elements, not only the ones just added.
            RebindElements();
            IsChanged = true;
        }


        public void Clear()
        {
            // Elements are unbound before Clear because they can no longer be reached afterwards.
            if(_modelElements)
            {
                for(int i = 0; i < Value.Count; ++i)
                {
                    T item = Value[i];
                    UnbindElement(i, item);
                }
            }

            Value.Clear();
            IsChanged = true;
        }

        public bool Contains(T item)
        {
            return Value.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            Value.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            // After List.Remove the old index is unknown, so the element is detached with index
            // -1. The remaining elements, whose positions may have moved, are then renamed.
            // Nothing is flagged when the item was not found.
            bool removed = Value.Remove(item);

            if(removed)
            {
                UnbindElement(-1, item);
                RebindElements();
                IsChanged = true;
            }

            return removed;
        }

        public int IndexOf(T item)
        {
            return Value.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            Value.Insert(index, item);
            // The rebind both attaches the new item and renames every element after it.
            RebindElements();
            IsChanged = true;
        }

        public void RemoveAt(int index)
        {
            // Reading Value[index] throws ArgumentOutOfRangeException for a bad index before
            // anything changes. It also detaches the element while it can still be reached.
            UnbindElement(index, Value[index]);
            Value.RemoveAt(index);
            RebindElements();
            IsChanged = true;
        }

        public T this[int index]
        {
            get
            {
                return Value[index];
            }
            set
            {
                // Always flags a change, even when the same value is assigned again.
                UnbindElement(index, Value[index]);
                Value[index] = value;
                BindElement(index, value);
                IsChanged = true;
            }
        }

        public int Count
        {
            get
            {
                return Value.Count;
            }
        }

        bool ICollection<T>.IsReadOnly
        {
            get
            {
                return ((ICollection<T>)Value).IsReadOnly;
            }
        }

        int IList.Add(object value)
        {
            // The cast to T runs first, so a value of the wrong type throws before the list
            // changes. Binding uses Count as the new index.
            BindElement(Value.Count, (T)value);
            int index = ((IList)Value).Add(value);
            IsChanged = true;
            return index;
        }

        bool IList.Contains(object value)
        {
            return Contains((T)value);
        }

        int IList.IndexOf(object value)
        {
            return IndexOf((T)value);
        }

        void IList.Insert(int index, object value)
        {
            // Routes through the typed members so that rebinding and change tracking still apply.
            Insert(index, (T)value);
        }

        void IList.Remove(object value)
        {
            Remove((T)value);
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = (T)value;
            }
        }

        bool IList.IsReadOnly
        {
            get
            {
                return ((IList)Value).IsReadOnly;
            }
        }

        bool IList.IsFixedSize
        {
            get
            {
                return ((IList)Value).IsFixedSize;
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)Value).CopyTo(array, index);
        }

        object ICollection.SyncRoot
        {
            get
            {
                return ((ICollection)Value).SyncRoot;
            }
        }

        bool ICollection.IsSynchronized
        {
            get
            {
                return ((ICollection)Value).IsSynchronized;
            }
        }

        #endregion
    }
}
