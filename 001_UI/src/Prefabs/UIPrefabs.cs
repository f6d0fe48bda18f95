/*
 * A sealed, serializable set of UI assets filled in through the Inspector. It covers
 * view-controller prefabs, resource and challenge icon sprites, a greyscale UI material and a
 * table of gamepad button sprites. All of them are exposed read-only, and GetGamepadButton looks
 * up a button glyph for a given controller model.
 */
using System;
using System.Linq;
using UI;
using UI.Gamepad;
using UI.ViewControllers;
using UnityEngine;
namespace Prefabs
{
	[Serializable]
	public sealed class UIPrefabs
	{
		[SerializeField]
		private Sprite[] _resourceIcons;

		[SerializeField]
		private ProductionVC _productionVC;

		[SerializeField]
		private ColorStationVC _colorStationVC;

		[SerializeField]
		private CityVC _cityVC;

		[SerializeField]
		private DrawbridgeVC _drawbridgeVC;

		[SerializeField]
		private FastTrackVC _fastTrackVC;

		[SerializeField]
		private ProductionRequiredResourceVC _productionRequiredResourceVC;

		[SerializeField]
		private TrainVC _trainVC;

		[SerializeField]
		private DepotTrainVC _depotTrainVC;

		[SerializeField]
		private FundsChangeVC _fundsChangeVC;

		/// <summary>
		/// Two parallel icon sets; the light and dark arrays are looked up separately, so each
		/// needs its own entries.
		/// </summary>
		[SerializeField]
		private Sprite[] _challengeIconsLight;

		[SerializeField]
		private Sprite[] _challengeIconsDark;

		[SerializeField]
		private MessageBoxVC _messageBoxVC;

		[SerializeField]
		private ActivityIconVC _activityIconVC;

		[SerializeField]
		private Material _greyscaleUIMaterial;

		[SerializeField]
		private GamepadButtonSprite[] _gamepadButtons;

		public Sprite[] ResourceIcons => _resourceIcons;

		public ProductionVC ProductionVC => _productionVC;

		public CityVC CityVC => _cityVC;

		public ProductionRequiredResourceVC ProductionRequiredResourceVC => _productionRequiredResourceVC;

		public TrainVC TrainVC => _trainVC;

		public DepotTrainVC DepotTrainVC => _depotTrainVC;

		public FundsChangeVC FundsChangeVC => _fundsChangeVC;

		public Sprite[] ChallengeIconsLight => _challengeIconsLight;

		public Sprite[] ChallengeIconsDark => _challengeIconsDark;

		public Material GreyscaleUIMaterial => _greyscaleUIMaterial;

		public MessageBoxVC MessageBoxVC => _messageBoxVC;

		public ColorStationVC ColorStationVC => _colorStationVC;

		public DrawbridgeVC DrawbridgeVC => _drawbridgeVC;

		public FastTrackVC FastTrackVC => _fastTrackVC;

		public ActivityIconVC ActivityIconVC => _activityIconVC;

		public Sprite GetGamepadButton(GamepadModel model, GamepadButton button)
		{
			// Linear search over the table; when several entries share a model and button, the
			// first one listed wins.
			return _gamepadButtons.FirstOrDefault((GamepadButtonSprite b) => b.Model == model && b.Button == button).Sprite;
		}
	}
}
