/*
 * Holds one typed value as a model property. Assigning V stores the value and marks the property
 * changed, and the value is encoded and decoded through SerializationHelper after the base data.
 */
using System;
using System.Globalization;
using System.IO;

namespace Replicator.Implementation.Model
{
    public class ModelProperty<TProperty> : BaseModelProperty
    {
        #region Fields

        private TProperty _value;

        #endregion

        #region Properties

        public virtual TProperty V
        {
            get
            {
                return _value;
            }
            // Marks the property changed on every assignment, including assigning the same value
            // again.
            set
            {
                _value = value;
                IsChanged = true;
            }
        }

        #endregion

        #region Constructors

        public ModelProperty()
        {
        }

        public ModelProperty(TProperty value)
        {
            V = value;
        }

        public ModelProperty(BinaryReader reader)
            : base(reader)
        {
            // Writes the field directly, so a property that has just been read is not flagged as
            // changed.
            _value = (TProperty)SerializationHelper.DeserializeProperty(typeof(TProperty), reader);
        }

        #endregion

        #region Public methods

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            SerializationHelper.SerializeProperty(writer, typeof(TProperty), _value);
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            if(_value == null)
            {
                return "null";
            }
            // The invariant culture keeps the text independent of locale, so 1.5 always prints as
            // "1.5".
            return Convert.ToString(_value, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
