/*
 * Wraps a Dictionary as a model property and marks itself changed whenever it is mutated. When
 * TValue is itself a model property, each value is attached as a child named "<this name>.<key>"
 * under this container and its model. The mutating members unbind an element before it leaves the
 * dictionary and bind it once it has entered. Contents are encoded as an Int32 count followed by
 * key/value pairs through SerializationHelper. GetProperty lets dotted path lookups step into the
 * dictionary using the key's text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Replicator.Interface.Model;

namespace Replicator.Implementation.Model
{
    public class DictionaryModelProperty<TKey, TValue> : BaseModelProperty, IModelPropertyContainer, IDictionary<TKey, TValue>, IDictionary
    {
        #region Fields

        /// <summary>
        /// Computed once per instance from TValue. When it is false, no binding is done and the
        /// values are stored as plain data.
        /// </summary>
        private readonly bool _modelElements = typeof(IModelProperty).IsAssignableFrom(typeof(TValue));
        private Dictionary<TKey, TValue> _value;

        #endregion

        #region Constructors

        public DictionaryModelProperty()
        {
            Value = new Dictionary<TKey, TValue>();
        }

        public DictionaryModelProperty(int capacity)
        {
            Value = new Dictionary<TKey, TValue>(capacity);
        }

        public DictionaryModelProperty(IDictionary<TKey, TValue> dictionary)
        {
            Value = new Dictionary<TKey, TValue>(dictionary);
        }

        /// <summary>
        /// Reads the layout that Serialize writes: the base data, an Int32 count, then that many
        /// key/value pairs. If the stream repeats a key, the last value wins because the indexer
        /// assignment overwrites the earlier one.
        /// </summary>
        public DictionaryModelProperty(BinaryReader reader)
            : base(reader)
        {
            int count = reader.ReadInt32();
            Dictionary<TKey, TValue> value = new Dictionary<TKey, TValue>();
            for(int i = 0; i < count; ++i)
            {
                TKey key = (TKey)SerializationHelper.DeserializeProperty(typeof(TKey), reader);
                value[key] = (TValue)SerializationHelper.DeserializeProperty(typeof(TValue), reader);
            }
            // Assigned once at the end, so the Value setter binds every element in a single pass.
            Value = value;
        }

        #endregion

        #region Properties

        public Dictionary<TKey, TValue> Value
        {
            // The getter is private, so outside code can replace the whole dictionary but cannot
            // mutate it past the binding logic.
            private get
            {
                return _value;
            }
            set
            {
                if(value == null)
                {
                    throw new ArgumentNullException("value");
                }
                IsChanged = true;

                // On the first assignment, made from a constructor, the field is still null and
                // there is nothing to unbind.
                if(Value != null && _modelElements)
                {
                    // Unbind elements
                    foreach(KeyValuePair<TKey, TValue> item in Value)
                    {
                        UnbindElement(item.Key, item.Value);
                    }
                }

                _value = value;

                if(_modelElements)
                {
                    // Bind new set elements
                    foreach(KeyValuePair<TKey, TValue> item in Value)
                    {
                        BindElement(item.Key, item.Value);
                    }
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Must write in exactly the order the BinaryReader constructor reads: the base data, an
        /// Int32 count, then each key followed by its value.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            writer.Write(Value.Count);
            foreach(KeyValuePair<TKey, TValue> keyValuePair in Value)
            {
                SerializationHelper.SerializeProperty(writer, typeof(TKey), keyValuePair.Key);
                SerializationHelper.SerializeProperty(writer, typeof(TValue), keyValuePair.Value);
            }
        }

        /// <summary>
        /// When attaching, the base runs first so that Name and Model are already set when children
        /// build their names and receive the model. When detaching (model is null), children are
        /// unbound first while Name is still set, and the base is cleared last. For example,
        /// attaching as "Items" names the child under key 5 "Items.5".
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
                foreach(KeyValuePair<TKey, TValue> item in Value)
                {
                    if(model == null)
                    {
                        UnbindElement(item.Key, item.Value);
                    }
                    else
                    {
                        BindElement(item.Key, item.Value);
                    }
                }
            }

            if(model == null)
            {
                base.SetContainer(container, name, model);
            }
        }

        /// <summary>
        /// Converts the path segment to TKey with Convert.ChangeType, so "5" finds an int key 5. A
        /// missing key yields default(TValue), which is null for reference types. Text that cannot
        /// be converted makes ChangeType throw.
        /// </summary>
        public object GetProperty(string name)
        {
            TValue item;
            TryGetValue((TKey)Convert.ChangeType(name, typeof(TKey)), out item);
            return item;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Goes down one level here and lets each nested container recurse, so every model-property
        /// value in the subtree is flagged as changed.
        /// </summary>
        public void MarkChildrenChanged()
        {
            foreach(KeyValuePair<TKey, TValue> pair in Value)
            {
                IModelProperty modelProperty = pair.Value as IModelProperty;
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

        #region Private methods

        private void BindElement(TKey key, TValue element)
        {
            // Null values are skipped, and so are all values when TValue is not a model property,
            // so the cast below only runs on real model properties.
            if(_modelElements && element != null)
            {
                IModelProperty modelProperty = (IModelProperty)element;

                modelProperty.SetContainer(this, string.Format("{0}.{1}", Name, key), Model);
            }
        }

        private void UnbindElement(TKey key, TValue element)
        {
            if(_modelElements && element != null)
            {
                IModelProperty modelProperty = (IModelProperty)element;

                // The name is still passed, but the null container and null model detach the
                // element.
                modelProperty.SetContainer(null, string.Format("{0}.{1}", Name, key), null);
            }
        }


        #endregion

        #region Explicit Interface Implementations

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return Value.GetEnumerator();
        }
        void IDictionary.Remove(object key)
        {
            Remove((TKey)key);
        }
        /// <summary>
        /// Both accessors go through the typed indexer, so assignments made here keep their binding
        /// and change tracking. A key or value of the wrong type throws InvalidCastException before
        /// anything changes.
        /// </summary>
        object IDictionary.this[object key]
        {
            get
            {
                return this[(TKey)key];
            }
            set
            {
                this[(TKey)key] = (TValue)value;
            }
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        /// <summary>
        /// Routes through Add, so pairs added as a collection are bound and flagged in the same
        /// way.
        /// </summary>
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }
        bool IDictionary.Contains(object key)
        {
            return ((IDictionary)Value).Contains(key);
        }
        void IDictionary.Add(object key, object value)
        {
            Add((TKey)key, (TValue)value);
        }

        #endregion

        #region IDictionary Implementation

        public void Clear()
        {
            // Elements are unbound before Clear because they can no longer be reached afterwards.
            if(_modelElements)
            {
                foreach(KeyValuePair<TKey, TValue> item in Value)
                {
                    UnbindElement(item.Key, item.Value);
                }
            }

            Value.Clear();
            IsChanged = true;
        }

        public bool ContainsKey(TKey key)
        {
            return Value.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            // Adding first means a duplicate key throws ArgumentException before anything is bound
            // or flagged.
            Value.Add(key, value);

            if(_modelElements)
            {
                BindElement(key, value);
            }

            IsChanged = true;
        }

        public bool Remove(TKey key)
        {
            TValue item;
            // The element is fetched and unbound before removal, because Remove does not return
            // it. IsChanged is set even when the key was missing and nothing was removed.
            if(_modelElements && Value.TryGetValue(key, out item))
            {
                UnbindElement(key, item);
            }

            bool removed = Value.Remove(key);
            IsChanged = true;
            return removed;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return Value.TryGetValue(key, out value);
        }

        public TValue this[TKey key]
        {
            get
            {
                return Value[key];
            }
            set
            {
                TValue item;
                // For example, assigning a value that Equals the stored one, or null over null,
                // returns early without flagging a change. A key that is not yet present skips
                // straight to storing and binding.
                if(Value.TryGetValue(key, out item))
                {
                    if(item != null)
                    {
                        // Do not replace with the same value
                        if(item.Equals(value))
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Do not replace with the same (null) value
                        if(value == null)
                        {
                            return;
                        }
                    }
                    // The old element is detached before the new one takes over its name.
                    UnbindElement(key, item);
                }

                Value[key] = value;

                // BindElement checks _modelElements itself, so no guard is needed here.
                BindElement(key, value);

                IsChanged = true;
            }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                // Returns the underlying dictionary's live key view.
                return Value.Keys;
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                return Value.Values;
            }
        }

        public int Count
        {
            get
            {
                return Value.Count;
            }
        }

        #endregion

        #region IDictionary Explicit Interface Implementation

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return ((IDictionary)Value).GetEnumerator();
        }
        ICollection IDictionary.Keys
        {
            get
            {
                return ((IDictionary)Value).Keys;
            }
        }
        ICollection IDictionary.Values
        {
            get
            {
                return ((IDictionary)Value).Values;
            }
        }
        bool IDictionary.IsReadOnly
        {
            get
            {
                return ((IDictionary)Value).IsReadOnly;
            }
        }
        bool IDictionary.IsFixedSize
        {
            get
            {
                return ((IDictionary)Value).IsFixedSize;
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
        /// <summary>
        /// Compares both the key and the value of the pair.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)Value).Contains(item);
        }
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)Value).CopyTo(array, arrayIndex);
        }
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes by key alone and does not compare the value, so removing ("a", 1) also
            // removes an entry stored as ("a", 2).
            return Remove(item.Key);
        }
        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get
            {
                return ((ICollection<KeyValuePair<TKey, TValue>>)Value).IsReadOnly;
            }
        }
        #endregion

    }
}
