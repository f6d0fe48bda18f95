// The per-frame rules (updaters) of a running level: productions, trains on rails, deliveries, crashes, time, defeat.
using System.Linq;
using Client;
using Server;
using Shared.Actions;
using Shared.Model;
using Xunit;

namespace GameTests
{
    public class ServerTrainTests : ServerLevel
    {
        // A production with its exit to the south (top, at x 10-11, y 20-21) and one with its exit to the north
        // (bottom, at x 11-12, y 14-15), joined by a straight north-south line at x = 11.
        (ProductionModel top, ProductionModel bottom, string topId, string bottomId) Line(string top, string bottom, int trains = 1)
        {
            Start();
            string t = Add(top, 10, 20, 180), b = Add(bottom, 11, 14, 0);
            Edit(m => m.TrainsModel.InitialTrainCount.V = trains);
            // The train count is set after Start, so the level has to restart for the count to
            // take effect.
            Send(default(RestartLevelAction));
            Rails(NS, true, (11, 16), (11, 17), (11, 18), (11, 19));
            return (M.LevelObjectsModel.Productions[t], M.LevelObjectsModel.Productions[b], t, b);
        }

        [Fact]
        public void LogsAreProducedDispatchedDeliveredAndPaid()
        {
            var (forest, sawmill, forestId, _) = Line("Forest", "Sawmill");
            // The challenge is set after Line has already restarted, so the level is restarted
            // again; the train count set by Line stays in the model.
            Edit(m => m.GeneralModel.ChallengeA.Type.V = ChallengeType.DeliverAtLeastXTrains);
            Send(default(RestartLevelAction));
            Assert.True(forest.IsProducing.V);
            Assert.Equal(NS, RailsAt(11, 20));               // the exit rails under the production
            Assert.True(Run(() => forest.ProducedResources.V > 0, 1200));
            Assert.InRange(M.GeneralModel.LevelTime, 9.5f, 11f);   // ten seconds to produce
            int money = M.GeneralModel.Money;

            Send(new DispatchTrainAction { ProductionId = forestId });
            var train = M.TrainsModel.Trains[0];
            Assert.True(train.Engine.IsDispatched.V);
            Assert.Equal(ResourceType.Logs, train.ResourceType.V);
            Assert.Equal(0, forest.ProducedResources.V);
            Assert.Equal(-1, M.TrainsModel.NextTrain.V);      // no other train in the garage

            // Stopping on a crash as well means a broken train fails the next assert at once
            // instead of using up the frame limit.
            Assert.True(Run(() => !train.Engine.IsDispatched.V || train.IsBroken.V));
            Assert.False(train.IsBroken.V);
            Assert.Equal(new[] { ResourceType.Logs }, sawmill.StoredResources.ToArray());
            Assert.True(M.GeneralModel.Money > money);
            Assert.Equal(0, M.TrainsModel.NextTrain.V);       // the unloaded train is next again
            Assert.True(M.GeneralModel.ChallengeA.Achieved.V);
            Assert.True(Run(() => sawmill.ProducedResources.V > 0, 1200));   // logs make boards
            Assert.Empty(sawmill.StoredResources);
            NoErrors();
        }

        [Fact]
        public void AWrongCargoIsSentBack()
        {
            var (mine, sawmill, mineId, _) = Line("CoalMine", "Sawmill");
            Edit(m => m.GeneralModel.ChallengeA.Type.V = ChallengeType.NoWrongDelivers);
            Send(default(RestartLevelAction));
            Assert.True(Run(() => mine.ProducedResources.V > 0, 1200));
            Send(new DispatchTrainAction { ProductionId = mineId });
            var train = M.TrainsModel.Trains[0];
            // The challenge counts as achieved until a wrong cargo arrives, so its loss marks the
            // moment of the refused delivery.
            Assert.True(Run(() => !M.GeneralModel.ChallengeA.Achieved.V));
            Assert.True(train.Engine.IsDispatched.V);         // on its way back with the coal
            Assert.Equal(ResourceType.Coal, train.ResourceType.V);
            Assert.Empty(sawmill.StoredResources);
            Assert.True(Run(() => !train.Engine.IsDispatched.V || train.IsBroken.V));
            Assert.False(train.IsBroken.V);                   // home again, the coal back in the mine's store
            NoErrors();
        }

