/*
 * Advances the train simulation on the server model. Each step moves dispatched engines along
 * their rail curves and trails the vagons behind them using the list of sides the engine entered
 * cells from. It then finds crashes and near misses between rolling stock, recomputes which cells
 * are occupied, runs each production's special mechanic for trains standing on its cells, and
 * applies the results of crashes. PlaceEngineToCell moves an engine into its next cell; where no
 * rail continues, it either handles arrival at a production (IsTrainArrived, then TrainArrived) or
 * breaks the train. TrainArrived feeds cities or productions and pays through PayForDeliver; if
 * nothing is accepted it re-dispatches the train through DispatchTrain. All working lists and the
 * close-call state are static, so every instance shares them, and each step clears them at fixed
 * points.
 */
using System;
using System.Collections.Generic;
using Client;
using Hull.Extensions;
using Hull.Types;
using Hull.Unity.Types;
using Replicator.Interface.Controller;
using Server.ActionHandlers;
using Server.Challenges;
using Server.SpecialMechanics;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;
using Utilities;
using Random = UnityEngine.Random;

namespace Server.Updaters
{
  /// <summary>
  /// Holds no instance state: the buffers below are static and are reused by every call, including
  /// the public static entry points.
  /// </summary>
  public class TrainsUpdater : IModelUpdater<TVController, TVModel, TVClient>
  {
    private const float CollisionRadius = 0.2f;
    /// <summary>
    /// Squared crash threshold, compared against sqrMagnitude between collision centers so no
    /// square root is needed. 0.2 squared is 0.04, so two centers closer than about 0.2 units
    /// crash.
    /// </summary>
    private const float SqrCollisionDistance = 0.040000003f;
    /// <summary>
    /// Squared near-miss threshold. Centers of different trains with a squared distance from 0.04
    /// up to 0.25 (about 0.2 to 0.5 units apart) are close-call candidates. CreateCollisionBox also
    /// subtracts this value when placing a car's end centers.
    /// </summary>
    private const float SqrCloseCallDistance = 0.25f;

    /// <summary>
    /// Set once the close-call achievement has fired. After that, every piece of near-miss
    /// bookkeeping in the step is skipped. Nothing in this class sets it back to false.
    /// </summary>
    private static bool _closeCallAchieved;

    /// <summary>
    /// Rebuilt every step from the engines and the unarrived, dispatched vagons of dispatched
    /// trains. The pairwise crash test reads it.
    /// </summary>
    private static readonly List<CollisionBox> CollisionBoxes = new List<CollisionBox>();
    /// <summary>
    /// Cell indices occupied by rolling stock that is neither on a bridge nor in a tunnel, filled
    /// during the movement phase. It runs in parallel with BlockedTrainIds, and the same cell can
    /// appear more than once.
    /// </summary>
    private static readonly List<int> BlockedCells = new List<int>();
    /// <summary>
    /// Same length and order as BlockedCells. Entry i holds the train id when cell i was added for
    /// an engine, and -1 when it was added for a vagon.
    /// </summary>
    private static readonly List<int> BlockedTrainIds = new List<int>();
    /// <summary>
    /// Trains that were marked OnStation before the current production pass. The one-time mechanics
    /// (paid passage, cloning, counted passage) check it so they act only when a train first
    /// reaches a station.
    /// </summary>
    private static readonly List<int> OnStationTrainIds = new List<int>();

    /// <summary>
    /// Trains broken during the current step. They are collected first and processed together at
    /// the end of the step, then cleared. BreakTrain keeps one entry per train.
    /// </summary>
    private static readonly List<BrokenTrain> BrokenTrains = new List<BrokenTrain>();

    /// <summary>
    /// Trains that were in near-miss range during the previous step. A close call is confirmed when
    /// one of them is out of range this step, still exists and is not broken.
    /// </summary>
    private static readonly HashSet<int> CloseCallPending = new HashSet<int>();
    /// <summary>
    /// Trains found in near-miss range during the current step. At the end of the step they become
    /// the new CloseCallPending set.
    /// </summary>
    private static readonly HashSet<int> CloseCellPrePending = new HashSet<int>();

    /// <summary>
    /// Cells that slow engines. Other code fills this public list. An engine whose current cell is
    /// in it covers 0.3 of its normal distance. Contains is a linear scan.
    /// </summary>
    public static readonly List<Vector2I> SlowedCells = new List<Vector2I>();

    /// <summary>
    /// No simulation step runs while the game is paused, so speed, distances and stats stay frozen.
    /// </summary>
    public void UpdateModel(TVModel model, TVController controller, float dt)
    {
      if (model.GeneralModel.IsPaused.V)
        return;

      UpdateModelImpl(model, controller, dt);
    }

    /// <summary>
    /// Maps the game speed setting to simulation steps. Speed 1 runs one step of dt. Speed 2 runs
    /// one step of 2·dt. Speed 4 runs two steps of 2·dt, so no single step moves further than it
    /// does at speed 2. Any other value, such as 0 or 3, matches no case, and nothing moves that
    /// frame.
    /// </summary>
    public static void UpdateModelImpl(TVModel model, TVController controller, float dt)
    {
      switch (model.GeneralModel.Speed.V)
      {
        case 1:
          UpdateModelImplStep(model, controller, dt);
          break;
        case 2:
          UpdateModelImplStep(model, controller, dt * 2);
          break;
        case 4:
          UpdateModelImplStep(model, controller, dt * 2);
          UpdateModelImplStep(model, controller, dt * 2);
          break;
      }
    }
    
