/*
 * Drives one color-station button on the game canvas from its production model. UpdateUI copies
 * the model's producing resource, incompleteness, first stored resource, forced-production alert
 * and blocked flag into sprites, the tooltip and cached fields. Update turns those cached values
 * into the reward label, the alert sound and the dispatch hint every frame. Click handling and
 * gamepad selection read the cached _canDispatch set by UpdateUI, so dispatching only works after
 * UpdateUI has run at least once. In level-editor mode a click selects the level object instead of
 * dispatching a train.
 */
using Replicator.Implementation.Model;
using Replicator.Implementation.View;
using Replicator.Interface.Interaction;
using Server.Updaters;
using Shared.Actions;
using Shared.Model;
using UI.Gamepad;
using Client;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Hull.Unity.Pooling;

// ReSharper disable StringLiteralTypo
// ReSharper disable CheckNamespace
namespace UI.ViewControllers
{
    // ReSharper disable once UnusedType.Global
    public class ColorStationVC : MonoBehaviour, ISelectableWithGamepad {
	[SerializeField] private Button _button;
	[SerializeField] private Image _outgoingIcon;
	[SerializeField] private GameObject _outsideOfSafeAreaWarning;
	[SerializeField] private GameObject _alert;
	[SerializeField] private GameObject[] _segments;
	[SerializeField] private Tooltip _tooltip;
	[SerializeField] private Text _reward;
	[SerializeField] private Image _dispatchableIcon;
	[SerializeField] private Transform _transform;
	
	[SerializeField] private GameObject _gamepadSelector;
	[SerializeField] private GamepadButtonView _gamepadButton;

	[Header("Prefabs")]
	[SerializeField] private Sprite[] _normalButtons;
	[SerializeField] private Sprite[] _hoverButtons;
	[SerializeField] private Sprite[] _pressedButtons;
	[SerializeField] private Sprite[] _outgoingIcons;

	/// <summary>
	/// Producing and stored resources map to sprite-array indexes by subtracting this value, so
	/// resource value 46 uses index 2 of each array.
	/// </summary>
	private const int FirstColorResource = 44;

	/// <summary>
	/// Set from ColorTrainsUpdater when the stored resource changes and reset to 0 when storage
	/// empties; Update multiplies it into the displayed reward.
	/// </summary>
	private int _rewardCoefficient;
	/// <summary>
	/// Last amount written to the reward label, kept so the text is only reformatted when the
	/// amount changes.
	/// </summary>
	private int _showingReward;
	private ResourceType _producingResource;
	private ResourceType? _storedResource;
	private bool _incomplete;
	private bool _alertActive;
	private bool _canDispatch;
	/// <summary>
	/// Time of the last emergency sound, used to limit it to about one per second while the alert
	/// is up.
	/// </summary>
	private float _lastAlertTime;

	public string ProductionId { get; set; }
	public World.LevelObject LevelObject { get; set; }

	public bool WarningVisible {
	    get { return _outsideOfSafeAreaWarning.activeSelf; }
	    set { _outsideOfSafeAreaWarning.SetActive(value); }
	}
	public bool AlertVisible {
	    get { return _alert.activeSelf; }
	}
	public bool OutgoingIconVisible {
	    get { return _outgoingIcon.gameObject.activeSelf; }
	}

	private void OnEnable() {
	    // Passing false keeps the station's local layout values when it moves into the productions
	    // layer.
	    transform.SetParent(Game.GameCanvasVC.ProductionsLayer, false);
	    GamepadController.RegisterSelectable(GamepadController.SelectionMode.Stations, this);
	    Selected = false;
	}
	private void OnDestroy() {
	    GamepadController.UnregisterSelectable(GamepadController.SelectionMode.Stations, this);
	}
	
	public void UpdateUI(ProductionModel model, World.ProductionObject productionObject) {
	    var resource = model.ProducingResource.V;
	    // In the editor the resource configured in the object's parameters is shown rather than
	    // the runtime model value.
	    if (LevelLoader.IsEditing)
		resource = productionObject.Parameters.ProducingResource;

	    if (_producingResource != resource) {
		_producingResource = resource;
		int index = (int) _producingResource - FirstColorResource;
		// Resources outside the sprite arrays keep whatever sprites the button already had.
		if (index >= 0 && index < _normalButtons.Length) {
		    var state = _button.spriteState;
		    _button.image.sprite = _normalButtons[index];
		    state.highlightedSprite = _hoverButtons[index];
		    state.pressedSprite = _pressedButtons[index];
		    state.disabledSprite = _normalButtons[index];
		    _button.spriteState = state;
		}
	    }
	    if (_incomplete != model.Incomplete.V) {
		_incomplete = model.Incomplete.V;
		// In the editor an incomplete station stays clickable but translucent (alpha 0.65) so it
		// can still be selected; in play it is disabled and hidden.
		if (LevelLoader.IsEditing)
		    _button.image.color = _incomplete ? new Color(1f, 1f, 1f, 0.65f) : Color.white;
		else {
		    _button.interactable = !_incomplete;
		    _button.image.enabled = !_incomplete;
		}
	    }
	    
	    // Only the first stored resource is shown; a change to it replays the scheduled sound and
	    // recomputes the reward coefficient.
	    if (model.StoredResources.Count == 0) {
		if (_storedResource.HasValue) {
		    _storedResource = null;
		    _outgoingIcon.gameObject.SetActive(false);
		}
		_tooltip.SetKey("");
		_rewardCoefficient = 0;
	    } else {
		if (!_storedResource.HasValue || _storedResource != model.StoredResources[0]) {
		    _storedResource = model.StoredResources[0];
		    _outgoingIcon.gameObject.SetActive(true);
		    _outgoingIcon.sprite = _outgoingIcons[(int)_storedResource.Value - FirstColorResource];
		    _tooltip.SetKey("TooltipRelease", Locale.Translation[Locale.Current]["" + _storedResource + "Res"]);

		    Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.TrainScheduled);
		    _rewardCoefficient = ColorTrainsUpdater.GetCoefficient(Game.Model, model.ProducingResource.V, _storedResource.Value);
		}
	    }

