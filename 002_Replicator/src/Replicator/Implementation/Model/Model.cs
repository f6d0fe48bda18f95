/*
 * Serves as the root of a model tree. Between BeginUpdate and EndUpdate it records which property
 * names were added or removed and which property instances changed. BeginUpdate clears these
 * records, resets the recorded properties' changed flags and allows changes again. EndUpdate locks
 * the model, so any later IsChanged assignment on it throws. The records are carried in the
 * serialized state: changed properties are written by name and found again through FindProperty on
 * read.
 */
using System.Collections.Generic;
using System.IO;
using Replicator.Interface.Model;

namespace Replicator.Implementation.Model
{
    public class Model : ComplexModelProperty, IModel
    {
        private bool _isReadonly;
        /// <summary>
        /// These are sets, so reporting the same name or instance twice records it once.
        /// </summary>
        private readonly HashSet<string> _addedProperties = new HashSet<string>();
        private readonly HashSet<IModelProperty> _changedPropertyInstances = new HashSet<IModelProperty>();
        private readonly HashSet<string> _removedProperties = new HashSet<string>();

        #region Constructors

        protected Model()
        {
        }

        /// <summary>
        /// After the base data it reads three sections, each an Int32 count followed by that many
        /// names: added, changed, then removed. Changed names that FindProperty cannot resolve are
        /// dropped.
        /// </summary>
        protected Model(BinaryReader reader)
            : base(reader)
        {
            int count = reader.ReadInt32();
            for(int i = 0; i < count; ++i)
            {
                _addedProperties.Add(reader.ReadString());
            }

            count = reader.ReadInt32();
            for(int i = 0; i < count; ++i)
            {
                IModelProperty property = FindProperty(reader.ReadString());
                if(property != null)
                {
                    _changedPropertyInstances.Add(property);
                }
            }

            count = reader.ReadInt32();
            for(int i = 0; i < count; ++i)
            {
                _removedProperties.Add(reader.ReadString());
            }
        }

        #endregion

        #region Public methods

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            writer.Write(_addedProperties.Count);
            foreach(string prop in _addedProperties)
            {
                writer.Write(prop);
            }

            writer.Write(_changedPropertyInstances.Count);
            foreach(IModelProperty prop in _changedPropertyInstances)
            {
                // Written by Name so the reader can locate the instance again through
                // FindProperty.
                writer.Write(prop.Name);
            }

            writer.Write(_removedProperties.Count);
            foreach(string prop in _removedProperties)
            {
                writer.Write(prop);
            }
        }
        
        #endregion

        #region IModel Implementation

        public override bool IsChanged
        {
            get
            {
                return base.IsChanged;
            }
            set
            {
                // The base flag is updated before the check, so a rejected assignment still leaves
                // the new value stored when the exception is raised. Assigning false while locked
                // throws as well.
                base.IsChanged = value;
                if(_isReadonly)
                {
                    // Changes after client has received an update is an error as they will not be committed
                    throw new System.InvalidOperationException("State is readonly.");
                }
            }
        }

        public void PropertyAdded(string propertyName)
        {
            _addedProperties.Add(propertyName);

            IsChanged = true;
        }

        public void PropertyChanged(IModelProperty property)
        {
            _changedPropertyInstances.Add(property);

            IsChanged = true;
        }

        public void PropertyRemoved(string propertyName)
        {
            _removedProperties.Add(propertyName);

            IsChanged = true;
        }

        /// <summary>
        /// Unlocks first, then clears the changed flag only on the instances recorded since the
        /// last update.
        /// </summary>
        public void BeginUpdate()
        {
            _isReadonly = false;

            // We need to produce an update for the last change
            foreach(IModelProperty property in _changedPropertyInstances)
            {
                property.IsChanged = false;
            }

            _addedProperties.Clear();
            _changedPropertyInstances.Clear();
            _removedProperties.Clear();
        }

        public void EndUpdate()
        {
            _isReadonly = true;
        }

        public IEnumerable<string> AddedProperties
        {
            get
            {
                return _addedProperties;
            }
        }

        public IEnumerable<IModelProperty> ChangedProperties
        {
            get
            {
                return _changedPropertyInstances;
            }
        }

        public IEnumerable<string> RemovedProperties
        {
            get
            {
                return _removedProperties;
            }
        }

        /// <summary>
        /// An empty name means the model itself. Otherwise the name is split on '.' and each
        /// segment is looked up in the previous result. For "Items.3", the model is asked for
        /// "Items", and that result is asked for "3". A missing segment ends the walk with null,
        /// and a non-final segment that is not a container makes the cast throw.
        /// </summary>
        public IModelProperty FindProperty(string propertyName)
        {
            if(propertyName == "")
            {
                return this;
            }

            string[] propertyNameParts = propertyName.Split('.');
            IModelProperty property = this;

            foreach(string propertyPart in propertyNameParts)
            {
                property = ((IModelPropertyContainer)property).GetProperty(propertyPart) as IModelProperty;
                if(property == null)
                {
                    break;
                }
            }

            return property;
        }

        #endregion
    }
}
