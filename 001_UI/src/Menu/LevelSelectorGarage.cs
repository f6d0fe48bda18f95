/*
 * Runs the garage screen where the player picks one train per epoch. On Start it reads saved star
 * and level totals, builds a static table of which of the 60 train slots are unlocked, and passes
 * each picker row its slice of that table with the star costs. It compares unlocked slots with the
 * "AchievedTrains" list in persistent data and plays a reveal panel for a newly unlocked train. It
 * also moves old achieved lists and stored selections into the current stride-of-ten layout, and
 * turns gamepad input into picker moves. Pickers call back into it to hide each other, fade the
 * backdrop and show train details.
 */
using Client;
using Hull.Unity.Animation;
using UI;
using UnityEngine;
using UnityEngine.Video;
using UI.Gamepad;
using UnityEngine.UI;
using Rewired;
using System.Collections;
using System;
using System.Linq;

namespace Menu
{
    public class LevelSelectorGarage : MonoBehaviour
    {
        /// <summary>
        /// One picker per epoch; Set reads ten slots per picker, so at most six pickers fit the
        /// tables.
        /// </summary>
        [SerializeField] private LevelSelectorGarageTrainPicker[] _pickers;
        [SerializeField] private Text _starsCount;
        [SerializeField] private CanvasGroup _fade;
        [SerializeField] private CanvasGroup _newTrainPanel;
        [SerializeField] private GameObject _videoBackImage;
        [SerializeField] private GameObject _videoImage;
        [SerializeField] private Image _newTrainImage;
        [SerializeField] private Image _newTrainScaledImage;
        [SerializeField] private Text _newTrainStars;
        [SerializeField] private Localized _newTrainName;
        [SerializeField] private VideoPlayer _newTrainVideoBack;
        [SerializeField] private VideoPlayer _newTrainVideoFront;
        [SerializeField] private Sprite[] _newTrainIcons;
        [SerializeField] private GameObject _newTrainText;

        /// <summary>
        /// Level requirement per slot, laid out as 6 epochs of 10 slots (index = epoch * 10 +
        /// variant). Slot 9 of each epoch holds -1, which Set treats as never available.
        /// </summary>
        private static readonly int[] TrainLevels =
        {
        // Base technology
            0,  0, 0, 50, 50, 50, 50, 50, 50, -1,
        // First tech
            2,  2, 2, 50, 50, 50, 50, 50, 50, -1,
        // Second tech
            10, 10, 10, 50, 50, 50, 50, 50, 50, -1,
        // Third tech
            20, 20, 20, 50, 50, 50, 50, 50, 50, -1,
        // Fourth tech
            30, 30, 30, 50, 50, 50, 50, 50, 50, -1,
        // Fifth tech
            40, 40, 40, 50, 50, 50, 50, 50, 50, -1
        };

        /// <summary>
        /// Star requirement per slot in the same layout as TrainLevels. Variant 0 costs 0 stars, so
        /// Set never reports it as a new train.
        /// </summary>
        private static readonly int[] TrainStars =
        {
            // Base technology
            0,   10, 40, 255, 355, 455, 555, 655, 755, -1,
            // First tech
            0,   25, 80, 270, 370, 470, 570, 670, 770, -1,
            // Second tech
            0,   60, 125, 290, 390, 490, 590, 690, 790, -1,
            // Third tech
            0,   105, 185, 310, 410, 510, 610, 710, 810, -1,
            // Fourth tech
            0,   160, 225, 325, 425, 525, 625, 725, 825, -1,
            // Fifth tech
            0,   210, 240, 340, 440, 540, 640, 740, 840, -1
        };
        
        /// <summary>
        /// Static, so it is shared by every instance; Set rebuilds it with epochs * totalVariants
        /// entries each time it runs.
        /// </summary>
        private static bool[] Availability;

        private const int epochs = 6;
        public const int variants = 9;
        /// <summary>
        /// Row stride of the tables: nine real variants plus the sentinel slot.
        /// </summary>
        private const int totalVariants = variants+1;

        private bool _expanded;
        public bool Expanded
        {
            get { return _expanded; }
            // Expanding opens the first picker (index 0); collapsing hides every picker.
            set
            {
                _expanded = value;

                if (_expanded)
                    _pickers[0].OnIconClick();
                else
                    foreach (var picker in _pickers)
                        picker.Hide();
            }
        }

