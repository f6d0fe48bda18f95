/*
 * Writes and reads values of a given Type on binary streams by testing the same kinds in the same
 * order on both sides. The kinds are: built-in numeric, bool and char types; strings behind a
 * presence flag; model properties through their own Serialize method and BinaryReader constructor;
 * enums as Int32; types with a Serialize(BinaryWriter) method or a BinaryReader constructor,
 * behind a presence flag; and other structs as a list of named, typed public fields. The first
 * matching rule wins, so the two chains must stay in step or the stream misaligns.
 */
using System;
using System.IO;
using System.Reflection;
using Replicator.Interface.Model;

namespace Replicator.Implementation.Model
{
    public static class SerializationHelper
    {
        #region Fields

        /// <summary>
        /// Signatures used to find Serialize(BinaryWriter) methods and BinaryReader constructors by
        /// reflection.
        /// </summary>
        private static readonly Type[] SerializeArgTypes = { typeof(BinaryWriter) };
        private static readonly Type[] DeserializeArgTypes = { typeof(BinaryReader) };

        #endregion

        #region Public methods

        public static object DeserializeProperty(Type propertyType, BinaryReader reader)
        {
            if(propertyType == typeof(bool))
            {
                return reader.ReadBoolean();
            }
            if(propertyType == typeof(byte))
            {
                return reader.ReadByte();
            }
            if(propertyType == typeof(char))
            {
                return reader.ReadChar();
            }
            if(propertyType == typeof(decimal))
            {
                return reader.ReadDecimal();
            }
            if(propertyType == typeof(double))
            {
                return reader.ReadDouble();
            }
            if(propertyType == typeof(short))
            {
                return reader.ReadInt16();
            }
            if(propertyType == typeof(int))
            {
                return reader.ReadInt32();
            }
            if(propertyType == typeof(long))
            {
                return reader.ReadInt64();
            }
            if(propertyType == typeof(sbyte))
            {
                return reader.ReadSByte();
            }
            if(propertyType == typeof(float))
            {
                return reader.ReadSingle();
            }
            if(propertyType == typeof(string))
            {
                // A false flag stands for null, so null and an empty string stay distinct.
                if(reader.ReadBoolean())
                {
                    return reader.ReadString();
                }
                return null;
            }
            if(propertyType == typeof(ushort))
            {
                return reader.ReadUInt16();
            }
            if(propertyType == typeof(uint))
            {
                return reader.ReadUInt32();
            }
            if(propertyType == typeof(ulong))
            {
                return reader.ReadUInt64();
            }

            // Some of cases go to the end

            // Check if it's IModelProperty
            if(Array.IndexOf(propertyType.GetInterfaces(), typeof(IModelProperty)) != -1)
            {
                // Built through the type's constructor that takes the BinaryReader, which reads
                // the type's own data.
                return Activator.CreateInstance(propertyType, reader);
            }

            // Check if it's enum
            if(propertyType.IsEnum)
            {
                // Returned as a boxed int, which the callers' casts to the enum type unbox.
                return DeserializeProperty(typeof(int), reader);
            }

            // Check if it's serializable
            ConstructorInfo deserializationConstructor = propertyType.GetConstructor(DeserializeArgTypes);
            if(deserializationConstructor != null)
            {
                // This flag is read only for this kind of type, matching the flag that
                // SerializeProperty writes for it.
                if(reader.ReadBoolean())
                {
                    return deserializationConstructor.Invoke(new object[] { reader });
                }
                return null;
            }

            // Check if it's regular struct
            if(propertyType.IsValueType && !propertyType.IsPrimitive)
            {
                // Create instance and return

                object propertyValue = Activator.CreateInstance(propertyType);
                // Each recorded field carries its name, an assembly-qualified type name and its
                // value. Fields are matched by name, so their order in the stream does not matter.
                int count = reader.ReadInt32();

                string[] deserializedFields = new string[count];
                int deserializedFieldsCount = 0;

                for(int i = 0; i < count; ++i)
                {
                    string fieldName = reader.ReadString();

                    string fieldTypeName = reader.ReadString();

                    FieldInfo field = propertyType.GetField(fieldName);
                    Type fieldType = Type.GetType(fieldTypeName);
                    // The recorded type must resolve. A field that is absent, or whose type
                    // differs, is tolerated only when the recorded type is plain; otherwise an
                    // ArgumentException stops decoding.
                    if(fieldType == null || ((field == null || field.FieldType != fieldType) && !IsPlainFieldType(fieldType)))
                    {
                        throw new ArgumentException(string.Format("ModelProperty does not deserialize field {0} of {1}", fieldName, propertyType.FullName));
                    }
                    // The value is read even when it will be thrown away, so the stream stays
                    // aligned for the next field.
                    object fieldValue = DeserializeProperty(fieldType, reader);
                    if(field != null && field.FieldType == fieldType)
                    {
                        // SetValue updates the boxed instance created above, which is the object
                        // returned.
                        field.SetValue(propertyValue, fieldValue);
                        deserializedFields[deserializedFieldsCount] = fieldName;
                        ++deserializedFieldsCount;
                    }
                }

                // In case we have public fields which are added in database schema but client doesn't know about them
                foreach(FieldInfo field in propertyType.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    // For example, if the stream holds X and Y but the struct declares X, Y and Z,
                    // then Z is set to its default: 0 for an int, null for a reference type.
                    if(Array.IndexOf(deserializedFields, field.Name) == -1)
                    {
                        object defaultValue = field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null;
                        field.SetValue(propertyValue, defaultValue);
                    }
                }

                return propertyValue;
            }

