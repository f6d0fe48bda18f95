/*
 * Drives the end-of-level screen in three modes: objectives (Start and Back), victory (Continue
 * and Restart) and ratings (Close). Show fills the title, star counts, mission time and two
 * challenge rows, and picks the buttons and labels for the mode. It then draws the time, funds and
 * realtime histograms with markers for the run and the best result, and suspends hotkeys until
 * Hide. Handlers restart the level, quit through DoQuit, vote on or open a workshop item, or start
 * play. Update maps Enter, Escape and gamepad buttons onto whichever of those buttons are active.
 */
using System;
using System.Linq;
using Client;
using static Client.HighScores;
using Hull.Extensions;
using Rewired;
using Server.Challenges;
using Shared.Actions;
using Shared.Model;
using UI.Gamepad;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Pellaren;
using Pellaren.Workshop;

namespace UI.ViewControllers
{
	public class VictoryScreenVC : MonoBehaviour
	{
		public enum Mode
		{
			Objectives,
			Victory,
			Ratings
		}

		[SerializeField]
		private GameObject _screen;

		[SerializeField]
		private GameObject[] _filledStars;

		[SerializeField]
		private GameObject[] _missionFilledStars;

		[SerializeField]
		private Localized _missionTimeLabel;

		[SerializeField]
		private Text _missionTime;

		[SerializeField]
		private Image _challengeAIcon;

		[SerializeField]
		private Localized _challengeALabel;

		[SerializeField]
		private GameObject _challengeAFilledStar;

		[SerializeField]
		private GameObject _challengeADone;

		[SerializeField]
		private GameObject _challengeAFail;

		[SerializeField]
		private Image _challengeBIcon;

		[SerializeField]
		private Localized _challengeBLabel;

		[SerializeField]
		private GameObject _challengeBFilledStar;

		[SerializeField]
		private GameObject _challengeBDone;

		[SerializeField]
		private GameObject _challengeBFail;

		[SerializeField]
		private GameObject[] _workshopPanels;

		/// <summary>
		/// A nonzero value marks a workshop level; the vote, comments and quit handlers use it to
		/// look the item up.
		/// </summary>
		private ulong _workshopLevelId;

		[SerializeField]
		private Button _likeButton;

		[SerializeField]
		private Button _dislikeButton;

		[SerializeField]
		private GameObject _tabBar;

		[SerializeField]
		private Button _userButton;

		[SerializeField]
		private Button _worldButton;

		[SerializeField]
		private GameObject _userPanel;

		[SerializeField]
		private GameObject _worldPanel;

		[SerializeField]
		private RectTransform[] _timeBars;

		[SerializeField]
		private Text[] _timeLabels;

		[SerializeField]
		private GameObject _timeNoData;

		[SerializeField]
		private RectTransform[] _fundsBars;

		[SerializeField]
		private Text[] _fundsLabels;

		[SerializeField]
		private GameObject _fundsNoData;

		[SerializeField]
		private RectTransform[] _realtimeBars;

		[SerializeField]
		private Text[] _realtimeLabels;

		[SerializeField]
		private GameObject _realtimeNoData;

		[SerializeField]
		private Button _closeButton;

		[SerializeField]
		private Button _continueButton;

		[SerializeField]
		private Button _restartButton;

		[SerializeField]
		private Button _startButton;

		[SerializeField]
		private Button _backButton;

		[SerializeField]
		private GameObject _victoryLabel;

		[SerializeField]
		private GameObject _resultsLabel;

		[SerializeField]
		private GameObject _objectivesLabel;

		[SerializeField]
		private RectTransform[] _barLines;

		[SerializeField]
		private Text[] _barLabels;

		[SerializeField]
		private Localized _levelName;

		[SerializeField]
		private GameObject[] _hideForCredist;
		[SerializeField]
		private GameObject _infoPanel;
		[SerializeField]
		private Text _infoText;

