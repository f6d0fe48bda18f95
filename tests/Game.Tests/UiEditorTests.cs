using System.IO;
using System.Linq;
using Client;
using Menu;
using Menu.Workshop;
using UI.Controllers.LevelEditor;
using UI.LevelEditor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class UiEditorTests : UiTestBase
    {
        // Editor shell: New asks a name (only letters, digits, space and underscore are kept) and saves the new level;
        // Open brings the saved level back into the editor.
        [Fact]
        public void NewLevelIsNamedSavedAndOpenedAgain()
        {
            StartLevel(null, true);
            var shell = Find<LevelEditorController>();
            shell.OnNewClick();
            Field<InputField>(shell, "_levelNameInputField").text = "My:Level!";
            shell.OnOkLevelName();
            Frames(2);
            Assert.Equal("MyLevel", Game.Model.GeneralModel.LevelName.V);
            Place("Forest", 10, 10);
            shell.OnSaveClick();
            Assert.Contains("MyLevel", ModelSerializer.LevelNames);

            LevelEditorController.OpenLevel("MyLevel");
            Frames(10);
            Assert.True(LevelLoader.IsEditing);
            Assert.Equal("MyLevel", Game.Model.GeneralModel.LevelName.V);
            Assert.Single(Game.Model.LevelObjectsModel.Productions);
            NoExceptions();
        }

        // Publish panel: with the title cleared, Publish neither uploads nor leaves the panel loading.
        [Fact]
        public void PublishPanelRefusesAnEmptyTitle()
        {
            StartLevel(null, true);
            Find<LevelEditorController>().OnPublishLevelClick();
            var publish = Find<PublishLevelEditorVC>();
            Field<InputField>(publish, "_title").text = "";
            publish.OnPublishClick();
            Frames(5);
            Assert.True(publish.gameObject.activeSelf);
            Assert.False(Field<WorkshopLoader>(publish, "_loader").gameObject.activeSelf);
            Assert.Equal(0ul, Game.Model.GeneralModel.PublishedFileId.V);
            NoExceptions();
        }

        // Terrain: each Randomize click in the paused editor gives a new terrain.
        [Fact]
        public void RandomizeGivesANewTerrainEachClick()
        {
            StartLevel(null, true);
            var terrain = Find<TerrainEditorController>();
            terrain.OnRandomizeClick();
            int seed = Game.Model.TerrainModel.RandomSeed.V;
            Frames(1);
            terrain.OnRandomizeClick();
            Assert.NotEqual(seed, Game.Model.TerrainModel.RandomSeed.V);
        }

        // Custom objects (F6): a model file in the models folder is listed, its parameters set, and its first publish
        // creates a workshop item tagged "levelobject" with the model and its parameters; the panel then offers Update.
        [Fact]
        public void CustomObjectIsListedSetAndPublished()
        {
            StartLevel(null, true);
            Key(KeyCode.F6);
            var panel = Find<LevelEditorWorkshopObjectVC>();
            Assert.True(Field<GameObject>(panel, "_workshopObjectsPanel").activeSelf);
            string root = Field<InputField>(panel, "_rootDirectory").text;
            File.WriteAllText(Path.Combine(root, "hut.obj"), "o hut");
            File.WriteAllText(Path.Combine(root, "notes.txt"), "");
            panel.OnReloadModelsClick();
            var models = Field<Dropdown>(panel, "_modelDropdown");
            Assert.Equal(new[] { "", Path.DirectorySeparatorChar + "hut.obj" }, models.options.Select(o => o.text));
            models.value = 1;
            panel.OnModelDropdownChange();
            Field<InputField>(panel, "_destroyFee").text = "250";
            panel.OnParametersChange();
            panel.OnPublishButtonClick();
            Frames(20);
            Assert.Equal(("Published", "Update"), (Field<Text>(panel, "_publishResultLabel").text, Field<Text>(panel, "_publishButtonLabel").text));
            Pellaren.Workshop.IWorkshopObject item = null;
            Pellaren.Vendors.Workshop.LoadObject(ulong.Parse(PlayerPrefs.GetString("Workshop:" + Path.Combine(root, "hut.obj") + "/ID", "0")), (o, e) => item = o);
            Frames(5);
            Assert.Equal(new[] { "levelobject" }, item.Tags);
            Assert.Contains("Destroy Fee: 250", item.Description);
            Assert.True(File.Exists(Path.Combine(item.DataPath, "hut.obj")) && File.Exists(Path.Combine(item.DataPath, "hut.obj.data")));
            NoExceptions();
        }
    }
}