    /// <summary>
    /// Phases run in a fixed order. Movement fills BlockedCells and may break trains. Undispatched
    /// special trains are removed. Crashes are detected. Close calls are resolved. Occupied cells
    /// are compared with the model. Productions react to trains on their cells. Finally the broken
    /// trains are processed. Later phases read what earlier ones wrote, so the phases must not be
    /// reordered.
    /// </summary>
    public static void UpdateModelImplStep(TVModel model, TVController controller, float dt)
    {
      // Counts dispatched trains that are not stopped, so it includes trains still accelerating.
      // It feeds the MaxSimultaneouslyRunningTrains stat at the end of the step.
      var activeTrains = 0;

      var trains = model.TrainsModel.Trains;
      var railsModel = model.RailsModel;
      var terrainModel = model.TerrainModel;
      // Cleared here and refilled by the movement loop, because the production phase compares the
      // new contents with the model's list.
      BlockedCells.Clear();
      BlockedTrainIds.Clear();

      foreach (var pair in trains)
      {
        var id = pair.Key;
        var trainModel = pair.Value;

        var engineModel = trainModel.Engine;
        var cell = engineModel.Cell.V;
        // Only dispatched engines move. For an undispatched train, the vagon loop is skipped too,
        // so its vagons keep their last state and add no blocked cells.
        if (engineModel.IsDispatched.V)
        {
          // Speed limit, acceleration and deceleration all come from the engine prefab's
          // parameters, through the settings helpers.
          var parameters = controller.Configuration.EngineObjectParameters[engineModel.PrefabId.V];
          var maxSpeed = controller.Configuration.Settings.GetEngineSpeed(parameters);

          // A stopped train brakes by the engine's deceleration times dt. During a forced reverse
          // the rate is a flat 1 per second instead. For example, speed 0.5 with dt 0.1 and a
          // forced reverse gives 0.4.
          if (trainModel.IsStopped.V)
          {
            trainModel.Speed.V -= (trainModel.ForceReverse.V
                                     ? 1f
                                     : controller.Configuration.Settings.GetEngineDeceleration(parameters, trainModel.RewardedVagonsCount.V)) *
                                  dt;
            // This block runs whenever a subtraction goes below zero, which includes every step
            // spent already at rest. Clearing TriggerStopEvent keeps the TrainStopped challenge
            // event to one per stop.
            if (trainModel.Speed.V < 0)
            {
              trainModel.Speed.V = 0;
              if (trainModel.TriggerStopEvent.V)
              {
                trainModel.TriggerStopEvent.V = false;
                ChallengesUpdater.TriggerEvent(model, ChallengeEventType.TrainStopped, 1);
              }
              if (trainModel.ForceReverse.V)
              {
                ControlTrainActionHandler.ApplyAction(model, controller, trainModel, ControlTrainActionType.Reverse, false);
                // The reverse action can change the engine's cell, so the local copy is read again
                // before the curve lookup below.
                cell = engineModel.Cell.V;
              }
            }
          }
          else
          {
            // Accelerates toward maxSpeed. Reaching the cap clears ForceReverse, which ends the
            // forced-reverse phase and returns braking to the engine's own rate.
            trainModel.Speed.V += controller.Configuration.Settings.GetEngineAcceleration(parameters, trainModel.RewardedVagonsCount.V) * dt;
            if (trainModel.Speed.V > maxSpeed)
            {
              trainModel.Speed.V = maxSpeed;
              if (trainModel.ForceReverse.V)
              {
                trainModel.ForceReverse.V = false;
              }
            }

            // BoostCell packs a cell in X and Y and a multiplier in Z. It is applied after the
            // cap, so inside that cell the speed is maxSpeed·Z every step, and it drops back to
            // the cap on the first step outside. For example, max 1 and Z 2 give speed 2 in the
            // cell and 1 afterwards.
            if (trainModel.BoostCell.V.X == cell.X && trainModel.BoostCell.V.Y == cell.Y)
              trainModel.Speed.V *= trainModel.BoostCell.V.Z;

            activeTrains++;
          }

          // Checked against the cell the engine is in before any hop this step. With speed 2, dt
          // 0.1 and a slowed cell, the engine advances 0.06 instead of 0.2.
          var cellFactor = SlowedCells.Contains(engineModel.Cell.V) ? 0.3f : 1f;
          engineModel.CellDistance.V += trainModel.Speed.V * dt * cellFactor;

          // farestPoint is the length of the rail curve the engine is on in its current cell. Once
          // CellDistance reaches it, the engine has left the cell.
          var farestPoint = RailsModelUtils.GetSingleRailsCurve(terrainModel,
                                                                railsModel,
                                                                cell,
                                                                Direction.None,
                                                                engineModel.RailsMask.V,
                                                                engineModel.OnBridge.V,
                                                                engineModel.InTunnel.V).Length;
          // Hops at most one cell per step. The exit side is the rail mask minus the entry side.
          // The next cell is the neighbour across that side, entered from the opposite side, and
          // the overshoot carries over: curve length 1.0 with CellDistance 1.15 starts the next
          // cell at 0.15. PlaceEngineToCell may instead handle an arrival or break the train.
          if (engineModel.CellDistance.V >= farestPoint)
          {
            //prepare to teleport
            var railsMask = engineModel.RailsMask.V;
            var cellDirection = engineModel.InDirection.V;
            railsMask = railsMask.Without(cellDirection);
            var firstDirection = railsMask.FirstDirection;
            var negativeDirection = firstDirection.Negative;
            PlaceEngineToCell(model, controller, id, cell + firstDirection.Delta, negativeDirection, engineModel.CellDistance.V - farestPoint);
            // Counted after every call to PlaceEngineToCell, even when that call ended in an
            // arrival or a break rather than a real move.
            ChallengesUpdater.TriggerEvent(model, ChallengeEventType.TileTraveled, 1);
          }

          // Vagons are placed by walking backward from the engine. distance starts at the engine's
          // tail: its offset into the cell minus half the engine length. Each vagon subtracts half
          // its own length to find its center. While that is negative, the walk steps back one
          // cell and adds that cell's curve length. Example: engine at 0.3 with length 1.0 gives
          // -0.2; a vagon of length 0.8 gives -0.6; one cell back with curve 1.0 puts its center
          // at 0.4.
          var vagonPosition = 0;
          float distance = engineModel.CellDistance.V;
          distance -= parameters.Length * 0.5f;
          var prevDirection = engineModel.InDirection.V;
          var rails = engineModel.RailsMask.V;
          cell = engineModel.Cell.V;

          var arrivedVagons = trainModel.ArrivedVagons.V;
          var bridge = engineModel.OnBridge.V;
          var tunnel = engineModel.InTunnel.V;

          // The engine's own cell is blocked, tagged with its train id, only when it is at ground
          // level. Trains over a bridge or under a tunnel leave the crossing cell free.
          if (!engineModel.OnBridge.V && !engineModel.InTunnel.V)
          {
            BlockedCells.Add(TerrainModelUtils.GetCellIndex(model.TerrainModel, cell.X, cell.Y));
            BlockedTrainIds.Add(id);
          }

          //vagons
          for (var i = 0; i < trainModel.Vagons.Count; i++)
          {
            var vagonModel = trainModel.Vagons[i];
            var vagonParameters = controller.Configuration.VagonObjectParameters[vagonModel.PrefabId.V];
            // The first ArrivedVagons entries have already gone into a station. They are hidden
            // and skip placement, and the collision pass skips them as well.
            if (i < arrivedVagons)
            {
              //arrived, no need to calculate positions
              if (vagonModel.IsDispatched.V)
                vagonModel.IsDispatched.V = false;
              continue;
            }

            distance -= vagonParameters.Length * 0.5f;
            // PassedInDirections[0] is the side the engine entered its current cell from. Index k
            // is the entry side of the cell k steps back. vagonPosition carries over between
            // vagons, so each vagon continues the walk from where the previous one stopped.
            while (distance < 0)
            {
              vagonPosition++;
              if (vagonPosition >= trainModel.PassedInDirections.Count)
              {
                // No recorded direction is left, so the train has not yet moved far enough for
                // this vagon to leave the dispatch point. distance stays negative and the vagon is
                // treated as not yet dispatched.
                break;
              }
              var newDirection = trainModel.PassedInDirections[vagonPosition];

              var negativeDirection = prevDirection.Negative;
              // InDirection names the side a cell was entered from, so adding its delta steps back
              // into the cell the train came from. The vagon's mask in that cell joins the side it
              // leaves through (the opposite of the later cell's entry side) and the side it
              // entered from.
              cell += prevDirection.Delta;
              rails = negativeDirection | newDirection;

              var bridgeRails = RailsModelUtils.GetSingleDirectionRails(terrainModel, railsModel, cell);
              var bridgeMask = RailsModelUtils.GetBridgeMask(terrainModel, railsModel, cell);
              var tunnelMask = RailsModelUtils.GetTunnelMask(terrainModel, railsModel, cell);

              // The bridge or tunnel flag carried over from the later cell is dropped when this
              // cell has no bridge or tunnel on the vagon's entry side.
              if (!bridgeMask.Contains(newDirection))
              {
                bridge = false;
              }
              if (!tunnelMask.Contains(newDirection))
              {
                tunnel = false;
              }
              // When the plain single-direction rails lack the entry side, the vagon has to be on
              // a bridge or in a tunnel. If the cell has both on that side, any layer already
              // carried is kept, and the default is the bridge. Otherwise the flags follow
              // whichever mask has the side.
              if (!bridgeRails.Contains(newDirection))
              {
                if (bridgeMask.Contains(newDirection) && tunnelMask.Contains(newDirection))
                {
                  if (!bridge && !tunnel)
                  {
                    bridge = true;
                  }
                }
                else
                {
                  bridge = bridgeMask.Contains(newDirection);
                  tunnel = tunnelMask.Contains(newDirection);
                }
              }

              prevDirection = newDirection;
              // The curve length depends on the mask and on the layer, so it is added only after
              // the bridge and tunnel flags are settled.
              distance += RailsModelUtils.GetSingleRailsCurve(terrainModel, railsModel, cell, prevDirection, rails, bridge, tunnel).Length;

              if (!bridge && !tunnel)
              {
                // A vagon adds a blocked cell each time its walk steps into a ground-level cell,
                // tagged -1 because it is not the engine.
                BlockedCells.Add(TerrainModelUtils.GetCellIndex(model.TerrainModel, cell.X, cell.Y));
                BlockedTrainIds.Add(-1);
              }
            }
            // Still negative after the walk ran out of directions, so the vagon is hidden behind
            // the dispatch point.
            if (distance < 0)
            {
              //not dispatched yet
              if (vagonModel.IsDispatched.V)
                vagonModel.IsDispatched.V = false;
            }
            else
            {
              if (!vagonModel.IsDispatched.V)
              {
                vagonModel.IsDispatched.V = true;
                // The first vagon to appear after a hyperloop teleport clears the Teleported flag
                // set in TrainArrived.
                if (trainModel.Teleported.V)
                {
                  trainModel.Teleported.V = false;
                }
              }
              vagonModel.Cell.V = cell;
              vagonModel.OnBridge.V = bridge;
              vagonModel.InTunnel.V = tunnel;
              vagonModel.InDirection.V = prevDirection;
              vagonModel.CellDistance.V = distance;
              vagonModel.RailsMask.V = rails;

              // Subtracts the second half of the vagon, which leaves distance at this vagon's
              // tail, ready for the next one.
              distance -= vagonParameters.Length * 0.5f;
            }
          }

          //remove unnecessary info
          while (trainModel.PassedInDirections.Count > vagonPosition + 1)
          {
            // Trims PassedInDirections to vagonPosition + 1 entries, the furthest cell the last
            // placed vagon reached. Directions beyond that are never read again, so the list stays
            // bounded by how many cells the train spans.
            trainModel.PassedInDirections.RemoveAt(trainModel.PassedInDirections.Count - 1);
          }
        }
      }

      //remove special-team trains
      bool removed;
      // A special train that is no longer dispatched is deleted from the dictionary. Removing an
      // entry invalidates the enumerator, so each removal breaks out and the scan restarts, until
      // a full pass removes nothing.
      do
      {
        removed = false;
        foreach (var pair in trains)
        {
          var id = pair.Key;
          var trainModel = pair.Value;
          if (trainModel.IsSpecial.V && !trainModel.Engine.IsDispatched.V)
          {
            model.TrainsModel.Trains.Remove(id);
            removed = true;
            break;
          }
        }
      } while (removed);

      //collisions
      CollisionBoxes.Clear();

      // Builds one box per car. The engine takes index 0, and the dispatched, unarrived vagons
      // take consecutive indices after it. The same-train adjacency test below relies on this
      // numbering.
      foreach (var pair in trains)
      {
        var trainModel = pair.Value;
        if (!trainModel.Engine.IsDispatched.V)
        {
          continue;
        }

        //create collisions boxes
        var vagonIndex = 0;
        CollisionBoxes.Add(CreateCollisionBox(model, controller, trainModel.Engine, trainModel.Id.V, vagonIndex++, true));
        for (var i = 0; i < trainModel.Vagons.Count; i++)
        {
          var vagonModel = trainModel.Vagons[i];
          if (!vagonModel.IsDispatched.V)
          {
            continue;
          }
          if (i < trainModel.ArrivedVagons.V)
          {
            continue;
          }
          CollisionBoxes.Add(CreateCollisionBox(model, controller, vagonModel, trainModel.Id.V, vagonIndex++));
        }
      }

      // The near-miss set for this step starts empty only while the achievement is still open.
      if (!_closeCallAchieved)
      {
        CloseCellPrePending.Clear();
      }
      // Tests every unordered pair of boxes once (i < j), and within each pair every center
      // against every center: three by three, so nine distance checks per pair of cars.
      for (var i = 0; i < CollisionBoxes.Count-1; i++)
      {
        var collisionBox = CollisionBoxes[i];
        foreach (var center1 in collisionBox.Centers)
        {
          for (var j = i + 1; j < CollisionBoxes.Count; j++)
          {
            var collisionBox2 = CollisionBoxes[j];
            foreach (var center2 in collisionBox2.Centers)
            {
              var distance = (center1 - center2).sqrMagnitude;
              //exclude vagons from same train
              if (collisionBox.TrainId == collisionBox2.TrainId && Mathf.Abs(collisionBox.Index - collisionBox2.Index) <= 1)
              {
                // Cars of the same train whose indices differ by at most 1 are coupled neighbours
                // and always overlap, so they are skipped. A train can still hit itself: for
                // example the engine (0) against its vagon at index 5.
                continue;
              }
              //exclude vagons on different bridges and different tunnels
              if (collisionBox.Model.OnBridge.V && collisionBox2.Model.OnBridge.V && collisionBox.Model.RailsMask.V != collisionBox2.Model.RailsMask.V)
              {
                // Two cars that are both on bridges, or both in tunnels, with different rail masks
                // are on separate crossing layers and cannot touch. A pair where only one car is
                // on a bridge or in a tunnel is not excluded by these two checks.
                continue;
              }
              if (collisionBox.Model.InTunnel.V && collisionBox2.Model.InTunnel.V && collisionBox.Model.RailsMask.V != collisionBox2.Model.RailsMask.V)
              {
                continue;
              }

              if (distance < SqrCollisionDistance)
              {
                // Both trains are marked broken. Only the first gets a crash cell, taken from the
                // touching center, which later decides where craters appear. BreakTrain ignores
                // repeat calls, so a train keeps the data from its first break in the step.
                var train1 = model.TrainsModel.Trains[collisionBox.TrainId];
                var train2 = model.TrainsModel.Trains[collisionBox2.TrainId];
                BreakTrain(train1, center1.GetCell());
                BreakTrain(train2, null);
                if (collisionBox.TrainId == collisionBox2.TrainId)
                {
                  // Reached when a train crashes into itself. The next test matches an engine
                  // (index 0) against another train's box whose index equals that train's vagon
                  // count: its last box, when all vagons have boxes. With 3 vagons the indices run
                  // 0 to 3.
                  UserStat.SetAchievement(UserStat.Achievement.AchievementOuroboros);
                }
                else if ((collisionBox.Index == 0 && collisionBox2.Index == train2.Vagons.Count) ||
                         (collisionBox2.Index == 0 && collisionBox.Index == train1.Vagons.Count))
                {
                  UserStat.SetAchievement(UserStat.Achievement.AchievementGetOutMyWay);
                }
                
                // ReplicaToOriginal maps a cloned train's id to the train it was copied from. It
                // is filled in the CloningFacility branch below. A crash between a clone and its
                // source, in either order, grants TabulaRasa.
                var replicaToOkay1 = UserStat.ReplicaToOriginal.TryGetValue(train1.Id.V, out int emptyTrain1);
                var replicaToOkay2 = UserStat.ReplicaToOriginal.TryGetValue(train2.Id.V, out int emptyTrain2);
                if ((replicaToOkay1 && emptyTrain1 == train2.Id.V) || (replicaToOkay2 && emptyTrain2 == train1.Id.V))
                {
                  UserStat.SetAchievement(UserStat.Achievement.AchievementTabulaRasa);
                }

                if (!_closeCallAchieved)
                {
                  // A crash is not a near miss, so the trains involved are dropped from the
                  // previous step's candidates.
                  CloseCallPending.Remove(collisionBox.TrainId);
                  CloseCallPending.Remove(collisionBox2.TrainId);
                }
              }
              else if (!_closeCallAchieved && collisionBox.TrainId != collisionBox2.TrainId && distance < SqrCloseCallDistance)
              {
                // Different trains inside the near-miss radius but outside the crash radius become
                // this step's candidates.
                CloseCellPrePending.Add(collisionBox.TrainId);
                CloseCellPrePending.Add(collisionBox2.TrainId);
              }
            }
          }
        }
      }

      if (!_closeCallAchieved)
      {
        // A candidate from the previous step that is no longer near any train, still exists and is
        // not broken has survived a near miss. The first one found grants CloseCall and ends all
        // tracking.
        foreach (var trainId in CloseCallPending)
        {
          if (!CloseCellPrePending.Contains(trainId) && model.TrainsModel.Trains.ContainsKey(trainId) && !model.TrainsModel.Trains[trainId].IsBroken.V)
          {
            _closeCallAchieved = true;
            UserStat.SetAchievement(UserStat.Achievement.AchievementCloseCall);
            break;
          }
        }
        // The candidates of this step replace those of the previous step, so a near miss must stay
        // in range without crashing until it ends.
        CloseCallPending.Clear();
        foreach (var trainId in CloseCellPrePending)
        {
          CloseCallPending.Add(trainId);
        }
      }

      //blocking cells
      var blockedCellsChanged = model.RailsModel.BlockedCells.Count != BlockedCells.Count;
      // Compares element by element in order, so a reordering also counts as a change. The
      // production pass below runs only on steps where the occupied cells changed.
      for (var i = 0; i < BlockedCells.Count && !blockedCellsChanged; i++)
      {
        blockedCellsChanged = model.RailsModel.BlockedCells[i] != BlockedCells[i];
      }
      if (blockedCellsChanged)
      {
        model.RailsModel.BlockedCells.Clear();
        model.RailsModel.BlockedCells.AddRange(BlockedCells);
      }

      //check for blocked productions
      if (blockedCellsChanged)
      {
        // Every OnStation flag is reset and the trains that had one are remembered. The production
        // loop sets the flag again for trains it still finds, and the one-time mechanics compare
        // against the remembered set.
        OnStationTrainIds.Clear();
        foreach (var trainPair in trains)
        {
          var trainModel = trainPair.Value;
          if (trainModel.OnStation.V)
          {
            trainModel.OnStation.V = false;
            OnStationTrainIds.Add(trainPair.Key);
          }
        }

        foreach (var pair in model.LevelObjectsModel.Productions)
        {
          var levelObject = model.LevelObjectsModel.Objects[pair.Key];
          var productionModel = pair.Value;
          // For each affected cell of the production, the first matching blocked cell decides.
          // Each break below leaves only the scan of BlockedCells for the current affected cell.
          // The outer loop then goes on with the remaining affected cells.
          var affectedCells = controller.GetAffectedIndices(model, levelObject);
          var blocked = false;
          foreach (var affectedCell in affectedCells)
          {
            for (var i = 0; i < BlockedCells.Count; i++)
            {
              if (affectedCell == BlockedCells[i])
              {
                blocked = true;
                // A vagon's entry has id -1, which is not a train key here, so the production only
                // becomes blocked and no mechanic runs for that cell.
                var trainId = BlockedTrainIds[i];
                if (!trains.ContainsKey(trainId))
                {
                  break;
                }
                trains[trainId].OnStation.V = true;
                var productionParameters = controller.Configuration.ProductionObjectParameters[levelObject.PrefabId.V];
                // Paid passages use StoreSize as the toll and charge it only on a train's first
                // arrival. A toll of 0 or less, or enough funds, lets the train through. Otherwise
                // the train is stopped and reversed, and a not-enough-money marker is shown.
                if (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.PaidDrivethrough ||
                    productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.IncrementalPaidDrivethrough)
                {
                  if (OnStationTrainIds.Contains(trainId))
                  {
                    break;
                  }

                  if (productionModel.StoreSize.V <= 0 || model.GeneralModel.Money >= productionModel.StoreSize.V)
                  {
                    ChangeFundsActionHandler.ChangeFunds(model, controller, -productionModel.StoreSize.V);
                    MoneyUtils.ShowFundsChangeAboveLevelObject(-productionModel.StoreSize.V, pair.Key);
                    if (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.IncrementalPaidDrivethrough)
                    {
                      ChallengesUpdater.TriggerEvent(model, ChallengeEventType.FundsSpentOnIncrementalPaidDrivethrough, productionModel.StoreSize.V);
                      // The incremental toll grows by ceil((TimeToProduce − StoreSize)/250)·100.
                      // With TimeToProduce 1000 it goes 200 → 600 → 800 → 900 → 1000, and then
                      // stays at 1000 because the increment becomes 0.
                      productionModel.StoreSize.V += Mathf.CeilToInt((productionModel.TimeToProduce.V - productionModel.StoreSize.V) / 250f) * 100;
                    }
                    break;
                  }

                  ControlTrainActionHandler.ApplyAction(model,
                                                        controller,
                                                        model.TrainsModel.Trains[trainId],
                                                        ControlTrainActionType.StopAndReverse,
                                                        false);
                  MoneyUtils.ShowNotEnoughMoneyAboveLevelObject(pair.Key);
                  break;
                }

                if (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.OneWayDrivethrough)
                {
                  Vector2I dispatchCell;
                  Direction dispatchDirection;
                  ProductionModelUtils.GetDispatchPosition(model, controller, pair.Key, out dispatchCell, out dispatchDirection);
                  var train = model.TrainsModel.Trains[trainId];
                  // Only an engine lined up with the dispatch cell along the dispatch axis is
                  // checked: the same X for north or south dispatch, the same Y for east or west.
                  if (!((dispatchDirection == Direction.N || dispatchDirection == Direction.S) && train.Engine.Cell.V.X == dispatchCell.X) &&
                      !((dispatchDirection == Direction.E || dispatchDirection == Direction.W) && train.Engine.Cell.V.Y == dispatchCell.Y))
                  {
                    break;
                  }
                  var railsMask = train.Engine.RailsMask.V;
                  railsMask = railsMask.Without(train.Engine.InDirection.V);
                  // The exit side is the engine's mask minus its entry side. A train leaving the
                  // way the station dispatches, or already in a forced reverse, passes. Any other
                  // direction is stopped and reversed.
                  if (railsMask.FirstDirection == dispatchDirection || train.ForceReverse.V)
                  {
                    //leaving to same direction
                    break;
                  }
                  ControlTrainActionHandler.ApplyAction(model,
                                                        controller,
                                                        model.TrainsModel.Trains[trainId],
                                                        ControlTrainActionType.StopAndReverse,
                                                        false);
                  break;
                }

                if (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.CloningFacility)
                {
                  if (!OnStationTrainIds.Contains(trainId))
                  {
                    Vector2I dispatchCell;
                    Direction dispatchDirection;
                    ProductionModelUtils.GetDispatchPosition(model, controller, pair.Key, out dispatchCell, out dispatchDirection);
                    var train = model.TrainsModel.Trains[trainId];
                    var cell = train.Engine.Cell.V;
                    // Cloning happens only on first arrival, with the engine on the dispatch line
                    // and entering from the side opposite the dispatch direction.
                    if ((dispatchDirection == Direction.N || dispatchDirection == Direction.S) && dispatchCell.X != cell.X ||
                        (dispatchDirection != Direction.N && dispatchDirection != Direction.S) && dispatchCell.Y != cell.Y)
                    {
                      break;
                    }
                    var dispatchDelta = dispatchDirection.Delta;
                    if (train.Engine.InDirection.V != dispatchDirection.Negative)
                    {
                      break;
                    }

                    // The clone starts two cells back against the dispatch direction and one cell
                    // to the side, using the delta rotated by (Y, −X). For a delta of (0, 1) the
                    // offset is (0, −2) + (1, 0) = (1, −2).
                    var offset = dispatchDelta * -2 + new Vector2I(dispatchDelta.Y, -dispatchDelta.X);
                    dispatchCell += offset;

                    const int infinity = -1;
                    // The negative id makes DispatchTrain create a new train through AddTrain
                    // instead of reusing one. The copy takes the source's resource, vagon count,
                    // reward coefficient and engine prefab.
                    var emptyTrainId = DispatchTrain(model,
                                                     controller,
                                                     levelObject.Id.V,
                                                     infinity,
                                                     train.ResourceType.V,
                                                     train.RewardedVagonsCount.V,
                                                     train.RewardCoefficient.V,
                                                     dispatchCell,
                                                     dispatchDirection.Negative,
                                                     train.Engine.PrefabId.V);
                    UserStat.ReplicaToOriginal[emptyTrainId] = trainId;
                    ChallengesUpdater.TriggerEvent(model, ChallengeEventType.TrainCloned, 1);

                    // Replications are counted per source train and per resource type. The third
                    // clone of one train and the eighth clone of one resource each grant an
                    // achievement, on exactly that count.
                    UserStat.TrainReplicationTimes.TryGetValue(trainId, out int replicationsCount);
                    if (++replicationsCount == 3)
                      UserStat.SetAchievement(UserStat.Achievement.AchievementTripleTrain);
                    UserStat.TrainReplicationTimes[trainId] = replicationsCount;

                    UserStat.ResourcesReplicationTimes.TryGetValue(train.ResourceType.V, out replicationsCount);
                    if (++replicationsCount == 8)
                      UserStat.SetAchievement(UserStat.Achievement.AchievementOneOfAKind);
                    UserStat.ResourcesReplicationTimes[train.ResourceType.V] = replicationsCount;
                    break;
                  }

                  Vector2I dispatchCell2;
                  Direction dispatchDirection2;
                  ProductionModelUtils.GetDispatchPosition(model, controller, pair.Key, out dispatchCell2, out dispatchDirection2);
                  var train2 = model.TrainsModel.Trains[trainId];
                  var cell2 = train2.Engine.Cell.V;
                  if ((dispatchDirection2 == Direction.N || dispatchDirection2 == Direction.S) && dispatchCell2.X != cell2.X ||
                      (dispatchDirection2 != Direction.N && dispatchDirection2 != Direction.S) && dispatchCell2.Y != cell2.Y)
                  {
                    break;
                  }

                  // For a train already on the station, IsProducing follows whether the engine
                  // enters against the dispatch direction. ReplicatorsWorking changes only when
                  // IsProducing actually flips, so repeat passes with no change do not move the
                  // counter.
                  var regenerate = train2.Engine.InDirection.V == dispatchDirection2.Negative;
                  if (productionModel.IsProducing.V == regenerate)
                  {
                    break;
                  }
                  productionModel.IsProducing.V = regenerate;
                  UserStat.ReplicatorsWorking += regenerate ? 1 : -1;
                  if (UserStat.ReplicatorsWorking == 2)
                  {
                    UserStat.SetAchievement(UserStat.Achievement.AchievementDoubleTrouble);
                  }
                  else if (UserStat.ReplicatorsWorking == 3)
                  {
                    UserStat.SetAchievement(UserStat.Achievement.Achievement321Rule);
                  }
                  break;
                }

                if (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.FastTrack)
                {
                  var train = model.TrainsModel.Trains[trainId];
                  // Sets the boost for the engine's current cell. Z is 4 when BoostValue is
                  // positive and 2 otherwise, and the movement phase applies it. With no
                  // first-arrival check here, every pass that finds the train on these cells sets
                  // it again and adds to the stat again.
                  train.BoostCell.V = new Vector4I(train.Engine.Cell.V.X, train.Engine.Cell.V.Y, (productionModel.BoostValue.V > 0) ? 4 : 2, 0);
                  UserStat.Add(UserStat.Stat.AcceleratorPassed, 1);

                  ChallengesUpdater.TriggerEvent(model, ChallengeEventType.FastTrackUsed, 1);

                  break;
                }

                if (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Gates)
                {
                  // Blocked here still holds the value from the previous pass, because it is
                  // updated after this loop. So a gate that was occupied last pass does not
                  // reverse the train.
                  if (productionModel.IsProducing.V || productionModel.Blocked.V)
                  {
                    break;
                  }
                  ControlTrainActionHandler.ApplyAction(model,
                                                        controller,
                                                        model.TrainsModel.Trains[trainId],
                                                        ControlTrainActionType.StopAndReverse,
                                                        false);
                  UserStat.Add(UserStat.Stat.TrainReversedOnGates, 1);
                  break;
                }

                if (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.EmbargoStation)
                {
                  var trainModel = model.TrainsModel.Trains[trainId];
                  // An embargo station turns back only trains carrying the resource it produces.
                  // Others pass.
                  if (productionModel.ProducingResource.V != trainModel.ResourceType.V)
                  {
                    break;
                  }
                  ControlTrainActionHandler.ApplyAction(model,
                                                        controller,
                                                        model.TrainsModel.Trains[trainId],
                                                        ControlTrainActionType.StopAndReverse,
                                                        false);
                  break;
                }

                // Any mechanic not handled above does nothing beyond marking the production
                // blocked and the train on station.
                if (productionParameters.SpecialMechanics != ProductionObjectSpecialMechanics.CountedDrivethrough)
                {
                  break;
                }
                if (OnStationTrainIds.Contains(trainId))
                {
                  break;
                }
                // A counted passage turns back a first-arriving train when no passes are left.
                // Otherwise it uses up one pass and starts production.
                if (productionModel.ProducedResources.V == 0)
                {
                  ControlTrainActionHandler.ApplyAction(model,
                                                        controller, 
                                                        model.TrainsModel.Trains[trainId],
                                                        ControlTrainActionType.StopAndReverse,
                                                        false);
                  break;
                }

                productionModel.ProducedResources.V--;
                ProductionsUpdater.StartProduction(productionModel, productionParameters, model, controller, pair.Key);
                break;
              }
            }
          }

          // Written only when the value differs. The Gates check relies on this being the previous
          // pass's value.
          if (productionModel.Blocked.V != blocked)
          {
            productionModel.Blocked.V = blocked;
          }
        }
      }


      //trains broken
      if (BrokenTrains.Count > 0)
      {
        // The stat is raised once by the whole count, while the challenge event fires once per
        // broken train.
        UserStat.Add(UserStat.Stat.TrainsBlownUp, BrokenTrains.Count);
        foreach (var brokenTrain in BrokenTrains)
        {
          ChallengesUpdater.TriggerEvent(model, ChallengeEventType.TrainCrashed, 1);

          var trainModel = brokenTrain.TrainModel;
          trainModel.IsBroken.V = true;
          // The engine is undispatched, so a special train is removed by the cleanup loop on the
          // next step.
          trainModel.Engine.IsDispatched.V = false;
          // A train counts as in a tunnel or on a bridge only when the engine and at least one
          // vagon are. Only then does it skip the craters.
          var inTunnel = trainModel.Engine.InTunnel.V && trainModel.Vagons.Any(v => v.InTunnel.V);
          var onBridge = trainModel.Engine.OnBridge.V && trainModel.Vagons.Any(v => v.OnBridge.V);

          // Around the crash cell, every cell in the 3×3 block that has rails and no undeletable
          // rails loses its rails and gets a crater. The crater has a random rotation and a random
          // offset of up to 0.25 in X and Z from the cell center.
          if (brokenTrain.CollisionPoint.HasValue && !inTunnel && !onBridge)
          {
            var breakCell = brokenTrain.CollisionPoint.Value;
            for (var j = breakCell.Y - 1; j <= breakCell.Y + 1; j++)
            {
              for (var i = breakCell.X - 1; i <= breakCell.X + 1; i++)
              {
                var cell = new Vector2I(i, j);
                if (RailsModelUtils.GetRails(terrainModel, railsModel, cell) == DirectionMask.Empty)
                  continue;

                if (RailsModelUtils.GetUndeletable(terrainModel, railsModel, cell) == DirectionMask.Empty)
                {
                  SetRailsActionHandler.SetRails(model,
                                                 new[]
                                                   {
                                                     new SetRailsAction.RailsData
                                                       { RailsMask = DirectionMask.Empty, X = i, Y = j }
                                                   },
                                                 true,
                                                 controller);

                  AddLevelObjectActionHandler.AddObject(model,
                                                        new AddLevelObjectAction
                                                          {
                                                            PrefabId = controller.Configuration.CraterPrefabId,
                                                            Rotation = Random.value * 360,
                                                            Position =
                                                              TerrainModelUtils.GetCellCenter(terrainModel, i, j) +
                                                              new Vector3(Random.value * 0.25f,
                                                                          0,
                                                                          Random.value * 0.25f)
                                                          },
                                                        controller);
                }
              }
            }
          }

          // A crashed special train costs its vagon count times the reward for its resource. For
          // example, 5 vagons at a reward of 20 cost 100. Two engine mechanics end the game
          // instead, and two others replace the loss with a flat 10,000.
          if (trainModel.IsSpecial.V)

          {
            var moneyLost = trainModel.RewardedVagonsCount.V * controller.Configuration.Settings.ResourceReward[(int)trainModel.ResourceType.V];
            var engineSpecialMechanics = controller.Configuration.EngineObjectParameters[trainModel.Engine.PrefabId.V].SpecialMechanics;

            if (engineSpecialMechanics == EngineSpecialMechanics.LongNonControllableTrain)
            {
              model.GeneralModel.DefeatReason.V = DefeatReason.LongTrainCrashed;
              model.GeneralModel.IsPaused.V = true;
            }
            else if (engineSpecialMechanics == EngineSpecialMechanics.ShortNonControllableTrain)
            {
              model.GeneralModel.DefeatReason.V = DefeatReason.LongTrainCrashed;
              model.GeneralModel.IsPaused.V = true;

              UserStat.SetAchievement(UserStat.Achievement.AchievementCrashSlowTrain);
            }
            else if (engineSpecialMechanics == EngineSpecialMechanics.HogwartsExpress)
            {
              moneyLost = 10_000;
            }
            else if (engineSpecialMechanics == EngineSpecialMechanics.UshuaiaTrain)
            {
              moneyLost = 10_000;
            }
            ChangeFundsActionHandler.ChangeFunds(model, controller, -moneyLost);
            var cell = trainModel.Engine.Cell.V; 
            MoneyUtils.ChangeFunds(-moneyLost, TerrainModelUtils.GetCellCenter(model.TerrainModel, cell.X, cell.Y), false, true);
          }

          // A crashed colored train gives back its scheduled slot. The count is floored at 0.
          if (ColorTrainsUpdater.IsColoredResource(trainModel.ResourceType.V))
            model.ColorTrainsModel.TrainsScheduled.V = Math.Max(0, model.ColorTrainsModel.TrainsScheduled.V - 1);
        }
        // One explosion sound per step, however many trains broke.
        Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.Explosion);
        
        BrokenTrains.Clear();
      }