		/// <summary>
		/// Every call re-sets each widget it touches, so one screen instance serves all modes in
		/// turn. time1 to time3 are formatted as the parameters of the mission time label.
		/// </summary>
		public void Show(Mode mode, string levelNameOrAuthor, int timeStars, ChallengeType challengeA, int challengeAParameter, int challengeAValue, bool challengeAPassed, ChallengeType challengeB, int challengeBParameter, int challengeBValue, bool challengeBPassed, int time1, int time2, int time3, LevelHisto histograms, LevelResult result, LevelResult best, ulong workshopLevelId, string info, string author)
		{
			_screen.SetActive(true);
			_workshopLevelId = workshopLevelId;
			// Workshop levels use the map-by key with the game title and levelNameOrAuthor. Only
			// Victory mode shows the workshop panels and fetches the user's existing vote to set
			// the like and dislike buttons.
			if (workshopLevelId != 0uL)
			{
				_levelName.SetKey("MapBy", Game.Model.GeneralModel.Title, levelNameOrAuthor);
				_levelName.enabled = true;
				if (mode == Mode.Victory)
				{
					IWorkshopObject workshopObject = Vendors.Workshop.WorkshopObjects.FirstOrDefault((IWorkshopObject l) => l.Id == workshopLevelId);
					if (workshopObject != null)
					{
						workshopObject.UserVote.GetVote(OnUserItemVoteResult);
					}
					foreach (GameObject panel in _workshopPanels)
					{
						panel.SetActive(true);
					}
				}
				else
				{
					foreach (GameObject panel in _workshopPanels)
					{
						panel.SetActive(false);
					}
				}
			}
			else
			{
				// For other levels, an author switches the label to the map-by key. Without one,
				// localization is disabled and the plain name is written into its Label.
				if (!string.IsNullOrEmpty(author))
				{
					_levelName.SetKey("MapBy", levelNameOrAuthor, author);
					_levelName.enabled = true;
				}
				else
				{
					_levelName.enabled = false;
					_levelName.Label.text = levelNameOrAuthor;
				}
				foreach (GameObject panel in _workshopPanels)
				{
					panel.SetActive(false);
				}
			}
			if (string.IsNullOrEmpty(info))
			{
				_infoPanel.SetActive(false);
			}
			else
			{
				_infoPanel.SetActive(true);
				_infoText.text = info;
			}
			// Time stars plus one per passed challenge; e.g. 3 time stars and one passed challenge
			// give 4. In Victory mode the tab bar appears only at 5 with histograms present.
			int totalStars = timeStars + (challengeAPassed ? 1 : 0) + (challengeBPassed ? 1 : 0);
			if (mode != Mode.Ratings)
			{
				for (int j = 0; j < _filledStars.Length; j++)
				{
					_filledStars[j].SetActive(j < totalStars);
				}
				for (int k = 0; k < _missionFilledStars.Length; k++)
				{
					_missionFilledStars[k].SetActive(k < timeStars);
				}
				_missionTime.text = InterfaceVC.FormatTime(result.Time);
				// 59999 is the same value that marks a missing best time below. In Objectives mode
				// that time is hidden by a clear colour rather than deactivated.
				_missionTime.color = ((result.Time == 59999) && (mode == Mode.Objectives) ? Color.clear : Color.white);
				_missionTimeLabel.SetParameters(InterfaceVC.FormatTime(time1), InterfaceVC.FormatTime(time2), InterfaceVC.FormatTime(time3));
				_challengeAIcon.sprite = PrefabsHolder.Prefabs.UI.ChallengeIconsLight[(int)challengeA];
				// For challenges in InitiallyAchieved the displayed value becomes parameter minus
				// value; e.g. parameter 10 and value 3 show 7.
				if (ChallengesUpdater.InitiallyAchieved.Contains(challengeA))
				{
					challengeAValue = challengeAParameter - challengeAValue;
				}
				if (InterfaceVC.MoneyChallenges.Contains(challengeA))
				{
					_challengeALabel.SetKey(challengeA.ToString(), MoneyUtils.FormatCurrency(challengeAParameter), MoneyUtils.FormatCurrency(challengeAValue));
				}
				else
				{
					_challengeALabel.SetKey(challengeA.ToString(), challengeAParameter, challengeAValue);
				}
				_challengeAFilledStar.SetActive(challengeAPassed);
				_challengeADone.SetActive(challengeAPassed);
				_challengeAFail.SetActive(!challengeAPassed);
				// A failed mark stays active but becomes invisible in Objectives mode, so the row
				// keeps its layout.
				_challengeAFail.GetComponent<Text>().color = ((!challengeAPassed && (mode == Mode.Objectives)) ? Color.clear : Color.white);
				_challengeBIcon.sprite = PrefabsHolder.Prefabs.UI.ChallengeIconsLight[(int)challengeB];
				if (ChallengesUpdater.InitiallyAchieved.Contains(challengeB))
				{
					challengeBValue = challengeBParameter - challengeBValue;
				}
				if (InterfaceVC.MoneyChallenges.Contains(challengeB))
				{
					_challengeBLabel.SetKey(challengeB.ToString(), MoneyUtils.FormatCurrency(challengeBParameter), MoneyUtils.FormatCurrency(challengeBValue));
				}
				else
				{
					_challengeBLabel.SetKey(challengeB.ToString(), challengeBParameter, challengeBValue);
				}
				_challengeBFilledStar.SetActive(challengeBPassed);
				_challengeBDone.SetActive(challengeBPassed);
				_challengeBFail.SetActive(!challengeBPassed);
				_challengeBFail.GetComponent<Text>().color = ((!challengeBPassed && (mode == Mode.Objectives)) ? Color.clear : Color.white);
			}
			// Each mode sets the whole group of panels, buttons and labels, because the previous
			// mode's state may still be showing. Update reads these active flags to route keys.
			switch (mode)
			{
				case Mode.Victory:
					_worldPanel.SetActive(false);
					_userPanel.SetActive(true);
					_closeButton.gameObject.SetActive(false);
					_continueButton.gameObject.SetActive(true);
					_restartButton.gameObject.SetActive(true);
					_startButton.gameObject.SetActive(false);
					_backButton.gameObject.SetActive(false);
					_resultsLabel.SetActive(false);
					_victoryLabel.SetActive(true);
					_objectivesLabel.SetActive(false);
					_tabBar.SetActive(totalStars == 5 && histograms != null);
					break;
				case Mode.Ratings:
					_worldPanel.SetActive(true);
					_userPanel.SetActive(false);
					_closeButton.gameObject.SetActive(true);
					_continueButton.gameObject.SetActive(false);
					_restartButton.gameObject.SetActive(false);
					_startButton.gameObject.SetActive(false);
					_backButton.gameObject.SetActive(false);
					_resultsLabel.SetActive(true);
					_victoryLabel.SetActive(false);
					_objectivesLabel.SetActive(false);
					_tabBar.SetActive(false);
					break;
				case Mode.Objectives:
					_worldPanel.SetActive(false);
					_userPanel.SetActive(true);
					_closeButton.gameObject.SetActive(false);
					_continueButton.gameObject.SetActive(false);
					_restartButton.gameObject.SetActive(false);
					_startButton.gameObject.SetActive(true);
					_backButton.gameObject.SetActive(true);
					_resultsLabel.SetActive(false);
					_victoryLabel.SetActive(false);
					_objectivesLabel.SetActive(true);
					_tabBar.SetActive(false);
					break;
			}
			// Missing histograms become ten zero buckets per chart; unless their min and max
			// differ, every chart takes the no-data branch.
			if (histograms == null)
			{
				histograms = new LevelHisto
				{
					FundsHisto = new long[10],
					TimeHisto = new long[10],
					RealtimeHisto = new long[10]
				};
			}
			// Index 0 is time, 1 is funds and 2 is realtime in all these parallel arrays. noBest
			// holds each chart's no-best sentinel, which blanks the best label and hides the
			// markers.
			long[][] buckets = new long[3][]
			{
				histograms.TimeHisto,
				histograms.FundsHisto,
				histograms.RealtimeHisto
			};
			long[] min = new long[3]
			{
				histograms.Mintime,
				histograms.Minfunds,
				histograms.Minrealtime
			};
			long[] max = new long[3]
			{
				histograms.Maxtime,
				histograms.Maxfunds,
				histograms.Maxrealtime
			};
			GameObject[] noDataObjects = new GameObject[3] { _timeNoData, _fundsNoData, _realtimeNoData };
			RectTransform[][] bars = new RectTransform[3][] { _timeBars, _fundsBars, _realtimeBars };
			Text[][] labels = new Text[3][] { _timeLabels, _fundsLabels, _realtimeLabels };
			int[] runValues = new int[3] { result.Time, result.Funds, result.Realtime };
			int[] bestValues = new int[3] { best.Time, best.Funds, best.Realtime };
			int[] noBest = new int[3] { 59999, 0, 59999 };
			for (int k = 0; k < 3; k++)
			{
				// The tallest bucket scales the bars. When every bucket is zero it stays 0, which is
				// only reached while the range check hides the chart.
				float tallest = 0f;
				foreach (long bucket in buckets[k])
				{
					tallest = Mathf.Max(tallest, bucket);
				}
				// Ten equal buckets span min to max; e.g. min 600 and max 1600 give width 100 and
				// a first label of 650. A span of 1 or less gives a width of 0.1 or less and
				// counts as no data.
				float bucketWidth = (max[k] - min[k]) / 10f;
				bool noData = bucketWidth <= 0.1f;
				noDataObjects[k].SetActive(noData);
				int labelValue;
				for (int l = 0; l < 10; l++)
				{
					labelValue = Mathf.RoundToInt(min[k] + bucketWidth * (l + 0.5f));
					if (k == 1)
					{
						// Funds labels round to the nearest thousand; e.g. a midpoint of 12,600
						// shows as 13,000.
						labelValue = Mathf.RoundToInt((min[k] + bucketWidth * (l + 0.5f)) * 0.001f) * 1000;
					}
					if (noData)
					{
						labels[k][l].text = "";
					}
					else if (k == 0 || k == 2)
					{
						labels[k][l].text = InterfaceVC.FormatTime(labelValue);
					}
					else
					{
						labels[k][l].text = MoneyUtils.FormatCurrency(labelValue);
					}
					Vector2 sizeDelta = bars[k][l].sizeDelta;
					if (noData)
					{
						sizeDelta.x = 0f;
					}
					else
					{
						// Each bar is the parent's width times the bucket's share of the tallest
						// bucket, scaled to 90%; e.g. parent 200, bucket 5 and tallest 10 give 90.
						sizeDelta.x = bars[k][l].parent.GetComponent<RectTransform>().sizeDelta.x * buckets[k][l] / tallest * 0.9f;
					}
					bars[k][l].sizeDelta = sizeDelta;
				}
				// Label 10 shows the run value (Victory mode only) and label 11 the best value, so
				// each label array needs at least twelve entries.
				if (k == 0 || k == 2)
				{
					labels[k][10].text = (mode == Mode.Victory) ? InterfaceVC.FormatTime(runValues[k]) : "";
					if (bestValues[k] != noBest[k])
					{
						labels[k][11].text = InterfaceVC.FormatTime(bestValues[k]);
					}
					else
					{
						labels[k][11].text = "";
					}
				}
				else
				{
					labels[k][10].text = ((mode == Mode.Victory) ? MoneyUtils.FormatCurrency(runValues[k]) : "");
					if (bestValues[k] != noBest[k])
					{
						labels[k][11].text = MoneyUtils.FormatCurrency(bestValues[k]);
					}
					else
					{
						labels[k][11].text = "";
					}
				}
				// _barLines holds the run markers at 0 to 2 and the best markers at 3 to 5, one
				// pair per chart. Both hide when there is no data or no best.
				if (noData || bestValues[k] == noBest[k])
				{
					_barLines[k].gameObject.SetActive(false);
					_barLines[k + 3].gameObject.SetActive(false);
				}
				else
				{
					_barLines[k].gameObject.SetActive(true);
					_barLines[k + 3].gameObject.SetActive(true);
					// Markers sit at the value's clamped fraction of the min-to-max range,
					// measured down from the top of the parent. Funds is flipped, so lower times
					// and higher funds sit nearer the top.
					float runFraction = Mathf.Clamp01((float)(runValues[k] - min[k]) / (max[k] - min[k]));
					float bestFraction = Mathf.Clamp01((float)(bestValues[k] - min[k]) / (max[k] - min[k]));
					if (k == 1)
					{
						runFraction = 1f - runFraction;
						bestFraction = 1f - bestFraction;
					}
					Vector2 anchoredPosition = _barLines[k].anchoredPosition;
					anchoredPosition.y = -((RectTransform)_barLines[k].parent).rect.height * runFraction;
					_barLines[k].anchoredPosition = anchoredPosition;
					anchoredPosition = _barLines[k].anchoredPosition;
					anchoredPosition.y = -((RectTransform)_barLines[k + 3].parent).rect.height * bestFraction;
					_barLines[k + 3].anchoredPosition = anchoredPosition;
					// The percentages show one minus the unflipped fraction. A time run at 25% of
					// the range shows 75%, while funds, flipped twice, shows its raw fraction.
					runFraction = 1f - runFraction;
					bestFraction = 1f - bestFraction;
					_barLabels[k].text = Mathf.RoundToInt(runFraction * 100f) + "%";
					_barLabels[k + 3].text = Mathf.RoundToInt(bestFraction * 100f) + "%";
				}
			}
			Hotkey.Suspend = true;
		}