        [Fact]
        public void HeadOnTrainsCrash()
        {
            var (top, bottom, topId, bottomId) = Line("Forest", "Forest", 2);
            Edit(m => m.GeneralModel.ChallengeA.Type.V = ChallengeType.DoNotCrashTrains);
            Send(default(RestartLevelAction));
            Assert.True(Run(() => top.ProducedResources.V > 0 && bottom.ProducedResources.V > 0, 1200));
            Send(new DispatchTrainAction { ProductionId = topId });
            Send(new DispatchTrainAction { ProductionId = bottomId });
            // The trains are collected once here, so the condition checks these two trains on
            // every frame.
            var trains = M.TrainsModel.Trains.Values.ToArray();
            Assert.True(Run(() => trains.All(t => t.IsBroken.V), 1200));
            Assert.False(M.GeneralModel.ChallengeA.Achieved.V);
            // The crash happens between the two productions, on the middle rails at y 17 and 18.
            Assert.True(RailsAt(11, 17).IsEmpty && RailsAt(11, 18).IsEmpty);   // the rails around the crash are gone
            Assert.Contains(M.LevelObjectsModel.Objects.Values, o => o.PrefabId.V == Game.Controller.Configuration.CraterPrefabId);
            NoErrors();
        }

        [Fact]
        public void StopResumeAndReverseADispatchedTrain()
        {
            var (forest, sawmill, forestId, _) = Line("Forest", "Sawmill");
            Edit(m => m.GeneralModel.ChallengeA.Type.V = ChallengeType.DoNotStopTrains);
            Send(default(RestartLevelAction));
            Assert.True(Run(() => forest.ProducedResources.V > 0, 1200));
            Send(new DispatchTrainAction { ProductionId = forestId });
            var train = M.TrainsModel.Trains[0];
            // The train runs south from the top production at y 20, so y 18 is partway along the
            // line.
            Assert.True(Run(() => train.Engine.Cell.V.Y == 18));
            Send(new ControlTrainAction { Type = ControlTrainActionType.Stop, TrainId = 0, ByUser = true });
            Assert.True(Run(() => train.Speed.V == 0, 600));
            Assert.False(M.GeneralModel.ChallengeA.Achieved.V);
            var cell = train.Engine.Cell.V;
            // A full second of frames with no change in cell shows the stop holds and is not just
            // a slowdown.
            Frames(60);
            Assert.Equal(cell, train.Engine.Cell.V);
            Send(new ControlTrainAction { Type = ControlTrainActionType.Resume, TrainId = 0, ByUser = true });
            // Y falling again shows the train resumed in its old direction, toward the sawmill.
            Assert.True(Run(() => train.Engine.Cell.V.Y < cell.Y, 600));
            Send(new ControlTrainAction { Type = ControlTrainActionType.Reverse, TrainId = 0, ByUser = true });
            Assert.True(Run(() => !train.Engine.IsDispatched.V));
            Assert.Empty(sawmill.StoredResources);             // back home: the logs went into the forest's store
            // ByUser = true is what records train 0 in the user statistics.
            Assert.Contains(0, UserStat.TrainControlled);
            NoErrors();
        }

        [Fact]
        public void TimeRunsOnlyUnpausedAndBrokenTrainsWithoutMoneyLoseTheLevel()
        {
            Start();
            Send(new ChangeGameStatusAction { IsPaused = true, SuppressTriggerEvent = true });
            float time = M.GeneralModel.LevelTime;
            // While paused, 30 frames must leave the level time exactly as it was.
            Frames(30);
            Assert.Equal(time, M.GeneralModel.LevelTime);
            Assert.True(Run(() => M.GeneralModel.LevelTime >= time + 2, 60, 2));   // 2x speed: 2 s in 60 frames
            Assert.Equal(DefeatReason.None, M.GeneralModel.DefeatReason.V);
            // A broken train and only 10 money together must end the level within two frames.
            Edit(m => { m.TrainsModel.Trains[0].IsBroken.V = true; m.GeneralModel.Money = 10; });
            Frames(2);
            Assert.Equal(DefeatReason.Bancrupcy, M.GeneralModel.DefeatReason.V);
            // Defeat also pauses the game.
            Assert.True(M.GeneralModel.IsPaused.V);
            NoErrors();
        }

        [Fact]
        public void AWorkingPowerPlantEnergizesWhatItsRailsReach()
        {
            var (plant, sawmill, _, _) = Line("PowerPlant", "Sawmill");
            Edit(m => plant.StoredResources.AddRange(new[] { ResourceType.Coal, ResourceType.Coal, ResourceType.Coal }));
            // The stored coal is saved and the level restarted from the save, so the plant starts
            // out producing.
            Start(level: Save());                             // a level with a power plant is electrified from its start
            // The restart builds new models, so the references returned by Line point to the old
            // level and are looked up again.
            plant = M.LevelObjectsModel.Productions.Values.Single(p => p.ProducingResource.V == ResourceType.Electricity);
            sawmill = M.LevelObjectsModel.Productions.Values.Single(p => p != plant);
            Assert.True(plant.IsProducing.V);
            Assert.True(Run(() => sawmill.IsEnergized.V, 120, 1));
            // Clearing the single rail at (11, 17) cuts the line, so the sawmill loses power while
            // the plant keeps its own.
            Rails(default, true, (11, 17));
            Assert.True(Run(() => !sawmill.IsEnergized.V, 120, 1));
            Assert.True(plant.IsEnergized.V);
            NoErrors();
        }
    }
}
