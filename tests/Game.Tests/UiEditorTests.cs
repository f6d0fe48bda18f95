using System.IO;
using System.Linq;
using Client;
using Menu;
using Menu.Workshop;
using Shared.Model.Utils;
using UI.Controllers.LevelEditor;
using UI.LevelEditor;
using UI.Views.LevelEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using World;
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
            Click(shell, "New");
            Field<InputField>(shell, "_levelNameInputField").text = "My:Level!";
            Click(shell, "Ok");
            Frames(2);
            Assert.Equal("MyLevel", Game.Model.GeneralModel.LevelName.V);
            Place("Forest", 10, 10);
            Click(shell, "Save");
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
            Click(Find<LevelEditorController>(), "Publish");
            var publish = Find<PublishLevelEditorVC>();
            Field<InputField>(publish, "_title").text = "";
            Click(publish, "Publish");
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
            Click(terrain, "Randomize");
            int seed = Game.Model.TerrainModel.RandomSeed.V;
            Frames(1);
            Click(terrain, "Randomize");
            Assert.NotEqual(seed, Game.Model.TerrainModel.RandomSeed.V);
        }

        // Terrain panels: the brush panel's slider and square button set the brush, the set-level slider a target level
        // (above 1) that a release gives the brushed vertices, and a click on the atlas's tile in column 2, row 1 paints
        // that texture.
        [Fact]
        public void TerrainSlidersAndAtlasSetBrushLevelAndTexture()
        {
            StartLevel(null, true);
            var view = Find<LevelEditorView>();
            var terrain = Find<TerrainEditorController>();
            var runtime = Game.Runtime.LevelEditorRuntime;
            var model = Game.Model.TerrainModel;
            Find<UI.Controllers.CursorController>().enabled = false;
            void Release(int x, int y)
            {
                // The cursor over the cell, as the cursor controller's raycast sets it, then a left-button release.
                (Game.Runtime.CursorRuntime.CursorPoint, Game.Runtime.CursorRuntime.CursorCell) = (new Vector3(x + 0.5f, 0, y + 0.5f), new Hull.Types.Vector2I(x, y));
                Game.Runtime.CursorRuntime.CursorCellChanged = true;
                Frames(1);
                terrain.OnPointerUp(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
                Frames(1);
            }

            Key(KeyCode.F2);
            Field<Slider>(view, "_brushSizeSlider").value = 4;
            Assert.Equal((4, "4"), (runtime.BrushSize, Field<Text>(view, "_brushSizeValue").text));
            Field<Button>(view, "_squareBrush").onClick.Invoke();
            Assert.Equal(Client.Runtime.LevelEditorRuntime.LevelEditorStateBrushShape.Square, runtime.BrushShape);
            Field<Slider>(view, "_targetLevelSlider").value = 5;
            Release(10, 10);
            var v = runtime.SelectedVertices[0];
            Assert.Equal(5, model.GetLevel(v.X, v.Y));

            Key(KeyCode.F3);
            var corners = new Vector3[4];
            Field<RawImage>(view, "_textureAtlas").GetComponent<RectTransform>().GetWorldCorners(corners);
            Vector3 tile = (corners[2] - corners[0]) / TerrainObject.TexturesCountX;
            terrain.OnAtlasClick(new PointerEventData(null) { pressPosition = corners[0] + new Vector3(tile.x * 2.5f, tile.y * 1.5f, 0) });
            Release(20, 20);
            var c = runtime.SelectedVertices[0];
            Assert.Equal(2 + TerrainObject.TexturesCountX, model.TextureIndices[c.X + c.Y * model.Width.V]);
            NoExceptions();
        }

        // Resize panel: it opens on the level's size, its slider shows the size picked, and Resize makes the level that size.
        [Fact]
        public void ResizePanelResizesToTheSliderSize()
        {
            StartLevel(null, true);
            Click(Find<LevelEditorController>(), "Resize");
            var resize = Find<ResizeLevelEditorVC>();
            var size = Field<Slider>(resize, "_size");
            Assert.Equal(Game.Model.TerrainModel.Width.V, size.value);
            size.value = 100;
            Assert.Equal("100", Field<Text>(resize, "_sizeValue").text);
            Click(resize, "Resize");
            Frames(2);
            Assert.Equal((100, 100), (Game.Model.TerrainModel.Width.V, Game.Model.TerrainModel.Height.V));
            NoExceptions();
        }

        // Custom objects (F6): a model file in the models folder is listed, its parameters set (its size and tolerance
        // on their sliders), and its first publish creates a workshop item tagged "levelobject" with the model and its
        // parameters; the panel then offers Update.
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
            Click(panel, "Reload");
            var models = Field<Dropdown>(panel, "_modelDropdown");
            Assert.Equal(new[] { "", Path.DirectorySeparatorChar + "hut.obj" }, models.options.Select(o => o.text));
            models.value = 1;
            Field<Slider>(panel, "_width").value = 2;
            Field<Slider>(panel, "_height").value = 3;
            Field<Slider>(panel, "_placementTolerance").value = 0.5f;
            var fee = Field<InputField>(panel, "_destroyFee");
            fee.text = "250";
            fee.onEndEdit.Invoke(fee.text);
            Field<Button>(panel, "_publishButton").onClick.Invoke();
            Frames(20);
            Assert.Equal(("Published", "Update"), (Field<Text>(panel, "_publishResultLabel").text, Field<Text>(panel, "_publishButtonLabel").text));
            Pellaren.Workshop.IWorkshopObject item = null;
            Pellaren.Vendors.Workshop.LoadObject(ulong.Parse(PlayerPrefs.GetString("Workshop:" + Path.Combine(root, "hut.obj") + "/ID", "0")), (o, e) => item = o);
            Frames(5);
            Assert.Equal(new[] { "levelobject" }, item.Tags);
            Assert.Contains("Width: 2\nHeight: 3\nPlacement Tolerance: 50%", item.Description);
            Assert.Contains("Destroy Fee: 250", item.Description);
            Assert.True(File.Exists(Path.Combine(item.DataPath, "hut.obj")) && File.Exists(Path.Combine(item.DataPath, "hut.obj.data")));
            NoExceptions();
        }
    }
}