		public void Hide()
		{
			_screen.SetActive(false);
			Hotkey.Suspend = false;
		}

		public void OnRestartButtonClick()
		{
			LevelLoader.LoadGame(LevelLoader.CurrentParameters);
		}

		/// <summary>
		/// A Rocket or Fireworks object turns this into the ending. The camera follows the rocket
		/// if present, else the fireworks target, and the game resumes at speed 1. The launch sound
		/// plays, the credits open and the listed objects hide. Otherwise it quits like Back.
		/// </summary>
		public void OnDoneButtonClick()
		{
			Rocket rocket = FindObjectOfType<Rocket>();
			Fireworks fireworks = FindObjectOfType<Fireworks>();
			if ((bool)fireworks)
			{
				fireworks.Activate();
			}
			if ((bool)rocket || (bool)fireworks)
			{
				Game.Camera.GetComponent<CameraVC>().EndgameMode((bool)rocket ? rocket.transform : fireworks.CameraTarget);
				Game.ActionSender.SendAction(new ChangeGameStatusAction
				{
					Speed = 1f,
					IsPaused = false,
					SuppressTriggerEvent = true
				});
				Hide();
				Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.RocketLaunch);
				// FindObjectsOfTypeAll also returns inactive objects, which lets an inactive
				// credits screen be found. At least one CreditsVC must exist for index 0.
				Resources.FindObjectsOfTypeAll<CreditsVC>()[0].gameObject.SetActive(true);
				for (int i = 0; i < _hideForCredist.Length; i++)
				{
					_hideForCredist[i].SetActive(false);
				}
			}
			else
			{
				DoQuit(_workshopLevelId);
			}
		}

