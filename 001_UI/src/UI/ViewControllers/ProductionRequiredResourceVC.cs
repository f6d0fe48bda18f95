/*
 * Displays one required resource in a production view and keeps its tooltip set to the localized
 * resource name. The tooltip is refreshed when the component is enabled, when the locale changes
 * while it is enabled, and when the resource type changes. Electricity is handled differently: its
 * value only swaps the icon, and the filler and background are hidden.
 */
using Client;
using Shared.Model;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.ViewControllers
{
	public class ProductionRequiredResourceVC : AbstractProductionCounterVC
	{
		[SerializeField]
		Tooltip _tooltip;
		[SerializeField]
		Image _background;

		void OnEnable()
		{
			Localized.LocaleChanged += OnLocaleChange;
			UpdateTooltip();
		}

		void OnDisable()
		{
			Localized.LocaleChanged -= OnLocaleChange;
		}

		void OnLocaleChange()
		{
			UpdateTooltip();
		}

		public override int Value
		{
			get
			{
				return base.Value;   
			}
			set
			{
				if (ResourceType == ResourceType.Electricity)
				{
					// Electricity's value is never stored. Zero or non-zero only picks one of two
					// icon sprites.
					_resourceIcon.sprite = PrefabsHolder.Prefabs.UI.ResourceIcons[(value == 0) ? 112 : 36];
				}
				else
				{
					if (base.Value != value)
					{
						base.Value = value;
					}
				}
			}
		}

		public override ResourceType ResourceType
		{
			get
			{
				return base.ResourceType;
			}
			set
			{
				if (base.ResourceType != value)
				{
					base.ResourceType = value;
					// The filler and background are toggled only when both are assigned.
					if (this._filler && this._background)
					{
						_filler.enabled = _background.enabled = (ResourceType != ResourceType.Electricity);
					}
					UpdateTooltip();
				}
			}
		}

		void UpdateTooltip()
		{
			if (_tooltip)
			{
				// The key is the enum name plus "Res", so Electricity looks up "ElectricityRes".
				var key = Localized.Localize(string.Format("{0}Res", ResourceType));
				_tooltip.SetParams(key);
			}
		}
	}
}
