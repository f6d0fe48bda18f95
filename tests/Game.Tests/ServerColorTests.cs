// Colour trains (the schedule, forced dispatch, build schedule and reward coefficients) and linked gates.
using System.Linq;
using Client;
using Shared.Actions;
using Shared.Actions.LevelEditor;
using Shared.Model;
using UI.ViewControllers;
using Xunit;

namespace GameTests
{
    public class ServerColorTests : ServerLevel
    {
        static ColorTrainsModel C => M.ColorTrainsModel;

        // Colour stations of colour A (top, exit south, x 10-11 y 20-21) and B (bottom, exit north, x 11-12 y 14-15)
        // joined at x = 11, and an incomplete one of colour C aside; colour trains up to the limit, on the schedule
        // (scheduled count: interval).
        (ProductionModel a, ProductionModel b, string aId, string bId, ProductionModel c) Stations(int limit, params (int count, int interval)[] schedule)
        {
            Start();
            string a = Add("StationColorA", 10, 20, 180), b = Add("StationColorB", 11, 14, 0), c = Add("StationColorC", 30, 30);
            Edit(m =>
            {
                m.ColorTrainsModel.Limit.V = limit;
                m.ColorTrainsModel.Schedule.Clear();
                foreach (var (count, interval) in schedule) m.ColorTrainsModel.Schedule[count] = interval;
                m.LevelObjectsModel.Productions[c].Incomplete.V = true;
            });
            Send(default(RestartLevelAction));
            Rails(NS, true, (11, 16), (11, 17), (11, 18), (11, 19));
            var p = M.LevelObjectsModel.Productions;
            return (p[a], p[b], a, b, p[c]);
        }

        [Fact]
        public void AColourTrainIsScheduledDispatchedPaidWithItsCoefficientAndTheLastWins()
        {
            var (a, b, aId, bId, _) = Stations(1, (0, 20));
            Send(new SetRewardCoefficientAction { Mask = 1 | 2, Coefficient = 30 });
            Assert.Equal(0, C.TrainsScheduled.V);
            Assert.True(Run(() => C.TrainsScheduled.V == 1, 5));
            var (from, fromId, to) = a.StoredResources.Count > 0 ? (a, aId, b) : (b, bId, a);
            Assert.Equal(new[] { to.ProducingResource.V }, from.StoredResources.ToArray());   // the other station's colour
            Assert.Empty(to.StoredResources);
            int money = M.GeneralModel.Money;

            Send(new DispatchTrainAction { ProductionId = fromId });
            var train = M.TrainsModel.Trains[0];
            Assert.Empty(from.StoredResources);
            Assert.Equal(30, train.RewardCoefficient.V);
            int vagons = train.RewardedVagonsCount.V;
            Assert.True(vagons > 0);
            Assert.False(M.GeneralModel.Won.V);
            Assert.True(Run(() => !train.Engine.IsDispatched.V || train.IsBroken.V));
            Assert.False(train.IsBroken.V);
            Assert.Equal(money + vagons * 2000 * 30 / 10, M.GeneralModel.Money);
            Assert.True(M.GeneralModel.Won.V);                  // the limit reached, no station holds a train, none runs
            NoRuleErrors();
        }

        [Fact]
        public void TrainsComeOnTheScheduleAndAFullLineForcesADispatchAfterTenSeconds()
        {
            var (a, b, _, _, _) = Stations(10, (0, 20), (2, 6));
            Assert.True(Run(() => C.TrainsScheduled.V == 1, 5));
            Assert.Equal(20f, C.Interval.V);
            float t = M.GeneralModel.LevelTime;
            Assert.True(Run(() => C.TrainsScheduled.V == 2, 400));
            Assert.InRange(M.GeneralModel.LevelTime - t, 19.9f, 20.4f);
            Assert.Equal(6f, C.Interval.V);                    // the schedule's entry for two trains on
            Assert.True(a.StoredResources.Count == 1 && b.StoredResources.Count == 1);
            t = M.GeneralModel.LevelTime;
            Assert.True(Run(() => !string.IsNullOrEmpty(C.ForcedProduction.V), 200));
            Assert.InRange(M.GeneralModel.LevelTime - t, 5.9f, 6.4f);
            var forced = M.LevelObjectsModel.Productions[C.ForcedProduction.V];
            var colour = forced.StoredResources[0];
            var train = M.TrainsModel.Trains[0];
            t = M.GeneralModel.LevelTime;
            Assert.True(Run(() => train.Engine.IsDispatched.V, 200));
            Assert.InRange(M.GeneralModel.LevelTime - t, 9.9f, 10.4f);
            Assert.Equal(colour, train.ResourceType.V);        // the station's train leaves by itself
            Assert.Equal(10, train.RewardCoefficient.V);       // no coefficient set for the pair
            Assert.Equal("", C.ForcedProduction.V);
            Assert.Equal(3, C.TrainsScheduled.V);              // the forced station has its next train at once
            Assert.Single(forced.StoredResources);
            NoRuleErrors();
        }

        [Fact]
        public void RestartStartsTheScheduleAtZeroAndSwitchesColourTrainsOffBelowTwoStations()
        {
            var (_, _, aId, _, _) = Stations(3, (4, 12));
            Assert.Equal(12, C.Schedule[0]);                   // the first entry moved down to the start
            foreach (string id in M.LevelObjectsModel.Productions.Keys.Where(k => k != aId).ToList())
                Send(new DeleteLevelObjectAction { RuntimeId = id, Force = true });
            Send(default(RestartLevelAction));
            Assert.Equal(0, C.Limit.V);
            Assert.True(Run(() => M.GeneralModel.LevelTime > 1, 30));
            Assert.Equal(0, C.TrainsScheduled.V);
            NoRuleErrors();
        }