		/// <summary>
		/// Editor previews reload the level with IsPreview cleared, workshop levels return to the
		/// workshop, and anything else goes to the level selector.
		/// </summary>
		public static void DoQuit(ulong workshopLevelId)
		{
			if (LevelLoader.CurrentParameters.IsEditor && LevelLoader.CurrentParameters.IsPreview)
			{
				GameRunParameters currentParameters = LevelLoader.CurrentParameters;
				currentParameters.IsPreview = false;
				LevelLoader.LoadGame(currentParameters);
			}
			else if (workshopLevelId != 0L)
			{
				LevelLoader.LoadWorkshop();
			}
			else
			{
				LevelLoader.LoadLevelSelector();
			}
		}

		public void OnCloseButtonClick()
		{
			Hide();
		}

		/// <summary>
		/// Disables the button that matches the current vote; any other result leaves both buttons
		/// enabled.
		/// </summary>
		private void OnUserItemVoteResult(Vote vote)
		{
			_likeButton.interactable = vote != Vote.Positive;
			_dislikeButton.interactable = vote != Vote.Negative;
		}

		public void OnLikeButtonClick()
		{
			IWorkshopObject workshopObject = Vendors.Workshop.WorkshopObjects.FirstOrDefault((IWorkshopObject l) => l.Id == _workshopLevelId);
			if (workshopObject != null)
			{
				workshopObject.UserVote.SetVote(Vote.Positive, OnUserItemVoteResult);
			}
			// The button is disabled at once, before the vote callback runs. The callback then
			// sets both buttons from the result.
			_likeButton.interactable = false;
		}