            // Primitive types not handled above, such as IntPtr, also end up here.
            throw new ArgumentException("TProperty", string.Format("ModelProperty does not deserialize {0}", propertyType.FullName));
        }

        public static void SerializeProperty(BinaryWriter writer, Type propertyType, object value)
        {
            if(propertyType == typeof(bool))
            {
                writer.Write((bool)value);
                return;
            }
            if(propertyType == typeof(byte))
            {
                writer.Write((byte)value);
                return;
            }
            if(propertyType == typeof(char))
            {
                writer.Write((char)value);
                return;
            }
            if(propertyType == typeof(decimal))
            {
                writer.Write((decimal)value);
                return;
            }
            if(propertyType == typeof(double))
            {
                writer.Write((double)value);
                return;
            }
            if(propertyType == typeof(short))
            {
                writer.Write((short)value);
                return;
            }
            if(propertyType == typeof(int))
            {
                writer.Write((int)value);
                return;
            }
            if(propertyType == typeof(long))
            {
                writer.Write((long)value);
                return;
            }
            if(propertyType == typeof(sbyte))
            {
                writer.Write((sbyte)value);
                return;
            }
            if(propertyType == typeof(float))
            {
                writer.Write((float)value);
                return;
            }
            if(propertyType == typeof(string))
            {
                bool notNull = value != null;
                writer.Write(notNull);
                if(notNull)
                {
                    writer.Write((string)value);
                }
                return;
            }
            if(propertyType == typeof(ushort))
            {
                writer.Write((ushort)value);
                return;
            }
            if(propertyType == typeof(uint))
            {
                writer.Write((uint)value);
                return;
            }
            if(propertyType == typeof(ulong))
            {
                writer.Write((ulong)value);
                return;
            }

            // Some of cases go to the end

            if(Array.IndexOf(propertyType.GetInterfaces(), typeof(IModelProperty)) != -1)
            {
                ((IModelProperty)value).Serialize(writer);
                return;
            }

            // Check if it's enum
            if(propertyType.IsEnum)
            {
                // The value is unboxed to int and written as an Int32, mirroring the read side.
                SerializeProperty(writer, typeof(int), (int)value);
                return;
            }

            // Check if it's serializable
            MethodInfo serializationMethod = propertyType.GetMethod("Serialize", SerializeArgTypes);
            // Only a public method named Serialize that takes exactly one BinaryWriter qualifies.
            if(serializationMethod != null)
            {
                bool notNull = value != null;
                writer.Write(notNull);
                if(notNull)
                {
                    serializationMethod.Invoke(value, new object[] { writer });
                }
                return;
            }

            // Check if it's regular struct
            if(propertyType.IsValueType && !propertyType.IsPrimitive)
            {
                // Only public instance fields are written. Nested structs recurse through
                // SerializeProperty.
                FieldInfo[] fields = propertyType.GetFields(BindingFlags.Public | BindingFlags.Instance);
                writer.Write(fields.Length);
                foreach(FieldInfo field in fields)
                {
                    writer.Write(field.Name);
                    // Assembly-qualified so that Type.GetType on the reading side can resolve
                    // types outside the core library.
                    writer.Write(field.FieldType.AssemblyQualifiedName);
                    SerializeProperty(writer, field.FieldType, field.GetValue(value));
                }
                return;
            }
            
            throw new ArgumentException("TProperty", string.Format("ModelProperty can not serialize {0}", propertyType.FullName));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Plain means a string, or a value type that is neither a model property nor has a
        /// BinaryReader constructor. Fields of such types can be read and dropped when the
        /// receiving struct no longer matches.
        /// </summary>
        private static bool IsPlainFieldType(Type type)
        {
            if(type == typeof(string))
            {
                return true;
            }
            return type.IsValueType
                && Array.IndexOf(type.GetInterfaces(), typeof(IModelProperty)) == -1
                && type.GetConstructor(DeserializeArgTypes) == null;
        }

        #endregion
    }
}
