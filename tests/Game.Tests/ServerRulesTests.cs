// Level rules beyond the garage: building, demolition, restart, bridges, city quests and victory, user stats, and the
// special mechanics a level file names.
using System;
using System.Linq;
using Client;
using Server;
using Shared.Actions;
using Shared.Actions.LevelEditor;
using Shared.Model;
using Xunit;

namespace GameTests
{
    public class ServerRulesTests : ServerLevel
    {
        [Fact]
        public void AnIncompleteProductionIsBuiltAndRestartResetsTheLevel()
        {
            Start();
            string sawmill = Add("Sawmill", 10, 10);
            var p = M.LevelObjectsModel.Productions[sawmill];
            // The train count and funds take effect at the restart. The production stays
            // incomplete through it.
            Edit(m => { p.Incomplete.V = true; m.TrainsModel.InitialTrainCount.V = 2; m.GeneralModel.Funds.V = 777; });
            // The extra train is dropped by the restart, which leaves ids 0 and 1 from
            // InitialTrainCount.
            Send(new AddTrainAction());
            Send(default(RestartLevelAction));
            Assert.Equal(777, M.GeneralModel.Money);
            Assert.Equal(0f, M.GeneralModel.LevelTime);
            Assert.Equal(new[] { 0, 1 }, M.TrainsModel.Trains.Keys.OrderBy(k => k).ToArray());
            Assert.True(RailsAt(11, 10).IsEmpty);             // no exit rails and no work before it is built
            Assert.False(p.IsProducing.V);
            // Building lays the exit rails that were missing before.
            Send(new BuildProductionAction { ProductionId = sawmill });
            Assert.False(p.Incomplete.V);
            Assert.Equal(NS, RailsAt(11, 10));
            Assert.False(RailsAt(11, 9).IsEmpty);
            NoErrors();
        }

        [Fact]
        public void DemolitionIsRefusedForPermanentOrUnaffordableObjectsAndElseCharged()
        {
            Start();
            string rock = Add("Rock", 5, 5), crater = Add("Crater", 7, 7), tree = Add("Tree", 9, 9);
            Edit(m =>
            {
                m.GeneralModel.ChallengeA.Type.V = ChallengeType.DestroyObjectsAtLeastForXDollars; m.GeneralModel.ChallengeA.Argument.V = 300;
                // The rock's fee equals the challenge's 300. The tree's 20000 is more than can be
                // paid.
                foreach (var (id, fee) in new[] { (rock, 300), (tree, 20000) }) { m.LevelObjectsModel.Objects[id].CustomSettings.V = true; m.LevelObjectsModel.Objects[id].DestroyFee.V = fee; }
            });
            Send(default(RestartLevelAction));
            int money = M.GeneralModel.Money;
            // Neither the crater nor the tree is removed: the crater is refused without Force, and
            // the tree cannot be afforded.
            Send(new DeleteLevelObjectAction { RuntimeId = crater, ReduceFunds = true });
            Send(new DeleteLevelObjectAction { RuntimeId = tree, ReduceFunds = true });
            Assert.True(M.LevelObjectsModel.Objects.ContainsKey(crater) && M.LevelObjectsModel.Objects.ContainsKey(tree));
            Send(new DeleteLevelObjectAction { RuntimeId = rock, ReduceFunds = true });
            Assert.False(M.LevelObjectsModel.Objects.ContainsKey(rock));
            // Only the rock's fee is charged. The refused deletions cost nothing.
            Assert.Equal(money - 300, M.GeneralModel.Money);
            Assert.True(M.GeneralModel.ChallengeA.Achieved.V);
            Assert.True(UserStat.ObjectRemoved);
            Send(new DeleteLevelObjectAction { RuntimeId = crater, Force = true });
            Assert.False(M.LevelObjectsModel.Objects.ContainsKey(crater));
            NoErrors();
        }

        [Fact]
        public void BridgesCountForTheChallengesUnlessSilent()
        {
            Start();
            Edit(m => { m.GeneralModel.ChallengeA.Type.V = ChallengeType.BuildXBridges; m.GeneralModel.ChallengeA.Argument.V = 2;
                m.GeneralModel.ChallengeB.Type.V = ChallengeType.BuildAtLeastXRailTiles; m.GeneralModel.ChallengeB.Argument.V = 5; });
            Send(default(RestartLevelAction));
            // A silent bridge does not count toward the bridge challenge.
            Send(new AddBridgeAction { Silent = true });
            Assert.Equal(0, M.GeneralModel.ChallengeA.Progress.V);
            foreach (int y in new[] { 5, 10 })
                Send(new AddLevelObjectAction { PrefabId = "BridgeEnd", Position = new UnityEngine.Vector3(5.5f, 0, y + 0.5f), LinkedObjectId = 7 });
            Send(new AddBridgeAction());
            int w = M.TerrainModel.Width.V;
            Assert.Equal(NS, M.RailsModel.Bridges[5 + 7 * w]);   // the span between the linked ends
            // The 4 rail tiles count toward the at-least-5 challenge, short of it by one.
            Send(new BridgeBuiltAction { RailsCount = 4 });
            Assert.Equal(1, M.GeneralModel.ChallengeA.Progress.V);
            Assert.Equal(1, UserStat.BridgesBuilt);
            Assert.Equal(4, M.GeneralModel.ChallengeB.Progress.V);
            Assert.False(M.GeneralModel.ChallengeB.Achieved.V);
            // Deleting one end removes both ends and the span's bridge cells.
            Send(new DeleteLevelObjectAction { RuntimeId = M.LevelObjectsModel.Objects.Keys.First(), ReduceFunds = true });
            Assert.Empty(M.LevelObjectsModel.Objects);         // the whole linked bridge goes
            Assert.True(M.RailsModel.Bridges[5 + 7 * w].IsEmpty);
            NoErrors();
        }

