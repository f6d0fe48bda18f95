/*
 * Shows and edits one build-schedule row: a numeric input plus toggle buttons whose green or gray
 * colour encodes a bitmask. Either control sends both values as one SetBuildScheduleAction for
 * _index. Model changes write the row's entry back into the widgets, and _suppressChange stops
 * that write from sending an action.
 */
using Hull.Extensions;
using Replicator.Implementation.Model;
using Replicator.Implementation.View;
using Replicator.Interface.Model;
using Shared.Actions.LevelEditor;
using Shared.Model;
using UnityEngine;
using UnityEngine.UI;

namespace UI.ViewControllers.LevelEditor
{
	public class BuildScheduleRowVC : BindedComponent
	{
		[SerializeField]
		private InputField _scheduled;

		[SerializeField]
		private Button[] _buttons;

		[SerializeField]
		private int _index;

		private bool _suppressChange;

		private int Scheduled
		{
			get
			{
				return int.Parse(_scheduled.text);
			}
			set
			{
				_suppressChange = true;
				_scheduled.text = value.ToString();
				_suppressChange = false;
			}
		}

		/// <summary>
		/// The button colours are the only storage for the mask, and bit i is set when button i is
		/// green; e.g. green, gray, green gives 1 | 4 = 5.
		/// </summary>
		private int Mask
		{
			get
			{
				int mask = 0;
				for (int i = 0; i < _buttons.Length; i++)
				{
					if (_buttons[i].image.color == Color.green)
					{
						mask |= 1 << i;
					}
				}
				return mask;
			}
			set
			{
				for (int i = 0; i < _buttons.Length; i++)
				{
					_buttons[i].image.color = (((1 << i & value) != 0) ? Color.green : Color.gray);
				}
			}
		}

		public void OnButtonClick(Button button)
		{
			int index = _buttons.IndexOf(button);
			int mask = Mask;
			// Toggles the clicked button's bit; e.g. mask 5 with the second button clicked becomes
			// 7.
			int bit = 1 << index;
			if ((mask & bit) != 0)
			{
				mask &= ~bit;
			}
			else
			{
				mask |= bit;
			}
			Mask = mask;
			SendChange();
		}

		public void OnScheduledChange()
		{
			if (!_suppressChange)
			{
				SendChange();
			}
		}

		private void SendChange()
		{
			Client.Game.ActionSender.SendAction(new SetBuildScheduleAction
			{
				Index = _index,
				Item = new BuildScheduleItem
				{
					Scheduled = Scheduled,
					Mask = Mask
				}
			});
		}

		public override void PropertyChanged(IModelProperty property, IModel model)
		{
			BuildScheduleItem buildScheduleItem = ((ListModelProperty<BuildScheduleItem>)property)[_index];
			Mask = buildScheduleItem.Mask;
			Scheduled = buildScheduleItem.Scheduled;
		}
	}
}
