/*
 * Drives the main menu scene. Start prepares the build label, the persistent music object, the
 * menu items, saved data and one-time analytics. The click handlers open sub-menus, load the level
 * selector or quit. OnEnable applies the saved quality, volume, locale and frame-rate options and
 * subscribes SettingsChanged to settings edits; OnDisable removes that subscription.
 * SettingsChanged and Update keep the canvas scale tied to the screen height and the saved
 * interface scale. Start gives every MainMenuItem a back reference to this menu, which the items
 * query before reacting to gamepad input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Hull.Unity.Animation;
using Hull.Unity.Pooling;
using Locales = Locale.Locales;
using UI;
using UI.Gamepad;
using UI.ViewControllers;
using Rewired;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Client;
using Menu.Workshop;

namespace Menu
{
	public class MainManu : MonoBehaviour
	{
		[Serializable]
		public class DlcInfo
		{
			public GameObject Enabled;
			public GameObject Disabled;
			public string Name;
		}

		/// <summary>
		/// Field names must match the keys of the build manifest JSON, because JsonUtility fills
		/// public fields by name; a key that is absent leaves its field null.
		/// </summary>
		private class Manifest
		{
			public string scmCommitId;

			public string scmBranch;

			public string buildNumber;

			public string buildStartTime;

			public string projectId;

			public string bundleId;

			public string unityVersion;

			public string xcodeVersion;

			public string cloudBuildTargetName;
		}

		[SerializeField]
		private UnityEngine.UI.Text _versionLabel;

		[SerializeField]
		private AddonsMenu _addonsMenu;

		[SerializeField]
		private PromoMenu[] _promoMenu;

		[SerializeField]
		private MainMenuItem _addonsMenuItem;

		/// <summary>
		/// Static, so another scene can set it before this menu loads; Start consumes it once and
		/// clears it.
		/// </summary>
		public static bool ShowWorkshop;

		/// <summary>
		/// Static, so it becomes false for the rest of the process after the first Start, and
		/// analytics go out once per run rather than on every return to the menu.
		/// </summary>
		private static bool _appStart = true;

		/// <summary>
		/// Set by OnGameClick and not cleared in this class, so further clicks during the scene
		/// load do not start a second load.
		/// </summary>
		private bool _loadingGame;

		/// <summary>
		/// Last screen height seen by Update; it starts at 0, so the first Update always recomputes
		/// the scale.
		/// </summary>
		private int _storedHeight;

		[SerializeField]
		private GameObject[] _editorButton;

		[SerializeField]
		private GameObject[] _exitButton;

		[SerializeField]
		private GameObject[] _addonsButton;

		[SerializeField]
		private SettingsVC _settingsVCPrefab;

		[SerializeField]
		private RectTransform _settingsParent;

		[SerializeField]
		private UnityEngine.UI.CanvasScaler _scaler;

		[SerializeField]
		private UnityEngine.Audio.AudioMixer _mixer;

		[SerializeField]
		private AudioClip _click;

		[SerializeField]
		private AudioSource _audioSource;

		[SerializeField]
		private Music _musicPrefab;

		[SerializeField]
		private WorkshopMenu _workshop;

		private void Start()
		{
			PrefabsHolder.Check();
			Time.timeScale = 1f;
			try
			{
				// When the manifest resource is missing, the label keeps its scene text; any
				// exception in this block is swallowed.
				UnityEngine.TextAsset textAsset = (UnityEngine.TextAsset)Resources.Load("UnityCloudBuildManifest.json");
				if (textAsset != null)
				{
					Manifest manifest = JsonUtility.FromJson<Manifest>(textAsset.text);
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.Append("Build #");
					stringBuilder.Append(manifest.buildNumber);
					stringBuilder.Append(" (");
					stringBuilder.Append(manifest.cloudBuildTargetName);
					stringBuilder.Append(")\n");
					stringBuilder.Append("Unity ");
					stringBuilder.Append(manifest.unityVersion);
					stringBuilder.Append("\n");
					stringBuilder.Append(manifest.scmCommitId);
					stringBuilder.Append("@");
					stringBuilder.Append(manifest.scmBranch);
					stringBuilder.Append("\nIntegration: ");
					stringBuilder.Append(Pellaren.Vendors.Environment.Id);
					stringBuilder.Append(" User: ");
					stringBuilder.Append(Pellaren.Vendors.Workshop.CurrentUserId);
					stringBuilder.Append(" (click to copy)");
					// The label gets the text up to "(click to copy)"; the operating system line
					// is appended afterwards and goes only to the log.
					_versionLabel.text = stringBuilder.ToString();
					stringBuilder.Append("\n");
					stringBuilder.Append(UnityEngine.SystemInfo.operatingSystem);
					stringBuilder.Append("\n====================================\n");
					Debug.Log("\n====================================\n" + stringBuilder);
				}
				else if (!Pellaren.Vendors.Workshop.Available)
				{
					Debug.Log("\nWorkshop is not available");
				}
			}
			catch
			{
			}
			// Editor buttons stay visible inside the Unity editor even without Workshop support.
			if (!Pellaren.Vendors.Workshop.Available && !Application.isEditor)
			{
				foreach (GameObject button in _editorButton)
				{
					button.SetActive(false);
				}
			}
			Music[] musics = UnityEngine.Object.FindObjectsOfType<Music>();
			// Keeps the first Music found and destroys the rest, so carrying one over from an
			// earlier load does not double the music; when there is none, a new one is created and
			// survives scene loads.
			for (int j = 1; j < musics.Length; j++)
			{
				UnityEngine.Object.Destroy(musics[j].gameObject);
			}
			if (musics.Length == 0)
			{
				UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(_musicPrefab.gameObject));
			}
			MainMenuItem[] menuItems = UnityEngine.Object.FindObjectsOfType<MainMenuItem>();
			foreach (MainMenuItem mainMenuItem in menuItems)
			{
				// Passing null resets each item to its non-highlighted look, and Menu is set here
				// before the item reads it in Update.
				mainMenuItem.OnPointerExit(null);
				mainMenuItem.Menu = this;
			}
			HighScores.Load();
			if (ShowWorkshop)
			{
				_workshop.gameObject.SetActive(true);
				ShowWorkshop = false;
			}
			if (Flag.HasFlag("reset-achievements"))
			{
				Pellaren.Vendors.Environment.ResetAllStats();
			}
			if (_appStart)
			{
				_appStart = false;
				string nameEvent = "platform_data";
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				// Each platform key is "off" unless it matches the environment id; a match gives
				// "on" or "no_ws" depending on Workshop availability. For example, Steam without
				// Workshop gives Steam=no_ws and Standalone=off.
				dictionary.Add("Steam", (Pellaren.Vendors.Environment.Id == "Steam") ? ((!Pellaren.Vendors.Workshop.Available) ? "no_ws" : "on") : "off");
				dictionary.Add("Standalone", (Pellaren.Vendors.Environment.Id == "Standalone") ? ((!Pellaren.Vendors.Workshop.Available) ? "no_ws" : "on") : "off");
				AnalyticsResult analyticsResult = Analytics.CustomEvent(nameEvent, dictionary);
				if (analyticsResult != AnalyticsResult.Ok)
				{
					Debug.LogError("Unable to send analytics: " + analyticsResult);
				}
			}
			bool isAllAchieved;
			bool[] achievedTrains = LevelSelectorGarage.GetAchievedTrains(out isAllAchieved);
			// The list is stored only when every train is achieved, as "1"/"0" flags joined by
			// semicolons; three achieved trains give "1;1;1".
			if (isAllAchieved)
			{
				PersistentData.SetString("AchievedTrains", string.Join(";", (from x in achievedTrains
				select x ? "1" : "0").ToArray()));
			}
			// Each EnginePrefab slot n must hold a value from 10n to 10n+8; any other value resets
			// to 10n, so 29 in slot 2 becomes 20.
			int enginePrefab = PersistentData.GetInt("EnginePrefab0", 0);
			if (enginePrefab < 0 || enginePrefab >= 9)
			{
				PersistentData.SetInt("EnginePrefab0", 0);
			}
			enginePrefab = PersistentData.GetInt("EnginePrefab1", 10);
			if (enginePrefab < 10 || enginePrefab >= 19)
			{
				PersistentData.SetInt("EnginePrefab1", 10);
			}
			enginePrefab = PersistentData.GetInt("EnginePrefab2", 20);
			if (enginePrefab < 20 || enginePrefab >= 29)
			{
				PersistentData.SetInt("EnginePrefab2", 20);
			}
			enginePrefab = PersistentData.GetInt("EnginePrefab3", 30);
			if (enginePrefab < 30 || enginePrefab >= 39)
			{
				PersistentData.SetInt("EnginePrefab3", 30);
			}
			enginePrefab = PersistentData.GetInt("EnginePrefab4", 40);
			if (enginePrefab < 40 || enginePrefab >= 49)
			{
				PersistentData.SetInt("EnginePrefab4", 40);
			}
			enginePrefab = PersistentData.GetInt("EnginePrefab5", 50);
			if (enginePrefab < 50 || enginePrefab >= 59)
			{
				PersistentData.SetInt("EnginePrefab5", 50);
			}
			Hotkey.Suspend = false;
			if (AddonsMenu.WasVisible)
			{
				OnAddonsClick();
			}
			// Shows at most one promo: the loop stops at the first one whose Show(false) returns
			// true.
			foreach (PromoMenu promo in _promoMenu)
			{
				if (promo.Show(false))
				{
					break;
				}
			}
			// This runs after the optional OnAddonsClick, so the badge ends with NewAddonsCount
			// rather than the 0 that call writes.
			_addonsMenuItem.NotifierCount = _addonsMenu.NewAddonsCount;
		}

		public void OnGameClick()
		{
			if (!_loadingGame)
			{
				_audioSource.PlayOneShot(_click);
				_loadingGame = true;
				// Clears the static DLCName so a name set earlier is not carried into the level
				// selector scene.
				LevelSelector.DLCName = string.Empty;
				SceneManager.LoadSceneAsync("LevelSelector");
			}
		}

		public void OnAddonsClick()
		{
			_addonsMenu.Show();
			_addonsMenuItem.NotifierCount = 0;
		}

		public bool AddonsMenuVisible => this._addonsMenu.Visible;

		public void OnSettingsClick()
		{
			_audioSource.PlayOneShot(_click);
			// The panel is taken from the pool and parented without keeping its world position;
			// its OnClose handler returns this same instance to the pool.
			SettingsVC setting = Pool.Instantiate<SettingsVC>(_settingsVCPrefab);
			setting.transform.SetParent(_settingsParent, false);
			setting.OnClose += delegate
			{
				Pool.Destroy<SettingsVC>(setting);
			};
		}

		public void OnEditorClick()
		{
			if (Pellaren.Vendors.Workshop.Available || Application.isEditor)
			{
				_workshop.gameObject.SetActive(true);
			}
		}

		public void OnExitClick()
		{
			_audioSource.PlayOneShot(_click);
			// Persistent data is saved before quitting so the changes from this session are
			// written.
			PersistentData.Save();
			Application.Quit();
		}

		protected void OnEnable()
		{
			SettingsVC.OnSettingsChange += SettingsChanged;
			// Quality defaults to level 1 when never saved and is applied only when it differs
			// from the current level.
			int quality = PlayerPrefs.GetInt("Options:Quality", 1);
			if (quality != QualitySettings.GetQualityLevel())
			{
				QualitySettings.SetQualityLevel(quality);
			}
			SettingsVC.SetDefaultHotkeys();
			// Volumes are stored as linear values that default to 1, and Music.ToDecibel converts
			// them before they reach the mixer parameters.
			_mixer.SetFloat("Sound", Music.ToDecibel(PlayerPrefs.GetFloat("Options:Sound", 1f)));
			_mixer.SetFloat("Music", Music.ToDecibel(PlayerPrefs.GetFloat("Options:Music", 1f)));
			try
			{
				// The saved locale name is parsed into the enum, with GetDefaultLocale as the
				// fallback. A name that cannot be parsed is caught and leaves the current locale
				// unchanged. Listeners are notified only when the locale actually changes.
				Locales locales = (Locales)Enum.Parse(typeof(Locales), PersistentData.GetString("Options:Locale", GetDefaultLocale().ToString()));
				if (Locale.Current != locales)
				{
					Locale.Current = locales;
					Localized.FireLocaleChanged();
				}
			}
			catch
			{
			}
			// Defaults to -1 when never saved, which Unity treats as the platform's default frame
			// rate.
			Application.targetFrameRate = PersistentData.GetInt("Options:TargetFPS", -1);
			SettingsChanged();
		}

		/// <summary>
		/// Returns the first locale whose STEAM_ID entry equals the environment locale id, ignoring
		/// case; if none matches or a lookup throws, it returns English.
		/// </summary>
		public static Locales GetDefaultLocale()
		{
			try
			{
				string localeId = Pellaren.Vendors.Environment.LocaleId;
				foreach (KeyValuePair<Locales, Dictionary<string, string>> item in global::Locale.Translation)
				{
					if (item.Value["STEAM_ID"].Equals(localeId, StringComparison.InvariantCultureIgnoreCase))
					{
						return item.Key;
					}
				}
			}
			catch
			{
			}
			return Locales.English;
		}

		protected void OnDisable()
		{
			// Unsubscribes from the static event so it stops calling this menu once it is
			// disabled.
			SettingsVC.OnSettingsChange -= SettingsChanged;
		}

		private void SettingsChanged()
		{
			// Clamps the interface scale to 0.5–1.5, then multiplies it by screen height over
			// 2880; a saved 2.0 at 1080 pixels gives 1.5 × 1080 / 2880 = 0.5625.
			float scale = Mathf.Clamp(PersistentData.GetFloat("Options:InterfaceScale", 1f), 0.5f, 1.5f);
			_scaler.scaleFactor = scale * Screen.height / 2880f;
		}

		private void Update()
		{
			if (_storedHeight != Screen.height)
			{
				_storedHeight = Screen.height;
				SettingsChanged();
			}
			// Right Alt + B shows the last promo by calling Show(true).
			if (Input.GetKeyDown(KeyCode.B) && Input.GetKey(KeyCode.RightAlt))
			{
				_promoMenu[_promoMenu.Length - 1].Show(true);
			}
		}

		public void OnInfoClick(UnityEngine.UI.Text text)
		{
			// Does nothing when the user id is 0.
			if (Pellaren.Vendors.Workshop.CurrentUserId != 0)
			{
				// A TextEditor with SelectAll and Copy puts the id on the system clipboard.
				TextEditor textEditor = new TextEditor
				{
					text = Pellaren.Vendors.Workshop.CurrentUserId.ToString()
				};
				textEditor.SelectAll();
				textEditor.Copy();
				// Over 0.5 seconds the given text fades from transparent to a half-transparent
				// dark grey.
				StartCoroutine(new Tweener(0.5f, delegate(float p)
				{
					text.color = Color.Lerp(Color.clear, new Color32(50, 50, 50, 128), p);
				}, null, false));
			}
		}
	}
}
