/*
 * Acts as a clickable resource choice inside a production view. Value, MaxValue and ResourceType
 * forward to the wrapped ProductionRequiredResourceVC. A click sends a
 * ChangeProducingResourceAction for the owning production and this resource.
 */
using UnityEngine;
using UnityEngine.UI;
using Shared;
using Shared.Model;
using Shared.Actions;

namespace UI.ViewControllers {
	public class SwitchDecompositorVC : MonoBehaviour {

		[SerializeField]
		ProductionRequiredResourceVC _productionRequiredResourceVC;

		[HideInInspector]
		public ProductionVC ProductionVC;

		public int Value {
			set { _productionRequiredResourceVC.Value = value; }
			get { return _productionRequiredResourceVC.Value; }
		}

		public int MaxValue {
			get { return _productionRequiredResourceVC.MaxValue; }
			set { _productionRequiredResourceVC.MaxValue = value; }
		}

		public ResourceType ResourceType {
			get { return _productionRequiredResourceVC.ResourceType; }
			set { _productionRequiredResourceVC.ResourceType = value; }
		}

		/// <summary>
		/// ProductionVC is hidden from the inspector, so code must assign it before the first
		/// click.
		/// </summary>
		public void OnClick() {
			Client.Game.ActionSender.SendAction(new ChangeProducingResourceAction {
				ProductionId = ProductionVC.ProductionId,
				Resource = ResourceType
			});
		}
		
	}

}
