/*
 * Drives a workshop browser that lists user-made levels from the vendor's workshop service,
 * filters, sorts, searches and pages them, and shows details for the picked level. Every UI
 * handler changes the static view parameters and calls ShowList, which either starts a reload
 * (results come back through the OnFinish and OnProgress events) or goes straight to ShowLevels.
 * ShowLevels runs the full filter, order, hide and search chain, then rebuilds the pooled list
 * items for the current page. Clicking an item sets the current item, which Update then polls each
 * frame to switch the subscribe, downloading and play button groups. The view parameters, scroll
 * position and author-name cache are static, so they carry over when the menu is reopened.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client;
using Hull.Unity.Extensions;
using Hull.Unity.Pooling;
using UI;
using UI.ViewControllers;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Pellaren;
using Pellaren.Workshop;
using Pellaren.Workshop.Steam;

namespace Menu.Workshop
{
    /// <summary>
    /// The UI event handlers are public so that inspector-wired buttons, dropdowns and toggles can
    /// call them.
    /// </summary>
    public class WorkshopMenu : MonoBehaviour
    {
        [SerializeField] private Button _allLevelsButton;
        [SerializeField] private Button _featuredLevelsButton;
        [SerializeField] private Button _myLevelsButton;
        [SerializeField] private Button _subscribedLevelsButton;
        [SerializeField] private GameObject _filterPanel;
        [SerializeField] private Dropdown _orderDropdown;
        [SerializeField] private InputField _searchField;
        [SerializeField] private Toggle _hidePlayed;
        [SerializeField] private Localized _hiddenLevels;

        [SerializeField] private Transform _levelList;
        [SerializeField] private WorkshopListItem _levelItemTemplate;

        [SerializeField] private Button _firstPageButton;
        [SerializeField] private Button _prevPageButton;
        [SerializeField] private InputField _currentPageField;
        [SerializeField] private Button _nextPageButton;
        [SerializeField] private Button _lastPageButton;
        [SerializeField] private Localized _levelListInfo;
        [SerializeField] private Scrollbar _scrollbar;

        [SerializeField] private GameObject _levelInfoPanel;
        [SerializeField] private RawImage _preview;
        [SerializeField] private Text _mapName;
        /// <summary>
        /// Update keeps exactly one of the three button groups active: the downloading group, the
        /// subscribed group or the unsubscribed group.
        /// </summary>
        [SerializeField] private GameObject[] _unsubscribedButtons;
        [SerializeField] private GameObject[] _subscribedButtons;
        [SerializeField] private GameObject[] _downloadingButtons;
        [SerializeField] private Text _author;
        [SerializeField] private Text _description;
        [SerializeField] private Text _advancedDescription;
        [SerializeField] private Transform _starsContainer;
        [SerializeField] private Transform _scoreStarsContainer;
        [SerializeField] private Text _scoreValue;
        [SerializeField] private Button _voteUp;
        [SerializeField] private Button _voteDown;

        [SerializeField] private GameObject _loader;

        [SerializeField] private GameObject _worldChartsButton;
        [SerializeField] private UI.ViewControllers.VictoryScreenVC _victoryScreenVC;

        /// <summary>
        /// Page size: ShowLevels shows at most this many items per page, and the page count and
        /// range label are derived from it.
        /// </summary>
        private const int ResultsCount = 50;

        private enum ContentFilter
        {
            All,
            Featured,
            Subscribed,
            CreatedByUser,
        }

        /// <summary>
        /// The declaration order must match the dropdown options built in Awake, because
        /// OnOrderChange casts the selected index straight to this enum.
        /// </summary>
        private enum ContentOrder
        {
            PopularFirst,
            NewFirst,
            RecentlyPlayed,
            ByAuthor,
        }

        /// <summary>
        /// Null until the first list item is clicked; Update and the subscribe, vote and play
        /// handlers act on it.
        /// </summary>
        private IWorkshopObject _currentWorkshopItem;
        /// <summary>
        /// Last page number computed by the most recent ShowLevels run; it is 0 when no level
        /// matched.
        /// </summary>
        private int _lastPage;

        /// <summary>
        /// Static so that the tab, order, search and page survive disabling and re-enabling the
        /// menu. It starts on page 1.
        /// </summary>
        private static ViewParameters _viewParameters = ViewParameters.New();
        /// <summary>
        /// Scroll position restored after each list rebuild. A y of 1 puts the scrollbar at the
        /// top, which is where ShowList(true) resets it.
        /// </summary>
        private static Vector2 _lastScroll = Vector2.up;
        /// <summary>
        /// Maps an author id to a display name. WorkshopLevelsLoaded fills it, and the search
        /// filter reads it to match author names.
        /// </summary>
        private static Dictionary<ulong, string> _authorNamesCache = new Dictionary<ulong, string>();

        public void OnLevelEditorClick()
        {
            LevelLoader.LoadGame(new GameRunParameters { IsEditor = true });
        }

        public void OnCloseClick()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// A button that matches none of the four tabs leaves the filter unchanged, but the list is
        /// still refreshed.
        /// </summary>
        public void OnTabButtonClick(Button button)
        {
            if (button == _allLevelsButton)
            {
                _viewParameters = _viewParameters.SetContentFilter(ContentFilter.All);
            }
            else if (button == _myLevelsButton)
            {
                _viewParameters = _viewParameters.SetContentFilter(ContentFilter.CreatedByUser);
            }
            else if (button == _featuredLevelsButton)
            {
                _viewParameters = _viewParameters.SetContentFilter(ContentFilter.Featured);
            }
            else if (button == _subscribedLevelsButton)
            {
                _viewParameters = _viewParameters.SetContentFilter(ContentFilter.Subscribed);
            }
            ShowList(true);
        }

        public void OnOrderChange()
        {
            // Works only because the dropdown option indices line up with ContentOrder, for
            // example index 3 maps to ByAuthor.
            _viewParameters = _viewParameters.SetContentOrder((ContentOrder)_orderDropdown.value);
            ShowList(true);
        }

        /// <summary>
        /// OnGUI can run several times per frame, and GetKey stays true while Enter is held. The
        /// inequality checks below stop the list from being rebuilt again for the same query or
        /// page.
        /// </summary>
        private void OnGUI()
        {
            if (_searchField.isFocused)
            {
                if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
                {
                    if (_viewParameters.SearchQuery != _searchField.text)
                    {
                        _viewParameters = _viewParameters.SetSearchQuery(_searchField.text);
                        ShowList(true);
                    }
                }
            }
            if (_currentPageField.isFocused)
            {
                if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
                {
                    int page;
                    // Text that does not parse is ignored. Any other number is taken as the page,
                    // with no range check here.
                    if (int.TryParse(_currentPageField.text, out page) && _viewParameters.Page != page)
                    {
                        _viewParameters = _viewParameters.SetPage(page);
                        ShowList(true);
                    }
                }
            }
        }

        public void OnSearchButtonClick()
        {
            _viewParameters = _viewParameters.SetSearchQuery(_searchField.text);
            ShowList(true);
        }

        public void OnHideLevelsChange()
        {
            // Saved under the same key that Awake reads, so the choice persists between sessions.
            PlayerPrefs.SetInt("Workshop:hide-played", _hidePlayed.isOn ? 1 : 0);
            _viewParameters = _viewParameters.SetHidePlayedLevels(_hidePlayed.isOn);
            ShowList(true);
        }

        /// <summary>
        /// Also used as the refresh step after subscribe or unsubscribe completes, so it must be
        /// fine to call again for the item already shown.
        /// </summary>
        public void OnListItemClick(IWorkshopObject workshopLevel)
        {
            // Only the item whose level equals the clicked one stays marked as selected.
            foreach (var item in GetComponentsInChildren<WorkshopListItem>())
            {
                item.Selected = item.WorkshopLevel == workshopLevel;
            }

            _levelInfoPanel.gameObject.SetActive(true);
            // The texture and author name arrive through callbacks, so they may fill in after the
            // rest of the panel.
            workshopLevel.Preview.GetTexture(texture =>
            {
                _preview.texture = texture;
            });
            _description.text = workshopLevel.Description;
            workshopLevel.Author.GetName(author =>
            {
                _author.text = author;
            });

            _mapName.text = workshopLevel.Title;
            // Rating is scaled to stars and rounded, for example 0.73 * 5 = 3.65, which gives 4
            // stars.
            WorkshopListItem.FillStars(_starsContainer, Mathf.RoundToInt(workshopLevel.Rating * 5), false);

            _voteUp.interactable = _voteDown.interactable = true;
            // The vote buttons are enabled first, then ApplyVote disables whichever one matches
            // the vote the user already cast.
            workshopLevel.UserVote.GetVote(ApplyVote);

            if (workshopLevel.UserScore.TotalStars != 0)
            {
                WorkshopListItem.FillStars(_scoreStarsContainer, workshopLevel.UserScore.TotalStars, false);
                // A time is shown only for a full 5-star score; fewer stars leave the value blank.
                _scoreValue.text = workshopLevel.UserScore.TotalStars == 5 ? UI.ViewControllers.InterfaceVC.FormatTime(workshopLevel.UserScore.Result.Time) : "";
            }
            else
            {
                WorkshopListItem.FillStars(_scoreStarsContainer, 0, true);
                _scoreValue.text = "";
            }

            var histo = Client.HighScores.GetHistogram(workshopLevel.Id.ToString());
            // The world charts button is shown only when a histogram exists for this level's id.
            _worldChartsButton.SetActive(histo != null);

            // Set before UpdateAdvancedDescription runs, and read later by Update and the action
            // handlers.
            _currentWorkshopItem = workshopLevel;
            UpdateAdvancedDescription(workshopLevel);
        }

        /// <summary>
        /// Fills the extra panel text from the level's own data file. The text is empty while the
        /// level is not installed, and Update treats an empty text as not yet filled.
        /// </summary>
        private void UpdateAdvancedDescription(IWorkshopObject workshopLevel)
        {
            if (!workshopLevel.Installed)
            {
                _advancedDescription.text = "";
                return;
            }

            var data = Path.Combine(workshopLevel.DataPath, "tv2level.bytes");
            if (File.Exists(data))
            {
                using (var stream = new MemoryStream(new WWW("file://" + data).bytes, false))
                {
                    var model = ModelSerializer.Deserialize(stream);
                    var time = model.GeneralModel.Time1Star.V;
                    var time2 = model.GeneralModel.Time2Stars.V;
                    var time3 = model.GeneralModel.Time3Stars.V;

                    // Builds four lines: the star time limits, challenge A, challenge B, and a
                    // single space. The space keeps the text non-empty once it has been filled, so
                    // Update does not reload it every frame.
                    _advancedDescription.text = string.Join("\n",
                        new string[]
                        {
                            string.Format(
                                Locale.MissionTime,
                                InterfaceVC.FormatTime(time),
                                InterfaceVC.FormatTime(time2),
                                InterfaceVC.FormatTime(time3)),
                            Localized.Localize(model.GeneralModel.ChallengeA.Type.V.ToString(),
                                InterfaceVC.MoneyChallenges.Contains(model.GeneralModel.ChallengeA.Type.V)
                                    ? MoneyUtils.FormatCurrency(model.GeneralModel.ChallengeA.Argument.V, false)
                                    : model.GeneralModel.ChallengeA.Argument.V.ToString(), 0),
                            Localized.Localize(model.GeneralModel.ChallengeB.Type.V.ToString(),
                                InterfaceVC.MoneyChallenges.Contains(model.GeneralModel.ChallengeB.Type.V)
                                    ? MoneyUtils.FormatCurrency(model.GeneralModel.ChallengeB.Argument.V, false)
                                    : model.GeneralModel.ChallengeB.Argument.V.ToString(), 0),
                            " "
                        });
                }
            }
        }

        /// <summary>
        /// Value type with copy-and-return setters. Each setter changes a copy and returns it, so
        /// callers must assign the result back to _viewParameters.
        /// </summary>
        private struct ViewParameters
        {
            public ContentOrder ContentOrder;
            public int Page;
            public string SearchQuery;
            public ContentFilter ContentFilter;
            public bool HidePlayed;

            public static ViewParameters New()
            {
                // A default struct would have Page 0, so New starts paging at 1.
                return new ViewParameters { Page = 1 };
            }

            public ViewParameters SetSearchQuery(string query)
            {
                var v = this;
                // A new search starts from the first page; the order and filter setters do the
                // same.
                v.Page = 1;
                v.SearchQuery = query;
                return v;
            }

            public ViewParameters SetContentOrder(ContentOrder contentOrder)
            {
                var v = this;
                v.ContentOrder = contentOrder;
                v.Page = 1;
                return v;
            }

            public ViewParameters SetContentFilter(ContentFilter cf)
            {
                var v = this;
                v.ContentFilter = cf;
                v.Page = 1;
                // The My Levels and Subscribed tabs drop any search text, which through
                // SetSearchQuery also sets the page to 1 again.
                if (cf == ContentFilter.CreatedByUser || cf == ContentFilter.Subscribed)
                {
                    v = v.SetSearchQuery("");
                }
                return v;
            }

            /// <summary>
            /// Unlike the other setters, this does not clamp or reset the value; it stores the page
            /// as given.
            /// </summary>
            public ViewParameters SetPage(int page)
            {
                var v = this;
                v.Page = page;
                return v;
            }

            public ViewParameters SetHidePlayedLevels(bool hidePlayedIsOn)
            {
                var v = this;
                v.HidePlayed = hidePlayedIsOn;
                return v;
            }
        }

        /// <summary>
        /// Pairs a workshop object with a sort key, so the key can be filled or computed before
        /// ordering.
        /// </summary>
        private class ObjectWithValue<T>
        {
            public IWorkshopObject Object;
            public T Value;
        }

        public void OnFirstClick()
        {
            _viewParameters = _viewParameters.SetPage(1);
            ShowList(true);
        }

        public void OnPrevClick()
        {
            // There is no lower bound here; the Previous button is disabled on page 1 by
            // ShowLevels.
            _viewParameters = _viewParameters.SetPage(_viewParameters.Page - 1);
            ShowList(true);
        }

        public void OnNextClick()
        {
            _viewParameters = _viewParameters.SetPage(_viewParameters.Page + 1);
            ShowList(true);
        }

        public void OnLastClick()
        {
            // Uses the page count from the last ShowLevels run.
            _viewParameters = _viewParameters.SetPage(_lastPage);
            ShowList(true);
        }

        public void OnSubscribeClick()
        {
            _loader.SetActive(true);
            // Runs whether or not the call failed: it hides the loader and redraws the details
            // panel so the subscription state is read again.
            _currentWorkshopItem.Subscribe(error => {
                if (error != null)
                {
                    Debug.LogError(error);
                }
                _loader.SetActive(false);
                OnListItemClick(_currentWorkshopItem);
            });
        }

        public void OnUnsubscribeClick()
        {
            _loader.SetActive(true);
            _currentWorkshopItem.Unsubscribe(error => {
                if (error != null)
                {
                    Debug.LogError(error);
                }
                _loader.SetActive(false);
                OnListItemClick(_currentWorkshopItem);
            });
        }

        public void OnPlayClick()
        {
            // Runs the shared static loader coroutine on this component.
            StartCoroutine(LoadLevel(_currentWorkshopItem, _loader));
        }

        public void OnUpvoteClick()
        {
            // The clicked button is disabled right away; ApplyVote then sets both buttons from the
            // vote the callback returns.
            _voteUp.interactable = false;
            _currentWorkshopItem.UserVote.SetVote(Vote.Positive, ApplyVote);
        }

        public void OnDownvoteClick()
        {
            _voteDown.interactable = false;
            _currentWorkshopItem.UserVote.SetVote(Vote.Negative, ApplyVote);
        }

        public void OnWorldChartsClick()
        {
            var histo = Client.HighScores.GetHistogram(_currentWorkshopItem.Id.ToString());
            var result = _currentWorkshopItem.UserScore.Result;

            // Fresh run parameters are assigned before the victory screen opens in Ratings mode
            // with this level's histogram and the user's result.
            LevelLoader.CurrentParameters = new GameRunParameters();
            _victoryScreenVC.Show(UI.ViewControllers.VictoryScreenVC.Mode.Ratings, _mapName.text, 3,
                Shared.Model.ChallengeType.BlowUpXTrains, 0, 0, true, Shared.Model.ChallengeType.BlowUpXTrains, 0, 0, true, 0, 0, 0, histo, result, result, 0, null, null);
            _victoryScreenVC.enabled = true;
            _victoryScreenVC.gameObject.SetActive(true);
        }

        /// <summary>
        /// The button for the current vote is disabled and the other stays enabled; with no vote on
        /// record, both are enabled.
        /// </summary>
        private void ApplyVote(Vote vote)
        {
            _voteUp.interactable = vote != Vote.Positive;
            _voteDown.interactable = vote != Vote.Negative;
        }

        public void OnCommentClick()
        {
            _currentWorkshopItem.ShowObjectPage();
        }

        private void Awake()
        {
            // The option order must follow ContentOrder: popular, new, play time, author.
            _orderDropdown.options = new System.Collections.Generic.List<Dropdown.OptionData>
            {
                new Dropdown.OptionData { text = Locale.PopularFirst },
                new Dropdown.OptionData { text = Locale.NewFirst },
                new Dropdown.OptionData { text = Locale.SortByPlayTime },
                new Dropdown.OptionData { text = Locale.SortByAuthor }
            };
            _viewParameters = _viewParameters.SetHidePlayedLevels(PlayerPrefs.GetInt("Workshop:hide-played", 0) != 0);
            // Sets the toggle without firing its change event, so OnHideLevelsChange does not run
            // and write the preference back.
            _hidePlayed.SetIsOnWithoutNotify(_viewParameters.HidePlayed);
        }

        private void OnEnable()
        {
            // Events are hooked only when the workshop is available. Removing a handler that was
            // never added is allowed in C#, so OnDisable removes them every time.
            if (Vendors.Workshop.Available)
            {
                // false keeps the saved scroll position, so reopening the menu returns to where
                // the user left off.
                ShowList(false);

                Vendors.Workshop.OnFinish += WorkshopLevelsLoaded;
                Vendors.Workshop.OnFail += WorkshopLevelsLoadingFailed;
                Vendors.Workshop.OnProgress += WorkshopLevelsOnProgress;
            }
        }

        void OnDisable()
        {
            Vendors.Workshop.OnFinish -= WorkshopLevelsLoaded;
            Vendors.Workshop.OnFail -= WorkshopLevelsLoadingFailed;
            Vendors.Workshop.OnProgress -= WorkshopLevelsOnProgress;
        }

        /// <summary>
        /// The cached object set counts as loaded only when at least one object is tagged "level".
        /// If none is, a reload starts, and its OnFinish event calls WorkshopLevelsLoaded.
        /// Otherwise the cached objects are shown right away.
        /// </summary>
        private void ShowList(bool resetScroll)
        {
            if (resetScroll)
            {
                _lastScroll.y = 1;
            }
            if (!Vendors.Workshop.WorkshopObjects.Any(o => o.Tags.Contains("level")))
            {
                _loader.SetActive(true);
                Vendors.Workshop.ReloadObjects();
            }
            else
            {
                WorkshopLevelsLoaded();
            }
        }

        /// <summary>
        /// Partial results are drawn only while the full set still has no level-tagged object, that
        /// is, during the first load.
        /// </summary>
        private void WorkshopLevelsOnProgress(float progress, IEnumerable<IWorkshopObject> levels)
        {
            if (!Vendors.Workshop.WorkshopObjects.Any(o => o.Tags.Contains("level")))
            {
                ShowLevels(levels);
            }
        }

        /// <summary>
        /// Asks for the name of every author not yet in the cache, so the search can match author
        /// names. Names that arrive after this call are used the next time the filter runs.
        /// </summary>
        void WorkshopLevelsLoaded()
        {
            foreach (var o in Vendors.Workshop.WorkshopObjects)
            {
                string name;
                if (!_authorNamesCache.TryGetValue(o.Author.Id, out name))
                {
                    o.Author.GetName(n =>
                    {
                        _authorNamesCache[o.Author.Id] = n;
                    });
                }
            }
            ShowLevels(Vendors.Workshop.WorkshopObjects);
        }

        private void ShowLevels(IEnumerable<IWorkshopObject> levels)
        {
            // hide loader
            _loader.SetActive(false);

            var userId = Vendors.Workshop.CurrentUserId;
            // All later steps are lazy LINQ stages; nothing is evaluated until ToArray further
            // down.
            levels = levels.Where(l => l.Tags.Contains("level"));
            switch (_viewParameters.ContentFilter)
            {
                case ContentFilter.Featured:
                    // The featured tag is matched without regard to case.
                    levels = levels.Where(l => l.Tags.Any(t => t.Equals("featured", System.StringComparison.OrdinalIgnoreCase)));
                    break;
                case ContentFilter.Subscribed:
                    levels = levels.Where(l => l.IsSubscribed);
                    break;
                case ContentFilter.CreatedByUser:
                    levels = levels.Where(l => l.Author.Id == userId);
                    break;
            }
            switch (_viewParameters.ContentOrder)
            {
                case ContentOrder.PopularFirst:
                    levels = levels.OrderByDescending(l => l.Rating);
                    break;
                case ContentOrder.NewFirst:
                    levels = levels.OrderByDescending(l => l.TimeUpdated);
                    break;
                case ContentOrder.ByAuthor:
                    // Each level is paired with its author's name through a callback. The OrderBy
                    // key is read only when the query is enumerated at ToArray, so it sees the
                    // names whose callbacks have run by then.
                    var lv = levels.Select(l => new ObjectWithValue<string> { Object = l }).ToArray();
                    foreach (var l in lv)
                    {
                        var lwa = l;
                        l.Object.Author.GetName(n =>
                        {
                            lwa.Value = n;
                        });
                    }
                    levels = lv.OrderBy(l => l.Value).Select(l => l.Object);
                    break;
                case ContentOrder.RecentlyPlayed:
                    // Default used when a level has no stored play time. Levels that still carry
                    // this value are dropped, so this order lists only levels played before.
                    var past = new System.DateTime(2000, 1, 1).ToString("s");
                    // The sortable "s" format has fixed-width fields from the year down to the
                    // second, so ordering the strings in descending order puts the latest play
                    // first.
                    levels = levels.Select(l => new ObjectWithValue<string> { Object = l, Value = PlayerPrefs.GetString("LevelPlayTime_" + l.Id, past) })
                        .Where(l => l.Value != past)
                        .OrderByDescending(o => o.Value)
                        .Select(o => o.Object);
                    break;
                default:
                    // Reached only if an out-of-range value was cast from the dropdown.
                    throw new System.ArgumentOutOfRangeException();
            }

            if (_viewParameters.HidePlayed)
            {
                // When hiding played levels, only levels whose stored result time equals 59999 are
                // kept.
                levels = levels.Where(l => l.UserScore.Result.Time == 59999);
            }

            if (!string.IsNullOrEmpty(_viewParameters.SearchQuery))
            {
                // A leading "a:" (any case) limits the search to author names. For example,
                // "a:xyz" matches only authors whose cached name contains "xyz". Without the
                // prefix, the title, then the description, then the author name are tried, and
                // none of these checks is case-sensitive.
                var onlyAuthor = _viewParameters.SearchQuery.StartsWith("a:", System.StringComparison.OrdinalIgnoreCase);
                var query = _viewParameters.SearchQuery;
                if (onlyAuthor)
                {
                    query = query.Substring(2);
                }
                levels = levels.Where(l =>
                {
                    if (!onlyAuthor)
                    {
                        if (l.Title.IndexOf(query, System.StringComparison.OrdinalIgnoreCase) >= 0 ||
                            l.Description.IndexOf(query, System.StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            return true;
                        }
                    }
                    string authorName;
                    // Authors whose name has not reached the cache yet cannot match on name.
                    if (_authorNamesCache.TryGetValue(l.Author.Id, out authorName))
                    {
                        if (authorName.IndexOf(query, System.StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            return true;
                        }
                    }
                    return false;
                });
            }

            // The whole filtered list is built once, so the total count and the current page slice
            // come from the same result.
            var complete = levels.ToArray();
            var toShow = complete.Skip(ResultsCount * (_viewParameters.Page - 1)).Take(ResultsCount).ToArray();

            // Worked example: page 3 with 120 results gives descStart 100, a 20-item slice and
            // descEnd 120. The label shows 101 to 120 of 120, Next and Last are disabled, and
            // _lastPage is ceil(120 / 50) = 3. With no results, the label shows 0, 0, 0.
            var descStart = ResultsCount * (_viewParameters.Page - 1);
            var descEnd = descStart + toShow.Length;
            _levelListInfo.SetParameters(complete.Length == 0 ? 0 : (descStart + 1), descEnd, complete.Length);

            _firstPageButton.interactable = _prevPageButton.interactable = _viewParameters.Page > 1;
            _lastPageButton.interactable = _nextPageButton.interactable = descEnd < complete.Length;
            _lastPage = Mathf.CeilToInt(complete.Length / (float)ResultsCount);

            // Writes the stored parameters back into the controls, so they match state restored
            // from the static fields.
            _hidePlayed.SetValueSilently(_viewParameters.HidePlayed);
            _currentPageField.SetValueSilently(_viewParameters.Page.ToString());
            _searchField.SetValueSilently(_viewParameters.SearchQuery);

            // All tabs are enabled first; then the active tab is disabled to mark it.
            _allLevelsButton.interactable =
                _myLevelsButton.interactable =
                    _featuredLevelsButton.interactable =
                        _subscribedLevelsButton.interactable = true;
            switch (_viewParameters.ContentFilter)
            {
                case ContentFilter.All:
                    _allLevelsButton.interactable = false; break;
                case ContentFilter.Featured:
                    _featuredLevelsButton.interactable = false; break;
                case ContentFilter.Subscribed:
                    _subscribedLevelsButton.interactable = false; break;
                case ContentFilter.CreatedByUser:
                    _myLevelsButton.interactable = false; break;
            }

            _orderDropdown.SetValueSilently((int)_viewParameters.ContentOrder);

            // cleanup workshop list items
            foreach (Transform go in _levelList)
            {
                // The template lives inside the list container and is kept; every other child goes
                // back to the pool.
                if (go != _levelItemTemplate.transform)
                {
                    Pool.Destroy(go);
                }
            }

            // add new workshop list items
            for (uint i = 0; i < toShow.Length; i++)
            {
                var levelItem = Pool.Instantiate(_levelItemTemplate);
                levelItem.Show(toShow[i], OnListItemClick);
                levelItem.Promoted = false;
                // The selection highlight carries over when the current level appears on the
                // rebuilt page.
                levelItem.Selected = _currentWorkshopItem == toShow[i];
                levelItem.transform.SetParent(_levelList, false);
            }

            // The scroll position is applied on a later frame, after the new items are laid out.
            StartCoroutine(ScrollToTop());
        }

        void WorkshopLevelsLoadingFailed(string error)
        {
            _loader.SetActive(false);
            Debug.LogError(error);
        }

        /// <summary>
        /// Despite the name, this restores the saved _lastScroll position, which is the top only
        /// after a reset.
        /// </summary>
        private System.Collections.IEnumerator ScrollToTop()
        {
            yield return new WaitForEndOfFrame();
            _scrollbar.value = _lastScroll.y;
        }

        /// <summary>
        /// Static and callable with a null loader. It records the play time, waits for the level
        /// data to be present, then starts the game with it.
        /// </summary>
        public static IEnumerator LoadLevel(IWorkshopObject level, GameObject loader)
        {
            // Writes the value read by the RecentlyPlayed order. The "s" format keeps the stored
            // values sortable as text.
            PersistentData.SetString("LevelPlayTime_" + level.Id, System.DateTime.UtcNow.ToString("s"));
            PersistentData.Save();

            if (loader)
            {
                loader.SetActive(true);
            }

            var data = Path.Combine(level.DataPath, "tv2level.bytes");
            var s = Time.realtimeSinceStartup;
            // The data file may still be downloading, so it is checked again every frame for up to
            // 30 seconds of real time before the wait gives up.
            while (!File.Exists(data))
            {
                yield return null;
                data = Path.Combine(level.DataPath, "tv2level.bytes");
                if (Time.realtimeSinceStartup - s > 30)
                {
                    break;
                }
            }

            if (File.Exists(data))
            {
                var www = new WWW("file://" + data);

                yield return www;

                // The game starts only inside the author-name callback, with the name passed as
                // the run's Name.
                level.Author.GetName(name =>
                {
                    LevelLoader.LoadGame(new GameRunParameters
                    {
                        WorkshopId = level.Id,
                        SavedLevel = new MemoryStream(www.bytes, false),
                        Name = name,
                        Info = level.Description,
                    });
                });
            }
            else if (loader)
            {
                loader.SetActive(false);
            }
        }

        /// <summary>
        /// Polls the current item every frame to switch the three button groups. Each SetActive
        /// call is made only when the state actually changes.
        /// </summary>
        void Update()
        {
            if (_currentWorkshopItem != null)
            {
                var dataPath = _currentWorkshopItem.DataPath;
                // For Steam objects, ResetSubscribed is called before IsSubscribed is read below.
                var steamWo = _currentWorkshopItem as SteamWorkshopObject;
                if (steamWo != null)
                {
                    steamWo.ResetSubscribed();
                }
                var subscribed = _currentWorkshopItem.IsSubscribed;
                // A subscribed level counts as downloading while its data path is empty or the
                // folder does not exist yet.
                var downloading = subscribed && (string.IsNullOrEmpty(dataPath) || !Directory.Exists(dataPath));
                foreach (var go in _downloadingButtons)
                {
                    if (go.activeSelf != downloading)
                    {
                        go.SetActive(downloading);
                    }
                }

                var s = !downloading && subscribed;
                foreach (var go in _subscribedButtons)
                {
                    if (go.activeSelf != s)
                    {
                        go.SetActive(s);
                    }
                }
                // Fills the details once a subscribed level is present, relying on the empty text
                // left by UpdateAdvancedDescription.
                if (s && _advancedDescription.text == "")
                {
                    UpdateAdvancedDescription(_currentWorkshopItem);
                }
                var u = !downloading && !subscribed;
                foreach (var go in _unsubscribedButtons)
                {
                    if (go.activeSelf != u)
                    {
                        go.SetActive(u);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the latest scroll position in the static field that ScrollToTop restores after a
        /// rebuild.
        /// </summary>
        public void OnScroll(Vector2 pos)
        {
            _lastScroll = pos;
        }
    }
}
