/*
 * Drives the in-game HUD and pause menu from the bound GeneralModel and from the shared
 * InterfaceRuntime mode flags. PropertyChanged refreshes funds, speed and pause toggles, star-time
 * labels and bars, challenge icons and the freeze fade, updating most parts only when their
 * properties report IsChanged. SetMode writes all four mode flags at once.
 * OnInterfaceRuntimeChange, subscribed in OnEnable and removed in OnDisable, then redraws cell
 * highlights and gamepad selectables for the active mode. Update counts down a static timer and,
 * once it reaches zero, may drop destroy or rails mode back to idle. The menu pauses the game on
 * opening and restores the earlier pause state on continuing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Hull.Extensions;
using Hull.Unity.Extensions;
using Hull.Unity.Pooling;
using Replicator.Implementation.Model;
using Replicator.Implementation.View;
using Shared.Actions;
using Shared.Model;
using UI.Controllers;
using UI.Gamepad;
using UI.Views;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Utilities;
using static Pellaren.Vendors;

namespace UI.ViewControllers
{
	public class InterfaceVC : TypedBindedComponent<TVModel, GeneralModel>
	{
		/// <summary>
		/// Restarts the static auto-exit countdown at 10 seconds. Update may clear destroy or rails
		/// mode only after this countdown reaches zero, so each call pushes the automatic return to
		/// idle back.
		/// </summary>
		public static void DelayAutoSwithModeOff()
		{
			_lastToggleTime = 10f;
		}


		private void Awake()
		{
			// Set in Awake, which Unity runs before the first OnEnable, so the name is already in
			// place when base.OnEnable runs.
			this.PropertyName = Client.Game.Model.GeneralModel.Name;
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			Client.Game.Runtime.InterfaceRuntime.Changed += this.OnInterfaceRuntimeChange;
			SettingsVC.OnSettingsChange += this.OnSettingsChange;
			// Read once here so _returnToSwitchMode matches the stored option before the first
			// Update, not only after the next settings change.
			this.OnSettingsChange();

			// Undoes the suspension that OnMenuClick sets while the menu is open.
			Hotkey.Suspend = false;
		}

		private void OnSettingsChange()
		{
			// A missing key defaults to 1, so auto-return is on unless another number is stored;
			// for example, a stored 0 turns it off.
			this._returnToSwitchMode = Client.PersistentData.GetInt("Options:ReturnToSwitchMode", 1) == 1;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// Both events are static, so this component stays referenced and keeps receiving calls
			// until it unsubscribes here.
			Client.Game.Runtime.InterfaceRuntime.Changed -= this.OnInterfaceRuntimeChange;
			SettingsVC.OnSettingsChange -= this.OnSettingsChange;
		}

		private void OnInterfaceRuntimeChange()
		{
			// Each mode button is non-interactable while its own mode is on. The junction button
			// below is interactable only while some mode is on.
			this._destroyToggle.interactable = !Client.Game.Runtime.InterfaceRuntime.IsDestroying;
			this._bridgeToggle.interactable = !Client.Game.Runtime.InterfaceRuntime.IsBuildingBridge;
			this._tunnelToggle.interactable = !Client.Game.Runtime.InterfaceRuntime.IsBuildingTunnel;
			this._railsToggle.interactable = !Client.Game.Runtime.InterfaceRuntime.IsBuildingRails;
			this._junctionToggle.interactable = Client.Game.Runtime.InterfaceRuntime.IsDestroying
			                                    || Client.Game.Runtime.InterfaceRuntime.IsBuildingBridge
			                                    || Client.Game.Runtime.InterfaceRuntime.IsBuildingTunnel
			                                    || Client.Game.Runtime.InterfaceRuntime.IsBuildingRails;

			// Modes are checked in the order destroy, bridge, tunnel, rails, and only the first
			// set flag is drawn. SetMode sets at most one flag, so normally only one applies.
			if (Client.Game.Runtime.InterfaceRuntime.IsDestroying)
			{
				Client.Runtime.RailsRuntime.ShowDestroyGrid();
			}
			else
			{
				if (Client.Game.Runtime.InterfaceRuntime.IsBuildingBridge)
				{
					Client.Runtime.RailsRuntime.ClearHighlights();

					// Bridge selectables are cleared and then registered again on every change, so
					// the list is rebuilt from the current caches.
					GamepadController.ClearSelectables(GamepadController.SelectionMode.Bridges);

					// highlight start points for new bridges
					foreach(int cellIndex in Client.GameCaches.BridgeStartCellIndices)
					{
						// Start cells already in the shared placed set are skipped. That set also
						// holds tunnel starts, so a cell used by a tunnel is not offered for a
						// bridge.
						if(!Client.GameCaches.PlacedBridgeOrTunnelStartCellIndices.Contains(cellIndex))
						{
							Client.Game.Runtime.RailsRuntime.CellHilights[cellIndex] = Client.Runtime.RailsRuntime.CellHilight.CanBuildRails;

							if(GamepadInfo.IsAlive)
							{
								// The false argument marks a bridge; the tunnel branch passes true
								// for the same cell type.
								GamepadController.RegisterSelectable(GamepadController.SelectionMode.Bridges, new BridgeSelectable(cellIndex, false));
							}
						}
					}

					// Called once after all highlight writes, so the rails view gets a single
					// notification per rebuild.
					Client.Game.Runtime.RailsRuntime.NotifyChanged();
				}
				else
				{
					if (Client.Game.Runtime.InterfaceRuntime.IsBuildingTunnel)
					{
						Client.Runtime.RailsRuntime.ClearHighlights();

						GamepadController.ClearSelectables(GamepadController.SelectionMode.Tunnels);

						// highlight start and end points for new tunnels
						foreach(int tunnelCellIndex in Client.GameCaches.TunnelStartCellIndices)
						{
							// Uses the same placed-start set as bridges, so occupied cells are
							// excluded in both modes.
							if(!Client.GameCaches.PlacedBridgeOrTunnelStartCellIndices.Contains(tunnelCellIndex))
							{
								Client.Game.Runtime.RailsRuntime.CellHilights[tunnelCellIndex] =
									Client.Runtime.RailsRuntime.CellHilight.CanBuildRails;

								if(GamepadInfo.IsAlive)
								{
									GamepadController.RegisterSelectable(
										GamepadController.SelectionMode.Tunnels,
										new BridgeSelectable(tunnelCellIndex, true));
								}
							}
						}

						Client.Game.Runtime.RailsRuntime.NotifyChanged();
					}
					else
					{
						if (Client.Game.Runtime.InterfaceRuntime.IsBuildingRails)
						{
							Client.Runtime.RailsRuntime.ShowBuildingGrid(false);
							// Entering rails mode restarts the 10-second countdown, which holds
							// off the automatic exit in Update.
							DelayAutoSwithModeOff();
						}
						else
						{
							// No mode is active, so highlights are cleared.
							Client.Runtime.RailsRuntime.ClearHighlights(false);
						}
					}
				}
			}
		}

		protected override void PropertyChanged(GeneralModel generalModel, Shared.Model.TVModel model)
		{
			// The HUD is hidden while editing or while either Alt key is held. This is evaluated
			// only here, so pressing Alt takes effect on the next model change.
			bool enableUI = !LevelLoader.IsEditing;

			if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
			{
				enableUI = false;
			}

			// SetActive is called only when the state differs.
			if (enableUI != this._hudPanel.activeSelf)
			{
				this._hudPanel.SetActive(enableUI);
			}

			if (generalModel.Won.IsChanged || generalModel.DefeatReason.IsChanged)
			{
				// The game interface stays visible only while the level is neither won nor lost,
				// that is, Won is false and DefeatReason is None.
				this._gameInterface.gameObject.SetActive(!generalModel.Won.V && generalModel.DefeatReason.V == DefeatReason.None);
			}

			if (generalModel.MoneyA.IsChanged || generalModel.MoneyB.IsChanged)
			{
				// A change to either MoneyA or MoneyB reformats the combined Money value.
				this._fundsText.text = MoneyUtils.Format(generalModel.Money);
			}

			if (generalModel.IsPaused.IsChanged || generalModel.Speed.IsChanged)
			{
				this._pauseToggle.SetValueSilently(generalModel.IsPaused.V);
				// Speed is rounded, so 2.0 gives 2. Only 1, 2 and 4 have toggles, so any other
				// value leaves all three off.
				int speed = Mathf.RoundToInt(generalModel.Speed.V);

				if (generalModel.IsPaused.V)
				{
					this._speed1XToggle.SetValueSilently(false);
					this._speed2XToggle.SetValueSilently(false);
					this._speed4XToggle.SetValueSilently(false);
				}
				else
				{
					this._speed1XToggle.SetValueSilently(speed == 1);
					this._speed2XToggle.SetValueSilently(speed == 2);
					this._speed4XToggle.SetValueSilently(speed == 4);
				}

				// Pausing sets Unity's timeScale to 0; otherwise it equals the rounded speed, so
				// at 4x the game runs four times faster.
				Time.timeScale = generalModel.IsPaused.V ? 0 : speed;
			}

			if (generalModel.Time1Star.IsChanged)
			{
				this._time1Label.text = FormatTime(generalModel.Time1Star.V);
				this._time1Tooltip.SetParams(this._time1Label.text);
			}

			if (generalModel.Time2Stars.IsChanged)
			{
				this._time2Label.text = FormatTime(generalModel.Time2Stars.V);
				this._time2Tooltip.SetParams(this._time2Label.text);
			}

			if (generalModel.Time3Stars.IsChanged)
			{
				this._time3Label.text = FormatTime(generalModel.Time3Stars.V);
				this._time3Tooltip.SetParams(this._time3Label.text);
			}

			if (generalModel.LevelTimeA.IsChanged || generalModel.LevelTimeB.IsChanged)
			{
				// Time is floored to whole seconds, and the label is rewritten only when the
				// second changes; for example, 61.7 shows "1:01".
				int wallTimeFloor = Mathf.FloorToInt(generalModel.LevelTime);

				if(this._levelTimeCache != wallTimeFloor)
				{
					this._timeLabel.text = FormatTime(wallTimeFloor);
					this._levelTimeCache = wallTimeFloor;
				}

				// The bar shows the remaining fraction of each limit. At 30 s against a 120 s
				// limit it reads 1 − 0.25 = 0.75, and at or past the limit it reads 0.
				this._time1Progress.fillAmount = 1 - Mathf.Clamp01(generalModel.LevelTime / generalModel.Time1Star.V);
				this._time2Progress.fillAmount = 1 - Mathf.Clamp01(generalModel.LevelTime / generalModel.Time2Stars.V);
				this._time3Progress.fillAmount = 1 - Mathf.Clamp01(generalModel.LevelTime / generalModel.Time3Stars.V);

				// A failed icon turns on once the floored time exceeds its limit; with a limit of
				// 90 it appears at 91 s. This class never turns it off again.
				if (wallTimeFloor > generalModel.Time1Star.V && !this._time1IconFailed.activeSelf)
				{
					this._time1IconFailed.SetActive(true);
				}

				if (wallTimeFloor > generalModel.Time2Stars.V && !this._time2IconFailed.activeSelf)
				{
					this._time2IconFailed.SetActive(true);
				}

				if (wallTimeFloor > generalModel.Time3Stars.V && !this._time3IconFailed.activeSelf)
				{
					this._time3IconFailed.SetActive(true);
				}
			}

			if (generalModel.ChallengeA.Type.IsChanged)
			{
				// The icon array is indexed by the enum's integer value, so its order must follow
				// ChallengeType.
				this._challengeAIcon.sprite = Client.PrefabsHolder.Prefabs.UI.ChallengeIconsDark[(int)generalModel.ChallengeA.Type.V];
				this._challenge1Tooltip.SetKey(generalModel.ChallengeA.Type.V.ToString(), 0, 0);
			}

			if (generalModel.ChallengeA.Achieved.IsChanged)
			{
				// For types in InitiallyAchieved, the failed overlay tracks !Achieved. For all
				// other types, the background switches between the completed and normal sprites.
				if (Server.Challenges.ChallengesUpdater.InitiallyAchieved.Contains(generalModel.ChallengeA.Type.V))
				{
					this._challengeAIconFailed.SetActive(!generalModel.ChallengeA.Achieved.V);
				}
				else
				{
					this._challengeABackground.sprite =
						generalModel.ChallengeA.Achieved.V ? this._challengeCompletedSprite : this._challengeSprite;
				}

				// Changes that arrive within the first second after level load play no pass or
				// fail sound.
				if (Time.timeSinceLevelLoad > 1f)
					Client.Game.SoundSource.PlayOneShot(generalModel.ChallengeA.Achieved.V
						? Client.PrefabsHolder.Prefabs.Sound.ChallengePass
						: Client.PrefabsHolder.Prefabs.Sound.ChallengeFail);
			}

			// Called on every property change; UpdateChallengeUI checks Progress.IsChanged itself.
			UpdateChallengeUI(generalModel.ChallengeA, this._challengeAProgress, this._challenge1Tooltip);

			if (generalModel.ChallengeB.Type.IsChanged)
			{
				this._challengeBIcon.sprite = Client.PrefabsHolder.Prefabs.UI.ChallengeIconsDark[(int)generalModel.ChallengeB.Type.V];
				this._challenge2Tooltip.SetKey(generalModel.ChallengeB.Type.V.ToString(), 0, 0);
			}

			if (generalModel.ChallengeB.Achieved.IsChanged)
			{
				if (Server.Challenges.ChallengesUpdater.InitiallyAchieved.Contains(generalModel.ChallengeB.Type.V))
				{
					this._challengeBIconFailed.SetActive(!generalModel.ChallengeB.Achieved.V);
				}
				else
				{
					this._challengeBBackground.sprite =
						generalModel.ChallengeB.Achieved.V ? this._challengeCompletedSprite : this._challengeSprite;
				}

				if (Time.timeSinceLevelLoad > 1f)
					Client.Game.SoundSource.PlayOneShot(generalModel.ChallengeB.Achieved.V
						? Client.PrefabsHolder.Prefabs.Sound.ChallengePass
						: Client.PrefabsHolder.Prefabs.Sound.ChallengeFail);
			}

			UpdateChallengeUI(generalModel.ChallengeB, this._challengeBProgress, this._challenge2Tooltip);

			// This check is not gated by IsChanged. A prohibited flag equal to the active state
			// means the visibility is wrong, so prohibited=true with the toggle active hides it.
			if (generalModel.BridgesProhibited.V == this._bridgeToggle.gameObject.activeSelf)
			{
				this._bridgeToggle.gameObject.SetActive(!generalModel.BridgesProhibited.V);
			}

			if (generalModel.TunnelsProhibited.V == this._tunnelToggle.gameObject.activeSelf)
			{
				this._tunnelToggle.gameObject.SetActive(!generalModel.TunnelsProhibited.V);
			}

			if (generalModel.TimeFrozen.IsChanged)
			{
				// TimeFrozen is an integer, and any nonzero value counts as frozen.
				// _lastTimeFrozen stops a change such as 2→1 from replaying the sound and fade.
				bool freeze = generalModel.TimeFrozen.V != 0;

				if (freeze != this._lastTimeFrozen)
				{
					this._lastTimeFrozen = freeze;

					if (freeze)
					{
						Client.Game.SoundSource.PlayOneShot(Client.PrefabsHolder.Prefabs.Sound.FreezeIn);
					}
					else
					{
						Client.Game.SoundSource.PlayOneShot(Client.PrefabsHolder.Prefabs.Sound.FreezeOut);
					}

					// The argument is true when TimeFrozen is 0, which is the opposite of freeze.
					StartCoroutine(Freeze(generalModel.TimeFrozen.V == 0));
				}
			}
		}

		/// <summary>
		/// Fades the indicators' alpha over about one second of scaled time: 0→1 when freezing and
		/// 1→0 when unfreezing. Time.deltaTime is 0 while paused, so the fade stalls then; at 4x
		/// speed it finishes in about a quarter second.
		/// </summary>
		private IEnumerator Freeze(bool unFreeze)
		{
			float ticks = 0;

			while (ticks < 1)
			{
				float progress = Mathf.Clamp01(ticks);

				if (unFreeze)
					progress = 1 - progress;

				foreach (Graphic wave in this._freezeIndicators)
				{
					wave.color = new Color(1, 1, 1, progress);
				}

				ticks += Time.deltaTime;

				yield return null;
			}
		}

		/// <summary>
		/// Challenge types whose target and progress are shown in the tooltip as currency instead
		/// of as plain numbers.
		/// </summary>
		public static readonly ChallengeType[] MoneyChallenges = new[]
		{
			ChallengeType.DestroyObjectsAtLeastForXDollars, ChallengeType.DoNotDestroyObjectsMoreThanXDollars,
			ChallengeType.EarnAtLeastXDollars, ChallengeType.SpentAtLeastXDollars
		};

		/// <summary>
		/// Fills the bar with Progress/Argument, clamped to 0..1. The float cast avoids integer
		/// division: 30 of 120 gives 0.25 instead of 0. For InitiallyAchieved types, the tooltip
		/// shows Argument − Progress instead, so 120 − 30 = 90.
		/// </summary>
		private static void UpdateChallengeUI(ChallengeInfoProperty challenge, Image progressBar, Tooltip tooltip)
		{
			if (challenge.Progress.IsChanged)
			{
				progressBar.fillAmount = Mathf.Clamp01((float) challenge.Progress.V / challenge.Argument.V);
				int value = challenge.Progress.V;

				if (Server.Challenges.ChallengesUpdater.InitiallyAchieved.Contains(challenge.Type.V))
				{
					value = challenge.Argument.V - value;
				}

				if (MoneyChallenges.Contains(challenge.Type.V))
				{
					tooltip.SetParams(MoneyUtils.FormatCurrency(challenge.Argument.V, false), MoneyUtils.FormatCurrency(value, false));
				}
				else
				{
					tooltip.SetParams(challenge.Argument.V, value);
				}
			}
		}

		/// <summary>
		/// Formats seconds as minutes:seconds with two-digit seconds, with no hour field: 125 gives
		/// "2:05" and 3600 gives "60:00".
		/// </summary>
		public static string FormatTime(int value)
		{
			return string.Format("{0}:{1:00}", value / 60, value % 60);
		}

		/// <summary>
		/// Each mode has a main and an Alt button. Clicking either while its mode is active returns
		/// to Idle; otherwise it switches to that mode. Any other button, such as the junction
		/// button, selects Idle. The result of SetMode is ignored.
		/// </summary>
		public void OnModeToggle(Button modeButton)
		{
			if (modeButton == this._destroyToggle || modeButton == this._destroyToggleAlt)
			{
				SetMode(Client.Game.Runtime.InterfaceRuntime.IsDestroying ? InterfaceMode.Idle : InterfaceMode.Destroying);
			}
			else
			{
				if (modeButton == this._bridgeToggle || modeButton == this._bridgeToggleAlt)
				{
					SetMode(Client.Game.Runtime.InterfaceRuntime.IsBuildingBridge ? InterfaceMode.Idle : InterfaceMode.Bridges);
				}
				else
				{
					if (modeButton == this._tunnelToggle || modeButton == this._tunnelToggleAlt)
					{
						SetMode(Client.Game.Runtime.InterfaceRuntime.IsBuildingTunnel ? InterfaceMode.Idle : InterfaceMode.Tunnels);
					}
					else
					{
						if (modeButton == this._railsToggle || modeButton == this._railsToggleAlt)
						{
							SetMode(Client.Game.Runtime.InterfaceRuntime.IsBuildingRails ? InterfaceMode.Idle : InterfaceMode.Rails);
						}
						else
						{
							SetMode(InterfaceMode.Idle);
						}
					}
				}
			}
		}

		/// <summary>
		/// Changes nothing and returns false while RailsPainter reports a nonzero count. Otherwise
		/// it derives all four flags from the one mode, so at most one is true and Idle clears them
		/// all. It then notifies once and returns true.
		/// </summary>
		public static bool SetMode(InterfaceMode mode)
		{
			if (RailsPainter.GetPainter(false).Count == 0)
			{
				Client.Game.Runtime.InterfaceRuntime.IsDestroying = mode == InterfaceMode.Destroying;
				Client.Game.Runtime.InterfaceRuntime.IsBuildingBridge = mode == InterfaceMode.Bridges;
				Client.Game.Runtime.InterfaceRuntime.IsBuildingTunnel = mode == InterfaceMode.Tunnels;
				Client.Game.Runtime.InterfaceRuntime.IsBuildingRails = mode == InterfaceMode.Rails;

				Client.Game.Runtime.InterfaceRuntime.NotifyChanged();

				if (Client.Game.Runtime.InterfaceRuntime.IsDestroying || Client.Game.Runtime.InterfaceRuntime.IsBuildingBridge
				                                                      || Client.Game.Runtime.InterfaceRuntime.IsBuildingTunnel ||
				                                                      Client.Game.Runtime.InterfaceRuntime.IsBuildingRails)
				{
					// Entering any mode restarts the countdown before Update may switch it off
					// automatically.
					DelayAutoSwithModeOff();
				}

				return true;
			}

			return false;
		}

		void Update()
		{
			// Runs every frame while this component is active.
			GamepadController.Update();

			if (_lastToggleTime > 0f)
			{
				// Subtracts unscaled time, so 2x or 4x speed does not shorten the countdown.
				// Nothing is subtracted while Time.deltaTime is 0, as when paused, so the
				// countdown halts.
				_lastToggleTime -= Time.deltaTime <= 0f ? 0f : Time.unscaledDeltaTime;
			}
			else
			{
				// Only destroy and rails modes are dropped automatically, and only with the option
				// on and no gamepad. The check repeats each frame until the RailsPainter guard
				// allows it.
				if (this._returnToSwitchMode && !GamepadInfo.IsAlive)
				{
					if (Client.Game.Runtime.InterfaceRuntime.IsDestroying || Client.Game.Runtime.InterfaceRuntime.IsBuildingRails)
					{
						if (RailsPainter.GetPainter(false).Count == 0)
						{
							Client.Game.Runtime.InterfaceRuntime.IsDestroying = false;
							Client.Game.Runtime.InterfaceRuntime.IsBuildingBridge = false;
							Client.Game.Runtime.InterfaceRuntime.IsBuildingTunnel = false;
							Client.Game.Runtime.InterfaceRuntime.IsBuildingRails = false;
							Client.Game.Runtime.InterfaceRuntime.NotifyChanged();
						}
					}
				}
			}

			if (this._menuScreen.activeSelf)
			{
				if(GamepadInfo.Player.GetButtonDown("Cancel"))
				{
					this.OnMenuClick();
				}

				// An Escape release within 0.1 s of opening the menu is ignored.
				if (InputManager.GetKeyUp("Menu", KeyCode.Escape, KeyCode.Escape) && (this._menuOpenTime + 0.1) < Time.realtimeSinceStartupAsDouble)
				{
					this.OnMenuContinueClicl();
				}
			}
		}

		public void OnPauseToggle(Toggle toggle)
		{
			// Sends an action only when the toggle disagrees with the model, so no action is sent
			// if the model already matches.
			if (Client.Game.Model.GeneralModel.IsPaused.V != toggle.isOn)
			{
				Client.Game.ActionSender.SendAction(new ChangeGameStatusAction {IsPaused = toggle.isOn});
			}
		}

		public void OnSpeed1XToggle(Toggle toggle)
		{
			// Sends an action unless already unpaused at this speed, comparing the floored speed.
			// Otherwise the click would leave the toggle off, so it is set back on and the active
			// speed stays selected.
			if (Mathf.FloorToInt(Client.Game.Model.GeneralModel.Speed.V) != 1 || Client.Game.Model.GeneralModel.IsPaused.V)
			{
				Client.Game.ActionSender.SendAction(new ChangeGameStatusAction {IsPaused = false, Speed = 1});
			}
			else
			{
				toggle.SetValueSilently(true);
			}
		}

		public void OnSpeed2XToggle(Toggle toggle)
		{
			if (Mathf.FloorToInt(Client.Game.Model.GeneralModel.Speed.V) != 2 || Client.Game.Model.GeneralModel.IsPaused.V)
			{
				Client.Game.ActionSender.SendAction(new ChangeGameStatusAction {IsPaused = false, Speed = 2});
			}
			else
			{
				toggle.SetValueSilently(true);
			}
		}

		public void OnSpeed4XToggle(Toggle toggle)
		{
			if (Mathf.FloorToInt(Client.Game.Model.GeneralModel.Speed.V) != 4 || Client.Game.Model.GeneralModel.IsPaused.V)
			{
				Client.Game.ActionSender.SendAction(new ChangeGameStatusAction {IsPaused = false, Speed = 4});
			}
			else
			{
				toggle.SetValueSilently(true);
			}
		}

		public void OnMenuClick()
		{
			// In the editor, the menu button reloads the game with editor parameters and the
			// current saved level instead of opening the menu.
			if (LevelLoader.CurrentParameters.IsEditor)
			{
				LevelLoader.LoadGame(new GameRunParameters
				{
					IsEditor = true, SavedLevel = LevelLoader.CurrentParameters.SavedLevel
				});
			}
			else
			{
				if (this._menuScreen.activeSelf)
				{
					this.OnMenuContinueClicl();
				}
				else
				{
					// While painting can be cancelled, the first press only cancels it; a later
					// press opens the menu.
					if (RailsController.Instance.CanCancel)
					{
						RailsController.Instance.CancelPainting();
					}
					else
					{
						for (int i = 0; i < this._menuButtons.Length; i++)
						{
							this._menuButtons[i].Selected = i == 0;
						}

						// When coming back from settings, the pooled settings instance is
						// released, and the pause state recorded on first opening is kept.
						// Otherwise the current pause state is recorded.
						if (this._settingsInstance)
						{
							this._settingsInstance.OnClose -= this.OnMenuClick;
							Pool.Destroy(this._settingsInstance);
							this._settingsInstance = null;
						}
						else
						{
							this._wasPausedBeforeMenu = Client.Game.Model.GeneralModel.IsPaused.V;
						}

						this._menuScreen.SetActive(true);
						this._menuOpenTime = Time.realtimeSinceStartupAsDouble;
						Hotkey.Suspend = true;

						// For workshop levels, the model's title is shown and the author button
						// gets Name as its parameter. Otherwise Name is the level name and the
						// author button is hidden.
						if (LevelLoader.CurrentParameters.WorkshopId != 0)
						{
							this._menuScreenLevelName.text = Client.Game.Model.GeneralModel.Title.V;
							this._menuScreenAuthor.SetParameters(LevelLoader.CurrentParameters.Name);
							this._menuScreenAuthorButton.SetActive(true);
						}
						else
						{
							this._menuScreenLevelName.text = LevelLoader.CurrentParameters.Name;
							this._menuScreenAuthorButton.SetActive(false);
						}

						// Pausing on opening is what OnMenuContinueClicl later undoes.
						Client.Game.ActionSender.SendAction(new ChangeGameStatusAction {IsPaused = true, SuppressTriggerEvent = true});
					}
				}
			}
		}

		public void OnMenuSettingsClick()
		{
			// Passing false to SetParent keeps the prefab's local layout under _settingsParent.
			// Closing settings calls OnMenuClick, which reopens the menu through the
			// settings-instance branch.
			this._settingsInstance = Pool.Instantiate(this._settingsVCPrefab);
			this._settingsInstance.transform.SetParent(this._settingsParent, false);
			this._settingsInstance.OnClose += this.OnMenuClick;
			this._menuScreen.SetActive(false);
		}

		public void OnMenuContinueClicl()
		{
			this._menuScreen.SetActive(false);
			Hotkey.Suspend = false;
			// Restores the pause state recorded when the menu first opened; a game paused before
			// opening stays paused.
			Client.Game.ActionSender.SendAction(new ChangeGameStatusAction
			{
				IsPaused = this._wasPausedBeforeMenu,
				SuppressTriggerEvent = true
			});
		}

		public void OnQuitClick()
		{
			if (!LevelLoader.CurrentParameters.IsEditor)
			{
				// The quit analytics event is sent only outside the editor.
				AnalyticsEvent.LevelQuit(LevelLoader.CurrentParameters.AnalyticsName);
			}

			VictoryScreenVC.DoQuit(LevelLoader.CurrentParameters.WorkshopId);
		}

		public void OnSkipLevelClick()
		{
			// Loads the default save, marks the level after the current bundle index as available,
			// commits it under the same key, then opens the level selector.
			SavedData data = SavedData.Load("SavedData.Default");
			data.SetAvailableNext(LevelLoader.CurrentParameters.Bundle, LevelLoader.CurrentParameters.LevelIndex);
			data.Commit("SavedData.Default");
			LevelLoader.LoadLevelSelector();
		}

		public void OnLevelAuthorClick()
		{
			Workshop.ShowObjectsListInBrowserByAuthor(Client.Game.Model.GeneralModel.AuthorSteamId.V);
		}

		/// <summary>
		/// SetMode maps Idle to all flags cleared and each other value to its matching
		/// InterfaceRuntime flag.
		/// </summary>
		public enum InterfaceMode
		{
			Idle,
			Rails,
			Tunnels,
			Bridges,
			Destroying
		}

		[SerializeField] private GameObject _hudPanel;

		// Bottom Left
		[SerializeField] private Text _fundsText;
		/// <summary>
		/// The junction buttons are not matched in OnModeToggle, so clicking one selects Idle.
		/// </summary>
		[SerializeField] private Button _junctionToggle;
		[SerializeField] private Button _junctionToggleAlt;
		[SerializeField] private Button _railsToggle;
		[SerializeField] private Button _railsToggleAlt;
		[SerializeField] private Button _destroyToggle;
		[SerializeField] private Button _destroyToggleAlt;
		[SerializeField] private Button _bridgeToggle;
		[SerializeField] private Button _bridgeToggleAlt;
		[SerializeField] private Button _tunnelToggle;
		[SerializeField] private Button _tunnelToggleAlt;

		// Top Right
		[SerializeField] private Toggle _pauseToggle;
		[SerializeField] private Toggle _speed1XToggle;
		[SerializeField] private Toggle _speed2XToggle;
		[SerializeField] private Toggle _speed4XToggle;

		[SerializeField] private Text _timeLabel;
		[SerializeField] private Text _time1Label;
		[SerializeField] private Image _time1Progress;
		[SerializeField] private GameObject _time1IconFailed;
		[SerializeField] private Text _time2Label;
		[SerializeField] private Image _time2Progress;
		[SerializeField] private GameObject _time2IconFailed;
		[SerializeField] private Text _time3Label;
		[SerializeField] private Image _time3Progress;
		[SerializeField] private GameObject _time3IconFailed;

		[SerializeField] private Image _challengeABackground;
		[SerializeField] private Image _challengeAIcon;
		[SerializeField] private Image _challengeAProgress;
		[SerializeField] private GameObject _challengeAIconFailed;
		[SerializeField] private Image _challengeBBackground;
		[SerializeField] private Image _challengeBIcon;
		[SerializeField] private Image _challengeBProgress;
		[SerializeField] private GameObject _challengeBIconFailed;
		[SerializeField] private GameObject _gameInterface;
		[SerializeField] private Sprite _challengeSprite;
		[SerializeField] private Sprite _challengeCompletedSprite;

		[SerializeField] private GameObject _menuScreen;

		[SerializeField] private Text _menuScreenLevelName;
		[SerializeField] private GameObject _menuScreenAuthorButton;
		[SerializeField] private Localized _menuScreenAuthor;
		[SerializeField] private SettingsVC _settingsVCPrefab;
		[SerializeField] private Transform _settingsParent;

		[SerializeField] private Tooltip _time1Tooltip;
		[SerializeField] private Tooltip _time2Tooltip;
		[SerializeField] private Tooltip _time3Tooltip;
		[SerializeField] private Tooltip _challenge1Tooltip;
		[SerializeField] private Tooltip _challenge2Tooltip;

		/// <summary>
		/// OnMenuClick marks the first of these as selected each time the menu opens.
		/// </summary>
		[SerializeField] private GamepadMenuButtonView[] _menuButtons;
		[SerializeField] private Graphic[] _freezeIndicators;

		/// <summary>
		/// Pause state captured when the menu opens from gameplay and restored on continue.
		/// </summary>
		bool _wasPausedBeforeMenu;
		private SettingsVC _settingsInstance;
		/// <summary>
		/// Starts at −1 so the first time update always writes the label.
		/// </summary>
		private int _levelTimeCache = -1;
		/// <summary>
		/// Static, so the countdown is shared by every instance and DelayAutoSwithModeOff can set
		/// it without one.
		/// </summary>
		static float _lastToggleTime;
		bool _returnToSwitchMode;
		/// <summary>
		/// Real time at menu opening, used by the 0.1 s Escape guard.
		/// </summary>
		double _menuOpenTime;

		/// <summary>
		/// Starts false, so an initial TimeFrozen of 0 triggers nothing, while a nonzero initial
		/// value plays the freeze-in sound and fade.
		/// </summary>
		bool _lastTimeFrozen;
	}
}
