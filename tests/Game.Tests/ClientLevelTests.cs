using System.IO;
using System.Linq;
using Client;
using Client.Replicas;
using Hull.Types;
using Shared.Actions;
using Shared.Actions.LevelEditor;
using Shared.Model;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class ClientLevelTests
    {
        /// <summary>
        /// A field initialiser, so it runs for each test instance.
        /// </summary>
        readonly string Dir = ClientRun.Folder("level");

        [Fact]
        public void PlayStartBuildsTheLevelAndLeavingClearsIt()
        {
            var model = ClientRun.Level();
            // Play runs in the Editor scene too, and the loader scene has been unloaded by the
            // time the level is up.
            Assert.True(ClientRun.SceneLoaded("Editor"));
            Assert.False(ClientRun.SceneLoaded("LevelLoader"));
            // The default level is 72 × 72 cells.
            Assert.Equal(72 * 72, GameCaches.CellsCount);
            Assert.Equal(72 * 72, Game.Runtime.RailsRuntime.CellHilights.Length);
            Assert.Equal("Engine1-1", Game.TrainPrefabIds[0]);
            Assert.Equal(1000, Game.Settings.RailsCost);
            Assert.Same(Game.SynchronizedConfiguration.Settings, Game.Controller.Configuration.Settings);
            // Play starts paused behind the objectives screen; 25 terrain chunks of 16 cells.
            Assert.True(model.GeneralModel.IsPaused.V);
            // Four 16-cell chunks cover only 64 of the 72 cells, so each side needs five: 5 × 5 =
            // 25.
            Assert.Equal(25, ClientRun.All<World.TerrainObject>().Length);
            Assert.Equal(model.TrainsModel.Trains.Count, ClientRun.All<TrainReplica>().Length);
            ClientRun.NoExceptions();

            var prefabs = PrefabsHolder.Prefabs;
            ClientRun.Menu();
            Assert.False(Game.Instantinated);
            Assert.True(ClientRun.SceneLoaded("MainMenu"));
            // Leaving ends the game instance but keeps the same prefab registry.
            Assert.Same(prefabs, PrefabsHolder.Prefabs);
        }

        [Fact]
        public void LoaderRoutesToTheSelectorTheWorkshopAndTheFetcher()
        {
            ClientRun.Level();
            LevelLoader.LoadLevelSelector();
            UnityHost.Frames(2);
            Assert.True(ClientRun.SceneLoaded("LevelSelector"));
            Assert.False(Game.Instantinated);

            LevelLoader.LoadWorkshop();
            UnityHost.Frames(2);
            Assert.True(ClientRun.SceneLoaded("MainMenu"));
            // The request flag reads false again while the workshop menu is open.
            Assert.False(Menu.MainManu.ShowWorkshop);
            Assert.Single(ClientRun.All<Menu.Workshop.WorkshopMenu>());

            // A community level is fetched first; editing one is not.
            LevelLoader.LoadGame(new GameRunParameters { WorkshopId = 5 });
            UnityHost.Frame();
            Assert.True(ClientRun.SceneLoaded("WorkshopFetcher"));
            Assert.Empty(ClientRun.All<Music>());
            LevelLoader.LoadGame(new GameRunParameters { WorkshopId = 5, IsEditor = true });
            UnityHost.Frame();
            Assert.True(ClientRun.SceneLoaded("LevelLoader"));
        }

        [Fact]
        public void LevelFileStartsWithSortedStarTimesAndWithoutUnknownObjects()
        {
            var saved = ModelSerializer.Create("Times");
            // Cell (40, 34) holds an object whose prefab id is unknown to the registry.
            saved.LevelObjectsModel.Objects["gone"] = new LevelObjectModel("gone", "NoSuchPrefab", new Vector2I(40, 34), Vector3.zero, 0, 1, 0, "", "", new LevelObjectParameters());
            saved.GeneralModel.Time1Star.V = 30;
            saved.GeneralModel.Time2Stars.V = 90;
            // Stored out of order (30, 90, 60); loading sorts them so one star needs the longest
            // time.
            saved.GeneralModel.Time3Stars.V = 60;
            var stream = new MemoryStream();
            ModelSerializer.Serialize(stream, saved);
            var g = ClientRun.Level(level: UnityHost.TextAsset("Times", stream.ToArray())).GeneralModel;
            Assert.Equal((90, 60, 30), (g.Time1Star.V, g.Time2Stars.V, g.Time3Stars.V));
            // Objects of an unknown prefab go.
            Assert.Empty(Game.Model.LevelObjectsModel.Objects);
            ClientRun.NoExceptions();
        }

        [Fact]
        public void EditedLevelIsSavedListedAndOpenedAgain()
        {
            // The flag value is quoted, and the storage path comes back without quotes. It is
            // reset in finally so other tests keep the default store.
            Flag.SetFlag("r", "\"" + Path.Combine(Dir, "levels") + "\"");
            try
            {
                ClientRun.Level(editor: true);
                Assert.Equal(Path.Combine(Dir, "levels"), ModelSerializer.EditorStoragePath);
                ClientRun.Send(new RenameLevelAction { LevelName = "Valley" });
                ClientRun.Send(new SetTerrainLevelAction { Level = new[] { new SetTerrainLevelAction.LevelData { X = 5, Y = 6, Level = 3 } } });
                ClientRun.Send(new AddLevelObjectAction { PrefabId = "Rock", Position = new Vector3(20.5f, 0, 20.5f) });
                ClientRun.Send(new SetRailsAction { Rails = new[] { new SetRailsAction.RailsData { X = 30, Y = 31, RailsMask = Direction.N | Direction.S } } });
                Game.Save();
                Assert.True(File.Exists(Path.Combine(Dir, "levels", "Valley" + ModelSerializer.FileExtension)));
                Assert.Contains("Valley", ModelSerializer.LevelNames);

                var file = ModelSerializer.OpenStream("Valley");
                var first = ClientRun.Level(editor: true, saved: file);
                // Run again with the same, already read, stream.
                LevelLoader.LoadGame(LevelLoader.CurrentParameters);
                UnityHost.Frames(5);
                var model = Game.Model;
                Assert.NotSame(first, model);
                Assert.Equal("Valley", model.GeneralModel.LevelName.V);
                Assert.Equal(1, model.GeneralModel.Version.V);
                // Terrain levels are per corner, 73 to a row for 72 cells, so corner (5, 6) is 6 *
                // 73 + 5 = 443. Rails are per cell, 72 to a row, so (30, 31) is 2262.
                Assert.Equal(3, model.TerrainModel.Levels[6 * 73 + 5]);
                Assert.Equal("Rock", model.LevelObjectsModel.Objects.Values.Single().PrefabId.V);
                Assert.Equal(Direction.N | Direction.S, model.RailsModel.Rails[31 * 72 + 30]);
                // A name with no file gives null rather than throwing.
                Assert.Null(ModelSerializer.OpenStream("Missing"));
                ClientRun.NoExceptions();
                // Another run lets the file go.
                ClientRun.Level(editor: true);
                // The stream has been disposed once another run no longer needs it.
                Assert.False(file.CanRead);
            }
            finally { Flag.SetFlag("r", ""); }
        }

        [Fact]
        public void EveryKindOfWorldObjectPlaysWithoutErrors()
        {
            ClientRun.Level(editor: true);
            int x = 34;
            // x goes 37, 40, … 61, so the nine objects stand three cells apart on row 34.
            foreach (var id in new[] { "Forest", "Sawmill", "CoalMine", "PowerPlant", "Station", "City", "Tree", "Rock", "Crater" })
                ClientRun.Send(new AddLevelObjectAction { PrefabId = id, Position = new Vector3((x += 3) + 0.5f, 0, 34.5f) });
            var stream = new MemoryStream();
            ModelSerializer.Serialize(stream, Game.Model);
            var model = ClientRun.Level(level: UnityHost.TextAsset("All", stream.ToArray()));
            Assert.Equal(9, ClientRun.All<LevelObjectReplica>().Length);
            Assert.True(Game.Elecrificated);
            ClientRun.Send(new ChangeGameStatusAction { IsPaused = false });
            UnityHost.Frames(60 * 20);
            Assert.True(model.GeneralModel.LevelTime > 15);
            ClientRun.NoExceptions();
        }

        [Fact]
        public void TerrainHeightsMatchTheDrawnMesh()
        {
            var saved = ModelSerializer.Create("Hills");
            saved.TerrainModel.RandomSeed.V = 4321;
            var rnd = new System.Random(7);
            // Seed 7 makes the corner levels, each 0 to 3, the same on every run.
            for (int i = 0; i < saved.TerrainModel.Levels.Count; i++) saved.TerrainModel.Levels[i] = rnd.Next(4);
            var stream = new MemoryStream();
            ModelSerializer.Serialize(stream, saved);
            var terrain = ClientRun.Level(editor: true, saved: stream).TerrainModel;
            int inner = 0;
            foreach (var chunk in ClientRun.All<World.TerrainObject>())
            {
                var v = new System.Collections.Generic.List<Vector3>();
                chunk.GetComponent<MeshFilter>().sharedMesh.GetVertices(v);
                // Vertices are taken in threes, as whole triangles, so the mesh must hold no
                // shared vertices.
                for (int i = 0; i < v.Count; i += 3)
                {
                    // Each triangle's centre lies on it; border cells flare out into the skirt, which heights do not follow.
                    var c = (v[i] + v[i + 1] + v[i + 2]) / 3 + chunk.transform.position;
                    // Drops triangles whose centre lies in the outer cell on any side.
                    if (c.x < 1 || c.z < 1 || c.x > 71 || c.z > 71) continue;
                    Assert.Equal(c.y, TerrainReplica.GetMeshHeight(terrain, c.x, c.z), 3);
                    inner++;
                }
            }
            // 70 inner cells a side with 8 triangles each: 70 * 70 * 8 = 39200.
            Assert.Equal(70 * 70 * 8, inner);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void PreviewPlaysByTheGameRulesAndStartsPausedOnlyByOption(int startPaused)
        {
            PersistentData.SetInt("Options:StartPaused", startPaused);
            var stream = new MemoryStream();
            ModelSerializer.Serialize(stream, ModelSerializer.Create("Preview"));
            var model = ClientRun.Level(editor: true, preview: true, saved: stream);
            Assert.False(LevelLoader.IsEditing);
            Assert.Equal(startPaused == 1, model.GeneralModel.IsPaused.V);
            Assert.Equal(Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.None, Game.Runtime.LevelEditorRuntime.Mode);
            // Play rules: cells the camera cannot show are blocked.
            Assert.True(GameCaches.IsNotBuildable(0));
            PersistentData.Delete("Options:StartPaused");
            ClientRun.NoExceptions();
        }

        [Fact]
        public void ConfigJsonOverridesTheEconomyAndBrokenJsonKeepsDefaults()
        {
            string cwd = Directory.GetCurrentDirectory();
            // config.json is read from the working directory. That directory is switched here and
            // restored in finally, because it is shared process state.
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Dir, "cwd")).FullName);
            try
            {
                File.WriteAllText("config.json", "{\"RailsCost\": 1234, \"EnginePriceBase\": 5}");
                ClientRun.Level();
                Assert.Equal(1234, Game.Settings.RailsCost);
                Assert.Equal(5, Game.Settings.EnginePriceBase);
                // Keys missing from the file keep their defaults.
                Assert.Equal(500, Game.Settings.RailsRefund);

                File.WriteAllText("config.json", "{\"RailsCost\": ");
                ClientRun.Level();
                // Unparsable JSON falls back to every default, not to the previous file's values.
                Assert.Equal(1000, Game.Settings.RailsCost);
            }
            finally
            {
                File.Delete("config.json");
                Directory.SetCurrentDirectory(cwd);
            }
        }

        [Fact]
        public void ReplicasFollowTheModel()
        {
            var model = ClientRun.Level(editor: true);
            ClientRun.Send(new SetTerrainLevelAction { Level = new[] { new SetTerrainLevelAction.LevelData { X = 11, Y = 11, Level = 2 } } });
            ClientRun.Send(new AddLevelObjectAction { PrefabId = "Rock", Position = new Vector3(10.5f, 0, 10.5f) });
            var id = model.LevelObjectsModel.Objects.Keys.Single();
            var replica = ClientRun.All<LevelObjectReplica>().Single();
            Assert.Equal(id, replica.LevelObject.RuntimeId);
            Assert.Same(replica.LevelObject, Game.Runtime.LevelEditorRuntime.SelectedLevelObject);
            // The object stands on the terrain mesh: the raised corner lifts the cell's far quarter.
            var p = replica.LevelObject.transform.position;
            Assert.Equal(TerrainReplica.GetPointOnSurface(model.TerrainModel, p).y, p.y, 3);
            Assert.True(p.y > 0);

            ClientRun.Send(new SetRailsAction { Rails = new[] { new SetRailsAction.RailsData { X = 3, Y = 4, RailsMask = Direction.E | Direction.W } } });
            var pair = RailsReplica.Instance.RailsPairs.Single(r => r != null);
            // Cell (3, 4) is 4 * 72 + 3 = 291.
            Assert.Equal(4 * 72 + 3, pair.Index);

            ClientRun.Send(new DeleteLevelObjectAction { RuntimeId = id });
            Assert.Empty(ClientRun.All<LevelObjectReplica>());
            ClientRun.Send(new ResizeTerrainAction { Size = 32 });
            // A 32-cell level needs 2 × 2 chunks of 16, and 32 * 32 rail entries.
            Assert.Equal(4, ClientRun.All<World.TerrainObject>().Length);
            Assert.Equal(32 * 32, Game.Runtime.RailsRuntime.BuildingRails.Length);
            // A production gets its panel.
            ClientRun.Send(new AddLevelObjectAction { PrefabId = "Forest", Position = new Vector3(10.5f, 0, 10.5f) });
            Assert.NotNull(ClientRun.All<LevelObjectReplica>().Single().ProductionVC);
            ClientRun.NoExceptions();
        }
    }
}
