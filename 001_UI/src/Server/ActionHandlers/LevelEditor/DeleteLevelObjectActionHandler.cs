/*
 * Deletes a level object by runtime id, either through the action handler or by calling the static
 * Do directly. Do drops entries that have no parameters outright. Outside editing, and unless
 * forced, it refuses permanent objects and deletions the player cannot afford. Otherwise it
 * deletes the object, or every object sharing its nonzero LinkedObjectsId, through DeleteObject,
 * then recalculates bridges and tunnels if needed. Outside editing it also records statistics and
 * achievements. DeleteObject charges the fee, removes the object from the Objects, Productions and
 * Cities collections, and clears undeletable rail flags next to bridges and tunnels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Hull.Extensions;
using Hull.Types;
using Replicator.Interface.Controller;
using Server.Challenges;
using Server.Updaters;
using Shared.Actions;
using Shared.Actions.LevelEditor;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;
using Utilities;

namespace Server.ActionHandlers.LevelEditor
{
	public class DeleteLevelObjectActionHandler : IActionHandler<TVController, TVModel, DeleteLevelObjectAction, TVClient>
	{
		public IEnumerator HandleAction(TVModel model, DeleteLevelObjectAction action, TVClient client, TVController controller)
		{
			Do(model, controller, action.RuntimeId, action.ReduceFunds, action.Force);
			return null;
		}


		public static void Do(TVModel model, TVController controller, string runtimeId, bool reduceFunds, bool force)
		{
			LevelObjectModel levelObjectModel;
			// An unknown runtime id is a silent no-op, so a repeated delete of the same id does
			// nothing.
			if (!model.LevelObjectsModel.Objects.TryGetValue(runtimeId, out levelObjectModel))
				return;

			LevelObjectParameters parameters = levelObjectModel.GetParameters(controller);
			// An object without parameters is removed from all three collections with no fee, link
			// handling, recalculation or statistics.
			if (parameters == null)
			{
				model.LevelObjectsModel.Objects.Remove(runtimeId);
				model.LevelObjectsModel.Productions.Remove(runtimeId);
				model.LevelObjectsModel.Cities.Remove(runtimeId);
				return;
			}
			
			// Used only for the affordability check; DeleteObject recomputes the fee for each
			// object it removes.
			int fee = parameters.DestroyFeeChecked(levelObjectModel);
			bool isSandboxOrAdmin = LevelLoader.IsEditing;

			// && binds tighter than ||, so a non-editing, unforced delete is blocked if the object
			// is permanent, or if funds are being reduced and a positive fee exceeds the money.
			// Example: money 50, fee 80 and reduceFunds blocks; with force set or reduceFunds
			// false, the delete proceeds.
			if (!isSandboxOrAdmin && !force && (parameters.IsPermanentChecked(levelObjectModel) || reduceFunds && fee > 0 && model.GeneralModel.Money < fee))
			{
				// The not-enough-money notice appears only for objects that are neither permanent
				// nor marked DoNotBlockDeletion; permanent objects are refused silently.
				if (!parameters.DoNotBlockDeletionChecked(levelObjectModel) && !parameters.IsPermanentChecked(levelObjectModel))
					MoneyUtils.NotEnoughMoney(Input.mousePosition, true);

				return;
			}

			if (levelObjectModel.LinkedObjectsId.V > 0)
			{
				// Ids are collected first because DeleteObject removes entries from Objects, and
				// changing a Dictionary while enumerating it throws. The group includes the target
				// itself, and each member is charged its own fee.
				List<string> runtimeIdsToDelete = new List<string>();
				foreach (KeyValuePair<string, LevelObjectModel> item in model.LevelObjectsModel.Objects)
					if (item.Value.LinkedObjectsId.V == levelObjectModel.LinkedObjectsId.V)
						runtimeIdsToDelete.Add(item.Key);

				foreach (string linked in runtimeIdsToDelete)
					DeleteObject(model, linked, model.LevelObjectsModel.Objects[linked].GetParameters(controller), reduceFunds, controller);
			}
			else
				DeleteObject(model, runtimeId, parameters, reduceFunds, controller);

			// Uses only the target's parameters and runs after DeleteObject has cleared the
			// undeletable flags.
			if (parameters.IsBridge || parameters.IsTunnel)
				RailsModelUtils.RecalculateBridgesAndTunnels(true, model, controller);


			if (isSandboxOrAdmin) // Do not do statistics here
				return;

			switch (parameters.Type)
			{
				case LevelObjectType.Tree:
					UserStat.Add(UserStat.Stat.TreesRemoved, 1);
					break;
				case LevelObjectType.Animal:
					UserStat.Add(UserStat.Stat.AnimalsRemoved, 1);
					break;
				case LevelObjectType.ConstructionEquipment:
					// Construction equipment adds its destroy fee to the stat rather than 1.
					UserStat.Add(UserStat.Stat.ConstructionEquipmentRemoved, parameters.DestroyFeeChecked(levelObjectModel));

					break;
			}

			if (parameters.IsBridge)
			{
				UserStat.Add(UserStat.Stat.BridgesOrTunnelsRemoved, 1);
				ChallengesUpdater.TriggerEvent(model, ChallengeEventType.RailsDestroyed, 1);
			}

			// Checks only the target's own fee, not a linked group's total: three linked objects
			// at 40000 each do not earn the achievement.
			if (parameters.DestroyFeeChecked(levelObjectModel) >= 100000)
			{
				UserStat.SetAchievement(UserStat.Achievement.AchievementVandal);
				UserStat.Building100KDestroyed = true;
			}

			UserStat.ObjectRemoved = true;
		}


		private static void DeleteObject(TVModel model, string runtimeId, LevelObjectParameters parameters, bool reduceFunds, TVController controller)
		{
			// The indexer throws for a missing id; both callers pass ids just read from Objects.
			LevelObjectModel levelObjectModel = model.LevelObjectsModel.Objects[runtimeId];
			if (reduceFunds)
			{
				int fee = parameters.DestroyFeeChecked(levelObjectModel);
				// Charging happens per call, so each member of a linked group pays its own fee,
				// and challenges receive that fee as the event amount.
				ChangeFundsActionHandler.ChangeFunds(model, controller, -fee);
				MoneyUtils.ShowFundsChangeAboveLevelObject(-fee, runtimeId);
				ChallengesUpdater.TriggerEvent(model, ChallengeEventType.ObjectDestroyed, fee);
			}

			model.LevelObjectsModel.Objects.Remove(runtimeId);
			model.LevelObjectsModel.Productions.Remove(runtimeId);
			model.LevelObjectsModel.Cities.Remove(runtimeId);

			if (parameters.IsBridge || parameters.IsTunnel)
			{
				IEnumerable<int> affectedCells = LevelObjectModelUtils.GetAffectedCellIndices(levelObjectModel, parameters, model.TerrainModel);
				// The bridge or tunnel mask is read from the object's origin cell and reused for
				// every affected cell.
				DirectionMask bridgesOrTunnels = parameters.IsTunnel ? model.RailsModel.Tunnels[TerrainModelUtils.GetCellIndex(model.TerrainModel, levelObjectModel.Cell.V)] : model.RailsModel.Bridges[TerrainModelUtils.GetCellIndex(model.TerrainModel, levelObjectModel.Cell.V)];

				foreach (var affectedCell in affectedCells)
				{
					Vector2I cell = TerrainModelUtils.GetCell(model.TerrainModel, affectedCell);
					// d1 is the first direction in the mask and d2 the first of the remaining
					// directions; their neighbours are the cells whose flags get cleared.
					Direction d1 = bridgesOrTunnels.FirstDirection;
					Direction d2 = bridgesOrTunnels.Without(d1).FirstDirection;

					int dirCell = TerrainModelUtils.GetCellIndex(model.TerrainModel, cell + d1.Delta);
					int secondDirCell = TerrainModelUtils.GetCellIndex(model.TerrainModel, cell + d2.Delta);
					// A negative index means the neighbour is off the grid; break and return both
					// end processing here, because nothing follows the loop.
					if (dirCell < 0)
						break;
					if (secondDirCell < 0)
						return;
					// Removes the bridge or tunnel directions from both neighbours' undeletable
					// masks, so the rails there can be deleted again.
					model.RailsModel.Undeletable[dirCell] = model.RailsModel.Undeletable[dirCell].Without(bridgesOrTunnels);
					model.RailsModel.Undeletable[secondDirCell] = model.RailsModel.Undeletable[secondDirCell].Without(bridgesOrTunnels);
				}
			}
		}
	}
}