        [Fact]
        public void OnlyAnOfferedResourceCanBeMade()
        {
            Start();
            string sawmill = Add("Sawmill", 10, 10);
            var p = M.LevelObjectsModel.Productions[sawmill];
            Edit(m => p.ProducingResources.AddRange(new[] { ResourceType.Boards, ResourceType.Coal }));
            Send(new ChangeProducingResourceAction { ProductionId = sawmill, Resource = ResourceType.Coal });
            Assert.Equal(ResourceType.Coal, p.ProducingResource.V);
            // Logs is not among the offered resources, so the request is ignored and Coal stays.
            Send(new ChangeProducingResourceAction { ProductionId = sawmill, Resource = ResourceType.Logs });
            Assert.Equal(ResourceType.Coal, p.ProducingResource.V);
            NoErrors();
        }

        // A forest whose logs reach a city's station (beside a city with the given quests for logs), then the level
        // as a file plays.
        void CityLine(int[] quests, SpecialMechanicType mechanic, string parameters, (string prefab, int special)[] objects, Action<string, string> play)
        {
            Start();
            string forest = Add("Forest", 10, 20, 180);
            Add("CityStation", 11, 14, 0);
            string city = Add("City", 13, 14);
            for (int i = 0; i < quests.Length; i++) Send(new SetQuestAction { CityId = city, Index = i, Count = quests[i], ResourceType = ResourceType.Logs });
            Send(default(RestartLevelAction));
            Rails(NS, true, (11, 16), (11, 17), (11, 18), (11, 19));
            // "City" reuses the line's city. Other prefabs are added at (30 + 2i, 30), and each is
            // paired with its special id.
            var ids = objects.Select((o, i) => (o.prefab == "City" ? city : Add(o.prefab, 30 + 2 * i, 30), o.special)).ToArray();
            PlayWithMechanic(mechanic, parameters, ids);
            var f = M.LevelObjectsModel.Productions[forest];
            // Up to 1200 frames for the forest to produce before the train is sent.
            Assert.True(Run(() => f.ProducedResources.V > 0, 1200));
            Send(new DispatchTrainAction { ProductionId = forest });
            play(forest, city);
        }

        [Fact]
        public void DeliveringTheLastQuestWinsTheLevel() => CityLine(new[] { 1 }, SpecialMechanicType.None, "", new (string, int)[0], (forest, city) =>
        {
            Assert.True(Run(() => M.GeneralModel.Won.V));
            Assert.Empty(M.LevelObjectsModel.Cities[city].Quests);
            Assert.True(M.LevelObjectsModel.Cities[city].Funds.V > 0);
            Assert.True(M.GeneralModel.IsPaused.V);
            NoErrors();
        });

        // A city (special id 9) with two quests: the first completion triggers group 1 (by the city list) or id 10
        // (the city's id plus one).
        [Theory]
        [InlineData(SpecialMechanicType.QuestCompletions, "9", 1, 2)]
        [InlineData(SpecialMechanicType.QuestLink, "", 10, 11)]
        public void ACompletedQuestTriggersItsGroup(SpecialMechanicType type, string parameters, int first, int second) =>
            CityLine(new[] { 1, 1 }, type, parameters, new[] { ("City", 9), ("Rock", first), ("Rock", second) }, (forest, city) =>
            {
                var train = M.TrainsModel.Trains[0];
                // The train's return marks the end of the delivery.
                Assert.True(Run(() => !train.Engine.IsDispatched.V));
                Frames(2);
                Assert.Single(M.LevelObjectsModel.Cities.Values.Single().Quests);
                var rocks = M.LevelObjectsModel.Objects.Values.Where(o => o.PrefabId.V == "Rock").ToArray();
                Assert.True(rocks.Single(o => o.SpecialObjectId.V == first).SpecialObjectTriggered.V);
                Assert.False(rocks.Single(o => o.SpecialObjectId.V == second).SpecialObjectTriggered.V);
                Assert.False(M.GeneralModel.Won.V);
                NoErrors();
            });

