// The player's actions in a started level, sent as the screens send them, through Client.Game.ActionSender.
using System.Linq;
using Client;
using Server;
using Shared.Actions;
using Shared.Model;
using Xunit;

namespace GameTests
{
    public class ServerActionTests : ServerLevel
    {
        public ServerActionTests() { }

        [Fact]
        public void GarageBuysChoosesUpgradesAndRepairsEngines()
        {
            Start();
            var trains = M.TrainsModel;
            // The level starts with one train.
            Assert.Single(trains.Trains);
            Send(new AddTrainAction());
            Assert.Equal(2, trains.Trains.Count);
            // A bought train gets the first engine prefab.
            Assert.Equal(Game.TrainPrefabIds[0], trains.Trains[1].Engine.PrefabId.V);
            Assert.Equal(0, trains.NextTrain.V);           // a set, working next train stays next
            Send(new SetNextTrainAction { TrainId = 1 });
            Assert.Equal(1, trains.NextTrain.V);
            // An upgrade moves the engine to the next prefab in the list.
            Send(new UpgradeTrainAction { TrainId = 0 });
            Assert.Equal(Game.TrainPrefabIds[1], trains.Trains[0].Engine.PrefabId.V);

            // Train 1 is broken and id 0 is freed, so the next AddTrainAction reuses id 0 and
            // takes over as next.
            Edit(m => { m.TrainsModel.Trains[1].IsBroken.V = true; m.TrainsModel.Trains.Remove(0); });
            Send(new AddTrainAction());                     // the lowest free id, and next instead of the broken one
            Assert.Equal(0, trains.NextTrain.V);
            // -1 leaves no next train. The repaired train takes that place.
            Edit(m => m.TrainsModel.NextTrain.V = -1);
            Send(new RepairTrainAction { TrainId = 1 });
            Assert.False(trains.Trains[1].IsBroken.V);
            Assert.Equal(1, trains.NextTrain.V);
            Assert.Equal(1, UserStat.TrainRepairs[1]);
            NoErrors();
        }

        [Fact]
        public void PauseSpeedAndFunds()
        {
            Start();
            Edit(m => { m.GeneralModel.ChallengeA.Type.V = ChallengeType.DoNotPause; m.GeneralModel.ChallengeB.Type.V = ChallengeType.EarnAtLeastXDollars; m.GeneralModel.ChallengeB.Argument.V = 500; });
            // The restart puts the edited challenges into play.
            Send(default(RestartLevelAction));
            var g = M.GeneralModel;
            Assert.True(g.ChallengeA.Achieved.V);
            // A pause with SuppressTriggerEvent is the game's own and does not break DoNotPause.
            Send(new ChangeGameStatusAction { IsPaused = true, SuppressTriggerEvent = true });
            // Changing only the speed leaves the pause as it is.
            Send(new ChangeGameStatusAction { Speed = 2 });
            Assert.True(g.IsPaused.V);
            Assert.Equal(2f, g.Speed.V);
            Assert.True(g.ChallengeA.Achieved.V && !UserStat.Paused);   // the game's own pause counts for nothing
            Send(new ChangeGameStatusAction { IsPaused = false });
            Send(new ChangeGameStatusAction { IsPaused = true });
            Assert.False(g.ChallengeA.Achieved.V);
            Assert.True(UserStat.Paused);

            // Money is read before the funds changes that are compared against it.
            int money = g.Money;
            Send(new ChangeFundsAction { FundsDelta = 300 });
            Send(new ChangeFundsAction { FundsDelta = -100 });
            Assert.Equal(money + 200, g.Money);
            // +300 and -100 give progress 300, not 200. Another +200 reaches the 500 target.
            Assert.Equal(300, g.ChallengeB.Progress.V);     // only income counts toward earning
            Assert.False(g.ChallengeB.Achieved.V);
            Send(new ChangeFundsAction { FundsDelta = 200 });
            Assert.True(g.ChallengeB.Achieved.V);
            // Money goes from money + 400 to -600, one change of sign.
            Send(new ChangeFundsAction { FundsDelta = -(money + 1000) });
            Assert.Equal(1, UserStat.BalanceSignChangeTimes);
            NoErrors();
        }

        [Fact]
        public void RailsAndSwitches()
        {
            Start();
            Edit(m => { m.GeneralModel.ChallengeA.Type.V = ChallengeType.DoNotBuildMoreThanXRailTiles; m.GeneralModel.ChallengeA.Argument.V = 2;
                m.GeneralModel.ChallengeB.Type.V = ChallengeType.DoNotDestroyRails; });
            Send(default(RestartLevelAction));
            var a = M.GeneralModel.ChallengeA;
            Rails(NS, true, (5, 5), (5, 6));
            Assert.Equal(NS, RailsAt(5, 5));
            Assert.Equal(0, a.Progress.V);
            Assert.True(a.Achieved.V);                       // the whole allowance used is still kept
            Rails(NS, false, (5, 7));                        // the game's own rails count for nothing
            Rails(NS, true, (5, 7));                         // nor does laying over rails
            Assert.True(a.Achieved.V);
            Rails(NS, true, (5, 8));
            Assert.False(a.Achieved.V);
            Assert.True(M.GeneralModel.ChallengeB.Achieved.V);
            Rails(default, true, (5, 8));
            Assert.True(RailsAt(5, 8).IsEmpty);
            Assert.False(M.GeneralModel.ChallengeB.Achieved.V);

            int i = 5 + 6 * M.TerrainModel.Width.V;
            bool arrow = M.RailsModel.ArrowDirection[i];
            Send(new SwitchArrowAction { CellX = 5, CellY = 6 });
            Assert.Equal(!arrow, M.RailsModel.ArrowDirection[i]);
            Send(new SwitchArrowAction { CellX = 5, CellY = 6 });
            Assert.Equal(arrow, M.RailsModel.ArrowDirection[i]);
            NoErrors();
        }
    }
}