        // No exception passed through the rules (the victory screen's of a level outside a season is the UI's).
        void NoRuleErrors() => Assert.DoesNotContain(Exceptions, e => e.Contains("at Server.") || e.Contains("at Shared."));

        // While a forced dispatch waits, an empty production of a colour (of no special kind) takes the train instead,
        // and the wait ends without a dispatch even when its time is up.
        [Fact]
        public void ARefilledColourProductionEndsTheForcedWait()
        {
            var (a, b, aId, _, _) = Stations(10, (0, 20));
            string sawmill = Add("Sawmill", 30, 10);
            Edit(m =>
            {
                a.StoredResources.Add(ResourceType.ColorB);
                b.StoredResources.Add(ResourceType.ColorA);
                m.ColorTrainsModel.ForcedProduction.V = aId;
                m.ColorTrainsModel.ForcedTimeout.V = 0.01f;
                m.LevelObjectsModel.Productions[sawmill].ProducingResource.V = ResourceType.ColorC;
            });
            Assert.True(Run(() => C.ForcedProduction.V == "", 5));
            Assert.Single(M.LevelObjectsModel.Productions[sawmill].StoredResources);
            Assert.False(M.TrainsModel.Trains[0].Engine.IsDispatched.V);
            Assert.Equal(new[] { ResourceType.ColorB }, a.StoredResources.ToArray());
            Assert.Equal(20f, C.Interval.V);
            NoRuleErrors();
        }

        [Fact]
        public void SchedulingByHandBuildsTheScheduledStationAndAFullLineStartsTheForcedWait()
        {
            var (a, b, _, _, c) = Stations(10, (0, 20));
            Send(new SetBuildScheduleAction { Index = 1, Item = new BuildScheduleItem { Scheduled = 2, Mask = 1 << 2 } });
            Assert.True(Run(() => C.TrainsScheduled.V == 1, 5));
            Assert.True(c.Incomplete.V);
            ColorTrainsBarVC.ScheduleTrain();                  // the bar's button: the free station gets its train now
            Assert.Equal(2, C.TrainsScheduled.V);
            Assert.True(a.StoredResources.Count == 1 && b.StoredResources.Count == 1);
            Assert.False(c.Incomplete.V);                      // colour C's station is built at the second train
            Assert.Equal(20f, C.Timeout.V);
            ColorTrainsBarVC.ScheduleTrain();
            Assert.Equal(3, C.TrainsScheduled.V);
            Assert.Single(c.StoredResources);
            Assert.NotEqual(ResourceType.ColorC, c.StoredResources[0]);
            ColorTrainsBarVC.ScheduleTrain();                  // every station holds a train: the button refuses
            Assert.True(string.IsNullOrEmpty(C.ForcedProduction.V));
            Send(new ScheduleTrainAction());
            Assert.False(string.IsNullOrEmpty(C.ForcedProduction.V));
            Assert.Equal(10f, C.ForcedTimeout.V);
            Assert.Equal(3, C.TrainsScheduled.V);
            NoRuleErrors();
        }

        // Logs from a forest (top, x 10-11 y 24-25) to a sawmill (bottom, x 11-12 y 10-11) through a gate (x 11-12
        // y 16-17) and through a second gate aside.
        [Fact]
        public void OnlyTheClickedGateOpensAndAClosedGateTurnsTrainsBack()
        {
            Start();
            string forestId = Add("Forest", 10, 24, 180), sawmillId = Add("Sawmill", 11, 10, 0), gateId = Add("Gates", 11, 16, 0), otherId = Add("Gates", 30, 30);
            Edit(m => m.TrainsModel.InitialTrainCount.V = 1);
            Send(default(RestartLevelAction));
            Rails(NS, true, (11, 13), (11, 14), (11, 15), (11, 19), (11, 20), (11, 21), (11, 22));
            var p = M.LevelObjectsModel.Productions;
            var (forest, sawmill, gate, other) = (p[forestId], p[sawmillId], p[gateId], p[otherId]);
            Frames(2);
            var views = UnityEngine.Object.FindObjectsOfType<DrawbridgeVC>();
            Assert.Equal(2, views.Length);
            void Click(string id) => views.Single(v => v.ProductionId == id).OnClick(null);
            Assert.False(gate.IsProducing.V || other.IsProducing.V);

            Assert.True(Run(() => forest.ProducedResources.V > 0, 1200));
            Send(new DispatchTrainAction { ProductionId = forestId });
            var train = M.TrainsModel.Trains[0];
            Assert.True(Run(() => !train.Engine.IsDispatched.V || train.IsBroken.V));
            Assert.False(train.IsBroken.V);
            Assert.Empty(sawmill.StoredResources);             // turned back at the closed gate, home again

            Click(otherId);
            Frames(2);
            Assert.True(other.IsProducing.V);
            Assert.False(gate.IsProducing.V);
            Click(gateId);
            Frames(2);
            Assert.True(gate.IsProducing.V);
            Assert.False(other.IsProducing.V);                 // only the gate last opened is open
            Assert.True(Run(() => forest.ProducedResources.V > 0, 1200));
            Send(new DispatchTrainAction { ProductionId = forestId });
            Assert.True(Run(() => !train.Engine.IsDispatched.V || train.IsBroken.V));
            Assert.False(train.IsBroken.V);
            Assert.Contains(ResourceType.Logs, sawmill.StoredResources);
            NoRuleErrors();
        }
    }
}
