/*
 * Composite property whose public instance fields are its child properties. It checks them on
 * construction, writes and reads them by field name and type, and hands its container, model and
 * dotted path down to them. It can also force every descendant to report a change. After the base
 * flag, the serialized form is a field count followed, per field, by its name, its
 * assembly-qualified type name and the child's own payload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Replicator.Interface.Model;

namespace Replicator.Implementation.Model
{
	public abstract class ComplexModelProperty : BaseModelProperty, IModelPropertyContainer
	{
        /// <summary>
        /// Substring replacements tried on a type name that fails to resolve; the built-in entry
        /// turns "X, UnityEngine.CoreModule, ..." into "X, UnityEngine, ...".
        /// </summary>
        public static readonly Dictionary<string, string> TypeRemapping;

        static ComplexModelProperty()
        {
            TypeRemapping = new Dictionary<string, string>();
            TypeRemapping["UnityEngine.CoreModule"] = "UnityEngine";
        }

		protected ComplexModelProperty()
		{
			CollectFields();
            
			var type = GetType();

			// Every public instance field must be an IModelProperty and readonly, otherwise
			// construction throws ArgumentException naming the type and field.
			foreach (var field in _fields)
			{
                if (Array.IndexOf(field.FieldType.GetInterfaces(), typeof (IModelProperty)) == -1)
                {
                    throw new ArgumentException(string.Format("{0}.{1} should implement IModelProperty interface.", type.Name, field.Name));
                }

				if (!field.IsInitOnly)
				{
					throw new ArgumentException(string.Format("{0}.{1} should be readonly.", type.Name, field.Name));
				}
			}
		}

		protected ComplexModelProperty(BinaryReader reader) : base(reader)
		{
			CollectFields();

			var length = reader.ReadInt32();
			var fieldNames = new string[length];
			var i = 0;
			for (var k = 0; k < length; k++)
			{
				var name = reader.ReadString();
				var typeName = reader.ReadString();
				var type = Type.GetType(typeName);
                if (type == null)
                {
                    foreach (var mapping in TypeRemapping)
                    {
                        typeName = typeName.Replace(mapping.Key, mapping.Value);
                        type = Type.GetType(typeName);
                        if (type != null)
                        {
                            break;
                        }
                    }
                }
                if (type == null || !typeof(IModelProperty).IsAssignableFrom(type))
                {
                    throw new ArgumentException(string.Format("{0} does not implement IModelProperty interface.", typeName));
                }
                // The child is built through its constructor taking a BinaryReader, which consumes
                // its payload even if the field is then dropped, so the stream stays aligned for
                // the next entry.
                var property = Activator.CreateInstance(type, reader);
				var field = GetType().GetField(name);
				// An entry is kept only when a public field of that name exists with exactly that
				// type; fieldNames then records it, leaving null slots for dropped entries.
				if (field != null&&field.FieldType==type)
				{
					field.SetValue(this, property);
					fieldNames[i++] = name;
				}
			}

			// Fields absent from the stream get a fresh instance from their parameterless
			// constructor.
			foreach (var field in _fields)
			{
				if (Array.IndexOf(fieldNames, field.Name) == -1)
				{
					var property = Activator.CreateInstance(field.FieldType);
					field.SetValue(this, property);
				}
			}
		}

		public override void Serialize(BinaryWriter writer)
		{
			base.Serialize(writer);
			writer.Write(_fields.Length);
			foreach (var field in _fields)
			{
				writer.Write(field.Name);
				writer.Write(field.FieldType.AssemblyQualifiedName);
				((IModelProperty)field.GetValue(this)).Serialize(writer);
			}
		}

		private FieldInfo[] _fields;

		private void CollectFields()
		{
			var bindingFlags = BindingFlags.Public | BindingFlags.Instance;

			_fields = GetType().GetFields(bindingFlags);
		}
		
		/// <summary>
		/// Attaching registers this property before its children, and detaching removes the
		/// children first. Child names are dotted paths, so field hp under player becomes
		/// player.hp, or just hp when Name is empty.
		/// </summary>
		public override void SetContainer(IModelPropertyContainer container, string name, IModel model)
		{
			if (model != null)
			{
				base.SetContainer(container, name, model);
			}

			foreach (var field in _fields)
			{				
				var modelProperty = field.GetValue(this) as IModelProperty;
				if (modelProperty != null)
				{
					modelProperty.SetContainer(this, Name=="" ? field.Name : string.Format("{0}.{1}", Name, field.Name), model);
				}
			}

			if (model == null)
			{
				base.SetContainer(container, name, model);
			}
        }

		public object GetProperty(string name)
		{
			var propertyField=GetType().GetField(name);
            
            return propertyField.GetValue(this);
		}

        public void MarkChildrenChanged()
        {
			foreach (var field in _fields)
			{
				var modelProperty = field.GetValue(this) as IModelProperty;
				if (modelProperty != null)
				{
					// Setting false first is needed because the IsChanged setter ignores a value
					// equal to the current one.
					modelProperty.IsChanged = false;
					modelProperty.IsChanged = true;
				    var container = modelProperty as IModelPropertyContainer;
				    if (container != null)
				    {
				        container.MarkChildrenChanged();
				    }
				}
			}
        }
	}
}