        private void Start()
        {
            // Clears any suspension left by the train info or reveal panels before they are shown
            // again.
            Hotkey.Suspend = false;

            int s, ls;
            int h, lh;
            // The values come out as h, lh, s, ls; h and lh drive the unlock tables, while s and
            // ls only go to the stats below.
            SavedData.Load("SavedData.Default").GetTotalStarsAndLevels(out h, out lh, out s, out ls);

            // A positive "force-stars" flag replaces the star total and sets levels to 50, which
            // meets every level requirement.
            int starsForce = Flag.GetIntFlag("force-stars", 0);
            if (starsForce > 0)
            {
                h = starsForce;
                lh = 50;
            }
            Set(lh, h);

            // Stats are reported only when the values were not forced.
            if (starsForce == 0)
            {
                Server.UserStat.IncreaseTo(Server.UserStat.Stat.StarsPrimary, h);
                Server.UserStat.IncreaseTo(Server.UserStat.Stat.StarsAlt, s);
                Server.UserStat.IncreaseTo(Server.UserStat.Stat.LevelsPrimary, lh);
                Server.UserStat.IncreaseTo(Server.UserStat.Stat.LevelsAlt, ls);
            }
        }

        /// <summary>
        /// A slot unlocks when both totals meet its requirements and neither requirement is -1.
        /// Example: 12 levels and 50 stars unlock base variants 0–2 (level 0, stars 0/10/40) but
        /// not variant 3 (50 levels); in the first tech, variants 0–1 (stars 0/25) unlock but not
        /// variant 2 (80 stars).
        /// </summary>
        private void Set(int totalLevels, int totalStars)
        {
            Availability = new bool[epochs * totalVariants];
            for (int i = 0; i < Availability.Length; i++)
            {
                Availability[i] =
                        totalLevels >= TrainLevels[i] &&
                        totalStars >= TrainStars[i] &&
                        TrainLevels[i] >= 0 &&
                        TrainStars[i] >= 0;
            }

            _starsCount.text = totalStars.ToString();

            bool saveAchieved;
            var achieved = GetAchievedTrains(out saveAchieved);
            // Each picker gets nine flags and the costs of variants 1–8, the persistent key
            // "EnginePrefab" + epoch and its base slot epoch * 10.
            for (int i = 0; i < _pickers.Length; i++)
            {
                _pickers[i].SetAvailability(
                    Availability[i * totalVariants + 0],
                    Availability[i * totalVariants + 1],
                    Availability[i * totalVariants + 2],
                    Availability[i * totalVariants + 3],
                    Availability[i * totalVariants + 4],
                    Availability[i * totalVariants + 5],
                    Availability[i * totalVariants + 6],
                    Availability[i * totalVariants + 7],
                    Availability[i * totalVariants + 8],
                    TrainStars[i * totalVariants + 1],
                    TrainStars[i * totalVariants + 2],
                    TrainStars[i * totalVariants + 3],
                    TrainStars[i * totalVariants + 4],
                    TrainStars[i * totalVariants + 5],
                    TrainStars[i * totalVariants + 6],
                    TrainStars[i * totalVariants + 7],
                    TrainStars[i * totalVariants + 8],
                    "EnginePrefab" + i,
                    i * totalVariants
                    );
            }

            // Every slot that is unlocked, not yet achieved and costs stars is marked achieved.
            // Only the last one found, the highest index, is shown in the reveal panel.
            int newTrain = -1;
            if (Availability != null)
                for (int i = 0; i < Availability.Length; i++)
                    if (Availability[i])
                        if (!achieved[i])
                            if (TrainStars[i] != 0)
                            {
                                achieved[i] = true;
                                newTrain = i;
                            }

            if (newTrain >= 0)
            {
                saveAchieved = true;
                StartCoroutine(ShowNewTrain(newTrain));
            }

            // Writes the list as "1" or "0" per slot joined by ';', the format GetAchievedTrains
            // parses back.
            if (saveAchieved)
                Client.PersistentData.SetString("AchievedTrains", string.Join(";",
                    (from x in achieved select x ? "1" : "0").ToArray()));
        }

