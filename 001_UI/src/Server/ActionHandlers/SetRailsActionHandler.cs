/*
 * Writes rail masks for a batch of cells. User edits raise build and destroy challenge events and
 * can unlock the multilevel road achievement. Electricity is recalculated once after the whole
 * batch. SetRails is public and static, so it can be called without an action.
 */
using System.Collections;
using Client;
using Hull.Types;
using Replicator.Interface.Controller;
using Server.Challenges;
using Server.Updaters;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;
using Vector2I = Hull.Types.Vector2I;

namespace Server.ActionHandlers
{
    public class SetRailsActionHandler: IActionHandler<TVController, TVModel, SetRailsAction, TVClient>
    {        
        public IEnumerator HandleAction(TVModel model, SetRailsAction action, TVClient client, TVController controller)
        {
            SetRails(model, action.Rails, action.InitiatedByUser, controller);
            return null;
        }

        public static void SetRails(TVModel model, SetRailsAction.RailsData[] rails, bool byUser, TVController controller)
        {
            var railsModel = model.RailsModel;
            var terrainModel = model.TerrainModel;
            foreach (var data in rails)
            {
                var cellIndex = TerrainModelUtils.GetCellIndex(terrainModel, data.X, data.Y);
                var oldRails = railsModel.Rails[cellIndex];
                // Only an empty-to-filled or filled-to-empty change made by the user counts;
                // replacing one non-empty mask with another raises neither event.
                if (byUser && !oldRails.IsEmpty && data.RailsMask.IsEmpty)
                {
                    ChallengesUpdater.TriggerEvent(model, ChallengeEventType.RailsDestroyed, 1);
                }

                if (byUser && oldRails.IsEmpty && !data.RailsMask.IsEmpty)
                {
                    ChallengesUpdater.TriggerEvent(model, ChallengeEventType.RailsBuilt, 1);
                }
                railsModel.Rails[cellIndex] = data.RailsMask;
                // Undeletable keeps its old value unless SetUndeletable is set.
                if (data.SetUndeletable)
                {
                    railsModel.Undeletable[cellIndex] = data.Undeletable;
                } 
                // The check is skipped once the static flag on AddBridgeActionHandler is set, and
                // it needs both rails and a bridge on the cell.
                if (!AddBridgeActionHandler.MultilevelRailroadAchieved & byUser &&
                    model.RailsModel.Rails[cellIndex] != DirectionMask.Empty &&
                    model.RailsModel.Bridges[cellIndex] != DirectionMask.Empty)
                {
                    var levels = TerrainModelUtils.GetSurfaceLevels(terrainModel, cellIndex);
                    var bridgeLevels = RailsModelUtils.GetBridgeSurfaceLevels(terrainModel, railsModel, new Vector2I(data.X, data.Y));
                    // The achievement requires every surface level to be below the lowest bridge
                    // level: a highest ground level of 2 and a lowest bridge level of 3 qualify.
                    if (Mathf.Max(levels.X, levels.Y, levels.Z, levels.W) <
                        Mathf.Min(bridgeLevels.X, bridgeLevels.Y, bridgeLevels.Z, bridgeLevels.W))
                    {
                        AddBridgeActionHandler.MultilevelRailroadAchieved = true;
                        UserStat.SetAchievement(UserStat.Achievement.AchievementMultilevelRoad);
                    }
                }
            }
            ElectricityUpdater.RecalculateEnergized();
        }
    }
}