		public void OnDislikeButtonClick()
		{
			IWorkshopObject workshopObject = Vendors.Workshop.WorkshopObjects.FirstOrDefault((IWorkshopObject l) => l.Id == _workshopLevelId);
			if (workshopObject != null)
			{
				workshopObject.UserVote.SetVote(Vote.Negative, OnUserItemVoteResult);
			}
			_dislikeButton.interactable = false;
		}

		public void OnCommentsButtonClick()
		{
			IWorkshopObject workshopObject = Vendors.Workshop.WorkshopObjects.FirstOrDefault((IWorkshopObject l) => l.Id == _workshopLevelId);
			if (workshopObject != null)
			{
				workshopObject.ShowObjectPage();
			}
		}

		public void OnBackButtonClick()
		{
			DoQuit(_workshopLevelId);
		}

		/// <summary>
		/// Any button other than _userButton selects the world panel.
		/// </summary>
		public void OnTabButtonClick(Button button)
		{
			if (button == _userButton)
			{
				_userButton.interactable = false;
				_worldButton.interactable = true;
				_userPanel.SetActive(true);
				_worldPanel.SetActive(false);
			}
			else
			{
				_userButton.interactable = true;
				_worldButton.interactable = false;
				_userPanel.SetActive(false);
				_worldPanel.SetActive(true);
			}
		}

