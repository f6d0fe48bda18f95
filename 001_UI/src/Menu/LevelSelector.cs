/*
 * Builds the level-selection road. It scans per-platform bundle folders for season "info" bundles,
 * keeps those whose DlcName equals the static DLCName, and sorts them by Info.Index. It then
 * places one pooled LevelPanel per level end to end, using each panel's Delta, with an epoch
 * header per season. The total road vector goes into the static SizeDelta, which
 * LevelSelectorCamera uses to turn a normalized position into a world position. ScrollToLevel sets
 * that normalized target, and the scroll wheel, arrow keys, screen edges and gamepad move it every
 * frame. RunLevel saves the last level and loads the chosen level from its season's "levels"
 * bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Client;
using Hull.Unity.Pooling;
using UI;
using UI.ViewControllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Menu
{
    public class LevelSelector : MonoBehaviour
    {
        [SerializeField]
        private LevelPanel _levelPanel;

        [SerializeField]
        private Transform _epochs;

        [SerializeField]
        private EpochItem _epochItemTemplate;

        [SerializeField]
        private Music _musicPrefab;

        [SerializeField]
        private VictoryScreenVC _victoryScreenVC;

        [SerializeField]
        private LevelSelectorGarage _levelSelectorGarage;

        /// <summary>
        /// These pieces are placed after the last level, each one a further Delta along the road.
        /// </summary>
        [SerializeField]
        private Transform[] _endRoadPanel;

        [SerializeField]
        private LevelSelectorGarage _garage;

        [SerializeField]
        private GameObject _backGamepadButton;

        [SerializeField]
        private GameObject _altStarsPanel;

        [SerializeField]
        private Text _altStarsValue;

        /// <summary>
        /// Static and found in Start, so ScrollToLevel and Update depend on Start having run.
        /// </summary>
        private static LevelSelectorCamera _camera;

        /// <summary>
        /// Filled only once per instance. Later Start runs reuse the sorted season list.
        /// </summary>
        private IEnumerable<SeaonBundle> _seasons;

        private int _levelsCount;

        private struct SeaonBundle
        {
            public string BundleName;
            public SeasonBundleInfo Info;
        }

        public int MinShownLevel
        {
            get;
            private set;
        }

        /// <summary>
        /// Platforms other than Windows, OSX and Linux leave osName empty, so the path is the
        /// AssetBundles folder itself.
        /// </summary>
        public static String BundleRoot
        {
            get
            {
                String osName = "";
                switch (Application.platform)
                {
                    case RuntimePlatform.WindowsPlayer:
                    case RuntimePlatform.WindowsEditor:
                        osName = "Windows";
                        break;
                    case RuntimePlatform.OSXEditor:
                    case RuntimePlatform.OSXPlayer:
                        osName = "OSX";
                        break;
                    case RuntimePlatform.LinuxPlayer:
                    case RuntimePlatform.LinuxEditor:
                        osName = "Linux";
                        break;
                }
                return Path.Combine(Path.Combine(Application.streamingAssetsPath, "AssetBundles"), osName);
            }
        }

        /// <summary>
        /// The key ends with DLCName, so each DLC remembers its own last level. The value is the
        /// 0-based global index, and Start reads it back as lastLevel. The preference is saved
        /// before the coroutine starts.
        /// </summary>
        public void RunLevel(String bundleName, int index, int levelNumber, String levelName, String author, Func<IEnumerator, Coroutine> startCoroutine)
        {
            PlayerPrefs.SetInt("gLastLevel" + DLCName, levelNumber);
            PlayerPrefs.Save();

            startCoroutine(RunLevelImpl(bundleName, index, levelName, author));
        }

        /// <summary>
        /// Takes the first asset in the season's "levels" bundle and picks the TextAsset at index.
        /// The description key is "{bundle}_{index}_desc", so bundle "s1" with index 2 uses
        /// "s1_2_desc", and a missing key leaves info null. Unload(false) keeps the loaded level
        /// asset usable after the bundle is released. The "ugc" prefix check here is
        /// case-sensitive.
        /// </summary>
        private static IEnumerator RunLevelImpl(String bundleName, int index, String levelName, String author)
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(Path.Combine(BundleRoot, bundleName), "levels"));
            string[] names = bundle.GetAllAssetNames();

            SeaonBundleLevels levels = ((GameObject)bundle.LoadAsset(names[0])).GetComponent<SeaonBundleLevels>();

            TextAsset level = levels.Levels[index];

            string info;
            Locale.Translation[Locale.Current].TryGetValue(String.Format("{0}_{1}_desc", bundleName, index), out info);

            yield return null;

            bundle.Unload(false);
            Client.LevelLoader.LoadGame(new GameRunParameters
            {
                Level = level,
                Bundle = bundleName,
                LevelIndex = index,
                Name = levelName,
                Info = info,
                Author = author,
                SuppressStars = bundleName.StartsWith("ugc"),
            });
        }

        /// <summary>
        /// Unload(true) frees every bundle and its loaded objects from the previous scene. The
        /// first Music found is kept and extras are destroyed; if there is none, a new one is
        /// created that survives scene loads.
        /// </summary>
        private IEnumerator Start()
        {
            AssetBundle.UnloadAllAssetBundles(true);
            var m = FindObjectsOfType<Music>();
            for (int i = 1; i < m.Length; i++)
            {
                Destroy(m[i].gameObject);
            }

            if (m.Length == 0)
            {
                DontDestroyOnLoad(Instantiate(_musicPrefab.gameObject));
            }

            _camera = FindObjectOfType<LevelSelectorCamera>();


            int unlockedStars = 0;
            int levels = 0;

            Time.timeScale = 1;

            // Info bundles stay loaded while the panels read their SeasonBundleInfo, and are
            // released one per frame at the end. Bundles for other DLCs are collected here too.
            var bundles = new List<AssetBundle>();

            var data = SavedData.Load("SavedData.Default");

            if (_seasons == null)
            {
                var seasons = new List<SeaonBundle>();

                // Every subfolder that holds an "info" file counts as a season, and the folder
                // name becomes its BundleName.
                string[] availableBundles = Directory.GetDirectories(BundleRoot);
                foreach (string availableBundle in availableBundles)
                {
                    string path = Path.Combine(availableBundle, "info");
                    if (File.Exists(path))
                    {
                        AssetBundle bundle = AssetBundle.LoadFromFile(path);
                        SeasonBundleInfo info = ((GameObject)bundle.LoadAsset(bundle.GetAllAssetNames()[0])).GetComponent<SeasonBundleInfo>();
                        if (info.DlcName == DLCName)
                        {
                            seasons.Add(new SeaonBundle { Info = info, BundleName = Path.GetFileName(availableBundle) });
                        }

                        bundles.Add(bundle);
                    }
                }
                seasons.Sort((a, b) => a.Info.Index.CompareTo(b.Info.Index));

                _seasons = seasons;
            }

            var position = Vector3.zero;
            // SizeDelta is static and summed below, so it must restart from zero on each build.
            SizeDelta = Vector3.zero;

            int levelNumber = 1;
            // Levels numbered at or below this flag are opened whatever the save data says. The
            // default 0 opens none.
            int openedTo = Flag.GetIntFlag("open-level", 0);
            Vector3 v3 = Vector3.zero;
            LevelPanel prev = null;
            int lastLevel = PlayerPrefs.GetInt("gLastLevel" + DLCName, 0);
            var panels = new List<LevelPanel>();

            foreach (SeaonBundle info in _seasons)
            {
                SeasonBundleInfo b = info.Info;

                // A header is made only for seasons with levels. SetAsFirstSibling puts later
                // seasons first in _epochs, and StartIndex is the 0-based global index of the
                // season's first level.
                if (b.Levels.Length > 0)
                {
                    var epochItem = Instantiate(_epochItemTemplate.gameObject).GetComponent<EpochItem>();

                    epochItem.Color = b.UIColor;
                    epochItem.Icon = b.Icon;
                    epochItem.Label = b.Name;
                    epochItem.StartIndex = levelNumber - 1;
                    epochItem.gameObject.SetActive(true);
                    epochItem.transform.SetParent(_epochs, false);
                    epochItem.transform.SetAsFirstSibling();
                }

                for (int index = 0; index < b.Levels.Length; index++)
                {
                    SeasonBundleItem levelItem = b.Levels[index];

                    LevelPanel panel = Pool.Instantiate(_levelPanel);

                    panel.SelectorColor = b.Color;
                    panel.Icon = Pool.Instantiate(levelItem.IconPrefab).transform;
                    panel.LevelIndex = index;
                    panel.SeasonBundle = info.BundleName;
                    panel.VictoryScreenVC = _victoryScreenVC;
                    panel.NewTrainScreen = _levelSelectorGarage.NewTrainPanel;
                    panel.Author = levelItem.Author;
                    int value = data.GetTotalStarsCount(info.BundleName, index);
                    // Only positive counts add to unlockedStars, while levels counts every value
                    // of 0 or more.
                    if (value > 0)
                    {
                        unlockedStars += value;
                    }
                    // Must come before StarsCount, whose setter chooses prefabs from
                    // AlternativeStars.
                    panel.AlternativeStars = SavedData.IsAlternativeStarBundle(info.BundleName);
                    panel.StarsCount = value;
                    bool avaiable = data.IsAvailable(info.BundleName, index);
                    // Availability or the open-level flag makes a panel clickable. The replay
                    // arrow and top panel depend on availability alone.
                    panel.Active = avaiable || levelNumber <= openedTo;
                    panel.LevelPassed = avaiable;
                    if (value >= 0)
                        levels++;

                    panel.transform.position = position;

                    panel.Caption = levelItem.LevelName;
                    panel.LevelNumber = levelNumber;
                    levelNumber++;

                    panel.LevelSelector = this;

                    panel.Garage = _garage;
                    // Only active panels join the Prev/Next chain, so gamepad navigation skips
                    // inactive ones. If 3 is inactive while 2 and 4 are active, 2.NextPanel is 4.
                    if (panel.Active)
                    {
                        panel.PrevPanel = prev;
                        if (prev != null)
                            prev.NextPanel = panel;
                        prev = panel;
                    }

                    // Each panel is placed at the running position, which then advances by that
                    // panel's Delta. v3 keeps the last Delta for the end pieces.
                    v3 = panel.Delta;
                    SizeDelta += v3;
                    position += v3;
                    ++_levelsCount;

                    panels.Add(panel);
                }
            }

            // Selects the level after the last one played if it exists and is active, then the
            // last one played, then the first panel. With lastLevel 4 it tries panels[5], then
            // panels[4], then panels[0].
            if (panels.Count > lastLevel + 1 && panels[lastLevel + 1].Active)
            {
                panels[lastLevel + 1].Selected = true;
            }
            else if (panels.Count > lastLevel && panels[lastLevel].Active)
                panels[lastLevel].Selected = true;
            else
                panels[0].Selected = true;

            // The end pieces continue with the last panel's Delta, and SizeDelta grows by one more
            // Delta.
            foreach (var endPanel in _endRoadPanel)
            {
                endPanel.position = position;
                position += v3;
            }
            SizeDelta += v3;


            // The DLCName check ignores case. For these DLCs the totals come from the save data,
            // overwriting unlockedStars and levels, and the alternative star count is shown.
            if (DLCName.StartsWith("ugc", StringComparison.InvariantCultureIgnoreCase))
            {
                _altStarsPanel.SetActive(true);
                data.GetTotalStarsAndLevels(out unlockedStars, out levels, out int altStars, out int normalStars);
                _altStarsValue.text = altStars.ToString(CultureInfo.InvariantCulture);
            }

            // Calling LateUpdate right away moves the camera one step toward the saved level
            // before the first yield.
            ScrollToLevel(lastLevel);

            LateUpdate();

            yield return null;

            // Unload(false) releases bundles from last to first, one per frame, and leaves the
            // SeasonBundleInfo objects already loaded in place.
            while (bundles.Count > 0)
            {
                AssetBundle bundle = bundles[bundles.Count - 1];
                bundles.RemoveAt(bundles.Count - 1);
                bundle.Unload(false);

                yield return null;
            }

            // Hotkeys stay suspended until every bundle has been released, which keeps gamepad
            // input in the panels and in Update switched off until then.
            UI.Hotkey.Suspend = false;
        }

        /// <summary>
        /// The whole road as one world-space vector. It is summed in Start and read by
        /// LevelSelectorCamera.
        /// </summary>
        public static Vector3 SizeDelta;

        public void OnBackButtonClick()
        {
            SceneManager.LoadScene("MainMenu");
        }

        /// <summary>
        /// Chooses which seasons are listed and suffixes the PlayerPrefs key for the last level.
        /// </summary>
        public static string DLCName = "";

        /// <summary>
        /// Turns a panel index into the camera's normalized target: with 20 levels, index 5 gives
        /// 0.25. The float cast stops integer division from rounding to 0.
        /// </summary>
        public void ScrollToLevel(int index)
        {
            _camera.TargetPosition = (float)index / _levelsCount;
        }

        private void Update()
        {
            // Turns the normalized target back into a level count: 0.25 with 20 levels gives
            // round(5.25), which is 5.
            MinShownLevel = Mathf.RoundToInt(_camera.TargetPosition * (_levelsCount + 1));

            if (_victoryScreenVC.gameObject.activeSelf == false)
            {
                float axis = Input.GetAxis("Mouse ScrollWheel");
                _camera.OnScroll(axis);
            }

            _backGamepadButton.SetActive(!_levelSelectorGarage.Expanded);

            if (UI.Hotkey.Suspend == false)
            {
                var player = UI.Gamepad.GamepadInfo.Player;

                // Cancel collapses the garage when it is expanded and otherwise returns to the
                // main menu.
                if (player.GetButtonDown("Cancel"))
                {
                    if (_levelSelectorGarage.Expanded)
                        _garage.Expanded = false;
                    else
                        OnBackButtonClick();
                }

                if (player.GetButtonDown("MenuSettings"))
                {
                    _garage.Expanded = !_garage.Expanded;
                }
            }
        }

        /// <summary>
        /// Arrow keys or W/S add ±1. The mouse within Screen.width/200 pixels of the bottom or top
        /// edge adds -0.5 or +0.5, which is 9.6 pixels at 1920 wide. OnScroll is called every
        /// frame, even with 0, because that call is what steps the camera's smoothing toward its
        /// target.
        /// </summary>
        public void LateUpdate()
        {
            float axis = 0;

            if (InputManager.GetKey("Up", KeyCode.UpArrow, KeyCode.W))
            {
                ++axis;
            }

            if (InputManager.GetKey("Down", KeyCode.DownArrow, KeyCode.S))
            {
                --axis;
            }

            float mousePosition = Input.mousePosition.y;
            int screenHeight = Screen.height;
            float ed = Screen.width / 200f;
            if (mousePosition >= 0 && mousePosition <= ed)
            {
                axis -= .5f;
            }
            else if (mousePosition >= screenHeight - ed && mousePosition <= screenHeight)
            {
                axis += .5f;
            }

            if (_victoryScreenVC.gameObject.activeSelf == false)
            {
                _camera.OnScroll(axis);
            }
        }
    }
}