      if (activeTrains > UserStat.MaxSimultaneouslyRunningTrains)
      {
        UserStat.MaxSimultaneouslyRunningTrains = activeTrains;
      }
    }

    /// <summary>
    /// Identity check by reference. The first call for a train in a step fixes its crash point, and
    /// later calls, even with a point, are ignored.
    /// </summary>
    private static void BreakTrain(TrainModel trainModel, Vector2I? collisionPoint)
    {
      foreach (var brokenVagon in BrokenTrains)
      {
        if (ReferenceEquals(brokenVagon.TrainModel, trainModel))
        {
          return;
        }
      }

      BrokenTrains.Add(new BrokenTrain { TrainModel = trainModel, CollisionPoint = collisionPoint });
    }

    /// <summary>
    /// Places three centers along the car: its midpoint, and two points at ±(half length − 0.25)
    /// along the curve's forward direction at CellDistance. A car of length 1.5 gets offsets of
    /// ±0.5. A car of length 0.5 gets all three at the midpoint. Engines read their length from
    /// engine parameters and vagons from vagon parameters.
    /// </summary>
    private static CollisionBox CreateCollisionBox(TVModel model, TVController controller, VagonModel vagon, int trainId, int index, bool engine = false)
    {
      var curve = RailsModelUtils.GetSingleRailsCurve(model.TerrainModel,
                                                      model.RailsModel,
                                                      vagon.Cell.V,
                                                      vagon.InDirection.V,
                                                      vagon.RailsMask.V,
                                                      vagon.OnBridge.V,
                                                      vagon.InTunnel.V);
      var position = curve.GetPoint(vagon.CellDistance.V);
      Vector3 direction = curve.GetForward(vagon.CellDistance.V);

      var correction = (engine ? controller.Configuration.EngineObjectParameters[vagon.PrefabId.V].Length : controller.Configuration.VagonObjectParameters[vagon.PrefabId.V].Length) * 0.5f - SqrCloseCallDistance;
      var points = new[]
                   {
                     position,
                     position + direction.normalized * correction,
                     position - direction.normalized * correction
                   };

      return new CollisionBox { Index = index, TrainId = trainId, Centers = points, Model = vagon };
    }

