/*
 * Runs the game's tutorial hints as coroutines that share one MessageBoxVC. Start checks the
 * loaded level and per-tutorial flags in PersistentData, then starts one coroutine for each
 * tutorial still pending. Each coroutine waits until no box is visible and, where it asks, until
 * EventPassed reports its trigger. It then shows a box keyed "Tutorial{n}" and anchored to the
 * Transform that GetTarget picks, and may close the box itself once the player does the action
 * shown. The first-level sequence advances _nextTutorialNumber from 0 towards 23. Targets that are
 * world positions use the shared _tempObj anchor, so that object must exist before GetTarget needs
 * it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using Shared;
using Shared.Model;
using Shared.Model.Utils;
using World;
using Server.Updaters;
using UI;
using Client;
using Client.Runtime;
using UI.Views;
using Hull.Types;
using Utilities;

namespace UI.ViewControllers
{
	/// <summary>
	/// Scene component whose serialized Transforms and Hotkeys are the fixed UI anchors and key
	/// hints for the boxes. Everything else is read each frame from Game.Model, Game.Runtime and
	/// objects found in the scene.
	/// </summary>
	public class TutorialVC: MonoBehaviour
	{
		[SerializeField] private Transform _buildModeButton;
		[SerializeField] private Transform _destroyModeButton;
		[SerializeField] private Transform _bridgeModeButton;
		[SerializeField] private Transform _tunnelModeButton;
		[SerializeField] private Transform _pauseButton;
		[SerializeField] private Transform _addTrainButton;
		[SerializeField] private Transform _timeStar;
		[SerializeField] private Transform _challengeStar;
		[SerializeField] private Transform _scheduleTrainButton;
		[SerializeField] private Transform _scheduledCounter;

		/// <summary>
		/// The hotkeys are read through InputManager.GetKeyCode with their Name and Default, so the
		/// box shows the key as currently bound.
		/// </summary>
		[SerializeField] private Hotkey _buildModeHotkey;
		[SerializeField] private Hotkey _destroyModeHotkey;
		[SerializeField] private Hotkey _bridgeModeHotkey;
		[SerializeField] private Hotkey _tunelModeHotkey;
		[SerializeField] private Hotkey _pauseHotkey;

		/// <summary>
		/// Steps listed here are shown as soon as no other box is visible. ShowTutorial waits on
		/// EventPassed for any step not listed; for example, step 2 waits until rail building mode
		/// is active.
		/// </summary>
		private readonly int[] _tutorialHints = new int[] {0, 1, 3, 4, 5, 7, 8, 9, 13, 14, 16, 18, 19, 20, 22};

		/// <summary>
		/// Current step of the first-level sequence. ShowTutorial keeps looping while it is below
		/// 23, and Stop ends the loop by setting it to 23.
		/// </summary>
		private int _nextTutorialNumber;
		/// <summary>
		/// Invisible anchor that GetTarget moves to world positions such as a cell centre or the
		/// mouse point. Every assignment in Start replaces this reference, so later users move
		/// whichever dummy was created last.
		/// </summary>
		private GameObject _tempObj;
		/// <summary>
		/// Set by EventPassed(17): the cell under the arrow and its arrow state at that moment.
		/// Step 17 closes once the live state differs from _initialArrow.
		/// </summary>
		private Vector2I _arrowCell;
		private bool _initialArrow;

		/// <summary>
		/// ProductionVC whose build button was active when ShowTutorial began; BlinkBuildButton
		/// pulses that button's image.
		/// </summary>
		private ProductionVC _buildingProductionVC;

		/// <summary>
		/// Picks the tutorials for the loaded level. A flag of 0 in PersistentData means the
		/// tutorial has not been marked as seen. Coroutines started here run side by side, and the
		/// MessageBoxVC.IsVisible checks inside them are what keep two boxes from opening at once.
		/// </summary>
		private void Start()
		{
			// Workshop levels (non-zero WorkshopId) get no tutorials at all.
			if(LevelLoader.CurrentParameters.WorkshopId != 0)
				return;
			
			// Only the first level of bundle "s1" runs the step-by-step sequence. It needs the
			// dummy for positional steps such as 2, 3 and 17.
			if(LevelLoader.CurrentParameters.LevelIndex == 0 && LevelLoader.CurrentParameters.Bundle == "s1")
			{
				_tempObj = new GameObject("TutorialDummy");
				AnalyticsEvent.TutorialStart();
				StartCoroutine(ShowTutorial());
			}
			// These five tutorials are gated only by their flag, so they can start on any level.
			// They then wait inside the coroutine for conditions such as a broken train or bridges
			// being allowed.
			if(PersistentData.GetInt($"Tutorial:AddTrain", 0) == 0)
			{
				StartCoroutine(AddTrainTutorial());
			}
			if(PersistentData.GetInt($"Tutorial:BreakTrain", 0) == 0)
			{
				StartCoroutine(BreakTrainTutorial());
			}
			if(PersistentData.GetInt($"Tutorial:UpgradeTrain", 0) == 0)
			{
				StartCoroutine(UpgradeTrainTutorial());
			}

			if(PersistentData.GetInt($"Tutorial:BuildBridge", 0) == 0)
			{
				StartCoroutine(BuildBridgeTutorial());
			}
			if(PersistentData.GetInt($"Tutorial:BuildTunnel", 0) == 0)
			{
				StartCoroutine(BuildTunnelTutorial());
			}
			// The rest are tied to one bundle and level index and create a fresh dummy, because
			// their targets are fixed terrain cells or world objects.
			if(PersistentData.GetInt($"Tutorial:Slope", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "s1" && LevelLoader.CurrentParameters.LevelIndex == 1)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(SlopeTutorial());
			}
			if(PersistentData.GetInt($"Tutorial:Electricity", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "s3" && LevelLoader.CurrentParameters.LevelIndex == 0)
			{
				StartCoroutine(ElectricityTutorial());
			}
			if(PersistentData.GetInt($"Tutorial:Tesla", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "s3" && LevelLoader.CurrentParameters.LevelIndex == 6)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(TeslaTutorial());
			}
			if(PersistentData.GetInt($"Tutorial:Drainage", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "s3" && LevelLoader.CurrentParameters.LevelIndex == 9)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(DrainageTutorial());
			}
			if(PersistentData.GetInt($"Tutorial:LongTrain", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "s4" && LevelLoader.CurrentParameters.LevelIndex == 1)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(LongTrainTutorial());
			}
			if(PersistentData.GetInt($"Tutorial:Customs", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "s4" && LevelLoader.CurrentParameters.LevelIndex == 4)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(CustomsTutorial());
			}

			// The four colour-train tutorials start only when ColorTrainsModel.Limit is positive.
			// Each has its own flag and coroutine, so each one is shown on its own trigger.
			if(PersistentData.GetInt($"Tutorial:ColorTrains0", 0) == 0 && Game.Model.ColorTrainsModel.Limit.V > 0)
			{
				StartCoroutine(ColorTrainsTutorial(0));
			}
			if(PersistentData.GetInt($"Tutorial:ColorTrains1", 0) == 0 && Game.Model.ColorTrainsModel.Limit.V > 0)
			{
				StartCoroutine(ColorTrainsTutorial(1));
			}
			if(PersistentData.GetInt($"Tutorial:ColorTrains2", 0) == 0 && Game.Model.ColorTrainsModel.Limit.V > 0)
			{
				StartCoroutine(ColorTrainsTutorial(2));
			}
			if(PersistentData.GetInt($"Tutorial:ColorTrains3", 0) == 0 && Game.Model.ColorTrainsModel.Limit.V > 0)
			{
				StartCoroutine(ColorTrainsTutorial(3));
			}

			// The number passed to BuildingTutorial serves both as the GetTarget case and as the
			// message key, so 44 shows "Tutorial44" anchored by GetTarget(44).
			if(PersistentData.GetInt($"Tutorial:PaidDrivethrough", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "dlc2s1" && LevelLoader.CurrentParameters.LevelIndex == 1)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(BuildingTutorial(44));
			}
			if(PersistentData.GetInt($"Tutorial:CountedDrivethrough", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "dlc2s1" && LevelLoader.CurrentParameters.LevelIndex == 2)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(BuildingTutorial(42));
			}
			if(PersistentData.GetInt($"Tutorial:OneWayDrivethrough", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "dlc2s1" && LevelLoader.CurrentParameters.LevelIndex == 4)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(BuildingTutorial(43));
			}
			if(PersistentData.GetInt($"Tutorial:Decompositor", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "dlc2s1" && LevelLoader.CurrentParameters.LevelIndex == 6)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(BuildingTutorial(46));
			}
			if(PersistentData.GetInt($"Tutorial:Warehouse", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "dlc2s1" && LevelLoader.CurrentParameters.LevelIndex == 8)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(BuildingTutorial(47));
			}
			if(PersistentData.GetInt($"Tutorial:EmbargoStation", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "dlc2s2" && LevelLoader.CurrentParameters.LevelIndex == 1)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(BuildingTutorial(45));
			}
			if(PersistentData.GetInt($"Tutorial:FastTrack", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "dlc4s1" && LevelLoader.CurrentParameters.LevelIndex == 8)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(BuildingTutorial(48));
			}
			if(PersistentData.GetInt($"Tutorial:Gates", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "dlc4s2" && LevelLoader.CurrentParameters.LevelIndex == 1)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(BuildingTutorial(49));
			}
			if(PersistentData.GetInt($"Tutorial:Booster", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "dlc5s1" && LevelLoader.CurrentParameters.LevelIndex == 0)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(BuildingTutorial(50));
			}
			if(PersistentData.GetInt($"Tutorial:TimeFreeze", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "dlc5s1" && LevelLoader.CurrentParameters.LevelIndex == 1)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(BuildingTutorial(51));
			}
			if(PersistentData.GetInt($"Tutorial:IncrementalPaidDrivethrough", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "dlc5s1" && LevelLoader.CurrentParameters.LevelIndex == 2)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(BuildingTutorial(52));
			}
			if(PersistentData.GetInt($"Tutorial:CloningFacility", 0) == 0 && LevelLoader.CurrentParameters.Bundle == "dlc6s1" && LevelLoader.CurrentParameters.LevelIndex == 0)
			{
				_tempObj = new GameObject("TutorialDummy");
				StartCoroutine(BuildingTutorial(53));
			}
		}
		
		/// <summary>
		/// Ends the sequence early. If no box is open, ShowTutorial leaves its loop on the next
		/// frame. If a box is open, it leaves once that box closes and the step is incremented past
		/// 23. Either way TutorialComplete is still sent.
		/// </summary>
		public void Stop()
		{
			_nextTutorialNumber = 23;
		}

		/// <summary>
		/// Waits one second and then polls every frame. The flag is written before the box is
		/// shown, so the hint is not shown again on later loads even if the level is left with it
		/// open.
		/// </summary>
		private IEnumerator AddTrainTutorial()
		{
			yield return new WaitForSeconds(1f);
			while(true)
			{
				if(!MessageBoxVC.IsVisible && EventPassed(23))
				{
					PersistentData.SetInt($"Tutorial:AddTrain", 1);
					MessageBoxVC.Show(GetTarget(23), Vector2.zero, $"Tutorial{23}");
					
					while(MessageBoxVC.IsVisible)
					{
						// Closes the hint once the garage holds more trains than the level started
						// with, meaning the player has added one.
						if(Game.Model.TrainsModel.GarageTrainsCount() > Game.Model.TrainsModel.InitialTrainCount.V)
						{
							MessageBoxVC.Close();
						}
						yield return null;
					}
					break;
				}
				yield return null;
			}
		}

		/// <summary>
		/// Same polling pattern as AddTrainTutorial. It triggers while any train is broken and
		/// closes once none is broken.
		/// </summary>
		private IEnumerator BreakTrainTutorial()
		{
			yield return new WaitForSeconds(1f);
			while(true)
			{
				if(!MessageBoxVC.IsVisible && EventPassed(24))
				{
					PersistentData.SetInt($"Tutorial:BreakTrain", 1);
					MessageBoxVC.Show(GetTarget(24), Vector2.zero, $"Tutorial{24}");
					
					while(MessageBoxVC.IsVisible)
					{
						if(!Game.Model.TrainsModel.Trains.Any(t => t.Value.IsBroken.V))
						{
							MessageBoxVC.Close();
						}
						yield return null;
					}
					break;
				}
				yield return null;
			}
		}
		
		/// <summary>
		/// Triggers when the initial train epoch is below the maximum epoch. It closes as soon as
		/// any train's engine generation differs from InitialTrainEpoch, which also ends the
		/// coroutine at once through yield break.
		/// </summary>
		private IEnumerator UpgradeTrainTutorial()
		{
			yield return new WaitForSeconds(1f);
			while(true)
			{
				if(!MessageBoxVC.IsVisible && EventPassed(25))
				{
					PersistentData.SetInt($"Tutorial:UpgradeTrain", 1);
					MessageBoxVC.Show(GetTarget(25), Vector2.zero, $"Tutorial{25}");
					
					while(MessageBoxVC.IsVisible)
					{
						if(Game.Model.TrainsModel.Trains.Any(t => PrefabsHolder.Prefabs.FindEngineObject(t.Value.Engine.PrefabId.V).Parameters.Generation != Game.Model.TrainsModel.InitialTrainEpoch.V))
						{
							MessageBoxVC.Close();
							yield break;
						}
						yield return null;
					}
					break;
				}
				yield return null;
			}
		}

		/// <summary>
		/// Creates its own anchor after the delay, replacing the shared reference. Two phases: the
		/// first (26) points at the bridge-mode button with its hotkey, and the second (27) appears
		/// once bridge building mode is active.
		/// </summary>
		private IEnumerator BuildBridgeTutorial()
		{
			yield return new WaitForSeconds(1f);
			_tempObj = new GameObject("TutorialDummy");
			
			while(true)
			{
				if(!MessageBoxVC.IsVisible && EventPassed(26))
				{
					PersistentData.SetInt($"Tutorial:BuildBridge", 1);
					MessageBoxVC.Show(GetTarget(26), Vector2.zero, $"Tutorial{26}", InputManager.GetKeyCode(_bridgeModeHotkey.Name, _bridgeModeHotkey.Default));
					
					while(MessageBoxVC.IsVisible)
					{
						if(Game.Runtime.InterfaceRuntime.IsBuildingBridge)
						{
							MessageBoxVC.Close();
						}
						yield return null;
					}
					break;
				}
				yield return null;
			}
			
			// The flag was already written in the first phase, so this follow-up box is not gated
			// by a flag of its own. GetTarget has no case for 27, so the box is given a null
			// target with an upward offset, and nothing here closes it.
			while(true)
			{
				if(!MessageBoxVC.IsVisible && EventPassed(27))
				{
					MessageBoxVC.Show(GetTarget(27), new Vector2(0f, 0.25f), $"Tutorial{27}");
					break;
				}
				yield return null;
			}
		}
		
		/// <summary>
		/// Same shape as the first bridge phase. EventPassed(28) holds whenever tunnels are not
		/// prohibited, and the box closes when tunnel building mode becomes active.
		/// </summary>
		private IEnumerator BuildTunnelTutorial()
		{
			yield return new WaitForSeconds(1f);
			while(true)
			{
				if(!MessageBoxVC.IsVisible && EventPassed(28))
				{
					PersistentData.SetInt($"Tutorial:BuildTunnel", 1);
					MessageBoxVC.Show(GetTarget(28), Vector2.zero, $"Tutorial{28}", InputManager.GetKeyCode(_tunelModeHotkey.Name, _tunelModeHotkey.Default));
					
					while(MessageBoxVC.IsVisible)
					{
						if(Game.Runtime.InterfaceRuntime.IsBuildingTunnel)
						{
							MessageBoxVC.Close();
						}
						yield return null;
					}
					break;
				}
				yield return null;
			}
		}
		
		/// <summary>
		/// Triggers when rail building mode is on and anchors at a fixed terrain cell through the
		/// dummy. The player must dismiss it.
		/// </summary>
		private IEnumerator SlopeTutorial()
		{
			yield return new WaitForSeconds(1f);
			while(true)
			{
				if(!MessageBoxVC.IsVisible && EventPassed(29))
				{
					PersistentData.SetInt($"Tutorial:Slope", 1);
					MessageBoxVC.Show(GetTarget(29), Vector2.zero, $"Tutorial{29}");
					break;
				}
				yield return null;
			}
		}
		
		/// <summary>
		/// Checks only once, one second in. If another box is visible then, the tutorial is skipped
		/// for this run. Otherwise it chains two boxes, the electricity producer (30) and then a
		/// production that requires electricity (31), each waiting for the previous box to close.
		/// </summary>
		private IEnumerator ElectricityTutorial()
		{
			yield return new WaitForSeconds(1f);

			if(!MessageBoxVC.IsVisible)
			{
				MessageBoxVC.Show(GetTarget(30), Vector2.zero, $"Tutorial{30}");
				while(MessageBoxVC.IsVisible)
				{
					yield return null;
				}
				MessageBoxVC.Show(GetTarget(31), Vector2.zero, $"Tutorial{31}");
				while(MessageBoxVC.IsVisible)
				{
					yield return null;
				}
			}
		}
		
		/// <summary>
		/// One-shot box at a fixed world point, with the same skip-if-busy check as
		/// ElectricityTutorial.
		/// </summary>
		private IEnumerator TeslaTutorial()
		{
			yield return new WaitForSeconds(1f);

			if(!MessageBoxVC.IsVisible)
			{
				MessageBoxVC.Show(GetTarget(32), Vector2.zero, $"Tutorial{32}");
				while(MessageBoxVC.IsVisible)
				{
					yield return null;
				}
			}
		}
		
		/// <summary>
		/// One-shot box at a fixed terrain cell, skipped if another box is visible at the
		/// one-second mark.
		/// </summary>
		private IEnumerator DrainageTutorial()
		{
			yield return new WaitForSeconds(1f);

			if(!MessageBoxVC.IsVisible)
			{
				MessageBoxVC.Show(GetTarget(33), Vector2.zero, $"Tutorial{33}");
				while(MessageBoxVC.IsVisible)
				{
					yield return null;
				}
			}
		}
		
		/// <summary>
		/// One-shot box at a fixed terrain cell, skipped if another box is visible at the
		/// one-second mark.
		/// </summary>
		private IEnumerator LongTrainTutorial()
		{
			yield return new WaitForSeconds(1f);

			if(!MessageBoxVC.IsVisible)
			{
				MessageBoxVC.Show(GetTarget(34), Vector2.zero, $"Tutorial{34}");
				while(MessageBoxVC.IsVisible)
				{
					yield return null;
				}
			}
		}
		
		/// <summary>
		/// One-shot box at a fixed terrain cell, skipped if another box is visible at the
		/// one-second mark.
		/// </summary>
		private IEnumerator CustomsTutorial()
		{
			yield return new WaitForSeconds(1f);

			if(!MessageBoxVC.IsVisible)
			{
				MessageBoxVC.Show(GetTarget(35), Vector2.zero, $"Tutorial{35}");
				while(MessageBoxVC.IsVisible)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// n picks one of four colour-train hints. Unlike the earlier tutorials, each case writes
		/// its flag only after its box has closed, so a hint not yet finished is offered again on
		/// the next load.
		/// </summary>
		private IEnumerator ColorTrainsTutorial(int n)
		{
			yield return new WaitForSeconds(1f);

			switch(n)
			{
				case 0:
					// Three seconds in total before polling starts. It then waits for a complete
					// production of a coloured resource that has stored resources, and for no box
					// to be visible.
					yield return new WaitForSeconds(2f);
					while(MessageBoxVC.IsVisible || !Game.Model.LevelObjectsModel.Productions.Any(p => ColorTrainsUpdater.IsColoredResource(p.Value.ProducingResource.V) && !p.Value.Incomplete.V && p.Value.StoredResources.Count > 0))
					{
						yield return null;
					}
					var station = UnityEngine.Object.FindObjectsOfType<ColorStationVC>().FirstOrDefault(s => s.OutgoingIconVisible);
					// Anchors on the first ColorStationVC showing its outgoing icon, or on null if
					// none is found. The loop ends early once that station's icon hides, and the
					// box is then closed explicitly.
					MessageBoxVC.Show(station ? station.transform : null, Vector2.zero, $"Tutorial{37}");
					while(MessageBoxVC.IsVisible)
					{
						if(station != null && !station.OutgoingIconVisible)
							break;
						yield return null;
					}
					if(MessageBoxVC.IsVisible)
						MessageBoxVC.Close();
					
					PersistentData.SetInt($"Tutorial:ColorTrains0", 1);
					break;
				
				case 1:
					// Cases 1 and 2 wait on the same TrainsScheduled counter with thresholds 7 and
					// 4. As the count rises from 0, case 2's box comes first at 4, and case 1
					// follows once that box is closed and the count has reached 7.
					while(MessageBoxVC.IsVisible || Game.Model.ColorTrainsModel.TrainsScheduled.V < 7)
						yield return null;
					
					MessageBoxVC.Show(GetTarget(38), Vector2.zero, $"Tutorial{38}");
					while(MessageBoxVC.IsVisible)
					{
						yield return null;
					}
					PersistentData.SetInt($"Tutorial:ColorTrains1", 1);
					break;
				
				case 2:
					while(MessageBoxVC.IsVisible || Game.Model.ColorTrainsModel.TrainsScheduled.V < 4)
						yield return null;
					
					MessageBoxVC.Show(GetTarget(39), Vector2.zero, $"Tutorial{39}");
					while(MessageBoxVC.IsVisible)
					{
						yield return null;
					}
					PersistentData.SetInt($"Tutorial:ColorTrains2", 1);
					break;
				
				case 3:
					// Waits until ForcedProduction holds a non-empty string, then points at the
					// station whose alert is visible (case 40 in GetTarget).
					while(MessageBoxVC.IsVisible || String.IsNullOrEmpty(Game.Model.ColorTrainsModel.ForcedProduction.V))
						yield return null;
					
					MessageBoxVC.Show(GetTarget(40), Vector2.zero, $"Tutorial{40}");
					while(MessageBoxVC.IsVisible)
					{
						yield return null;
					}
					
					PersistentData.SetInt($"Tutorial:ColorTrains3", 1);
					break;
			}
		}

		/// <summary>
		/// Generic one-shot box for the level-specific object tutorials. It checks once after one
		/// second and is skipped if another box is visible then. It does not write any flag.
		/// </summary>
		private IEnumerator BuildingTutorial(int index)
		{
			yield return new WaitForSeconds(1f);
			if(!MessageBoxVC.IsVisible)
			{
				MessageBoxVC.Show(GetTarget(index), Vector2.zero, $"Tutorial{index}");
				while(MessageBoxVC.IsVisible)
				{
					yield return null;
				}
			}
		}
		
		/// <summary>
		/// The step-by-step tutorial for the first level. Each frame, when no box is open and the
		/// current step is either a plain hint or its event has passed, it shows that step,
		/// auto-closes it on the matching player action, and moves to the next step.
		/// </summary>
		private IEnumerator ShowTutorial()
		{
			yield return new WaitForSeconds(1f);

			// Remembers the first ProductionVC with a visible build button, for step 12's
			// blinking. If none is found the field stays null.
			foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
			{
				if(productionVC.BuildButton.gameObject.activeInHierarchy)
				{
					_buildingProductionVC = productionVC;
					break;
				}
			}
			
			while(_nextTutorialNumber < 23)
			{
				if(!MessageBoxVC.IsVisible)
				{
					if(_tutorialHints.Contains(_nextTutorialNumber) || EventPassed(_nextTutorialNumber))
					{
						var offset = Vector2.zero;
						// Vertical offsets: steps 4 and 15 show the box 0.25 above the target, and
						// steps 19 and 20 show it 0.25 below.
						if(_nextTutorialNumber == 4 || _nextTutorialNumber == 15)
							offset = new Vector2(0f, 0.25f);
						if(_nextTutorialNumber == 19 || _nextTutorialNumber == 20)
							offset = new Vector2(0f, -0.25f);
						
						switch(_nextTutorialNumber)
						{
							case 1:
							case 14:
								MessageBoxVC.Show(GetTarget(_nextTutorialNumber), offset, $"Tutorial{_nextTutorialNumber}", InputManager.GetKeyCode(_buildModeHotkey.Name, _buildModeHotkey.Default));
								break;
							
							case 5:
								MessageBoxVC.Show(GetTarget(_nextTutorialNumber), offset, $"Tutorial{_nextTutorialNumber}", InputManager.GetKeyCode(_destroyModeHotkey.Name, _destroyModeHotkey.Default));
								break;
							case 16:
								MessageBoxVC.Show(GetTarget(_nextTutorialNumber), offset, $"Tutorial{_nextTutorialNumber}", InputManager.GetKeyCode(_pauseHotkey.Name, _pauseHotkey.Default));
								break;
							default:
								MessageBoxVC.Show(GetTarget(_nextTutorialNumber), offset, $"Tutorial{_nextTutorialNumber}");
								break;
						}
						// Step 12 starts the build-button pulse in its own coroutine, which stops
						// by itself once that button is hidden.
						if(_nextTutorialNumber == 12)
							StartCoroutine(BlinkBuildButton());
						
						if(_nextTutorialNumber == 0)
							MessageBoxVC.ShowButtons(true);
						
						AnalyticsEvent.TutorialStep(_nextTutorialNumber);
						// Runs each frame while the box is open and closes it once the step's
						// action is seen. Steps without a case here wait for the player to dismiss
						// the box.
						while(MessageBoxVC.IsVisible)
						{
							switch(_nextTutorialNumber)
							{
								case 1:
								case 14:
									if(Game.Runtime.InterfaceRuntime.IsBuildingRails)
									{
										MessageBoxVC.Close();
									}
									break;
								
								// Steps 2, 15 and 19 close when the rails painter starts painting.
								// Step 3 closes when painting stops, so together they follow one
								// drag from start to release.
								case 2:
								case 15:
								case 19:
									if(RailsPainter.GetPainter(false).IsPainging)
									{
										MessageBoxVC.Close();
									}
									break;
								
								case 3:
									if(!RailsPainter.GetPainter(false).IsPainging)
									{
										MessageBoxVC.Close();
									}
									break;
								
								case 5:
									if(Game.Runtime.InterfaceRuntime.IsDestroying)
									{
										MessageBoxVC.Close();
									}
									break;
								
								case 6:
								case 18:
									if(Game.Model.TrainsModel.Trains.Any(t => t.Value.Engine.IsDispatched.V && t.Value.ResourceType.V == ResourceType.Workers))
									{
										MessageBoxVC.Close();
									}
									break;
								
								case 10:
									if(Game.Model.TrainsModel.Trains.Any(t => t.Value.Engine.IsDispatched.V && t.Value.ResourceType.V == ResourceType.Logs))
									{
										MessageBoxVC.Close();
									}
									break;
								
								case 11:
									// Step 11 closes once no dispatched train is away from a
									// station.
									if(!Game.Model.TrainsModel.Trains.Any(t => t.Value.Engine.IsDispatched.V && !t.Value.OnStation.V))
									{
										MessageBoxVC.Close();
									}
									break;
								
								case 12:
									if(Game.Model.LevelObjectsModel.Productions.Any(p => p.Value.ProducingResource.V == ResourceType.Boards && !p.Value.Incomplete.V))
									{
										MessageBoxVC.Close();
									}
									break;
								
								case 16:
									if(Game.Model.GeneralModel.IsPaused.V)
									{
										MessageBoxVC.Close();
									}
									break;
								
								case 17:
									// Compares against the state captured by EventPassed(17); any
									// toggle of the arrow at that cell closes the box.
									if(_initialArrow != Game.Model.TerrainModel.GetArrowState(Game.Model.RailsModel, _arrowCell))
									{
										MessageBoxVC.Close();
									}
									break;
							}
							yield return null;
						}
						_nextTutorialNumber++;
						// No one-second pause before steps 3 and 4, so they follow the previous
						// step at once. Step 3 anchors at the current mouse point.
						if(_nextTutorialNumber != 3 && _nextTutorialNumber != 4)
							yield return new WaitForSeconds(1f);
					}
				}
				yield return null;
			}
			AnalyticsEvent.TutorialComplete();
		}

		/// <summary>
		/// Pulses the alpha of the remembered build button between 0.5 and 1. p moves by 4 per
		/// unscaled second, so it still runs while the game is paused. At 60 fps p changes by about
		/// 0.067 per frame and turns about every 15 frames. The direction flips only after p leaves
		/// [0, 1], so it can overshoot slightly. The loop ends when the button goes inactive,
		/// leaving its last alpha in place.
		/// </summary>
		private IEnumerator BlinkBuildButton()
		{
			float p = 0;
			Image img = _buildingProductionVC.BuildButton.GetComponent<Image>();
			Color c = img.color; 
			int dp = 1;
			while(_buildingProductionVC.BuildButton.gameObject.activeInHierarchy)
			{
				c.a = 0.5f + p * 0.5f;
				img.color = c;
				p += Time.unscaledDeltaTime * dp * 4;
				if(p > 1) dp = -1;
				if(p < 0) dp = 1;
				yield return null;
			}
		}
		
		/// <summary>
		/// Maps a tutorial number to the Transform the box points at. Fixed cases return serialized
		/// UI anchors, search cases scan the scene for the first matching view, and positional
		/// cases move _tempObj. Search cases 6 to 13 and 24 to 31 return null when nothing matches,
		/// as do unknown numbers. Cases 42 to 53 fall back to the dummy instead.
		/// </summary>
		private Transform GetTarget(int index)
		{
			switch(index)
			{
				case 1:
				case 14:
					return _buildModeButton;
				
				case 2:
					// Walks every highlighted cell, so the dummy ends at the last cell marked
					// CanBuildRails. If no cell is marked, the dummy keeps its previous position.
					for(int i = 0; i < Game.Runtime.RailsRuntime.CellHilights.Length; i++)
					{
						if(Game.Runtime.RailsRuntime.CellHilights[i] == RailsRuntime.CellHilight.CanBuildRails)
						{
							var cell = Game.Model.TerrainModel.GetCell(i);
							_tempObj.transform.position = Game.Model.TerrainModel.GetCellCenter(cell.X, cell.Y);
						}
					}
					return _tempObj.transform;
				
				case 3:
					var p = Input.mousePosition;
					// ScreenToWorldPoint treats z as distance from the camera, so the anchor sits
					// 10 units in front of the camera under the cursor.
					p.z = 10;
					_tempObj.transform.position = Game.Camera.ScreenToWorldPoint(p);
					return _tempObj.transform;
				
				case 5:
					return _destroyModeButton;
				
				case 6:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						// Uses the same Value >= 2 test as EventPassed(6), so the box points at
						// the production that triggered the step.
						if(productionVC.Value >= 2)
						{
							return productionVC.ProductionIcon.transform;
						}
					}
					break;
				
				case 7:
				case 18:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						if(productionVC.ResourceType == ResourceType.Workers)
						{
							return productionVC.ProductionIcon.transform;
						}
					}
					break;
				
				case 8:
				case 9:
					// Steps 8 and 9 point at the current quest icon of the first CityVC found.
					var cityVC = UnityEngine.Object.FindObjectOfType<CityVC>();
					if(cityVC)
						return cityVC.CurrentQuestIcon.transform;
					
					break;
				
				case 10:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						if(productionVC.ResourceType == ResourceType.Logs)
						{
							return productionVC.ProductionIcon.transform;
						}
					}
					break;
				
				case 11:
					foreach(var trainVC in UnityEngine.Object.FindObjectsOfType<TrainVC>())
					{
						if(trainVC.MarkerButton.interactable)
						{
							return trainVC.MarkerButton.transform;
						}
					}
					break;
				
				case 12:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						if(productionVC.ResourceType == ResourceType.Boards)
						{
							return productionVC.BuildButton.transform;
						}
					}
					break;
				
				case 13:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						if(productionVC.ResourceType == ResourceType.Boards)
						{
							return productionVC.ProductionIcon.transform;
						}
					}
					break;
				
				case 16:
					return _pauseButton;
				
				case 17:
					_tempObj.transform.position = Game.Model.TerrainModel.GetCellCenter(_arrowCell.X, _arrowCell.Y);
					return _tempObj.transform;
				
				case 21:
					return _timeStar;
				
				case 22:
					return _challengeStar;
				
				case 23:
					return _addTrainButton;
				
				case 24:
					foreach(var trainVC in UnityEngine.Object.FindObjectsOfType<DepotTrainVC>())
					{
						if(trainVC.RepairButton.activeInHierarchy)
						{
							return trainVC.RepairButton.transform;
						}
					}
					break;
				
				case 25:
					foreach(var trainVC in UnityEngine.Object.FindObjectsOfType<DepotTrainVC>())
					{
						if(trainVC.UpgradeButton.activeInHierarchy)
						{
							return trainVC.UpgradeButton.transform;
						}
					}
					break;
				
				case 26:
					return _bridgeModeButton;
				
				case 28:
					return _tunnelModeButton;
				
				case 29:
					// Fixed cell coordinates for the level that starts SlopeTutorial; the dummy is
					// moved to that cell's centre.
					_tempObj.transform.position = Game.Model.TerrainModel.GetCellCenter(40, 29);
					return _tempObj.transform;
				
				case 30:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						if(productionVC.ResourceType == ResourceType.Electricity)
						{
							return productionVC.ProductionIcon.transform;
						}
					}
					break;
				
				case 31:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						if(productionVC.ProductionModel.RequiredResources.Contains(ResourceType.Electricity))
						{
							return productionVC.ProductionIcon.transform;
						}
					}
					break;
				
				case 32:
					// Cases 32 to 35 place the dummy at a fixed cell centre and lift it by a set
					// height, for example 4 units up for case 32.
					_tempObj.transform.position = Game.Model.TerrainModel.GetCellCenter(52, 32) + Vector3.up * 4f;
					return _tempObj.transform;
				
				case 33:
					_tempObj.transform.position = Game.Model.TerrainModel.GetCellCenter(40, 35) + Vector3.up * 0.5f;
					return _tempObj.transform;
				
				case 34:
					_tempObj.transform.position = Game.Model.TerrainModel.GetCellCenter(19, 31) + Vector3.up * 0.5f;
					return _tempObj.transform;
				
				case 35:
					_tempObj.transform.position = Game.Model.TerrainModel.GetCellCenter(55, 48) + Vector3.up * 0.75f;
					return _tempObj.transform;
				
				case 38:
					return _scheduleTrainButton;
				
				case 39:
					return _scheduledCounter;
				
				case 40:
					// Yields null when no ColorStationVC shows its alert.
					return UnityEngine.Object.FindObjectsOfType<ColorStationVC>().Where(s => s.AlertVisible).Select(s => s.transform).FirstOrDefault();
				
				case 42:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						if(productionVC.ProductionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.CountedDrivethrough)
						{
							return productionVC.ProductionIcon.transform;
						}
					}
					return _tempObj.transform;
				
				case 43:
					// The loop returns its first element, so this is the first OneWayDrivethrough
					// object in the scene, or the dummy if there is none.
					foreach(var productionObject in UnityEngine.Object.FindObjectsOfType<World.ProductionObject>().Where(p => p.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.OneWayDrivethrough))
					{
						return productionObject.transform;
					}
					return _tempObj.transform;
				
				case 44:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						if(productionVC.ProductionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.PaidDrivethrough)
						{
							return productionVC.ProductionIcon.transform;
						}
					}
					return _tempObj.transform;
				
				case 45:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						if(productionVC.ProductionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.EmbargoStation)
						{
							return productionVC.ProductionIcon.transform;
						}
					}
					return _tempObj.transform;
				
				case 46:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						if(productionVC.ProductionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Decompositor)
						{
							return productionVC.ProductionIcon.transform;
						}
					}
					return _tempObj.transform;
				
				case 47:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						if(productionVC.ProductionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Warehouse)
						{
							return productionVC.ProductionIcon.transform;
						}
					}
					return _tempObj.transform;
				
				case 48:
					foreach(var productionObject in UnityEngine.Object.FindObjectsOfType<World.ProductionObject>())
					{
						if(productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.FastTrack)
						{
							return productionObject.transform;
						}
					}
					return _tempObj.transform;
				
				case 49:
					var drawbridges = UnityEngine.Object.FindObjectsOfType<DrawbridgeVC>();
					for(int i = 0; i < drawbridges.Length; i++)
					{
						// Returns the Center of the first DrawbridgeVC found; with none, the loop
						// body never runs and the dummy is used.
						return drawbridges[i].Center;
					}
					return _tempObj.transform;
				
				case 50:
					foreach(var productionObject in UnityEngine.Object.FindObjectsOfType<World.ProductionObject>())
					{
						if(productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Booster)
						{
							return productionObject.transform;
						}
					}
					return _tempObj.transform;
				
				case 51:
					foreach(var productionObject in UnityEngine.Object.FindObjectsOfType<World.ProductionObject>())
					{
						if(productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.TimeFreeze)
						{
							return productionObject.transform;
						}
					}
					return _tempObj.transform;
				
				case 52:
					foreach(var productionObject in UnityEngine.Object.FindObjectsOfType<World.ProductionObject>())
					{
						if(productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.IncrementalPaidDrivethrough)
						{
							return productionObject.transform;
						}
					}
					return _tempObj.transform;
				
				case 53:
					foreach(var productionObject in UnityEngine.Object.FindObjectsOfType<World.ProductionObject>())
					{
						if(productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.CloningFacility)
						{
							return productionObject.transform;
						}
					}
					return _tempObj.transform;
			}

			return null;
		}

		/// <summary>
		/// Trigger conditions for steps and tutorials. Numbers without a case return false, which
		/// is why ShowTutorial lists plain hints separately in _tutorialHints.
		/// </summary>
		private bool EventPassed(int index)
		{
			switch(index)
			{
				case 2:
				case 15:
					return Game.Runtime.InterfaceRuntime.IsBuildingRails;
				
				case 6:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						if(productionVC.Value >= 2)
						{
							return true;
						}
					}
					break;
				
				case 10:
					foreach(var productionVC in UnityEngine.Object.FindObjectsOfType<ProductionVC>())
					{
						if(productionVC.Value > 0 && productionVC.ResourceType == ResourceType.Logs)
						{
							return true;
						}
					}
					break;
				
				case 11:
					foreach(var trainVC in UnityEngine.Object.FindObjectsOfType<TrainVC>())
					{
						if(trainVC.MarkerButton.interactable)
						{
							return true;
						}
					}
					break;
				
				case 12:
					return Game.Model.LevelObjectsModel.Cities.Any(c => c.Value.Quests.Count > 0 && c.Value.Quests[0].ResourceType == ResourceType.Boards);
				
				case 17:
					// Besides answering, this records the arrow's cell and its current state in
					// fields. It runs every frame while the step waits, so the baseline stays
					// current until the box actually opens.
					var arrow = UnityEngine.Object.FindObjectOfType<ArrowObject>();
					if(arrow == null)
						return false;
					
					_arrowCell = TerrainModelUtils.GetCell(arrow.transform.position);
					_initialArrow = Game.Model.TerrainModel.GetArrowState(Game.Model.RailsModel, _arrowCell);
					
					return arrow.gameObject.activeInHierarchy;
				
				case 23:
					// InitialTrainEpoch indexes TrainPrefabIds, so an epoch past the end of the
					// array means no engine to buy. For example, an array of length 1 with epoch 1
					// returns false.
					if(Game.TrainPrefabIds.Length <= Game.Model.TrainsModel.InitialTrainEpoch.V)
						return false;
					
					var id = Game.TrainPrefabIds[Game.Model.TrainsModel.InitialTrainEpoch.V];
					var eng = PrefabsHolder.Prefabs.FindEngineObject(id);
					var price = Game.Settings.GetEnginePrice(eng.Parameters);
					// The hint needs enough money for one engine of the initial epoch and every
					// train dispatched. All is true for an empty collection, so a level with no
					// trains also passes once money allows.
					if(Game.Model.GeneralModel.Money >= price)
					{
						return Game.Model.TrainsModel.Trains.All(t => t.Value.Engine.IsDispatched.V);
					}
					
					return false;
				
				case 24:
					return Game.Model.TrainsModel.Trains.Any(t => t.Value.IsBroken.V);
				
				case 25:
					// An upgrade hint makes sense only when a later epoch than the starting one is
					// available.
					return Game.Model.TrainsModel.InitialTrainEpoch.V < Game.Model.TrainsModel.MaximumTrainEpoch.V;
				
				case 26:
					return !Game.Model.GeneralModel.BridgesProhibited.V;
				
				case 27:
					return Game.Runtime.InterfaceRuntime.IsBuildingBridge;
				
				case 28:
					return !Game.Model.GeneralModel.TunnelsProhibited.V;
				
				case 29:
					return Game.Runtime.InterfaceRuntime.IsBuildingRails;
			}

			return false;
		}
		
	}
}
