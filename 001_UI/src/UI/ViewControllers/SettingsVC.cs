/*
 * Runs the settings panel. On enable it rebuilds the language and binding lists and loads stored
 * values into the controls. Most handlers write their value straight to PersistentData or
 * PlayerPrefs and raise OnSettingsChange. Resolution, fullscreen, quality, anti-aliasing and
 * interface scale are instead staged behind an Apply button when changed by mouse. Apply snapshots
 * the current state, applies the new one and starts a countdown that restores the snapshot unless
 * Save is pressed. Update lets a gamepad walk _settingsItems, and it sets _changedWithGamepad so
 * that those staged handlers apply immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using Hull.Extensions;
using Hull.Unity.Extensions;
using Hull.Unity.Pooling;
using Replicator.Interface;
using Shared.Actions;

using Game = Client.Game;
using Rewired;

namespace UI.ViewControllers {

	public class SettingsVC : MonoBehaviour {

		[SerializeField]
		private Scrollbar _scrollBar;
		[SerializeField]
		private Dropdown _languageDropdown;
		[SerializeField]
		private Slider _soundSlider;
		[SerializeField]
		private Slider _musicSlider;
		[SerializeField]
		private Slider _resolutionSlider;
		[SerializeField]
		private Text _resolutionWidth;
		[SerializeField]
		private Text _resolutionHeight;
		[SerializeField]
		private Toggle _fullscreenCheckbox;
		[SerializeField]
		private Toggle _antiAliasingCheckbox;
		[SerializeField]
		private Dropdown _targetFPS;
		[SerializeField]
		private Button _applyButton;
		[SerializeField]
		private Button _saveButton;
		[SerializeField]
		private Localized _saveButtonLabel;
		[SerializeField]
		private Slider _qualitySlider;
		[SerializeField]
		private Slider _interfaceScaleSlider;
		[SerializeField]
		private Toggle _invertZoomCheckbox;
		[SerializeField]
		private Toggle _cameraMoveCheckbox;
		[SerializeField]
		private Slider _scrollSpeedSlider;
		[SerializeField]
		private RectTransform _bindingsParent;
		[SerializeField]
		private BindingSettingsVC _bindingSettingsVC;
		[SerializeField]
		private GameObject _resetProgressButton;
		[SerializeField]
		private GameObject _confirmResetButton;
		[SerializeField]
		private GameObject _cancelResetButton;
		[SerializeField]
		private Toggle _startPaused;
		[SerializeField]
		private Toggle _gamepadInputCheckbox;
		[SerializeField]
		private Toggle _returnToSwitchModeAutomatically;
		[SerializeField]
		private SettingsItemVC[] _settingsItems;
		[SerializeField]
		private GameObject _closeButton;
		[SerializeField]
		private AudioMixer _mixer;

		/// <summary>
		/// Update clears this every frame while a gamepad is alive and sets it just before it
		/// drives a control. Quality, anti-aliasing and scale handlers read it to choose between
		/// applying at once and showing Apply.
		/// </summary>
		private bool _changedWithGamepad;
		/// <summary>
		/// The _original fields are filled by OnApplyButtonClick before it changes anything, and
		/// SaveTimeout restores them when the countdown runs out.
		/// </summary>
		private int _originalResolutionW;
		private int _originalResolutionH;
		private bool _originalFullscreen;
		private bool _originalAntiAliasing;
		private int _originalQuality;
		private float _originalScale;
		/// <summary>
		/// Kept so that ShowApplyButton and OnSaveButtonClick can stop a running countdown before
		/// it reverts.
		/// </summary>
		private Coroutine _saveCoroutine;

		public event Action OnClose;

		/// <summary>
		/// Each name forms the storage keys "Hotkey:&lt;name&gt;" for the primary key and
		/// "HotkeyA:&lt;name&gt;" for the alternative. The declaration order sets the order of the
		/// binding rows built in OnEnable.
		/// </summary>
		private enum HotkeyName {
			Junctions,
			Rails,
			Bridge,
			Tunnel,
			Destroy,
			SpeedX1,
			SpeedX2,
			SpeedX4,
			Pause,
			ZoomIn,
			ZoomOut,
			NextTrain,
			Up,
			Down,
			Left,
			Right,
			Schedule
		}

		/// <summary>
		/// Raised through TriggerEvent after each setting that takes effect, including the revert
		/// at the end of the countdown.
		/// </summary>
		public static event System.Action OnSettingsChange;

		/// <summary>
		/// Only empty slots get a default, so bindings the user already stored are kept. A slot
		/// cleared by Unbind holds "None" rather than "", so it is not refilled.
		/// </summary>
		public static void SetDefaultHotkeys() {
			SetDefaultHotkey(HotkeyName.Junctions, KeyCode.Q, KeyCode.Alpha1);
			SetDefaultHotkey(HotkeyName.Rails, KeyCode.R, KeyCode.Alpha2);
			SetDefaultHotkey(HotkeyName.Bridge, KeyCode.B, KeyCode.Alpha3);
			SetDefaultHotkey(HotkeyName.Tunnel, KeyCode.T, KeyCode.Alpha4);
			SetDefaultHotkey(HotkeyName.Destroy, KeyCode.E, KeyCode.Alpha5);
			SetDefaultHotkey(HotkeyName.SpeedX1, KeyCode.Z, KeyCode.Alpha7);
			SetDefaultHotkey(HotkeyName.SpeedX2, KeyCode.X, KeyCode.Alpha8);
			SetDefaultHotkey(HotkeyName.SpeedX4, KeyCode.C, KeyCode.Alpha9);
			SetDefaultHotkey(HotkeyName.Pause, KeyCode.Space, KeyCode.Alpha0);
			SetDefaultHotkey(HotkeyName.ZoomIn, KeyCode.Equals, KeyCode.None);
			SetDefaultHotkey(HotkeyName.ZoomOut, KeyCode.Minus, KeyCode.None);
			SetDefaultHotkey(HotkeyName.NextTrain, KeyCode.Tab, KeyCode.None);
			SetDefaultHotkey(HotkeyName.Up, KeyCode.UpArrow, KeyCode.W);
			SetDefaultHotkey(HotkeyName.Down, KeyCode.DownArrow, KeyCode.S);
			SetDefaultHotkey(HotkeyName.Left, KeyCode.LeftArrow, KeyCode.A);
			SetDefaultHotkey(HotkeyName.Right, KeyCode.RightArrow, KeyCode.D);
			SetDefaultHotkey(HotkeyName.Schedule, KeyCode.N, KeyCode.Backspace);
		}

		/// <summary>
		/// Clears every hotkey whose primary or alternative slot holds this key by writing "None"
		/// into that slot, so one key ends up bound in neither slot of any hotkey.
		/// </summary>
		public static void Unbind(KeyCode code) {
			string name = code.ToString();
			foreach (HotkeyName key in Enum.GetValues(typeof(HotkeyName))) {
				if (Client.PersistentData.GetString("Hotkey:" + key.ToString(), "") == name) {
					Client.PersistentData.SetString("Hotkey:" + key.ToString(), KeyCode.None.ToString());
				}
				if (Client.PersistentData.GetString("HotkeyA:" + key.ToString(), "") == name) {
					Client.PersistentData.SetString("HotkeyA:" + key.ToString(), KeyCode.None.ToString());
				}
			}
		}

		private static void SetDefaultHotkey(HotkeyName key, KeyCode primary, KeyCode alternative) {
			if (Client.PersistentData.GetString("Hotkey:" + key.ToString(), "") == "") {
				Client.PersistentData.SetString("Hotkey:" + key.ToString(), primary.ToString());
			}
			if (Client.PersistentData.GetString("HotkeyA:" + key.ToString(), "") == "") {
				Client.PersistentData.SetString("HotkeyA:" + key.ToString(), alternative.ToString());
			}
		}

		void OnEnable() {
			// build language options
			List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
			foreach (Locale.Locales locale in Enum.GetValues(typeof(Locale.Locales))) {
				options.Add(new Dropdown.OptionData { text = Locale.Translation[locale]["LocaleName"] } );
			}
			// Option 0 of the FPS dropdown means no cap (stored as -1), so only its label is
			// localized here.
			_targetFPS.options[0].text = Locale.Translation[Locale.Current]["Unlimited"];
			foreach (SettingsItemVC item in _settingsItems) {
				item.Selected = false;
			}
			// load settings into UI
			_languageDropdown.options = options;
			_languageDropdown.value = (int)Locale.Current;
			_soundSlider.SetValueSilently(PlayerPrefs.GetFloat("Options:Sound", 1.0f));
			_musicSlider.SetValueSilently(PlayerPrefs.GetFloat("Options:Music", 1.0f));
			// The slider value is an index into Screen.resolutions.
			_resolutionSlider.maxValue = Screen.resolutions.Length - 1;
			// A mode matches only when width, height and refresh rate are all equal; with no match
			// the slider falls back to its minimum.
			int curResolution = Screen.resolutions.IndexOf(i => i.width == Screen.width && i.height == Screen.height && i.refreshRate == Screen.currentResolution.refreshRate);
			_resolutionSlider.SetValueSilently(curResolution == -1 ? _resolutionSlider.minValue : curResolution);
			// Both labels get the same text, but only one is shown: the width label when the index
			// is past the middle. For example, with 10 modes index 6 shows it, while index 3 or -1
			// shows the height label.
			_resolutionWidth.text = _resolutionHeight.text = Screen.width + "x" + Screen.height + "@" + Screen.currentResolution.refreshRate + "Hz";
			_resolutionWidth.gameObject.SetActive(curResolution > Screen.resolutions.Length / 2);
			_resolutionHeight.gameObject.SetActive(!_resolutionWidth.gameObject.activeSelf);
			_fullscreenCheckbox.SetValueSilently(Screen.fullScreen);
			_antiAliasingCheckbox.SetValueSilently(Client.PersistentData.GetInt("Options:AntiAliasing", 0) == 1);
			_qualitySlider.maxValue = QualitySettings.names.Length - 1;
			_qualitySlider.SetValueSilently(QualitySettings.GetQualityLevel());
			_interfaceScaleSlider.SetValueSilently(Client.PersistentData.GetFloat("Options:InterfaceScale", 1.0f));
			_invertZoomCheckbox.SetValueSilently(Client.PersistentData.GetInt("Options:InvertZoom", 0) == 1);
			_startPaused.SetValueSilently(Client.PersistentData.GetInt("Options:StartPaused", 0) == 1);
			_returnToSwitchModeAutomatically.SetValueSilently(Client.PersistentData.GetInt("Options:ReturnToSwitchMode", 1) == 1);
			_cameraMoveCheckbox.SetValueSilently(Client.PersistentData.GetInt("Options:CameraMove", 1) == 1);
			_scrollSpeedSlider.SetValueSilently(Client.PersistentData.GetFloat("Options:ScrollSpeed", 1.0f));
			_gamepadInputCheckbox.SetValueSilently(Client.PersistentData.GetInt("Options:GamepadSupport", 1) == 1);
			_applyButton.gameObject.SetActive(false);
			_saveButton.gameObject.SetActive(false);
			// Maps the stored cap back to a dropdown index, the inverse of OnTargetFpsChange. A
			// missing value (-1) or any rate not in the list selects 0, meaning unlimited.
			int selectedFPS = Client.PersistentData.GetInt("Options:TargetFPS", -1);
			int index = 0;
			switch (selectedFPS) {
			case 24: index = 1; break;
			case 30: index = 2; break;
			case 60: index = 3; break;
			case 120: index = 4; break;
			case 144: index = 5; break;
			}
			_targetFPS.SetValueSilently(index);

			// build bindings
			foreach (Transform t in _bindingsParent) {
				if (t.GetComponent<BindingSettingsVC>() && t.gameObject != _bindingSettingsVC.gameObject) {
					Pool.Destroy(t);
				}
			}
			// One row per hotkey, cloned from the template and given the hotkey name that it reads
			// its storage keys by.
			foreach (HotkeyName key in Enum.GetValues(typeof(HotkeyName))) {
				var binding = Pool.Instantiate(_bindingSettingsVC);
				binding.Key = key.ToString();
				binding.gameObject.SetActive(true);
				binding.transform.SetParent(_bindingsParent, false);
			}
			_scrollBar.value = 1.0f;
			// Puts the reset-progress control back to its unconfirmed state each time the panel
			// opens.
			OnCancelResetButtonClick();
			// Hotkeys stay suspended while the panel is open. OnDisable and the close button
			// release them.
			Hotkey.Suspend = true;
		}

		void OnDisable() {
			Hotkey.Suspend = false;
		}

		/// <summary>
		/// Re-initialises every binding row, e.g. after a rebind has cleared the same key from
		/// another row through Unbind.
		/// </summary>
		public void UpdateBindings() {
			foreach (Transform t in _bindingsParent) {
				var binding = t.GetComponent<BindingSettingsVC>();
				if (binding) {
					binding.Init();
				}
			}
		}

		/// <summary>
		/// The dropdown index is cast straight to a locale, and the locale is stored under its enum
		/// name.
		/// </summary>
		public void OnLanguageChange(Dropdown dropdown) {
			Locale.Current = (Locale.Locales)dropdown.value;
			Client.PersistentData.SetString("Options:Locale", Locale.Current.ToString());
			Localized.FireLocaleChanged();
			TriggerEvent();
		}

		/// <summary>
		/// Volume goes to the mixer's "Sound" parameter after decibel conversion and is kept in
		/// PlayerPrefs, saved at once, instead of PersistentData.
		/// </summary>
		public void OnSoundChange(Slider slider) {
			_mixer.SetFloat("Sound", Client.Music.ToDecibel(slider.value));
			PlayerPrefs.SetFloat("Options:Sound", slider.value);
			PlayerPrefs.Save();
			TriggerEvent();
		}

		public void OnMusicChange(Slider slider) {
			_mixer.SetFloat("Music", Client.Music.ToDecibel(slider.value));
			PlayerPrefs.SetFloat("Options:Music", slider.value);
			PlayerPrefs.Save();
			TriggerEvent();
		}

		/// <summary>
		/// Only updates the label and shows Apply; the screen mode changes only in
		/// OnApplyButtonClick.
		/// </summary>
		public void OnResolutionChange(Slider slider) {
			var resolution = Screen.resolutions[(int)slider.value];
			_resolutionHeight.text = _resolutionWidth.text = resolution.width + "x" + resolution.height + "@" + resolution.refreshRate + "Hz";
			// For example, with maxValue 9 the threshold is 4.5, so values 5 to 9 show the width
			// label.
			_resolutionWidth.gameObject.SetActive(slider.value > slider.maxValue / 2.0f);
			_resolutionHeight.gameObject.SetActive(!_resolutionWidth.gameObject.activeSelf);
			ShowApplyButton();
		}

		public void OnQualityChange() {
			if (_changedWithGamepad) {
				QualitySettings.SetQualityLevel((int)_qualitySlider.value);
				TriggerEvent();
			} else {
				ShowApplyButton();
			}
		}

		/// <summary>
		/// Fullscreen is staged even when changed with a gamepad.
		/// </summary>
		public void OnFullscreenChange() {
			ShowApplyButton();
		}

		public void OnAntiAliasingChange() {
			if (_changedWithGamepad) {
				Client.PersistentData.SetInt("Options:AntiAliasing", _antiAliasingCheckbox.isOn ? 1 : 0);
				TriggerEvent();
			} else {
				ShowApplyButton();
			}
		}

		public void OnInterfaceScaleChange() {
			if (_changedWithGamepad) {
				Client.PersistentData.SetFloat("Options:InterfaceScale", _interfaceScaleSlider.value);
				TriggerEvent();
				// Scrolls so the selected row stays in view, e.g. item 3 of 12 visible rows gives
				// 1 - 3/12 = 0.75 (1 is the top).
				_scrollBar.value = 1 - _settingsItems.IndexOf(item => item.Selected) / (float)_settingsItems.Count(i => !i.HideForConsole && i.gameObject.activeSelf);
			} else {
				ShowApplyButton();
			}
		}

		/// <summary>
		/// Stopping the countdown here means no revert runs for the earlier Apply, and Save is
		/// hidden until Apply is pressed again.
		/// </summary>
		private void ShowApplyButton() {
			_applyButton.gameObject.SetActive(true);
			if (_saveCoroutine != null) {
				StopCoroutine(_saveCoroutine);
				_saveCoroutine = null;
			}
			_saveButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// The snapshot has to be taken before any setting is applied, because it reads the live
		/// state; the stored scale is clamped to 0.5–1.5 as it is saved.
		/// </summary>
		public void OnApplyButtonClick(Button button) {
			_applyButton.gameObject.SetActive(false);
			_originalResolutionW = Screen.width;
			_originalResolutionH = Screen.height;
			_originalFullscreen = Screen.fullScreen;
			_originalAntiAliasing = Client.PersistentData.GetInt("Options:AntiAliasing", 0) == 1;
			_originalScale = Mathf.Clamp(Client.PersistentData.GetFloat("Options:InterfaceScale", 1.0f), .5f, 1.5f);
			_originalQuality = QualitySettings.GetQualityLevel();
			var resolution = Screen.resolutions[(int)_resolutionSlider.value];
			int w = resolution.width;
			int h = resolution.height;
			bool f = _fullscreenCheckbox.isOn;
			Screen.SetResolution(w, h, f);
			QualitySettings.SetQualityLevel((int)_qualitySlider.value);
			Client.PersistentData.SetFloat("Options:InterfaceScale", _interfaceScaleSlider.value);
			Client.PersistentData.SetInt("Options:AntiAliasing", _antiAliasingCheckbox.isOn ? 1 : 0);
			TriggerEvent();
			// Screen mode, quality, scale and anti-aliasing are already in effect; the countdown
			// decides whether they stay.
			_saveCoroutine = StartCoroutine(SaveTimeout());
		}

		/// <summary>
		/// Waits two frames, shows Save, then counts the label from 10 down to 0, one realtime
		/// second per step, so about 11 seconds that a zero timeScale does not stretch. If it is
		/// not stopped first, it restores the snapshot and calls OnEnable so the controls show the
		/// restored values again.
		/// </summary>
		private IEnumerator SaveTimeout() {
			yield return null; // wait so the window has a chance of being scaled
			yield return null;
			_saveButton.gameObject.SetActive(true);
			for (int i = 10; i >= 0; i--) {
				_saveButtonLabel.SetParameters(new object[]{ i });
				yield return new UnityEngine.WaitForSecondsRealtime(1);
			}
			// revert
			Screen.SetResolution(_originalResolutionW, _originalResolutionH, _originalFullscreen);
			QualitySettings.SetQualityLevel(_originalQuality);
			Client.PersistentData.SetFloat("Options:InterfaceScale", _originalScale);
			Client.PersistentData.SetInt("Options:AntiAliasing", _originalAntiAliasing ? 1 : 0);
			TriggerEvent();
			_saveButton.gameObject.SetActive(false);
			OnEnable();
		}

		/// <summary>
		/// Stopping the countdown is what keeps the applied values. Quality is also written to
		/// PlayerPrefs under "Options:Quality" and saved.
		/// </summary>
		public void OnSaveButtonClick() {
			if (_saveCoroutine != null) {
				StopCoroutine(_saveCoroutine);
				_saveCoroutine = null;
			}
			_saveButton.gameObject.SetActive(false);
			Client.PersistentData.SetFloat("Options:InterfaceScale", _interfaceScaleSlider.value);
			int q = (int)_qualitySlider.value;
			PlayerPrefs.SetInt("Options:Quality", q);
			PlayerPrefs.Save();
			TriggerEvent();
		}

		public void OnInvertZoomChange(Toggle toggle) {
			Client.PersistentData.SetInt("Options:InvertZoom", toggle.isOn ? 1 : 0);
			TriggerEvent();
		}

		public void OnGamepadSupportChange(Toggle toggle) {
			Client.PersistentData.SetInt("Options:GamepadSupport", toggle.isOn ? 1 : 0);
			TriggerEvent();
		}

		public void OnStartPausedChange(Toggle toggle) {
			Client.PersistentData.SetInt("Options:StartPaused", toggle.isOn ? 1 : 0);
			TriggerEvent();
		}

		public void OnReturnToSwitchModeChange(Toggle toggle) {
			Client.PersistentData.SetInt("Options:ReturnToSwitchMode", toggle.isOn ? 1 : 0);
			TriggerEvent();
		}

		public void OnCameraMoveChange(Toggle toggle) {
			Client.PersistentData.SetInt("Options:CameraMove", toggle.isOn ? 1 : 0);
			TriggerEvent();
		}

		public void OnScrollSpeedChange(Slider slider) {
			Client.PersistentData.SetFloat("Options:ScrollSpeed", slider.value);
			TriggerEvent();
		}

		/// <summary>
		/// Index 0 or any unknown index gives -1, which is stored and also handed to
		/// Application.targetFrameRate, where -1 is Unity's default rate.
		/// </summary>
		public void OnTargetFpsChange(Dropdown dropdown) {
			int targetFPS = -1;
			switch (dropdown.value) {
			case 1: targetFPS = 24; break;
			case 2: targetFPS = 30; break;
			case 3: targetFPS = 60; break;
			case 4: targetFPS = 120; break;
			case 5: targetFPS = 144; break;
			}
			Client.PersistentData.SetInt("Options:TargetFPS", targetFPS);
			Application.targetFrameRate = targetFPS;
			TriggerEvent();
		}

		/// <summary>
		/// The null check covers the case where no listener is subscribed.
		/// </summary>
		private void TriggerEvent() {
			if (OnSettingsChange != null) {
				OnSettingsChange();
			}
		}

		/// <summary>
		/// Flushes PersistentData to storage, releases suspended hotkeys and tells the owner
		/// through OnClose.
		/// </summary>
		public void OnCLoseButtonClick() {
			Client.PersistentData.Save();
			Hotkey.Suspend = false;
			if (OnClose != null) {
				OnClose();
			}
		}

		/// <summary>
		/// Reset is two-step: this shows the confirm and cancel buttons in place of the reset
		/// button.
		/// </summary>
		public void OnResetProgressButtonClick() {
			_resetProgressButton.SetActive(false);
			_confirmResetButton.SetActive(true);
			_cancelResetButton.SetActive(true);
		}


		/// <summary>
		/// Clears saved progress, engine and tutorial keys, and high scores. The score loops cover
		/// scenarios 1–10 in both the "s" and "dlc1s" series at difficulties 0–9, each with its
		/// plain, "F" and "R" keys: 10 × 10 × 2 × 3 = 600 deletions. It then saves and loads the
		/// MainMenu scene.
		/// </summary>
		public void OnConfirmResetButtonClick() {
			// reset save data
			Client.SavedData.Reset("SavedData.Default");
			// delete other keys
			Client.PersistentData.Delete("EnginePrefab0");
			Client.PersistentData.Delete("EnginePrefab1");
			Client.PersistentData.Delete("EnginePrefab2");
			Client.PersistentData.Delete("EnginePrefab3");
			Client.PersistentData.Delete("EnginePrefab4");
			Client.PersistentData.Delete("EnginePrefab5");
			Client.PersistentData.Delete("Tutorial:AddTrain");
			Client.PersistentData.Delete("Tutorial:BreakTrain");
			Client.PersistentData.Delete("Tutorial:UpgradeTrain");
			Client.PersistentData.Delete("Tutorial:BuildBridge");
			Client.PersistentData.Delete("Tutorial:BuildTunnel");
			Client.PersistentData.Delete("Tutorial:Slope");
			Client.PersistentData.Delete("Tutorial:Electricity");
			Client.PersistentData.Delete("AchievedTrains");
			Client.PersistentData.Delete("Tutorial:ColorTrains0");
			Client.PersistentData.Delete("Tutorial:ColorTrains1");
			Client.PersistentData.Delete("Tutorial:ColorTrains2");
			Client.PersistentData.Delete("Tutorial:ColorTrains3");
			for (int scenarioId = 1; scenarioId <= 10; scenarioId++) {
				for (int difficulty = 0; difficulty < 10; difficulty++) {
					string key = Client.HighScores.GetLevelId("s" + scenarioId, difficulty);
					Client.PersistentData.Delete(key);
					Client.PersistentData.Delete(key + "F");
					Client.PersistentData.Delete(key + "R");
					key = Client.HighScores.GetLevelId("dlc1s" + scenarioId, difficulty);
					Client.PersistentData.Delete(key);
					Client.PersistentData.Delete(key + "F");
					Client.PersistentData.Delete(key + "R");
				}
			}
			Client.PersistentData.Save();
			SceneManager.LoadScene("MainMenu");
		}

		public void OnCancelResetButtonClick() {
			_resetProgressButton.SetActive(true);
			_confirmResetButton.SetActive(false);
			_cancelResetButton.SetActive(false);
		}

		/// <summary>
		/// Holds the item that was selected when up or down was pressed, or -1 before any press. A
		/// move happens on release only if that item is still selected.
		/// </summary>
		int _gamepadDownIndex = -1;

		/// <summary>
		/// Runs only while a gamepad is connected. It selects item 0 if nothing is selected, so
		/// selectedIndex is valid for the calls below.
		/// </summary>
		void Update() {
			if (UI.Gamepad.GamepadInfo.IsAlive) {
				_changedWithGamepad = false;
				Player player = UI.Gamepad.GamepadInfo.Player;
				int selectedIndex = _settingsItems.IndexOf(item => item.Selected);
				if (selectedIndex < 0) { 
					_settingsItems[0].Selected = true;
					selectedIndex = 0;
				}
				if (player.GetButtonDown("SelectDown") || player.GetButtonDown("SelectUp")) {
					_gamepadDownIndex = selectedIndex;
				}
				if (selectedIndex == _gamepadDownIndex) {
					if (player.GetButtonUp("SelectDown")) {
						selectedIndex = SelectNext(selectedIndex, 1);
					}
					if (player.GetButtonUp("SelectUp")) {
						SelectNext(selectedIndex, -1);
					}
				}
				if (player.GetButtonDown("Cancel")) {
					OnCLoseButtonClick();
				}
				// If the confirm action hid the item itself, selection moves on to the next
				// visible item.
				if (player.GetButtonDown("Confirm")) {
					_changedWithGamepad = true;
					_settingsItems[selectedIndex].Toggle();
					if (!_settingsItems[selectedIndex].gameObject.activeSelf) {
						SelectNext(selectedIndex, 1);
					}
				}
				// Left and right repeat while held, stepping the selected control's value each
				// time.
				if (player.GetButtonRepeating("SelectLeft")) {
					_changedWithGamepad = true;
					_settingsItems[selectedIndex].Decrease();
				}
				if (player.GetButtonRepeating("SelectRight")) {
					_changedWithGamepad = true;
					_settingsItems[selectedIndex].Increase();
				}
			}
		}

		/// <summary>
		/// Moves by d with wraparound; adding Length keeps the modulo non-negative (index 0, d -1,
		/// length 8 gives 7). Items that are inactive or marked HideForConsole are skipped.
		/// </summary>
		private int SelectNext(int index, int d) {
			_settingsItems[index].Selected = false;
			do {
				index = (index + d + _settingsItems.Length) % _settingsItems.Length;
			} while (!_settingsItems[index].gameObject.activeSelf || _settingsItems[index].HideForConsole);
			_settingsItems[index].Selected = true;
			return index;
		}

	}

}