    /// <summary>
    /// Moves an engine into cell, entering from inDirection. It tries the plain single-direction
    /// rails first, then the alternate set (the true argument), which marks a reverse. Failing
    /// both, it stays on a bridge or in a tunnel it was already on, handles arrival at a
    /// production, turns back at a cloning facility's side, enters a bridge or tunnel, or else
    /// breaks the train. The early returns leave the engine's cell, mask and distance untouched, so
    /// the next step tries the hop again.
    /// </summary>
    public static void PlaceEngineToCell(TVModel model, TVController controller, int trainId, Vector2I cell, Direction inDirection, float distance = 0)
    {
      var trains = model.TrainsModel.Trains;
      var railsModel = model.RailsModel;
      var terrainModel = model.TerrainModel;

      var trainModel = trains[trainId];
      var engine = trainModel.Engine;
      // The previous layer flags are saved and then cleared, so the checks below can restore them
      // only where the new cell allows.
      var onBridge = engine.OnBridge.V;
      var inTunnel = engine.InTunnel.V;
      engine.OnBridge.V = false;
      engine.InTunnel.V = false;

      var bridge = RailsModelUtils.GetBridgeMask(terrainModel, railsModel, cell);
      var tunnel = RailsModelUtils.GetTunnelMask(terrainModel, railsModel, cell);
      var rails = RailsModelUtils.GetSingleDirectionRails(terrainModel, railsModel, cell);

      var reverse = false;
      if (!rails.Contains(inDirection))
      {
        rails = RailsModelUtils.GetSingleDirectionRails(terrainModel, railsModel, cell, true);
        // Neither rail set continues from the entry side, so the engine either stays on a layer it
        // is already on or meets the end of its track.
        if (!rails.Contains(inDirection))
        {
          if (onBridge && bridge.Contains(inDirection))
          {
            engine.OnBridge.V = true;
          }
          else if (inTunnel && tunnel.Contains(inDirection))
          {
            engine.InTunnel.V = true;
          }
          else if (!engine.OnBridge.V && !engine.InTunnel.V)
          {
            // engine.Cell still holds the cell being left, because it is updated only further
            // down. The arrival lookup is therefore made from the last cell before the production.
            var production = ProductionModelUtils.GetArrivedProduction(model, controller, engine.Cell.V);
            if (production != null)
            {
              //return to production from side and above
              var levelObject = model.LevelObjectsModel.Objects[production];
              var parameters = controller.Configuration.ProductionObjectParameters[levelObject.PrefabId.V];
              // Stations with one of these pass-through mechanics are handled by the blocked-cells
              // pass instead. For them the code falls through to the bridge, tunnel or break
              // choice below.
              if (parameters.SpecialMechanics != ProductionObjectSpecialMechanics.PaidDrivethrough &&
                  parameters.SpecialMechanics != ProductionObjectSpecialMechanics.IncrementalPaidDrivethrough &&
                  parameters.SpecialMechanics != ProductionObjectSpecialMechanics.OneWayDrivethrough &&
                  parameters.SpecialMechanics != ProductionObjectSpecialMechanics.CloningFacility &&
                  parameters.SpecialMechanics != ProductionObjectSpecialMechanics.FastTrack &&
                  parameters.SpecialMechanics != ProductionObjectSpecialMechanics.Gates &&
                  parameters.SpecialMechanics != ProductionObjectSpecialMechanics.EmbargoStation &&
                  parameters.SpecialMechanics != ProductionObjectSpecialMechanics.CountedDrivethrough)
              {
                // A train using the long uncontrollable engine prefab that reaches any production
                // other than its receiving station ends the game.
                if (controller.Configuration.LongNonControllableTrainPrefabId == engine.PrefabId.V && (parameters.SpecialMechanics != ProductionObjectSpecialMechanics.LongNonControllableTrain))
                {
                  model.GeneralModel.DefeatReason.V = DefeatReason.LongTrainCrashed;
                  model.GeneralModel.IsPaused.V = true;
                  return;
                }
                // Each call absorbs one vagon until the last. Only then is the delivery made.
                if (IsTrainArrived(model, controller, trainId, cell, inDirection))
                {
                  TrainArrived(model, controller, trainId, production);
                }
                return;
              }
            }
            else if (ProductionModelUtils.GetCloningFacilitySideExitProduction(model, controller, trainModel.Engine.Cell.V) != null)
            {
              // return to cloning facility from side
              ControlTrainActionHandler.ApplyAction(model, controller, trainModel, ControlTrainActionType.StopAndReverse, false);
              // Approaching a cloning facility from its side exit sends the train back the way it
              // came.
              return;
            }

            if (bridge.Contains(inDirection))
            {
              engine.OnBridge.V = true;
            }
            else if (tunnel.Contains(inDirection))
            {
              engine.InTunnel.V = true;
            }
            else
            {
              // No rail, bridge or tunnel continues, so the train breaks at the cell it is
              // leaving. The engine is still placed below, and processing happens at the end of
              // the step.
              BreakTrain(trainModel, trainModel.Engine.Cell.V);
            }
          }
        }
        else
        {
          engine.OnBridge.V = false;
          engine.InTunnel.V = false;
          // Only the alternate rail set fits, so the switch arrow is turned to it below, and the
          // train takes that branch.
          reverse = true;
        }
      }
      else
      {
        engine.OnBridge.V = false;
        engine.InTunnel.V = false;
      }

      // Where both the plain rails and a bridge or tunnel have the entry side, the previous layer
      // wins: a train already on the bridge stays on it, and one on the ground stays on the
      // ground.
      if (rails.Contains(inDirection) && bridge.Contains(inDirection))
      {
        engine.OnBridge.V = onBridge;
      }
      if (rails.Contains(inDirection) && tunnel.Contains(inDirection))
      {
        engine.InTunnel.V = inTunnel;
      }

      // On a bridge or in a tunnel the path is the straight line between the entry side and its
      // opposite, whatever the ground rails are.
      if (engine.OnBridge.V || engine.InTunnel.V)
      {
        rails = inDirection | inDirection.Negative;
      }
      else if (reverse)
      {
        RailsModelUtils.SetArrowDirection(terrainModel, railsModel, cell, rails);
      }

      engine.RailsMask.V = rails;
      engine.Cell.V = cell;
      engine.InDirection.V = inDirection;
      // A negative distance counts back from the end of the new curve. Curve 1.0 with distance
      // −0.3 places the engine at 0.7. IsTrainArrived relies on this to pull an engine back by a
      // vagon's length.
      if (distance < 0)
      {
        distance = RailsModelUtils.GetSingleRailsCurve(terrainModel, railsModel, cell, inDirection, rails, engine.OnBridge.V, engine.InTunnel.V).Length + distance;
      }
      engine.CellDistance.V = distance;

      // The newest entry side goes to the front. The vagon walk reads from index 0 toward the
      // tail.
      trainModel.PassedInDirections.Insert(0, engine.InDirection.V); //for vagons

      var cellIndex = TerrainModelUtils.GetCellIndex(terrainModel, cell);
      // Only cells already tracked in TunnelDirections are updated, by adding this entry side to
      // their mask.
      if (UserStat.TunnelDirections.TryGetValue(cellIndex, out var tunnelDirections))
      {
        UserStat.TunnelDirections[cellIndex] = tunnelDirections | inDirection;
      }
    }

