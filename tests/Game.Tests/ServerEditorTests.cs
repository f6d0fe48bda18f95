// The level editor's actions (Shared.Actions.LevelEditor) and the editor's undo history kept by Server.TVClient.
using System.IO;
using System.Linq;
using Client;
using Hull.Types;
using Server;
using Shared.Actions;
using Shared.Actions.LevelEditor;
using Shared.Model;
using Xunit;

namespace GameTests
{
    public class ServerEditorTests : ServerLevel
    {
        [Fact]
        public void TerrainIsShapedPaintedAndResized()
        {
            Start(editor: true);
            var t = M.TerrainModel;
            int w = t.Width.V;
            Send(new SetTerrainLevelAction { Level = new[] { new SetTerrainLevelAction.LevelData { X = 3, Y = 4, Level = 2 } } });
            Assert.Equal(2, t.Levels[3 + 4 * (w + 1)]);        // levels are per vertex
            Send(new SetTerrainTextureAction { Texture = new[] { new SetTerrainTextureAction.TextureData { X = 3, Y = 4, TextureIndex = 5 } } });
            Assert.Equal(5, t.TextureIndices[3 + 4 * w]);      // textures per cell

            Rails(NS, false, (6, 6));
            string tree = Add("Rock", 8, 8);
            string[] bridge = { Add("BridgeEnd", 12, 20), Add("BridgeEnd", 16, 20) };
            Edit(m => { foreach (string end in bridge) m.LevelObjectsModel.Objects[end].LinkedObjectsId.V = 7; });
            Send(new ResizeTerrainAction { Size = 40, OffsetX = 2, OffsetY = 1 });
            Assert.Equal(40, t.Width.V);
            Assert.Equal(41 * 41, t.Levels.Count);
            Assert.Equal(40 * 40, t.TextureIndices.Count);
            Assert.Equal(40 * 40, M.RailsModel.Rails.Count);
            Assert.Equal(2, t.Levels[5 + 5 * 41]);
            Assert.Equal(5, t.TextureIndices[5 + 5 * 40]);
            Assert.Equal(NS, RailsAt(8, 7));
            Assert.Equal(new Vector2I(10, 9), M.LevelObjectsModel.Objects[tree].Cell.V);
            Assert.Equal((true, false), (M.RailsModel.Bridges[12 + 20 * 40].IsEmpty, M.RailsModel.Bridges[18 + 21 * 40].IsEmpty));
            Assert.Equal(40 * 40, GameCaches.CellsCount);
            NoErrors();
        }

        [Fact]
        public void ObjectsArePlacedMovedGivenQuestsAndDeleted()
        {
            Start(editor: true);
            var objects = M.LevelObjectsModel;
            string sawmill = Add("Sawmill", 10, 10), city = Add("City", 20, 20), tree = Add("Tree", 30, 30);
            Assert.Equal(new Vector2I(10, 10), objects.Objects[sawmill].Cell.V);
            Assert.Equal(180f, objects.Objects[sawmill].Rotation.V);
            Assert.Equal(new[] { ResourceType.Logs }, objects.Productions[sawmill].RequiredResources.ToArray());
            Assert.True(objects.Cities.ContainsKey(city));
            Assert.False(objects.Productions.ContainsKey(city) || objects.Cities.ContainsKey(tree) || objects.Productions.ContainsKey(tree));
            string copy = Add("Sawmill", 14, 10);
            Edit(m => m.LevelObjectsModel.Productions[sawmill].TimeToProduce.V = 3);
            Send(new AddLevelObjectAction { PrefabId = "Sawmill", Position = new UnityEngine.Vector3(16, 0, 16), CopyFromId = sawmill });
            Assert.Contains(objects.Productions.Values, p => p.TimeToProduce.V == 3);   // a copy takes the source's settings
            Assert.Equal(10, objects.Productions[copy].TimeToProduce.V);

            Send(new ChangeLevelObjectAction { RuntimeId = sawmill, Cell = new Vector2I(12, 11), Rotation = 100, Scale = 2 });
            Assert.Equal(new Vector2I(12, 11), objects.Objects[sawmill].Cell.V);
            Assert.Equal(90f, objects.Objects[sawmill].Rotation.V);   // fixed-rotation objects snap to right angles
            Send(new ChangeProductionRequirementsAction { Id = sawmill, Resources = new ResourceType[0], AdditionalResources = new[] { ResourceType.Coal } });
            Assert.Equal(ResourceType.Coal, objects.Productions[sawmill].ProducingResource.V);

            var quests = objects.Cities[city].Quests;
            Send(new SetQuestAction { CityId = city, Index = 1, Count = 3, ResourceType = ResourceType.Boards });
            Assert.Equal(2, quests.Count);
            Assert.Equal(new CityQuest { Count = 3, ResourceType = ResourceType.Boards }, quests[1]);
            Send(new SetQuestAction { CityId = city, Index = 1, Count = 0 });
            Assert.Single(quests);

            Edit(m => { m.LevelObjectsModel.Objects[tree].IsPermanent.V = true; m.LevelObjectsModel.Objects[tree].CustomSettings.V = true; });
            int money = M.GeneralModel.Money;
            Send(new DeleteLevelObjectAction { RuntimeId = tree, ReduceFunds = false });
            Send(new DeleteLevelObjectAction { RuntimeId = sawmill, ReduceFunds = false });
            Assert.False(objects.Objects.ContainsKey(tree));   // the editor deletes permanent objects too
            Assert.False(objects.Objects.ContainsKey(sawmill) || objects.Productions.ContainsKey(sawmill));
            Assert.Equal(money, M.GeneralModel.Money);
            NoErrors();
        }