        /// <summary>
        /// Parses the ';'-separated list into bools. An empty string splits to one empty item, and
        /// int.Parse throws on it, so a fresh save lands in the catch and gets the default.
        /// </summary>
        public static bool[] GetAchievedTrains(out bool saveAchieved)
        {
            bool[] achieved = null;
            try
            {
                achieved = (from x in Client.PersistentData.GetString("AchievedTrains", string.Empty).Split(';')
                    select int.Parse(x)
                    into x
                    select x != 0).ToArray();
            }
            catch
            {
                // ignored
            }

            // The default has 60 entries, with only the first base train marked achieved.
            if (achieved == null || achieved.Length == 0)
            {
                achieved = new bool[epochs * totalVariants]; 
                achieved[0] = true;
            }

            saveAchieved = false;
            
            // Layout with 4 variants per epoch (24 entries), expanded to a stride of 10. The
            // stored absolute selection for epoch n moves from base 4n to base 10n, for example
            // epoch 2 moves 8 to 20, which is a +12 shift (8 + 20 - 8 = 20 with the default 8
            // gives the new base). The defaults passed here are the old bases.
            if (achieved.Length == epochs * 4)
            {
                // multigenerational save content level refactoring 1
                
                var convertedAchieved = new bool[epochs * totalVariants];
                // Copies each epoch's four old flags into the first four slots of its ten-slot
                // row; the other slots stay false.
                for (int i = 0; i < epochs; i++)
                    for (int j = 0; j < 4; j++)
                        convertedAchieved[i * totalVariants + j] = achieved[i * 4 + j];

                saveAchieved = true;
                achieved = convertedAchieved;
                
                // The stored absolute selections are moved to the new bases; they are rewritten
                // even when no value was stored yet.
                Client.PersistentData.SetInt("EnginePrefab0",  Client.PersistentData.GetInt("EnginePrefab0",  0 +  0)  + 0);
                Client.PersistentData.SetInt("EnginePrefab1",  Client.PersistentData.GetInt("EnginePrefab1",  4) + 10 - 4);
                Client.PersistentData.SetInt("EnginePrefab2",  Client.PersistentData.GetInt("EnginePrefab2",  8) + 20 - 8);
                Client.PersistentData.SetInt("EnginePrefab3",  Client.PersistentData.GetInt("EnginePrefab3",  12) + 30 - 12);
                Client.PersistentData.SetInt("EnginePrefab4",  Client.PersistentData.GetInt("EnginePrefab4",  16) + 40 - 16);
                Client.PersistentData.SetInt("EnginePrefab5",  Client.PersistentData.GetInt("EnginePrefab5",  20) + 50 - 20);
            }

            // Same migration from a layout with 3 variants per epoch (18 entries): old base 3n
            // moves to 10n, so epoch 4 moves 12 to 40.
            if (achieved.Length == epochs * 3)
            {
                // multigenerational save content level refactoring 2
                
                var convertedAchieved = new bool[epochs * totalVariants];
                // Copies each epoch's three old flags into the first three slots of its row.
                for (int i = 0; i < epochs; i++)
                    for (int j = 0; j < 3; j++)
                        convertedAchieved[i * totalVariants + j] = achieved[i * 3 + j];

                saveAchieved = true;
                achieved = convertedAchieved;

                Client.PersistentData.SetInt("EnginePrefab0",  Client.PersistentData.GetInt("EnginePrefab0",  0 +  0)  + 0);
                Client.PersistentData.SetInt("EnginePrefab1",  Client.PersistentData.GetInt("EnginePrefab1",  3) + 10 - 3);
                Client.PersistentData.SetInt("EnginePrefab2",  Client.PersistentData.GetInt("EnginePrefab2",  6) + 20 - 6);
                Client.PersistentData.SetInt("EnginePrefab3",  Client.PersistentData.GetInt("EnginePrefab3",  9) + 30 - 9);
                Client.PersistentData.SetInt("EnginePrefab4",  Client.PersistentData.GetInt("EnginePrefab4",  12) + 40 - 12);
                Client.PersistentData.SetInt("EnginePrefab5",  Client.PersistentData.GetInt("EnginePrefab5",  15) + 50 - 15);

            }

            // By here a converted list already has 60 entries; any list of another length is
            // replaced by an all-false array, so unlike the default it leaves the first base train
            // unmarked.
            if (achieved.Length != 24 && achieved.Length != 18 && achieved.Length != 60)
                achieved = new bool[epochs * totalVariants]; // reset achieved

            return achieved;
        }

        /// <summary>
        /// Shows the static info view for a slot: its star cost, the name key
        /// "Loco{epoch}_{variant}" (both 1-based, so slot 23 gives "Loco3_4") and its icon on the
        /// scaled image, with the video and reveal text hidden.
        /// </summary>
        public void ShowTrainInfo(int trainIndex)
        {
            // Hotkeys stay suspended until OnCloseNewTrainClick.
            Hotkey.Suspend = true;

            _newTrainPanel.gameObject.SetActive(true);
            _newTrainStars.text = TrainStars[trainIndex].ToString();
            int epoch = trainIndex / totalVariants + 1;
            int variant = trainIndex % totalVariants + 1;
            _newTrainName.SetKey($"Loco{epoch}_{variant}");

            if (_newTrainIcons != null)
                _newTrainScaledImage.sprite = _newTrainIcons[trainIndex];

            _newTrainScaledImage.gameObject.SetActive(true);
            _videoBackImage.SetActive(false);
            _newTrainText.SetActive(false);
        }