    /// <summary>
    /// Returns true only when all but the last entry of Vagons have been absorbed. With 3 vagons,
    /// the calls move ArrivedVagons 0→1 and 1→2 and return false, and the third call returns true.
    /// The division assumes at least one vagon.
    /// </summary>
    private static bool IsTrainArrived(TVModel model, TVController controller, int trainId, Vector2I cell, Direction inDirection)
    {
      var trainModel = model.TrainsModel.Trains[trainId];
      var engine = trainModel.Engine;
      int vagons = trainModel.ArrivedVagons.V + 1;
      if (vagons != trainModel.Vagons.Count)
      {
        trainModel.ArrivedVagons.V = vagons; //send vagons to score zone
        var vagonParameters = controller.Configuration.VagonObjectParameters[trainModel.Vagons[vagons - 1].PrefabId.V];
        // A vagon shorter than 1 just pulls the engine back by its length within the same cell, so
        // the next hop is tried again soon.
        if (vagonParameters.Length < 1)
        {
          //don't wait for vagon movement if it is too short, to avoid trains collisions while dispatching
          engine.CellDistance.V -= vagonParameters.Length;
        }
        else
        {
          // inDirection points back to the engine's current cell, so offset is that cell. The
          // engine is re-placed there with its old entry side, and its distance is reduced by the
          // vagon's length. Example: CellDistance 1.1 and length 1.2 give −0.1, which becomes 0.9
          // on a curve of 1.0. PlaceEngineToCell inserts the removed direction again.
          var offset = cell + inDirection.Delta;
          if (trainModel.PassedInDirections.Count > 0)
          {
            var nextDirection = trainModel.PassedInDirections[0];
            trainModel.PassedInDirections.RemoveAt(0);
            PlaceEngineToCell(model, controller, trainId, offset, nextDirection, engine.CellDistance.V - vagonParameters.Length);
          }
        }
        return false;
      }
      return true;
    }

