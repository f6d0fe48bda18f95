/*
 * A train's on-screen marker shows the train's cargo icon and reward, and has buttons to stop,
 * resume or reverse the train. Each button sends a ControlTrainAction carrying TrainId. UpdateUI
 * reads a TrainModel and, unless force is set, redraws a part only when a value it depends on
 * reports IsChanged. Marker interactability and visibility are recomputed on every call. OnEnable
 * moves the marker onto the canvas's trains layer and registers it for gamepad selection.
 * OnGamepadAction routes gamepad input to the same click handlers with null event data, and Update
 * shows the matching gamepad hint icons.
 */
using Client;
using Hull.Extensions;
using Replicator.Interface.Interaction;
using Server.Updaters;
using Shared.Actions;
using Shared.Model;
using UI.Gamepad;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities;

namespace UI.ViewControllers
{

public class TrainVC : MonoBehaviour, ISelectableWithGamepad
{

    [SerializeField] private Image _resourceIcon;

    [SerializeField] private Button _markerButton;
    [SerializeField] private Button _resumeButton;
    [SerializeField] private Button _reverseButton;
    [SerializeField] private Text _reward;

    [SerializeField] private Sprite _normalSprite;
    [SerializeField] private Sprite _normalSpriteHover;
    [SerializeField] private Sprite _normalSpritePressed;

    [SerializeField] private Sprite _specialSprite;
    [SerializeField] private Sprite _specialSpriteHover;
    [SerializeField] private Sprite _specialSpritePressed;

    [Header("Prefabs")]
    [SerializeField] private Sprite[] _colorTrainsNormal;
    [SerializeField] private Sprite[] _colorTrainsHover;
    [SerializeField] private Sprite[] _colorTrainsPressed;

    [SerializeField] private Transform _transform;

    [SerializeField] private GameObject _gamepadSelection;
    [SerializeField] private GameObject _gamepadButtonMain;
    [SerializeField] private GameObject _gamepadButtonResume;
    [SerializeField] private GameObject _gamepadButtonReverse;

    /// <summary>
    /// Sent in every action, so it must be set before any button can be used.
    /// </summary>
    public int TrainId;

    public Button MarkerButton { get { return _markerButton; } }

    private void OnEnable()
    {
        transform.SetParent(Game.GameCanvasVC.TrainsLayer, false);
        GamepadController.RegisterSelectable(GamepadController.SelectionMode.Trains, this);
        // Each enable starts with the gamepad highlight cleared.
        Selected = false;
    }
    private void OnDisable()
    {
        GamepadController.UnregisterSelectable(GamepadController.SelectionMode.Trains, this);
    }

    public void UpdateUI(TrainModel trainModel, bool allVagonsInstantinated, bool force = false)
    {
        if (force || trainModel.ResourceType.IsChanged)
        {
            _resourceIcon.sprite = PrefabsHolder.Prefabs.UI.ResourceIcons[(int)trainModel.ResourceType.V];
            // Reward is the rewarded vagon count times the configured reward for this resource.
            // For example, 4 vagons at 50 give 200, and for a coloured resource a coefficient of
            // 15 turns that into 200 * 15 / 10 = 300.
            var value = trainModel.RewardedVagonsCount.V * Game.SynchronizedConfiguration.Settings.ResourceReward[(int)trainModel.ResourceType.V];
            if (ColorTrainsUpdater.IsColoredResource(trainModel.ResourceType.V))
                value = value * trainModel.RewardCoefficient.V / 10;
            _reward.text = MoneyUtils.FormatCurrency(value);
        }

        if (force || trainModel.IsStopped.IsChanged || trainModel.Speed.IsChanged || trainModel.ForceReverse.IsChanged || trainModel.Vagons.Any(vagon => vagon.IsDispatched.IsChanged))
        {
            // Reverse is offered only when the train is stopped, nearly still (speed below 0.125),
            // has every vagon dispatched and is not already force-reversing.
            _reverseButton.gameObject.SetActive(trainModel.IsStopped.V && trainModel.Speed.V < 0.125f && trainModel.Vagons.All(vagon => vagon.IsDispatched.V) && !trainModel.ForceReverse.V);
            _resumeButton.gameObject.SetActive(trainModel.IsStopped.V && !trainModel.ForceReverse.V);
        }

        var interactable = !trainModel.IsStopped.V && !trainModel.OnStation.V && allVagonsInstantinated && !trainModel.ForceReverse.V;
        // Written only on a change, so Disable's forced false is undone here as soon as the
        // computed state is true again.
        if (interactable != _markerButton.interactable)
        {
            _markerButton.interactable = interactable;
            // A stopped train that can resume keeps a fully opaque marker. Only blocked markers
            // are drawn at half alpha.
            _markerButton.image.color = interactable || (trainModel.IsStopped.V && !trainModel.ForceReverse.V) ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.5f);
        }

