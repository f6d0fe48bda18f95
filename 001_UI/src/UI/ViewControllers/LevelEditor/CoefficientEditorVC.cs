/*
 * Edits reward coefficients whose integer keys each combine two bits. On enable, it binds to the
 * RewardCoefficient dictionary property and maps seven serialized button rows to keys. It then
 * calls PropertyChanged once, so every label shows its stored value divided by ten before any
 * change arrives. A click finds the pressed button's key and sends a SetRewardCoefficientAction
 * with a stepped value.
 */
using System.Collections.Generic;
using Replicator.Implementation.Model;
using Replicator.Implementation.View;
using Replicator.Interface.Model;
using Shared.Actions.LevelEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.ViewControllers.LevelEditor
{
	public class CoefficientEditorVC : BindedComponent
	{
		[SerializeField]
		private Button[] _a;

		[SerializeField]
		private Button[] _b;

		[SerializeField]
		private Button[] _c;

		[SerializeField]
		private Button[] _d;

		[SerializeField]
		private Button[] _e;

		[SerializeField]
		private Button[] _f;

		[SerializeField]
		private Button[] _g;

		private readonly Dictionary<int, Button> _buttons = new Dictionary<int, Button>();

		private readonly Dictionary<int, Text> _texts = new Dictionary<int, Text>();

		protected override void OnEnable()
		{
			base.PropertyName = Client.Game.Model.ColorTrainsModel.RewardCoefficient.Name;
			base.OnEnable();
			Button[][] rows = new Button[7][] { _a, _b, _c, _d, _e, _f, _g };
			for (int i = 0; i < rows.Length; i++)
			{
				Button[] row = rows[i];
				for (int j = 0; j < row.Length; j++)
				{
					// Row i sets bit i and button j sets bit i+j+1, so each key pairs a lower bit
					// with a higher one; e.g. row 1, button 2 gives 2 | 16 = 18.
					int key = (1 << i) | (1 << j + i + 1);
					_buttons[key] = row[j];
					_texts[key] = row[j].GetComponent<Text>();
				}
			}
			PropertyChanged(Client.Game.Model.ColorTrainsModel.RewardCoefficient, Client.Game.Model);
		}

		public override void PropertyChanged(IModelProperty property, IModel model)
		{
			DictionaryModelProperty<int, int> dictionaryModelProperty = (DictionaryModelProperty<int, int>)property;
			foreach (KeyValuePair<int, Text> text in _texts)
			{
				int value;
				if (!dictionaryModelProperty.TryGetValue(text.Key, out value))
				{
					value = 10;
				}
				text.Value.text = (value / 10f).ToString("F1");
			}
		}

		public void OnClick(BaseEventData d)
		{
			PointerEventData pointerEventData = (PointerEventData)d;
			foreach (KeyValuePair<int, Button> button in _buttons)
			{
				if (!(button.Value.gameObject == pointerEventData.pointerPress))
				{
					continue;
				}
				int value;
				if (!Client.Game.Model.ColorTrainsModel.RewardCoefficient.TryGetValue(button.Key, out value))
				{
					value = 10;
				}
				// A left click adds 5 and any other button subtracts 5, wrapping around: 50 + 5
				// becomes 5 and 5 - 5 becomes 50. A key with no entry starts from 10, shown as
				// 1.0.
				value += ((pointerEventData.button != PointerEventData.InputButton.Left) ? (-5) : 5);
				if (value > 50)
				{
					value = 5;
				}
				else if (value <= 0)
				{
					value = 50;
				}
				Client.Game.ActionSender.SendAction(new SetRewardCoefficientAction
				{
					Mask = button.Key,
					Coefficient = value
				});
				return;
			}
		}
	}
}