    /// <summary>
    /// Decides whether the arriving train is accepted. City goods come first, then the station's
    /// mechanic. A special station accepts only its matching engine. A hyperloop redirects the
    /// train. Regular stations take required resources or return stock. An accepted train is
    /// retired. A rejected one is re-dispatched from the station it reached, or ends the game if it
    /// is the long uncontrollable train.
    /// </summary>
    private static void TrainArrived(TVModel model, TVController controller, int trainId, string arrivedProductionId)
    {
      var trainModel = model.TrainsModel.Trains[trainId];
      var engine = trainModel.Engine;
      var stationModel = model.LevelObjectsModel.Productions[arrivedProductionId];
      var productionLevelObject = model.LevelObjectsModel.Objects[arrivedProductionId];
      var productionParameters = controller.Configuration.ProductionObjectParameters[productionLevelObject.PrefabId.V];
      // Tracks how often the first dispatched train arrives, and whether it was the most recent
      // arrival.
      if (trainId == UserStat.FirstTrainId)
      {
        UserStat.FirstTrainArriveCount++;
        UserStat.FirstArrivedLast = true;
      }
      else
      {
        UserStat.FirstArrivedLast = false;
      }

      bool engineIsTransporter = controller.Configuration.LongNonControllableTrainPrefabId == engine.PrefabId.V;
      var isReceivingStation = productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.LongNonControllableTrain;
      bool engineIsHogwarts = controller.Configuration.HogwartsTrainPrefabId == engine.PrefabId.V;
      bool engineIsUshuaia = controller.Configuration.UshuaiaTrainPrefabId == engine.PrefabId.V;

      var isHogwarts = productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Hogwarts;
      var isKingsCross = productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.KingsCross;
      var isMountain = productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.ExplodingMountain;
      var isUshuaia = productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Ushuaia;

      // Hyperloop is a flag bit inside the mechanic value, so any mechanic carrying that bit
      // counts.
      var isHyperloop = (productionParameters.SpecialMechanics & ProductionObjectSpecialMechanics.HyperloopFlag) != 0;

      var delivered = false;
      {
        // An incomplete station accepts nothing, so every train arriving there goes into the
        // rejection branch.
        if (!stationModel.Incomplete.V)
        {
          if (productionParameters.AcceptsCityGoods)
          {
            delivered = AddResourcesToCities(model, controller, productionLevelObject, trainModel);
          }

          if (!delivered)
          {
            if (isReceivingStation)
            {
              if (engineIsTransporter)
              {
                delivered = true;
              }
            }
            else if (isKingsCross)
            {
              // nothing
            }
            else if (isHogwarts)
            {
              if (engineIsHogwarts)
              {
                delivered = true;
              }
            }
            else if (isUshuaia)
            {
              if (engineIsUshuaia)
              {
                delivered = true;
              }
            }
            else if (isMountain)
            {
              // Delivering the matching resource to this station turns its production on.
              if (trainModel.ResourceType.V == stationModel.ProducingResource.V)
              {
                delivered = true;
                stationModel.IsProducing.V = true;
              }
            }
            else if (isHyperloop)
            {
              // Sends the train on to the first other production with exactly the same mechanic.
              // If that one is blocked, the search stops and the train is re-dispatched from the
              // station it reached. Either way the result is not a delivery, so the re-dispatch
              // below uses arrivedProductionId.
              foreach (var pair in model.LevelObjectsModel.Productions)
              {
                if (pair.Key == arrivedProductionId)
                  continue;
                var levelObject = model.LevelObjectsModel.Objects[pair.Key];
                if (controller.Configuration.ProductionObjectParameters[levelObject.PrefabId.V].SpecialMechanics == productionParameters.SpecialMechanics)
                {
                  if (pair.Value.Blocked.V)
                    break;
                  arrivedProductionId = pair.Key;
                  trainModel.Teleported.V = true;
                  break;
                }
              }
              delivered = false;
            }
            else if (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Market)
            {
              delivered = false;
            }
            else
            {
              // Customs accepts the resource it produces. Other stations accept resources in their
              // required list. The long uncontrollable engine and the Hogwarts-prefab engine are
              // never accepted here.
              if (!engineIsTransporter && !engineIsHogwarts && (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs
                                                                  ? stationModel.ProducingResource.V == trainModel.ResourceType.V
                                                                  : stationModel.RequiredResources.Contains(trainModel.ResourceType.V)))
              {
                // storedCount is the current fill used for the capacity limit. Customs counts all
                // stored resources, Warehouse counts ProducedResources, and other stations count
                // stored units of the train's resource.
                int storedCount;
                if (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs)
                {
                  storedCount = stationModel.StoredResources.Count;
                }
                else if (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Warehouse)
                {
                  storedCount = stationModel.ProducedResources.V;
                }
                else
                {
                  storedCount = 0;
                  foreach (var resourceType in stationModel.StoredResources)
                  {
                    if (resourceType == trainModel.ResourceType.V)
                    {
                      storedCount++;
                    }
                  }
                }
                // Returns how many units fit. It is used as the payment cap, and Warehouse
                // deliveries are not paid. The train counts as delivered even when nothing fit.
                var deliveredReward = AddResourcesToProduction(stationModel,
                                                               trainModel,
                                                               productionParameters,
                                                               storedCount,
                                                               model,
                                                               controller,
                                                               arrivedProductionId);
                if (deliveredReward > 0)
                {
                  if (productionParameters.SpecialMechanics != ProductionObjectSpecialMechanics.Warehouse)
                  {
                    PayForDeliver(controller, model, trainModel, deliveredReward, productionLevelObject.Id.V);
                  }

                  ChallengesUpdater.TriggerEvent(model, ChallengeEventType.TrainDelivered, 1);
                  
                  string start;
                  // A station that gets workers from a different origin than the last workers it
                  // received grants CommonCause. The origin is then recorded.
                  if (trainModel.ResourceType.V == ResourceType.Workers && UserStat.DispatchedFromStation.TryGetValue(trainId, out start))
                  {
                    string previousTrain;
                    if (UserStat.WorkersSource.TryGetValue(arrivedProductionId, out previousTrain) && previousTrain != start)
                    {
                      UserStat.SetAchievement(UserStat.Achievement.AchievementCommonCause);
                    }
                    UserStat.WorkersSource[arrivedProductionId] = start;
                  }
                }
                delivered = true;
              }
              else if (stationModel.ProducingResource.V == trainModel.ResourceType.V && !productionParameters.TimeBasedProduction &&
                       !engineIsTransporter && !engineIsHogwarts &&
                       productionParameters.SpecialMechanics != ProductionObjectSpecialMechanics.Decompositor &&
                       productionParameters.SpecialMechanics != ProductionObjectSpecialMechanics.Booster &&
                       productionParameters.SpecialMechanics != ProductionObjectSpecialMechanics.TimeFreeze)
              {
                // Returns a resource to a station that produces it, as long as production is not
                // time based and the mechanic is not one of these three. Returning to the station
                // the train came from grants ForgotSomething.
                string start;
                if (UserStat.DispatchedFromStation.TryGetValue(trainId, out start) && start == arrivedProductionId)
                {
                  UserStat.SetAchievement(UserStat.Achievement.AchievementForgotSomething);
                }
                else if (trainModel.ResourceType.V == ResourceType.Workers)
                {
                  UserStat.SetAchievement(UserStat.Achievement.AchievementRelocation);
                }
                
                // A color station pays for the full load. Other stations add the load to their
                // produced stock.
                if (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.ColorStation)
                {
                  PayForDeliver(controller, model, trainModel, trainModel.RewardedVagonsCount.V, productionLevelObject.Id.V);
                }
                else
                {
                  AddResourcesToStore(stationModel, trainModel);
                }
                delivered = true;
              }
            }
          }
        }

      }

      if (delivered)
      {
        // The train is retired: undispatched, arrival counter reset and vagons removed.
        engine.IsDispatched.V = false;
        trainModel.ArrivedVagons.V = 0;
        trainModel.Vagons.Clear();

        var deliveryMechanics = controller.SpecialMechanicsUpdater.Mechanics as DeliveryMechanics;
        if (deliveryMechanics != null)
        {
          deliveryMechanics.Delivery(productionLevelObject, trainModel.ResourceType.V);
        }

        // The first non-special train retired while NextTrain is −1 is recorded there.
        if (model.TrainsModel.NextTrain.V == -1 && !trainModel.IsSpecial.V)
        {
          model.TrainsModel.NextTrain.V = trainId;
        }

        UserStat.Add(UserStat.Stat.TrainsTransported, 1);
        UserStat.LastTrainDelivered = trainId;
        // Clearing, rather than removing, keeps the set for the train's next trip.
        HashSet<string> visitedStations;
        if (UserStat.VisitedStations.TryGetValue(trainId, out visitedStations))
        {
          visitedStations.Clear();
        }

        // A colored delivery can finish a color-train level, so victory is checked.
        if (ColorTrainsUpdater.IsColoredResource(trainModel.ResourceType.V))
          CheckVictory(model, controller);
      }
      else
      {
        // The long uncontrollable train cannot be turned back, so a rejection ends the game.
        if (controller.Configuration.LongNonControllableTrainPrefabId == engine.PrefabId.V)
        {
          model.GeneralModel.DefeatReason.V = DefeatReason.LongTrainCrashed;
          model.GeneralModel.IsPaused.V = true;
        }
        else
        {
          engine.IsDispatched.V = false;
          trainModel.ArrivedVagons.V = 0;
          trainModel.Vagons.Clear();

          // A rejection at a blocked hyperloop counts as Occupied rather than a wrong delivery.
          if (!isHyperloop)
          {
            ChallengesUpdater.TriggerEvent(model, ChallengeEventType.WrongDelivery, 1);
            UserStat.Add(UserStat.Stat.WrongDestination, 1);
          }
          else
          {
            UserStat.SetAchievement(UserStat.Achievement.AchievementOccupied);
          }
          // The rejected train leaves the station it reached with its original resource, vagon
          // count and coefficient. After a hyperloop redirect, that is the other end.
          DispatchTrain(model, controller, arrivedProductionId, trainId, trainModel.ResourceType.V, trainModel.RewardedVagonsCount.V, trainModel.RewardCoefficient.V);
        }
      }

      if (!trainModel.IsSpecial.V)
      {
        // Special trains are left out of the visited-station stats.
        VisitStation(trainId, arrivedProductionId);
      }
    }


