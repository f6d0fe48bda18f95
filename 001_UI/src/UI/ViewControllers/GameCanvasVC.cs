namespace UI.ViewControllers
{
	using Shared.Model;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Основной вью контроллер канваса игры
	/// </summary>
	public class GameCanvasVC : MonoBehaviour
	{
		// Вьюшка слоя производства
		[SerializeField]
		private RectTransform _productionsLayer;

		/// <summary>
		/// Вьюшка слоя локомотивов
		/// </summary>
		[SerializeField]
		private RectTransform _trainsLayer;

		/// <summary>
		/// Вьюшка слоя депо
		/// </summary>
		[SerializeField]
		private RectTransform _depotLayer;

		/// <summary>
		/// Вьюшка слоя попапов
		/// </summary>
		[SerializeField]
		private RectTransform _popupsLayer;
		
		/// <summary>
		/// Вьюшка управлением депо
		/// </summary>
		[SerializeField]
		private DepotVC _depotVC;

		/// <summary>
		/// Вьюшка экрана победы
		/// </summary>
		[SerializeField]
		private VictoryScreenVC _victoryScreenVC;

		/// <summary>
		/// Корень канваса, над которым рисуется луч редактора уровней
		/// </summary>
		[SerializeField]
		private GameObject _levelEdtitorCanvas;
		
		/// <summary>
		/// Корень вью контроллера тултипа
		/// </summary>
		[SerializeField]
		private TooltipVC _tooltipVC;
		
		[SerializeField]
		private CanvasScaler _scaler;
		[SerializeField]
		private SafeArea _safeArea;

		[SerializeField]
		private GameObject _updateRequiredScreen;

		[SerializeField]
		private UI.Views.GameRailsPainerVC _gameRailsPainer;
		
		[SerializeField]
		private InterfaceVC _interfaceVC;
		
		/// <summary>
		/// Тултипы внутри итерфейса уровня
		/// </summary>
		[SerializeField]
		private Tooltip[] _levelInfoTooltips;

		/// <summary>
		/// Вьюшка слоя производства
		/// </summary>
		public RectTransform ProductionsLayer
		{
			get { return this._productionsLayer; }
		}

		/// <summary>
		/// Вьюшка слоя локомотивов
		/// </summary>
		public RectTransform TrainsLayer
		{
			get { return this._trainsLayer; }
		}

		/// <summary>
		/// Вьюшка слоя депо
		/// </summary>
		public RectTransform DepotLayer
		{
			get { return this._depotLayer; }
		}

		/// <summary>
		/// Вьюшка слоя попапов
		/// </summary>
		public RectTransform PopupsLayer
		{
			get { return this._popupsLayer; }
		}

		/// <summary>
		/// Вьюшка управлением депо
		/// </summary>
		public DepotVC DepotVC
		{
			get { return this._depotVC; }
		}

		/// <summary>
		/// Вьюшка экрана победы
		/// </summary>
		public VictoryScreenVC VictoryScreenVC
		{
			get { return this._victoryScreenVC; }
		}

		/// <summary>
		/// Корень канваса, над которым рисуется луч редактора уровней
		/// </summary>
		public GameObject LevelEdtitorCanvas
		{
			get { return this._levelEdtitorCanvas; }
		}

		/// <summary>
		/// Вью контроллер тултипа
		/// </summary>
		public TooltipVC TooltipVC
		{
			get { return this._tooltipVC; }
		}

		/// <summary>
		/// Вью безопасной зоны
		/// </summary>
		public SafeArea SafeArea
		{
			get { return this._safeArea; }
		}

		/// <summary>
		/// Активация и деактивация объекта
		/// </summary>
		protected void OnEnable()
		{
			// Подписка на изменения настроек
			SettingsVC.OnSettingsChange += this.SettingsChanged;
			
			// The stored quality is applied only when it differs, so a level that is already
			// active is not set again.
			int quality = PlayerPrefs.GetInt("Options:Quality", 1);
			if (quality != QualitySettings.GetQualityLevel())
			{
				QualitySettings.SetQualityLevel(quality);
			}

			// Applied right away on enable because the event fires only when the settings change
			// later.
			this.SettingsChanged();
		}

		protected void OnDisable()
		{
			// Отключение подписки
			SettingsVC.OnSettingsChange -= this.SettingsChanged;
		}

		/// <summary>
		/// Изменение настроек
		/// </summary>
		private void SettingsChanged()
		{
			// The saved interface scale is clamped to 0.5 to 1.5 before use.
			float scale = Mathf.Clamp(Client.PersistentData.GetFloat("Options:InterfaceScale", 1), 0.5f, 1.5f);
			
			// The 2880 px reference height: at 1440 px tall with setting 1, the scale factor is
			// 0.5.
			this._scaler.scaleFactor = scale * Screen.height / 2880f;
		}

		private int _storedHeight;
		private void Update()
		{
			// Screen height has no change event, so it is polled every frame and the scale is
			// recomputed when it changes. The initial 0 forces one recompute.
			if (_storedHeight != Screen.height)
			{
				_storedHeight = Screen.height;
				
				SettingsChanged();
			}
		}

		public void ShowUpdateRequiredScreen()
		{
			_updateRequiredScreen.SetActive(true);
		}
		public UI.Views.GameRailsPainerVC GameRailsPainer
		{
			get { return this._gameRailsPainer; }
		}

		public InterfaceVC InterfaceVC
		{
			get { return this._interfaceVC; }
		}

		public Tooltip[] LevelInfoTooltips
		{
			get { return this._levelInfoTooltips; }
		}
	}
}
