/*
 * Runs two per-frame model updaters for the server. One works out which productions sit on a rail
 * network powered by an electricity producer. The other advances level time, fires challenge
 * events and checks for bankruptcy. The electricity work is split across threads:
 * RecalculateEnergized bumps a request counter, a static background thread flood-fills the rails
 * into a shared set, and UpdateModel copies that set into each production's IsEnergized flag.
 * Three static counters order this hand-off, so results are applied only once the worker has
 * caught up and never twice. GeneralUpdater works on the model it is given, plus the static
 * UserStat and ChallengesUpdater.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Hull.Extensions;
using Hull.Types;
using Replicator.Interface.Controller;
using Server.Challenges;
using Shared.Model;
using Shared.Model.Utils;
namespace Server.Updaters
{
 

    /// <summary>
    /// Marks productions as energized when their dispatch cell can be reached over rails, bridges
    /// or tunnels from a working electricity producer; the search itself runs off the game thread.
    /// </summary>
    public class ElectricityUpdater : IModelUpdater<TVController, TVModel, TVClient>
    {
        /// <summary>
        /// Requests a fresh search only when electrification is on; with it off the counter is
        /// untouched, so UpdateModel keeps the last applied flags.
        /// </summary>
        public static void RecalculateEnergized() { if (Client.Game.Elecrificated) _requireRecalculation++; }


        /// <summary>
        /// Request counter. The worker treats any difference from _recalculationDone as pending
        /// work; it only tests for equality, so the size of the gap does not matter.
        /// </summary>
        private static volatile int _requireRecalculation;
        /// <summary>
        /// Advanced by one per finished search. If several requests arrive during one search, the
        /// counters still differ afterwards and the worker runs again, so results lag until it
        /// catches up.
        /// </summary>
        private static volatile int _recalculationDone;
        /// <summary>
        /// The value of _recalculationDone that was last copied into the model; only UpdateModel
        /// reads or writes it.
        /// </summary>
        private static int _applied;



        public ElectricityUpdater()
        {
            // The worker thread is static and started by the first instance only. Later instances
            // reuse it. Nothing here stops it; as a background thread it ends with the program.
            if (_thread == null)
            {
                _thread = new System.Threading.Thread(RecalculateEnergizedThread);
                _thread.IsBackground = true;
                _thread.Start();
            }
        }


        /// <summary>
        /// Bounds-checked read: any index outside the array, such as a negative cell index, reads
        /// as not energized.
        /// </summary>
        private static bool E(bool[] e, int i)
        {
            if (i < 0 || i >= e.Length) return false;
            return e[i];
        }

        /// <summary>
        /// Bounds-checked write; indices outside the array are dropped without effect.
        /// </summary>
        private static void E(bool[] e, int i, bool v)
        {
            if (i < 0 || i >= e.Length) return;
            e[i] = v;
        }


        /// <summary>
        /// Keys of the productions found energized by the last search. The worker fills it, and
        /// UpdateModel reads it only once the done counter equals the request counter.
        /// </summary>
        private static readonly HashSet<string> EnergizedProductions = new HashSet<string>();
        private static System.Threading.Thread _thread;

        /// <summary>
        /// Worker loop that never returns. It idles with Sleep(0) while nothing is pending or the
        /// game is not instantiated, then rebuilds the set from scratch for the current model.
        /// </summary>
        private static void RecalculateEnergizedThread()
        {
            // Kept across passes and only cleared, not reallocated, while the rails count stays
            // the same; it is indexed by terrain cell index.
            bool[] energized = null;
            while (true)
            {
                try
                {
                    if (_requireRecalculation == _recalculationDone || !Client.Game.Instantinated)
                    {
                        System.Threading.Thread.Sleep(0);
                        continue;
                    }

                    var model = Client.Game.Model;
                    var controller = Client.Game.Controller;

                    EnergizedProductions.Clear();
                    if (energized == null || energized.Length != model.RailsModel.Rails.Count)
                        energized = new bool[model.RailsModel.Rails.Count];
                    else
                        Array.Clear(energized, 0, energized.Length);
                    
                    // Seeds come only from productions that produce electricity, are currently
                    // producing, and do not use the Customs mechanic.
                    foreach (var productionModel in model.LevelObjectsModel.Productions)
                        if (productionModel.Value.ProducingResource.V == ResourceType.Electricity && 
                            productionModel.Value.IsProducing.V &&
                            controller.Configuration.ProductionObjectParameters[model.LevelObjectsModel.Objects[productionModel.Key].PrefabId.V].SpecialMechanics != ProductionObjectSpecialMechanics.Customs)
                        {
                            // Breadth-first fill from the producer's dispatch cell. A cell is
                            // marked when it is dequeued and has rails, and neighbours are queued
                            // only while unmarked, so a cell can sit in the queue more than once
                            // before it gets marked.
                            var queue = new Queue<Vector2I>();
                            ProductionModelUtils.GetDispatchPosition(model, controller, productionModel.Key, out var pos, out var _);
                            queue.Enqueue(pos);

                            #region FLOODFILLING
                            while (queue.Count > 0)
                            {
                                pos = queue.Dequeue();

                                #region BASIC_RAILS

                                var rails = RailsModelUtils.GetRails(model.TerrainModel, model.RailsModel, pos);
                                if (!rails.IsEmpty)
                                {
                                    var index = TerrainModelUtils.GetCellIndex(model.TerrainModel, pos);
                                    if (index >= 0 && index < energized.Length) E(energized, index, true);
                                    // Consumes the rail mask one direction at a time until it is
                                    // empty; continue jumps to the while test, so an off-map
                                    // neighbour also skips the diagonal checks for that direction.
                                    do
                                    {
                                        var direction = rails.FirstDirection;
                                        rails = rails.Without(direction);

                                        var dpos = pos + direction.Delta;
                                        index = TerrainModelUtils.GetCellIndex(model.TerrainModel, dpos);
                                        if (index < 0 || index >= energized.Length)
                                            continue;

                                        if(!E(energized, index))
                                            queue.Enqueue(dpos);

                                        // A diagonal rail also links to the two orthogonal
                                        // neighbours that hold the matching diagonal piece. For
                                        // NE, the cell to the north must hold SE and the cell to
                                        // the east must hold NW; the other three cases mirror
                                        // this.
                                        if (direction == Direction.NE)
                                        {
                                            dpos = pos + Direction.N.Delta;
                                            if (RailsModelUtils.GetRails(model.TerrainModel, model.RailsModel, dpos).Contains(Direction.SE) &&
                                                !E(energized, TerrainModelUtils.GetCellIndex(model.TerrainModel, dpos)))
                                                queue.Enqueue(dpos);
                                            dpos = pos + Direction.E.Delta;
                                            if (RailsModelUtils.GetRails(model.TerrainModel, model.RailsModel, dpos).Contains(Direction.NW) &&
                                                !E(energized, TerrainModelUtils.GetCellIndex(model.TerrainModel, dpos)))
                                                queue.Enqueue(dpos);
                                        }
                                        else if (direction == Direction.SE)
                                        {
                                            dpos = pos + Direction.S.Delta;
                                            if (RailsModelUtils.GetRails(model.TerrainModel, model.RailsModel, dpos).Contains(Direction.NE)  &&
                                                !E(energized, TerrainModelUtils.GetCellIndex(model.TerrainModel, dpos)))
                                                queue.Enqueue(dpos);
                                            dpos = pos + Direction.E.Delta;
                                            if (RailsModelUtils.GetRails(model.TerrainModel, model.RailsModel, dpos).Contains(Direction.SW)  &&
                                                !E(energized, TerrainModelUtils.GetCellIndex(model.TerrainModel, dpos)))
                                                queue.Enqueue(dpos);
                                        }
                                        else if (direction == Direction.NW)
                                        {
                                            dpos = pos + Direction.N.Delta;
                                            if (RailsModelUtils.GetRails(model.TerrainModel, model.RailsModel, dpos).Contains(Direction.SW)  &&
                                                !E(energized, TerrainModelUtils.GetCellIndex(model.TerrainModel, dpos)))
                                                queue.Enqueue(dpos);
                                            dpos = pos + Direction.W.Delta;
                                            if (RailsModelUtils.GetRails(model.TerrainModel, model.RailsModel, dpos).Contains(Direction.NE)  &&
                                                !E(energized, TerrainModelUtils.GetCellIndex(model.TerrainModel, dpos)))
                                                queue.Enqueue(dpos);

                                        }
                                        else if (direction == Direction.SW)
                                        {
                                            dpos = pos + Direction.S.Delta;
                                            if (RailsModelUtils.GetRails(model.TerrainModel, model.RailsModel, dpos).Contains(Direction.NW)  &&
                                                !E(energized, TerrainModelUtils.GetCellIndex(model.TerrainModel, dpos)))
                                                queue.Enqueue(dpos);
                                            dpos = pos + Direction.W.Delta;
                                            if (RailsModelUtils.GetRails(model.TerrainModel, model.RailsModel, dpos).Contains(Direction.SE)  &&
                                                !E(energized, TerrainModelUtils.GetCellIndex(model.TerrainModel, dpos)))
                                                queue.Enqueue(dpos);

                                        }
                                    } while (!rails.IsEmpty);
                                }
                                #endregion


                                #region TOLLE_MIT
                                // Bridges take priority over tunnels. The tunnel mask is read only
                                // when the cell has no bridge mask, and tunel is then set even if
                                // that mask is empty too.
                                var bridgesRails = RailsModelUtils.GetBridgeMask(model.TerrainModel, model.RailsModel, pos);
                                var tunel = false;
                                if (bridgesRails.IsEmpty) 
                                {
                                    bridgesRails = RailsModelUtils.GetTunnelMask(model.TerrainModel, model.RailsModel, pos);
                                    tunel = true;
                                }

                                if (!bridgesRails.IsEmpty)
                                {
                                    // Abs turns the span direction into a positive step along its
                                    // axis, so start walks backward and end walks forward
                                    // whichever way the mask points. Example: a bridge covering
                                    // cells 5 to 7 of a row with a step of (1,0), read from cell
                                    // 6, gives start 4 and end 8, the first cells past each side.
                                    var dpos = bridgesRails.FirstDirection.Delta;
                                    dpos = new Vector2I(Mathf.Abs(dpos.X), Mathf.Abs(dpos.Y));
                                    var start = pos;
                                    var end = pos;
                                    while (!(tunel ? 
                                        RailsModelUtils.GetTunnelMask(model.TerrainModel, model.RailsModel, start):
                                        RailsModelUtils.GetBridgeMask(model.TerrainModel, model.RailsModel, start)).IsEmpty) start -= dpos;
                                    while (!(tunel ?
                                        RailsModelUtils.GetTunnelMask(model.TerrainModel, model.RailsModel, end) :
                                        RailsModelUtils.GetBridgeMask(model.TerrainModel, model.RailsModel, end)).IsEmpty) end += dpos;

                                    var e1 = TerrainModelUtils.GetCellIndex(model.TerrainModel, start);
                                    var e2 = TerrainModelUtils.GetCellIndex(model.TerrainModel, end);
                                    
                                    // Power crosses the span in either direction: whichever outer
                                    // cell is energized queues the other one. When both or neither
                                    // are energized, nothing is queued.
                                    if (e1 >= 0 && e2 >= 0)
                                    {
                                        if (E(energized, e1) && !E(energized, e2))
                                            queue.Enqueue(end);
                                        if (E(energized, e2) && !E(energized, e1))
                                            queue.Enqueue(start);
                                    }
                                    
                                }

                                #endregion

                            }
                            #endregion
                        }
                    
                    // Every production, whatever its resource, counts as energized when its
                    // dispatch cell was marked, and that includes the producers themselves.
                    foreach (var productionModel in model.LevelObjectsModel.Productions)
                    {
                        ProductionModelUtils.GetDispatchPosition(model, controller, productionModel.Key, out var pos, out var _);
                        if (E(energized, TerrainModelUtils.GetCellIndex(model.TerrainModel, pos)))
                            EnergizedProductions.Add(productionModel.Key);
                    }
                    // Published last, after the set is complete; UpdateModel checks this counter
                    // before it reads the set.
                    _recalculationDone++;
                }
                catch (Exception e)
                {
                    // On an exception the pass is abandoned without advancing _recalculationDone,
                    // so the request stays pending and the worker retries on its next loop.
                    Console.WriteLine(e);
                } 
            }
        }

        /// <summary>
        /// Applies a finished search. It is skipped while the worker is still behind the request
        /// counter, or when this result has already been applied.
        /// </summary>
        public void UpdateModel(TVModel model, TVController controller, float dt)
        {
            if (_recalculationDone != _requireRecalculation || _applied == _recalculationDone) return;
            foreach (var productionModel in model.LevelObjectsModel.Productions)
            {
                var state = EnergizedProductions.Contains(productionModel.Key);
                // Writes IsEnergized only when it differs from the computed state.
                if (state != productionModel.Value.IsEnergized.V)
                    productionModel.Value.IsEnergized.V = state;
            }

            _applied = _recalculationDone;
        }
    }

    /// <summary>
    /// Advances level time, reports time-frozen and booster challenge progress, tracks speed
    /// statistics and checks for bankruptcy.
    /// </summary>
    public class GeneralUpdater : IModelUpdater<TVController, TVModel, TVClient>
    {



        public void UpdateModel(TVModel model, TVController controller, float dt)
        {
            var generalModel = model.GeneralModel;
            // Level time and the defeat check advance only while the level is unpaused, not won
            // and not time-frozen.
            if (!generalModel.IsPaused.V && !generalModel.Won.V && generalModel.TimeFrozen.V <= 0)
            {
                // Each frame's scaled time goes to just one of two counters, each picked about
                // half the time.
                if (UnityEngine.Random.value < 0.5f)
                    generalModel.LevelTimeA.V += dt * generalModel.Speed.V;
                else
                    generalModel.LevelTimeB.V += dt * generalModel.Speed.V;

                CheckDefeat(model, controller);
                // LevelSpeed -1 means not yet recorded, so after 5 seconds of level time the
                // current speed is stored. Any later speed change sets it to 0, which is neither
                // -1 nor positive, so it then stays 0. Example: speed 2 is recorded, then a switch
                // to 1 drops it to 0.
                if (UserStat.LevelSpeed == -1f && generalModel.LevelTime > 5f)
                    UserStat.LevelSpeed = generalModel.Speed.V;
                if (UserStat.LevelSpeed > 0f && UserStat.LevelSpeed != generalModel.Speed.V)
                    UserStat.LevelSpeed = 0f;
            }
            // Runs whether or not the level is paused or won, reporting frozen time scaled by game
            // speed.
            if (generalModel.TimeFrozen.V > 0)
                ChallengesUpdater.TriggerEventF(model, ChallengeEventType.TimeFrozen, dt * generalModel.Speed.V);
            string key;
            // Boosted is reported at most once per frame: break stops at the first producing
            // Booster, so several boosters do not multiply the event.
            foreach (var productionModelKvp in model.LevelObjectsModel.Productions)
            {
                #region  Decons
                key = productionModelKvp.Key;
                var productionModel = productionModelKvp.Value;
                #endregion
                if (productionModel.IsProducing.V)
                {
                    var objectModel = model.LevelObjectsModel.Objects[key];
                    if (controller.Configuration.ProductionObjectParameters[objectModel.PrefabId.V].SpecialMechanics ==
                        ProductionObjectSpecialMechanics.Booster)
                    {
                        ChallengesUpdater.TriggerEventF(model, ChallengeEventType.Boosted, dt * generalModel.Speed.V);
                        break;
                    }
                }
            }
            // The reported flag lets the achievement fire only once after FreezeTime passes 111.
            if (UserStat.FreezeTime > 111 && !UserStat.AchievementNonStopFreezeReported)
            {
                UserStat.AchievementNonStopFreezeReported = true;
                UserStat.SetAchievement(UserStat.Achievement.AchievementNonStopFreeze);
            }
        }

        /// <summary>
        /// Declares bankruptcy only when no defeat reason is set yet, no train is working, and
        /// money is below the cheapest repair among the broken trains.
        /// </summary>
        private static void CheckDefeat(TVModel model, TVController controller)
        {
            if (model.GeneralModel.DefeatReason.V != DefeatReason.None)
                return;

            int m = int.MaxValue;
            // Any working train means no defeat. With no trains at all, Any is false and the loop
            // below finds nothing, so m stays int.MaxValue for the comparison.
            if (model.TrainsModel.Trains.Any(t => !t.Value.IsBroken.V)) return;
            foreach (var trainKvp in model.TrainsModel.Trains)
            {
                if (trainKvp.Value.IsBroken.V)
                {
                    // Repair price is the engine price times the repair coefficient, truncated by
                    // the int cast: a price of 1000 with a coefficient of 0.35 gives 350.
                    int price = (int)(controller.Configuration.Settings.GetEnginePrice(controller.Configuration.EngineObjectParameters[trainKvp.Value.Engine.PrefabId.V])
                        * controller.Configuration.Settings.EngineRepairCoefficient);
                    if (price < m) m = price;
                }
            }

            // Strictly less than: money equal to the cheapest repair is enough to avoid defeat.
            if (model.GeneralModel.Money < m)
            {
                model.GeneralModel.DefeatReason.V = DefeatReason.Bancrupcy;
                // Pausing also stops the level-time advance above and any further defeat checks.
                model.GeneralModel.IsPaused.V = true;
            }
        }



    }
}