		public void OnStartButtonClick()
		{
			// Play resumes unpaused unless the stored StartPaused option equals 1. Speed is not
			// set here, unlike in OnDoneButtonClick.
			bool pause = PersistentData.GetInt("Options:StartPaused", 0) == 1;
			Game.ActionSender.SendAction(new ChangeGameStatusAction
			{
				IsPaused = pause,
				SuppressTriggerEvent = true
			});
			Hide();
		}

		/// <summary>
		/// Confirm triggers the first active of Start, Continue and Close, Cancel prefers Back over
		/// Close, and UpgradeRepair triggers Restart. Keys fire on release, gamepad buttons on
		/// press.
		/// </summary>
		private void Update()
		{
			Player player = GamepadInfo.Player;
			if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter) || player.GetButtonDown("Confirm"))
			{
				if (_startButton.gameObject.activeSelf)
				{
					_startButton.onClick.Invoke();
				}
				else if (_continueButton.gameObject.activeSelf)
				{
					_continueButton.onClick.Invoke();
				}
				else if (_closeButton.gameObject.activeSelf)
				{
					_closeButton.onClick.Invoke();
				}
			}
			if ((Input.GetKeyUp(KeyCode.Escape) || player.GetButtonDown("Cancel")) && (_backButton.gameObject.activeSelf || _closeButton.gameObject.activeSelf))
			{
				if (_backButton.gameObject.activeSelf)
				{
					_backButton.onClick.Invoke();
				}
				else if (_closeButton.gameObject.activeSelf)
				{
					_closeButton.onClick.Invoke();
				}
			}
			if (player.GetButtonDown("UpgradeRepair") && _restartButton.gameObject.activeSelf)
			{
				_restartButton.onClick.Invoke();
			}
		}
	}
}