	    var colorTrains = Game.Model.ColorTrainsModel;
	    // The alert belongs to whichever production the color-train model marks as forced,
	    // compared by runtime id.
	    var activeAlert = colorTrains.ForcedProduction.V == LevelObject.RuntimeId;
	    if (activeAlert != _alertActive) {
		_alertActive = activeAlert;
		_alert.gameObject.SetActive(_alertActive);
	    }
	    if (_alertActive) {
		for (int i = 0; i < _segments.Length; i++) {
		    // A segment shows while its index exceeds ForcedTimeout minus 1, so with a timeout of
		    // 3 and five segments only indices 3 and 4 remain; each pulses between scale 1 and
		    // 1.25, phase-shifted by i divided by the segment count.
		    _segments[i].SetActive(i > colorTrains.ForcedTimeout.V - 1f);
		    _segments[i].transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.25f, (Time.timeSinceLevelLoad + (float)i / _segments.Length) % 1f);
		}
	    }
		
	    // Dispatch needs something stored and a production that is not blocked.
	    _canDispatch = _storedResource.HasValue && !model.Blocked.V;
	}

	public void OnDispatchClick() {
	    if (LevelLoader.IsEditing) {
        	Game.Runtime.LevelEditorRuntime.SelectedLevelObject = LevelObject;
	    } else {
		if (_canDispatch) {
		    // A negative NextTrain means no locomotive is free, so the no-free-locomotives notice
		    // appears at the cursor instead.
		    if (Game.Model.TrainsModel.NextTrain.V >= 0)
			Game.ActionSender.SendAction(new DispatchTrainAction { ProductionId = ProductionId });
		    else
			Utilities.MoneyUtils.NoFreeLocomotives(Input.mousePosition, true);
		}
	    }
	}

	private void Update() {
	    if (_alertActive)
		if (_lastAlertTime + 1f < Time.timeSinceLevelLoad) {
		    _lastAlertTime = Time.timeSinceLevelLoad;
		    Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.TrainEmergency);
		}

	    int passengers = 0;
	    // The reward preview is only computed with no alert, an existing next train and outside
	    // the editor; otherwise amount stays 0 and the label hides.
	    if (!AlertVisible && Game.Model.TrainsModel.NextTrain.V >= 0 && Game.Model.TrainsModel.Trains.Count > 0 && !LevelLoader.IsEditing) {
		var prefabId = Game.Model.TrainsModel.Trains[Game.Model.TrainsModel.NextTrain.V].Engine.PrefabId.V;
		EngineParameters parameters = Game.Controller.Configuration.EngineObjectParameters[prefabId];
		passengers = Game.Controller.Configuration.Settings.GetMaxVagons(parameters);
	    }
	    // Integer math runs left to right: coefficient 3 with 4 wagons gives 2000*3=6000, /10=600,
	    // *4=2400.
	    int amount = 2000 * _rewardCoefficient / 10 * passengers;
	    if (amount != _showingReward) {
		_showingReward = amount;
		if (amount == 0)
		    _reward.gameObject.SetActive(false);
		else {
		    _reward.gameObject.SetActive(true);
		    _reward.text = Utilities.MoneyUtils.FormatCurrency(amount);
		}
	    }

	    // The dispatchable hint appears only when a nonzero reward could actually be dispatched.
	    var needNotify = amount != 0 && _canDispatch;
	    if (needNotify != _dispatchableIcon.gameObject.activeSelf)
		_dispatchableIcon.gameObject.SetActive(needNotify);
		
	    // The gamepad prompt appears only on the selected station while it can dispatch.
	    _gamepadButton.gameObject.SetActive(Selected && Active);
	}

	/// <summary>
	/// Selection state lives in the selector object's active flag, so the reset in OnEnable hides
	/// it.
	/// </summary>
	public bool Selected {
	    get { return _gamepadSelector.activeSelf; }
	    set { _gamepadSelector.SetActive(value); }
	}
	public Vector2 Position {
	    get { return _transform.position; }
	}
	/// <summary>
	/// Only the primary gamepad action dispatches; the alternative action is ignored.
	/// </summary>
	public void OnGamepadAction(bool alternative) {
	    if (!alternative)
		OnDispatchClick();
	}
	public bool Active {
	    get { return _canDispatch; }
	}
    }
}