        // Builds a level with the mechanic and objects of the given special ids, then plays it from its file.
        void PlayWithMechanic(SpecialMechanicType type, string parameters, params (string id, int special)[] objects)
        {
            Edit(m =>
            {
                m.GeneralModel.SpecialMechanic.V = type;
                m.GeneralModel.SpecialMechanicParameters.V = parameters;
                foreach (var (id, special) in objects) m.LevelObjectsModel.Objects[id].SpecialObjectId.V = special;
            });
            // Saved and started again, so the mechanic and ids are read as a level file carries
            // them.
            Start(level: Save());
        }

        static bool Triggered(string id) => M.LevelObjectsModel.Objects[id].SpecialObjectTriggered.V;

        // Objects of special id 1 trigger at 1 s and of id 2 at 3 s of level time, as each timed mechanic writes it.
        [Theory]
        [InlineData(SpecialMechanicType.Activators, "1;3")]
        [InlineData(SpecialMechanicType.ActivatorsLoop, "1;10;0;2")]
        [InlineData(SpecialMechanicType.Dam, "1:1|2:3")]
        public void TimedMechanicsTriggerObjectsOnTime(SpecialMechanicType type, string parameters)
        {
            Start();
            string a = Add("Rock", 5, 5), b = Add("Rock", 7, 7);
            PlayWithMechanic(type, parameters, (a, 1), (b, 2));
            // Checks at 0.9 s and 1.1 s bracket the 1 s trigger of id 1.
            Assert.True(Run(() => M.GeneralModel.LevelTime >= 0.9f, 200, 1));
            Assert.False(Triggered(a));
            Assert.True(Run(() => M.GeneralModel.LevelTime >= 1.1f, 200, 1));
            Assert.True(Triggered(a));
            Assert.False(Triggered(b));
            Assert.True(Run(() => Triggered(b), 200, 1));
            // Id 2 triggers between 3 s and 3.2 s.
            Assert.InRange(M.GeneralModel.LevelTime, 3f, 3.2f);
            NoErrors();
        }

        // One delivery of logs to the station of special id 1: the next object of id 2 (of two), the whole group of
        // id 2, or, as it is no delivery of engineers, nothing.
        [Theory]
        [InlineData(SpecialMechanicType.Delivery, 1)]
        [InlineData(SpecialMechanicType.DeliveryGrouped, 2)]
        [InlineData(SpecialMechanicType.DeliveryEngineers, 0)]
        public void DeliveriesToTheMarkedStationTriggerTheNextObjects(SpecialMechanicType type, int triggered)
        {
            Start();
            string forest = Add("Forest", 10, 20, 180), sawmill = Add("Sawmill", 11, 14, 0), a = Add("Rock", 5, 5), b = Add("Rock", 7, 7), c = Add("Rock", 9, 5);
            Send(default(RestartLevelAction));
            Rails(NS, true, (11, 16), (11, 17), (11, 18), (11, 19));
            // The sawmill is the marked station with id 1. b's id 3 is never delivered to, and a
            // and c share id 2.
            PlayWithMechanic(type, "", (sawmill, 1), (b, 3), (a, 2), (c, 2));
            var f = M.LevelObjectsModel.Productions[forest];
            var train = M.TrainsModel.Trains[0];
            Assert.True(Run(() => f.ProducedResources.V > 0, 1200));
            Send(new DispatchTrainAction { ProductionId = forest });
            Assert.True(Run(() => !train.Engine.IsDispatched.V));
            // Delivery triggers one of a and c, DeliveryGrouped both, and DeliveryEngineers
            // neither.
            Assert.Equal(triggered, new[] { a, c }.Count(Triggered));
            Assert.False(Triggered(b));
            NoErrors();
        }

        [Fact]
        public void TeslaCoilsStrikeRailsAwayFromTrains()
        {
            Start();
            string coil = Add("Rock", 5, 5), bolt = Add("Rock", 40, 40);
            // Ten rail tiles at x 20..29 on row 30.
            Rails(EW, true, Enumerable.Range(20, 10).Select(x => (x, 30)).ToArray());
            // "20" is the interval: the first charge comes after 20 s of level time.
            PlayWithMechanic(SpecialMechanicType.TeslaCoils, "20", (coil, 1), (bolt, 2));
            Assert.True(Run(() => Triggered(coil), 400));
            Assert.InRange(M.GeneralModel.LevelTime, 20f, 20.5f);   // the first charge after one interval
            Assert.False(Triggered(bolt));
            Assert.True(Run(() => !Triggered(coil), 600));           // three strikes, then the coils rest
            // Three strikes leave three empty tiles and three craters.
            Assert.Equal(3, Enumerable.Range(20, 10).Count(x => RailsAt(x, 30).IsEmpty));
            Assert.True(Triggered(bolt));
            Assert.Equal(3, M.LevelObjectsModel.Objects.Values.Count(o => o.PrefabId.V == Game.Controller.Configuration.CraterPrefabId));
            NoErrors();
        }
    }
}