    /// <summary>
    /// Connects the station to every city whose cells lie within 2 cells of any station cell.
    /// Cities whose first quest wants the train's resource are filled in filter order. Example: 5
    /// vagons, a quest for 3 is completed, leaving 2, and a quest for 4 drops to 2. Payment covers
    /// the vagons used, and the whole payment is added to the funds of each connected city.
    /// </summary>
    private static bool AddResourcesToCities(TVModel model, TVController controller, LevelObjectModel productionLevelObject, TrainModel trainModel)
    {
      var delivered = false;
      var parameters = productionLevelObject.GetParameters(controller);
      var affectedCells = LevelObjectModelUtils.GetAffectedCells(productionLevelObject, parameters, model.TerrainModel);
      var expandedCells = new HashSet<Vector2I>();
      foreach (var cell in affectedCells)
      {
        // Expands each station cell into a 5×5 block, offsets −2 to +2 on both axes, as the reach
        // for finding cities.
        for (var i = -2; i <= 2; i++)
        {
          for (var j = -2; j <= 2; j++)
          {
            expandedCells.Add(cell + new Vector2I(j, i));
          }
        }
      }

      var connectedCities = model.LevelObjectsModel.Cities.Filter(cityModel =>
                                                                  {
                                                                    var cityLevelObject = model.LevelObjectsModel.Objects[cityModel.Key];
                                                                    var cityParameters = cityLevelObject.GetParameters(controller);
                                                                    var cityAffectedCells = LevelObjectModelUtils.GetAffectedCells(cityLevelObject, cityParameters, model.TerrainModel);
                                                                    return cityAffectedCells.Contains(cell => expandedCells.Contains(cell));
                                                                  });

      var citiesWithQuests = connectedCities.Filter(cityModel => cityModel.Value.Quests.Count != 0 && cityModel.Value.Quests[0].ResourceType == trainModel.ResourceType.V);
      var leftBehind = trainModel.RewardedVagonsCount.V;
      foreach (var pair in citiesWithQuests)
      {
        delivered = true;
        var quest = pair.Value.Quests[0];
        // The load runs out before this quest is done, so the quest keeps its reduced count and
        // filling stops.
        if (leftBehind < quest.Count)
        {
          pair.Value.Quests[0] = new CityQuest { ResourceType = quest.ResourceType, Count = quest.Count - leftBehind };
          leftBehind = 0;
          break;
        }

        // A completed quest is removed. If the city upgrades on quest completion, it upgrades now.
        leftBehind -= pair.Value.Quests[0].Count;
        pair.Value.Quests.RemoveAt(0);

        var levelObject = model.LevelObjectsModel.Objects[pair.Key];
        CityObjectParameters cityObjectParameters;
        if (controller.Configuration.CityObjectParameters.TryGetValue(levelObject.PrefabId.V, out cityObjectParameters) && cityObjectParameters.UpgadeWithQuestDone)
        {
          UpgradeCity(controller, levelObject);
        }

        if (leftBehind == 0)
        {
          break;
        }
      }

      // Pays for the vagons used. With no matching quest this is 0, and 0 is still passed to
      // ChangeFunds.
      var delivered2 = PayForDeliver(controller, model, trainModel, trainModel.RewardedVagonsCount.V - leftBehind, productionLevelObject.Id.V);
      if (delivered)
        ChallengesUpdater.TriggerEvent(model, ChallengeEventType.TrainDelivered, 1);

      foreach (var pair in connectedCities)
      {
        var cityLevelObject = model.LevelObjectsModel.Objects[pair.Key];
        CityObjectParameters cityObjectParameters;
        if (controller.Configuration.CityObjectParameters.TryGetValue(cityLevelObject.PrefabId.V, out cityObjectParameters))
        {
          pair.Value.Funds.V += delivered2;

          // Cities that do not upgrade through quests upgrade once their funds reach the cost. The
          // cost is deducted only if an upgrade prefab exists.
          if (!cityObjectParameters.UpgadeWithQuestDone && pair.Value.Funds.V >= cityObjectParameters.UpgradeCost)
          {
            if (UpgradeCity(controller, cityLevelObject))
              pair.Value.Funds.V -= cityObjectParameters.UpgradeCost;
          }
        }
      }

      // Checked after every city delivery attempt, whether or not anything was delivered.
      CheckVictory(model, controller);
      return delivered;
    }

