/*
 * Base for replicated model properties: holds the name, parent container and owning model, and
 * tracks a changed flag that is also the first value of the serialized form. Marking the property
 * changed reports it to the model and then marks the parent container changed, which for a
 * composite container repeats one level up.
 */
using System.IO;

using UnityEngine;

using Replicator.Interface.Model;

namespace Replicator.Implementation.Model
{
	public abstract class BaseModelProperty : IModelProperty
	{
		protected BaseModelProperty()
		{

		}

		/// <summary>
		/// Reads exactly what Serialize writes, so both must keep the same order when derived types
		/// extend them.
		/// </summary>
		protected BaseModelProperty(BinaryReader reader)
		{
			_isChanged = reader.ReadBoolean();
		}

		public virtual void Serialize(BinaryWriter writer)
		{
			writer.Write(_isChanged);
		}
		
		public IModel Model { get; private set; }

        private string _name;
        private IModelPropertyContainer _container;
        private bool _isChanged;

		/// <summary>
		/// Name and container are always replaced. Model notifications fire only when the model
		/// differs: PropertyRemoved only when detaching to null, and PropertyAdded plus a change
		/// mark when attaching.
		/// </summary>
		public virtual void SetContainer(IModelPropertyContainer container, string name, IModel model)
		{
			_name = name;
			_container = container;

			if (model!=Model)
			{
				if (model == null && Model != null)
				{
					Model.PropertyRemoved(_name);
				}
				
				Model = model;			

				if (model != null)
				{
					Model.PropertyAdded(_name);
					IsChanged = true;
				}
			}			
		}
		
		public string Name
		{
			get { return _name; }
		}

		public virtual bool IsChanged
		{
			get { return _isChanged; }
			// The setter does nothing until a container is set or when the value is unchanged;
			// clearing only resets the local flag.
			set
			{
				if (value!=_isChanged && _container!=null)
				{
					_isChanged = value;

					if (value)
					{	
						if (Model==null)
						{
							Debug.Log("NULL Model");
						}
						else
						{
							Model.PropertyChanged(this);
						}

						_container.IsChanged = true;
					}				
				}
			}
		}

		public virtual IModelPropertyContainer Container
		{
			get { return _container; }
		}
	}
}
