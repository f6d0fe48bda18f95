/*
 * Shows the color-train schedule bar, with the scheduled count against the limit and the cooldown
 * fill of the schedule button, bound to the ColorTrainsModel property. It also offers a static
 * ScheduleTrain that other code can call.
 */
using UI.ViewControllers;

// ReSharper disable StringLiteralTypo
// ReSharper disable CheckNamespace
namespace UI.ViewControllers
{
	using System.Linq;
	using Replicator.Implementation.View;
	using Shared.Actions;
	using Shared.Model;
	using Client;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class ColorTrainsBarVC : TypedBindedComponent<TVModel, ColorTrainsModel>
	{
		[SerializeField] private GameObject _bar;
		[SerializeField] private Text _valueText;
		[SerializeField] private Image _fill;

		[SerializeField] private Button _scheduleButton;
		[SerializeField] private Image _buttonFill;

		private void Awake()
		{
			PropertyName = Game.Model.ColorTrainsModel.Name;
		}

		protected override void PropertyChanged(ColorTrainsModel property, TVModel model)
		{
			if (property.Limit.IsChanged)
			{
				// A limit of 0 hides the whole bar.
				_bar.SetActive(property.Limit.V > 0);
			}

			if (property.Limit.IsChanged || property.TrainsScheduled.IsChanged)
			{
				// For example, 2 scheduled of 5 shows "2/5" and a fill of 0.4; the button hides
				// once the scheduled count reaches the limit.
				_valueText.text = string.Format("{0}/{1}", property.TrainsScheduled.V, property.Limit.V);
				_fill.fillAmount = (float)property.TrainsScheduled.V / property.Limit.V;
				_scheduleButton.gameObject.SetActive(property.TrainsScheduled.V < property.Limit.V);
			}

			if (property.Timeout.IsChanged || property.Interval.IsChanged)
			{
				_buttonFill.fillAmount = 1 - property.Timeout.V / property.Interval.V;
			}
		}

		public void OnScheduleTrainClick()
		{
			// Scheduling is ignored while the button is hidden, that is, once the limit has been
			// reached.
			if (_scheduleButton.gameObject.activeSelf)
				ScheduleTrain();
		}

		public static void ScheduleTrain() {
		    // A new train is only requested when no production is already forced, and the action
		    // is sent only if some complete color station has empty storage; every refusal plays
		    // the not-enough-money sound.
		    if (string.IsNullOrEmpty(Game.Model.ColorTrainsModel.ForcedProduction.V)) {
			// Нечего было приготовлено. Пытаемся подготовить.
			var validStation = Game.Model.LevelObjectsModel.Productions.Any(p => 
			    Game.Controller.Configuration.ProductionObjectParameters[Game.Model.LevelObjectsModel.Objects[p.Key].PrefabId.V].SpecialMechanics == ProductionObjectSpecialMechanics.ColorStation
			    && !p.Value.Incomplete.V && p.Value.StoredResources.Count == 0);
			if (validStation)
			    Game.ActionSender.SendAction(new ScheduleTrainAction());
			else
			    Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.MoneyNotEnough);
		    } else
			Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.MoneyNotEnough);
		}
	}
}
