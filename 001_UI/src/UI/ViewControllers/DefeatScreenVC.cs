/*
 * Shows the defeat screen when the model's DefeatReason leaves None, picks its message and records
 * stats and analytics. While the screen is visible, keyboard and gamepad buttons are mapped onto
 * the close and restart buttons.
 */
using Replicator.Implementation.Model;
using Replicator.Implementation.View;
using Shared;
using Shared.Model;
using Server;
using UI.Gamepad;
using Client;
using UnityEngine;
using UnityEngine.Analytics;

namespace UI.ViewControllers
{
    public class DefeatScreenVC : TypedBindedComponent<TVModel, ModelProperty<DefeatReason>>
    {
	[SerializeField] private GameObject _screen;
	[SerializeField] private Localized _defeatMessage;
	[SerializeField] private UnityEngine.UI.Button _closeButton;
	[SerializeField] private UnityEngine.UI.Button _restartButton;

	private void Awake() {
	    PropertyName = Game.Model.GeneralModel.DefeatReason.Name;
	}

	protected override void PropertyChanged(ModelProperty<DefeatReason> property, TVModel model) {
	    _screen.SetActive(property.V != DefeatReason.None);
	    // Other reasons keep whatever message key was set before.
	    switch (property.V) {
		case DefeatReason.Bancrupcy:
		    _defeatMessage.SetKey("DefeatMessage");
		    break;
		case DefeatReason.LongTrainCrashed:
		    _defeatMessage.SetKey("Tutorial34");
		    break;
	    }
	    
	    // The tooltip is hidden on every change, including a change back to None.
	    Game.GameCanvasVC.TooltipVC.Hide(null, true);

	    if (property.V != DefeatReason.None) {
		// Every non-None reason counts toward the Bankrupt stat, not only bankruptcy; analytics
		// skip editor levels.
		UserStat.Add(UserStat.Stat.Bankrupt, 1);
		if (!LevelLoader.CurrentParameters.IsEditor)
		    AnalyticsEvent.LevelFail(LevelLoader.CurrentParameters.AnalyticsName);
	    }
	}
	
	private void Update() {
	    if (!_screen.activeSelf)
		return;

	    var player = GamepadInfo.Player;
	    // Invoking onClick reuses the buttons' own handlers for Enter and gamepad Confirm.
	    if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter) || player.GetButtonDown("Confirm"))
		_closeButton.onClick.Invoke();

	    if (player.GetButtonDown("UpgradeRepair"))
		_restartButton.onClick.Invoke();
	}
    }
}
