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

        // Publish panel: the level is uploaded as a workshop item tagged "level" with its title and level file, and the
        // model keeps the item's id and author.
        [Fact]
        public void PublishPanelUploadsLevelToWorkshop()
        {
            StartLevel(null, true);
            Place("Forest", 10, 10);
            Find<LevelEditorController>().OnPublishLevelClick();
            var publish = Find<PublishLevelEditorVC>();
            Field<InputField>(publish, "_title").text = "Forest run";
            publish.OnPublishClick();
            Frames(20);
            ulong id = Game.Model.GeneralModel.PublishedFileId.V;
            Assert.NotEqual(0ul, id);
            Assert.Equal(Pellaren.Vendors.Workshop.CurrentUserId, Game.Model.GeneralModel.AuthorSteamId.V);
            Pellaren.Workshop.IWorkshopObject item = null;
            Pellaren.Vendors.Workshop.LoadObject(id, (o, e) => item = o);
            Frames(5);
            Assert.Equal("Forest run", item.Title);
            Assert.Contains("level", item.Tags);
            NoExceptions();
        }
    }
}
