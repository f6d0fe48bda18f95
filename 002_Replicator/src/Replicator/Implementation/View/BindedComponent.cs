using Replicator.Interface.Interaction;
using Replicator.Interface.Model;
using Replicator.Interface.View;
using UnityEngine;

namespace Replicator.Implementation.View
{
	/// <summary>
	/// Base of the components bound to a property path. While enabled, the component is the observer's
	/// property view of PropertyName and is told the current value; an empty name leaves it unbound.
	/// </summary>
	public abstract class BindedComponent : MonoBehaviour, IPropertyView
	{
		public static IActionSender ActionSender { get; set; }
		public static IModelObserver ModelObserver { get; set; }

		[SerializeField]
		private string _propertyName;
		private string _boundName;

		public string PropertyName
		{
			get { return _propertyName; }
			set
			{
				_propertyName = value;
				if (enabled && gameObject.activeInHierarchy)
				{
					Bind();
				}
			}
		}

		public abstract void PropertyChanged(IModelProperty property, IModel model);

		protected virtual void OnEnable()
		{
			Bind();
		}

		protected virtual void OnDisable()
		{
			Unbind();
		}

		private void Bind()
		{
			Unbind();
			if (string.IsNullOrEmpty(_propertyName) || ModelObserver == null)
			{
				return;
			}

			_boundName = _propertyName;
			ModelObserver.AddPropertyView(_boundName, this);
			var model = ModelObserver.Model;
			var property = model != null ? model.FindProperty(_boundName) : null;
			if (property != null)
			{
				PropertyChanged(property, model);
			}
		}

		private void Unbind()
		{
			if (_boundName != null && ModelObserver != null)
			{
				ModelObserver.RemovePropertyView(_boundName, this);
			}
			_boundName = null;
		}
	}
}