        [Fact]
        public void LevelSettings()
        {
            Start(editor: true);
            Send(new RenameLevelAction { LevelName = "Valley" });
            Send(new SetGeneralSettingsAction { InitialTrainCount = 2, MaximumTrainCount = 5, InitialTrainEpoch = 3, MaximumTrainEpoch = 4 });
            Send(new SetBuildScheduleAction { Index = 0, Item = new BuildScheduleItem { Scheduled = 4, Mask = 3 } });
            Send(new SetRewardCoefficientAction { Mask = 3, Coefficient = 25 });
            Send(new UpdateBoosterRadiusAction());
            Assert.Equal("Valley", M.GeneralModel.LevelName.V);
            var tr = M.TrainsModel;
            Assert.Equal((2, 5, 3, 4), (tr.InitialTrainCount.V, tr.MaximumTrainCount.V, tr.InitialTrainEpoch.V, tr.MaximumTrainEpoch.V));
            Assert.Equal(4, M.ColorTrainsModel.BuildSchedule[0].Scheduled);
            Assert.Equal(25, M.ColorTrainsModel.RewardCoefficient[3]);

            // The level plays with these settings: two trains of the third era.
            Start(level: Save());
            Assert.Equal(2, M.TrainsModel.Trains.Count);
            Assert.All(M.TrainsModel.Trains.Values, x => Assert.Equal(Game.TrainPrefabIds[2], x.Engine.PrefabId.V));
            NoErrors();
        }

        [Fact]
        public void UndoKeepsASnapshotBeforeEachActionAtMostEverySecond()
        {
            TVClient.Undo.Clear();
            Start(editor: true);
            TVClient.Undo.Clear();
            Frames(61);
            Rails(NS, false, (5, 5));
            Assert.Single(TVClient.Undo);
            Rails(NS, false, (5, 6));                          // within the second: no snapshot
            Send(Game.SynchronizedConfiguration);
            Assert.Single(TVClient.Undo);
            Frames(61);
            Send(Game.SynchronizedConfiguration);               // the configuration never makes one
            Assert.Single(TVClient.Undo);
            Rails(NS, false, (5, 7));
            Assert.Equal(2, TVClient.Undo.Count);
            var before = new TVModel(new BinaryReader(new MemoryStream(TVClient.Undo.Last.Value)));
            Assert.Equal(NS, before.RailsModel.Rails[5 + 6 * before.TerrainModel.Width.V]);
            Assert.True(before.RailsModel.Rails[5 + 7 * before.TerrainModel.Width.V].IsEmpty);

            Click(Find<UI.Controllers.LevelEditor.LevelEditorController>(), "Undo");
            Assert.True(RailsAt(5, 7).IsEmpty);
            Assert.Equal(NS, RailsAt(5, 6));
            Assert.Single(TVClient.Undo);
            for (int i = 0; i < 25; i++) { Frames(61); Rails(NS, false, (5, 8 + i)); }
            Assert.Equal(20, TVClient.Undo.Count);
            NoErrors();
        }
    }
}