        /// <summary>
        /// Reveal for a newly unlocked train. It fades the panel in from 0 over 0.5 s, starts both
        /// videos, then waits frame by frame until both report prepared. After that it rewinds them
        /// to 0 and shows the video image.
        /// </summary>
        private IEnumerator ShowNewTrain(int newTrainIndex)
        {
            Hotkey.Suspend = true;

            _newTrainScaledImage.gameObject.SetActive(false);
            _videoBackImage.SetActive(true);
            _newTrainText.SetActive(true);
            _newTrainPanel.alpha = 0;
            _newTrainPanel.gameObject.SetActive(true);
            _newTrainStars.text = TrainStars[newTrainIndex].ToString();
            int epoch = newTrainIndex / totalVariants + 1;
            int variant = newTrainIndex % totalVariants + 1;
            _newTrainName.SetKey($"Loco{epoch}_{variant}");
            if (_newTrainIcons != null)
                _newTrainImage.sprite = _newTrainIcons[newTrainIndex];
            _newTrainVideoBack.Play();
            _newTrainVideoFront.Play();
            StartCoroutine(new Tweener(0.5f, v => _newTrainPanel.alpha = v));
            do
                yield return null;
            while (!_newTrainVideoFront.isPrepared || !_newTrainVideoBack.isPrepared);
            _newTrainVideoBack.time = 0;
            _newTrainVideoFront.time = 0;
            _videoImage.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides every picker except p; HideAll passes null, which matches no picker, so all of
        /// them hide.
        /// </summary>
        public void HideOthers(LevelSelectorGarageTrainPicker p)
        {
            foreach (var picker in _pickers)
                if (picker != p)
                    picker.Hide();
        }

        public void HideAll()
        {
            HideOthers(null);
        }

        /// <summary>
        /// The tween starts from the current alpha, so a fade interrupted midway continues without
        /// jumping. The fade blocks clicks to what lies beneath it while shown.
        /// </summary>
        public void ShowFade()
        {
            var alpha = _fade.alpha;
            _fade.interactable = _fade.blocksRaycasts = true;
            StartCoroutine(new Tweener(1f, f => _fade.alpha = Mathf.Lerp(alpha, 1, f)));
        }

        public void HideFade()
        {
            _fade.interactable = _fade.blocksRaycasts = false;
            // Unlike ShowFade, this always tweens alpha down from 1.
            StartCoroutine(new Tweener(1f, f => _fade.alpha = 1 - f));
        }

        public void OnCloseNewTrainClick()
        {
            Hotkey.Suspend = false;
            _newTrainPanel.gameObject.SetActive(false);
        }

        public GameObject NewTrainPanel
        {
            get { return _newTrainPanel.gameObject; }
        }

        /// <summary>
        /// Gamepad input applies only while expanded. Left and right change the selection of the
        /// first expanded picker within 0..Available-1. Down opens the picker at the previous index
        /// and up the next one, but only if that one has at least one train available.
        /// </summary>
        private void Update()
        {
            if (_expanded)
            {
                Player player = GamepadInfo.Player;

                if (player.GetButtonDown("SelectLeft"))
                    foreach (var picker in _pickers)
                        if (picker.Expanded)
                            if (picker.Selected > 0)
                            {
                                picker.Selected--;
                                break;
                            }

                if (player.GetButtonDown("SelectRight"))
                    foreach (var picker in _pickers)
                        if (picker.Expanded)
                            if (picker.Selected < picker.Available-1)
                            {
                                picker.Selected++;
                                break;
                            }

                if (player.GetButtonDown("SelectDown"))
                    for (int i = 1; i < _pickers.Length; i++)
                        if (_pickers[i].Expanded)
                        {
                            _pickers[i-1].OnIconClick();
                            break;
                        }

                if (player.GetButtonDown("SelectUp"))
                    for (int i = 0; i < _pickers.Length-1; i++)
                        if (_pickers[i].Expanded)
                            if (_pickers[i+1].Available > 0)
                            {
                                _pickers[i+1].OnIconClick();
                                break;
                            }
            }

            // dismiss
            if (_newTrainPanel.gameObject.activeSelf)
            {
                // The panel is closed on the release of Confirm rather than on its press.
                Player player = GamepadInfo.Player;

                if (player.GetButtonUp("Confirm"))
                {
                    OnCloseNewTrainClick();
                }
            }
        }
    }
}
