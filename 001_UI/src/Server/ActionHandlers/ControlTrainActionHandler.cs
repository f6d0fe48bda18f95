/*
 * Carries out a command on one train: stop, stop and reverse, resume, or an immediate reversal
 * that moves the engine to the tail of the train. HandleAction looks the train up by id and passes
 * the work to the static ApplyAction, which can also be called without an action, then records
 * user statistics. The Reverse branch rewrites the engine's cell, direction and distance, the
 * passed-direction history and the vagon flags. It then runs the trains updater once so the new
 * state takes effect.
 */
using System.Collections;
using System.Collections.Generic;
using Hull.Types;
using Replicator.Interface.Controller;
using Server.Challenges;
using Server.Updaters;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;

namespace Server.ActionHandlers
{
    public class ControlTrainActionHandler: IActionHandler<TVController, TVModel, ControlTrainAction, TVClient>
    {        
        public IEnumerator HandleAction(TVModel model, ControlTrainAction action, TVClient client, TVController controller)
        {
            var trainModel = model.TrainsModel.Trains[action.TrainId];
            ApplyAction(model, controller, trainModel, action.Type, action.ByUser);
            // Controlling the first train sets its arrive counter to 2; every call adds the id to
            // TrainControlled.
            if (action.TrainId == UserStat.FirstTrainId)
            {
                UserStat.FirstTrainArriveCount = 2;
            }
            UserStat.TrainControlled.Add(action.TrainId);
            return null;
        }

        public static void ApplyAction(TVModel model, TVController controller, TrainModel trainModel, ControlTrainActionType actionType, bool byUser)
        {
            switch (actionType)
            {
                case ControlTrainActionType.Stop:
                    trainModel.IsStopped.V = true;
                    // TriggerStopEvent follows byUser, so only a user stop raises it; Resume
                    // clears it again.
                    trainModel.TriggerStopEvent.V = byUser;
                    break;
                case ControlTrainActionType.StopAndReverse:
                    trainModel.IsStopped.V = true;
                    // Speed is capped at 0.8 and never raised here; the distance in the cell
                    // restarts at 0 and ForceReverse only flags the turn.
                    trainModel.Speed.V = Mathf.Min(trainModel.Speed.V, 0.8f);
                    trainModel.Engine.CellDistance.V = 0f;
                    trainModel.ForceReverse.V = true;
                    break;
                case ControlTrainActionType.Resume:
                    trainModel.IsStopped.V = false;
                    trainModel.TriggerStopEvent.V = false;
                    break;
                case ControlTrainActionType.Reverse:
                {
                    if (byUser)
                    {
                        ChallengesUpdater.TriggerEvent(model, ChallengeEventType.TrainReversed, 1);
                    }
                    var oldEngine = trainModel.Engine;
                    trainModel.TriggerStopEvent.V = false;
                    var newPassedInDirections = new List<Direction>(trainModel.PassedInDirections.Count);
                    // Starts at Count - 2, so the newest entry is dropped and the rest are
                    // reversed and negated: [N, E, S] becomes [W, S]. With fewer than two entries
                    // the loop does not run.
                    for (var i = trainModel.PassedInDirections.Count - 2; i >= 0; i--)
                    {
                        newPassedInDirections.Add(trainModel.PassedInDirections[i].Negative);
                    }

                    // This must run before the old engine's fields are overwritten below, because
                    // it reads the engine's rails mask and in-direction; the other exit of the
                    // engine's cell becomes the last passed direction.
                    newPassedInDirections.Add((oldEngine.RailsMask.V.Without(oldEngine.InDirection.V)).FirstDirection);
                    var railsModel = model.RailsModel;
                    var terrainModel = model.TerrainModel;
                    var newEngine = trainModel.Vagons[trainModel.Vagons.Count - 1];
                    var newInDirection = (newEngine.RailsMask.V.Without(newEngine.InDirection.V)).FirstDirection;
                    var cell = newEngine.Cell.V;
                    oldEngine.OnBridge.V = newEngine.OnBridge.V;
                    oldEngine.InTunnel.V = newEngine.InTunnel.V;
                    // InDirection has to be set before the curve lookup below, which reads it.
                    oldEngine.InDirection.V = newInDirection;
                    oldEngine.Cell.V = cell;
                    oldEngine.RailsMask.V = newEngine.RailsMask.V;
                    var curveLength = RailsModelUtils.GetSingleRailsCurve(terrainModel, railsModel, cell, oldEngine.InDirection.V, oldEngine.RailsMask.V, oldEngine.OnBridge.V, oldEngine.InTunnel.V).Length;
                    // Mirrors the position along the curve: a curve of length 1.0 with the tail
                    // vagon at 0.3 puts the engine at 0.7.
                    oldEngine.CellDistance.V = curveLength - newEngine.CellDistance.V;
                    foreach (var vagonModel in trainModel.Vagons)
                    {
                        vagonModel.IsDispatched.V = false;
                        vagonModel.OnBridge.V = false;
                        vagonModel.InTunnel.V = false;
                    }
                    trainModel.IsStopped.V = false;
                    trainModel.PassedInDirections.Value = newPassedInDirections;
                    // A zero time step lets the updater process the rewritten train without
                    // advancing time.
                    TrainsUpdater.UpdateModelImpl(model, controller, 0f);
                    break;
                }
            }
        }
    }
}