    /// <summary>
    /// Swaps the city to its upgrade prefab if one is configured. The old cells are freed and the
    /// new cells are marked unbuildable. The position is adjusted so the new footprint stays
    /// centered: old width 3 and new width 2 give diffX 1, a move of 0 cells and an offset of 0.5;
    /// old 4 and new 2 give a move of 1 cell and an offset of 0.
    /// </summary>
    private static bool UpgradeCity(TVController controller, LevelObjectModel levelObject)
    {
      string upgradedPrefabId;
      if (controller.Configuration.CityUpgrades.TryGetValue(levelObject.PrefabId.V, out upgradedPrefabId))
      {
        var parameters1 = levelObject.GetParameters(controller);
        // Uses Game.Model.TerrainModel rather than a model passed in, so it reads the global game
        // model.
        foreach (var cell in LevelObjectModelUtils.GetAffectedCellIndices(levelObject, parameters1, Game.Model.TerrainModel))
        {
          GameCaches.SetBuildable(cell);
        }

        levelObject.SetPrefabId(upgradedPrefabId);

        var parameters2 = levelObject.GetParameters(controller);
        var diffX = parameters1.Width - parameters2.Width;
        var diffY = parameters1.Height - parameters2.Height;

        var moveX = diffX / 2;
        var moveY = diffY / 2;
        var offsetX = (diffX - moveX * 2) * 0.5f;
        var offsetY = (diffY - moveY * 2) * 0.5f;

        levelObject.Cell.V += new Vector2I(moveX, moveY);
        levelObject.Offset.V += new Vector3(offsetX, 0, offsetY);

        foreach (var cell in LevelObjectModelUtils.GetAffectedCellIndices(levelObject, parameters2, Game.Model.TerrainModel))
        {
          GameCaches.SetNotBuildable(cell);
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Capacity is StoreSize times the number of required entries for this resource, at least 1,
    /// minus what is stored. Example: required Coal, Coal and Iron, StoreSize 3, 4 coal stored, and
    /// a 5-vagon coal train gives min(5, 2·3 − 4) = 2. Warehouse adds the amount to
    /// ProducedResources. Other stations append one stored entry per unit.
    /// </summary>
    private static int AddResourcesToProduction(ProductionModel productionModel,
                                                TrainModel trainModel,
                                                ProductionObjectParameters productionParameters,
                                                int storedCount,
                                                TVModel model,
                                                TVController controller,
                                                string productionId)
    {
      var maxNeeded = Mathf.Max(1, productionModel.RequiredResources.Count(r => r == trainModel.ResourceType.V));

      var limit = Mathf.Min(trainModel.RewardedVagonsCount.V, maxNeeded * productionModel.StoreSize.V - storedCount);
      if (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Warehouse)
      {
        productionModel.ProducedResources.V += limit;
      }
      else
      {
        for (var i = 0; i < limit; i++)
        {
          productionModel.StoredResources.Add(trainModel.ResourceType.V);
        }
      }
      ProductionsUpdater.StartProduction(productionModel, productionParameters, model, controller, productionId);
      return limit;
    }

    private static void AddResourcesToStore(ProductionModel productionModel, TrainModel trainModel)
    {
      // ProducedResources becomes the load plus the current stock, capped at StoreSize. For
      // example, 3 + 4 with a store of 5 gives 5.
      var limit = Mathf.Min(trainModel.RewardedVagonsCount.V + productionModel.ProducedResources.V, productionModel.StoreSize.V);
      for (var i = 0; i < limit; i++)
      {
        productionModel.ProducedResources.V = limit;
      }
    }

    /// <summary>
    /// Looks up the production's dispatch cell and entry side, then uses the full overload and
    /// discards the returned id.
    /// </summary>
    public static void DispatchTrain(TVModel model,
                                     TVController controller,
                                     string productionId,
                                     int trainId,
                                     ResourceType resourceType,
                                     int vagonsCount,
                                     int rewardCoefficient,
                                     string specialTrainPrefabId = null)
    {
      Vector2I dispatchCell;
      Direction inDirection;
      ProductionModelUtils.GetDispatchPosition(model, controller, productionId, out dispatchCell, out inDirection);
      DispatchTrain(model, controller, productionId, trainId, resourceType, vagonsCount, rewardCoefficient, dispatchCell, inDirection, specialTrainPrefabId);
    }

    /// <summary>
    /// A negative trainId creates a new special train. When no prefab is given, its engine and
    /// vagon count are chosen from the production's mechanic, or else from the newest epoch's
    /// maximum. A non-negative id reuses the existing train, and a negative vagonsCount then means
    /// that engine's maximum. Movement state is reset, vagons are rebuilt, and the engine is placed
    /// at the dispatch cell with distance 0.
    /// </summary>
    public static int DispatchTrain(TVModel model,
                                     TVController controller,
                                     string productionId,
                                     int trainId,
                                     ResourceType resourceType,
                                     int vagonsCount,
                                     int rewardCoefficient,
                                     Vector2I dispatchCell,
                                     Direction inDirection,
                                     string specialTrainPrefabId = null)
    {
      TrainModel trainModel;
      var isSpecial = trainId < 0;
      if (isSpecial)
      {
        var failityModel = model.LevelObjectsModel.Objects[productionId];
        var parameters = controller.Configuration.ProductionObjectParameters[failityModel.PrefabId.V];
        if (specialTrainPrefabId == null)
        {
          if (parameters.SpecialMechanics == ProductionObjectSpecialMechanics.LongNonControllableTrain)
          {
            specialTrainPrefabId = controller.Configuration.LongNonControllableTrainPrefabId;
            vagonsCount = 20;
          }
          else if (parameters.SpecialMechanics == ProductionObjectSpecialMechanics.KingsCross)
          {
            specialTrainPrefabId = controller.Configuration.HogwartsTrainPrefabId;
            vagonsCount = 7;
          }
          else if (parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Ushuaia)
          {
            specialTrainPrefabId = controller.Configuration.UshuaiaTrainPrefabId;
            vagonsCount = 5;
          }
          else if (parameters.SpecialMechanics == ProductionObjectSpecialMechanics.ShortNonControllableTrain)
          {
            specialTrainPrefabId = controller.Configuration.ShortNonControllableTrainPrefabId;
            vagonsCount = 2;
          }
          else
          {
            // MaximumTrainEpoch is used counting from 1, so epoch 1 picks the first configured
            // train prefab.
            specialTrainPrefabId = controller.Configuration.TrainPrefabIds[model.TrainsModel.MaximumTrainEpoch.V - 1];
            var engineParameters = controller.Configuration.EngineObjectParameters[specialTrainPrefabId];
            vagonsCount = controller.Configuration.Settings.GetMaxVagons(engineParameters);
          }
        }
        trainModel = AddTrainActionHandler.AddTrain(model, controller, true, specialTrainPrefabId);
        trainId = trainModel.Id.V;
      }
      else
      {
        trainModel = model.TrainsModel.Trains[trainId];
        if (vagonsCount < 0)
        {
          var trainPrefabId = trainModel.Engine.PrefabId.V;
          var engineParameters = controller.Configuration.EngineObjectParameters[trainPrefabId];
          vagonsCount = controller.Configuration.Settings.GetMaxVagons(engineParameters);
        }
      }
      UserStat.TrainControlled.Remove(trainId);

      var engineModel = trainModel.Engine;
      engineModel.IsDispatched.V = true;
      engineModel.InTunnel.V = false;
      engineModel.OnBridge.V = false;
      trainModel.IsStopped.V = false;
      trainModel.Speed.V = 0;
      trainModel.PassedInDirections.Clear();

      trainModel.RewardedVagonsCount.V = vagonsCount;
      trainModel.RewardCoefficient.V = rewardCoefficient;

      var vagonPrefabId = controller.Configuration.VagonObjectPrefabIds[resourceType];

      var engineParameters2 = controller.Configuration.EngineObjectParameters[trainModel.Engine.PrefabId.V];
      if (engineParameters2.SpecialMechanics == EngineSpecialMechanics.HogwartsExpress)
      {
        vagonPrefabId = controller.Configuration.HogwartsVagonPrefabId;
      }
      else if (engineParameters2.SpecialMechanics == EngineSpecialMechanics.UshuaiaTrain)
      {
        // Worker vagons are chosen by engine generation: the index is (Generation − 1)/2, clamped
        // to the array. Generation 1 or 2 gives 0, and generation 5 gives 2.
        vagonPrefabId = controller.Configuration.WorkersVagonsPrefabIds[0];
      }
      else if (resourceType == ResourceType.Workers)
        vagonPrefabId =
          controller.Configuration.WorkersVagonsPrefabIds[Mathf.Clamp((engineParameters2.Generation - 1) / 2,
                                                                      0,
                                                                      controller.Configuration.WorkersVagonsPrefabIds.Length - 1)];

      trainModel.Vagons.Clear();

      // An engine with a configured tender gets it as the first entry of Vagons. It is not counted
      // in vagonsCount, but arrival still needs a hop for it.
      var tenderPrefabId = trainModel.Engine.PrefabId.V;
      string tenderModelId;
      if (controller.Configuration.TenderObjectPrefabIds.TryGetValue(tenderPrefabId, out tenderModelId))
      {
        var tenderModel = new VagonModel();
        tenderModel.PrefabId.V = tenderModelId;
        trainModel.Vagons.Add(tenderModel);
      }

      for (var i = 0; i < vagonsCount; i++)
      {
        var vagonModel = new VagonModel();
        vagonModel.PrefabId.V = vagonPrefabId;
        trainModel.Vagons.Add(vagonModel);
      }
      trainModel.ResourceType.V = resourceType;

      trainModel.ArrivedVagons.V = 0;

      PlaceEngineToCell(model, controller, trainId, dispatchCell, inDirection);
      if (!isSpecial)
      {
        VisitStation(trainId, productionId);
        UserStat.DispatchedFromStation[trainId] = productionId;
      }

      // Consecutive one-vagon dispatches raise a streak stat. Any other count resets the streak.
      if (vagonsCount == 1)
      {
        UserStat.TrainsWithOneVagonInARow++;
        UserStat.IncreaseTo(UserStat.Stat.TrainsWithOneVagonInARow, UserStat.TrainsWithOneVagonInARow);
      }
      else
      {
        UserStat.TrainsWithOneVagonInARow = 0;
      }

      // Any dispatch with fewer or more vagons than the engine's maximum marks PartialLoaded.
      var engineParameters3 = controller.Configuration.EngineObjectParameters[trainModel.Engine.PrefabId.V];
      if (controller.Configuration.Settings.GetMaxVagons(engineParameters3) != vagonsCount)
      {
        UserStat.PartialLoaded = true;
      }

      // The first non-special train ever dispatched is remembered for the arrival stats in
      // TrainArrived.
      if (!isSpecial && UserStat.FirstTrainId == -1)
        UserStat.FirstTrainId = trainId;

      return trainId;
    }

    /// <summary>
    /// Pays min(maxAmount, RewardedVagonsCount) times the resource's reward. Colored resources are
    /// scaled by RewardCoefficient/10 with integer division: 4 × 25 = 100 becomes 150 at
    /// coefficient 15, and 33 × 7 = 231 becomes 23 at coefficient 1. Returns the amount so cities
    /// can add it to their funds.
    /// </summary>
    private static int PayForDeliver(TVController controller, TVModel model, TrainModel trainModel, int maxAmount, string levelObjectId)
    {
      var payment = Mathf.Min(maxAmount, trainModel.RewardedVagonsCount.V) * controller.Configuration.Settings.ResourceReward[(int)(trainModel.ResourceType.V)];
      if (ColorTrainsUpdater.IsColoredResource(trainModel.ResourceType.V))
        payment = payment * trainModel.RewardCoefficient.V / 10;

      ChangeFundsActionHandler.ChangeFunds(model, controller, payment);
      MoneyUtils.ShowFundsChangeAboveLevelObject(payment, levelObjectId);
      return payment;
    }

    /// <summary>
    /// Victory needs every city's quest list to be empty. When a color-train limit is set, it also
    /// needs the scheduled count to reach the limit, no color station holding stored resources, and
    /// no colored train still dispatched. A level with no cities and no limit counts as won on the
    /// first call. Winning also pauses the game.
    /// </summary>
    private static void CheckVictory(TVModel model, TVController controller)
    {
      if (!model.GeneralModel.Won.V)
      {
        var questsCompleted = true;
        foreach (var pair in model.LevelObjectsModel.Cities)
        {
          if (pair.Value.Quests.Count > 0)
          {
            questsCompleted = false;
            break;
          }
        }

        if (model.ColorTrainsModel.Limit.V > 0)
        {
          questsCompleted &= model.ColorTrainsModel.TrainsScheduled.V >= model.ColorTrainsModel.Limit.V;
          if (questsCompleted)
          {
            foreach (var pair in model.LevelObjectsModel.Productions)
            {
              var parameters = controller.Configuration.ProductionObjectParameters[model.LevelObjectsModel.Objects[pair.Key].PrefabId.V];
              if (parameters.SpecialMechanics == ProductionObjectSpecialMechanics.ColorStation &&
                  pair.Value.StoredResources.Count > 0)
              {
                questsCompleted = false;
                break;
              }
            }
          }

          if (questsCompleted)
          {
            foreach (var pair in model.TrainsModel.Trains)
            {
              if (pair.Value.Engine.IsDispatched.V && ColorTrainsUpdater.IsColoredResource(pair.Value.ResourceType.V))
              {
                questsCompleted = false;
                break;
              }
            }
          }
        }

        if (questsCompleted)
        {
          model.GeneralModel.Won.V = true;
          model.GeneralModel.IsPaused.V = true;
        }
      }
    }

    /// <summary>
    /// Keeps a per-train set of station ids, created on first use, and raises the VisitedStations
    /// stat to that set's size.
    /// </summary>
    private static void VisitStation(int train, string station)
    {
      HashSet<string> visitedStations;
      if (!UserStat.VisitedStations.TryGetValue(train, out visitedStations))
      {
        visitedStations = new HashSet<string>();
        UserStat.VisitedStations[train] = visitedStations;
      }
      visitedStations.Add(station);
      UserStat.IncreaseTo(UserStat.Stat.VisitedStations, visitedStations.Count);
    }

    /// <summary>
    /// A crash collected during the step. CollisionPoint is null when no craters should be made, as
    /// for the second train in a collision.
    /// </summary>
    private struct BrokenTrain
    {
      public TrainModel TrainModel;
      public Vector2I? CollisionPoint;
    }

    /// <summary>
    /// One car's crash shape: its train, its index counting the engine as 0, its three centers, and
    /// the car model used for the bridge and tunnel checks.
    /// </summary>
    private struct CollisionBox
    {
      public int TrainId;
      public int Index;
      public Vector3[] Centers;
      public VagonModel Model;
    }
  }
}