        // The marker is hidden while the train is at a station with at least one vagon already
        // arrived.
        var canShow = !trainModel.OnStation.V || trainModel.ArrivedVagons.V == 0;
        if (gameObject.activeSelf != canShow)
            gameObject.SetActive(canShow);

        if (force || trainModel.ResourceType.IsChanged || trainModel.IsSpecial.IsChanged)
        {
            // SpriteState is a struct copy, so the edits below take effect only through the
            // assignment back to the button after the branch.
            var spriteState = _markerButton.spriteState;
            if (ColorTrainsUpdater.IsColoredResource(trainModel.ResourceType.V))
            {
                _resourceIcon.gameObject.SetActive(false);
                // Counts from VagonResourceType.Ore, so the three colour sprite arrays must list
                // sprites in enum order starting at Ore.
                int i = (int)trainModel.ResourceType.V - (int)VagonResourceType.Ore;
                _markerButton.image.sprite = _colorTrainsNormal[i];
                spriteState.pressedSprite = _colorTrainsPressed[i];
                spriteState.highlightedSprite = _colorTrainsHover[i];
            }
            else
            {
                _resourceIcon.gameObject.SetActive(true);
                _markerButton.image.sprite = trainModel.IsSpecial.V ? _specialSprite : _normalSprite;
                spriteState.pressedSprite = trainModel.IsSpecial.V ? _specialSpritePressed : _normalSpritePressed;
                spriteState.highlightedSprite = trainModel.IsSpecial.V ? _specialSpriteHover : _normalSpriteHover;
            }
            _markerButton.spriteState = spriteState;
        }
    }

    public void OnMarkerButtonClick(BaseEventData d)
    {
        if (!_markerButton.interactable) return;

        // Null event data marks a gamepad call. A pointer click is accepted only from the left
        // button.
        if (d == null || ((PointerEventData)d).button == PointerEventData.InputButton.Left)
            Game.ActionSender.SendAction(new ControlTrainAction { Type = ControlTrainActionType.Stop, TrainId = TrainId, ByUser = true });
    }

    public void OnResumeButtonClick(BaseEventData d)
    {
        if (d == null || ((PointerEventData)d).button == PointerEventData.InputButton.Left)
            Game.ActionSender.SendAction(new ControlTrainAction { Type = ControlTrainActionType.Resume, TrainId = TrainId, ByUser = true });
    }

    public void OnReverseButtonClick(BaseEventData d)
    {
        if (d == null || ((PointerEventData)d).button == PointerEventData.InputButton.Left)
            Game.ActionSender.SendAction(new ControlTrainAction { Type = ControlTrainActionType.Reverse, TrainId = TrainId, ByUser = true });
    }

    public bool Selected { get { return _gamepadSelection.activeSelf; } set { _gamepadSelection.SetActive(value); } }
    public Vector2 Position { get { return _transform.position; } }
    /// <summary>
    /// The alternative button means reverse. The main button stops the train when the marker is
    /// usable, and otherwise resumes it.
    /// </summary>
    public void OnGamepadAction(bool alternative)
    {
        if (alternative)
        {
            if (_reverseButton.gameObject.activeSelf)
                OnReverseButtonClick(null);
        }
        else
        {
            if (_markerButton.interactable)
                OnMarkerButtonClick(null);
            else if (_resumeButton.gameObject.activeSelf)
                OnResumeButtonClick(null);
        }
    }

    /// <summary>
    /// True while at least one of the three actions is available.
    /// </summary>
    public bool Active { get { return _markerButton.interactable || _resumeButton.gameObject.activeSelf || _reverseButton.gameObject.activeSelf; } }

    private void Update()
    {
        // Hint icons appear only on the selected marker, and each one only while its action can be
        // used.
        _gamepadButtonMain.SetActive(Selected && Active && _markerButton.interactable);
        _gamepadButtonResume.SetActive(Selected && Active && _resumeButton.gameObject.activeSelf && _resumeButton.interactable);
        _gamepadButtonReverse.SetActive(Selected && Active && _reverseButton.gameObject.activeSelf && _reverseButton.interactable);
    }

    /// <summary>
    /// This only clears the marker's interactable flag. The next UpdateUI can set it back.
    /// </summary>
    public void Disable()
    {
        _markerButton.interactable = false;
    }

}

}
