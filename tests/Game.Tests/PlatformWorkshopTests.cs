using System;
using System.IO;
using System.Linq;
using Client;
using Menu.Workshop;
using Pellaren;
using Pellaren.Workshop;
using UI.Controllers.LevelEditor;
using UI.LevelEditor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class PlatformWorkshopTests : PlatformBase
    {
        const System.Reflection.BindingFlags Flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

        // The workshop listing lives as long as the process: later tests start from an empty one.
        public override void Dispose()
        {
            Vendors.Workshop.LoadFromCache(System.Text.Encoding.UTF8.GetBytes("{\"Objects\":[]}"));
            base.Dispose();
        }

        // Publishes the running editor level through the editor's publish panel, as its Publish button does.
        ulong PublishFromEditor(string title)
        {
            UnityEngine.Object.FindObjectOfType<LevelEditorController>().GetComponentsInChildren<Button>().Single(b => b.name == "Publish").onClick.Invoke();
            var panel = UnityEngine.Object.FindObjectOfType<PublishLevelEditorVC>();
            ((InputField)typeof(PublishLevelEditorVC).GetField("_title", Flags).GetValue(panel)).text = title;
            panel.GetComponentsInChildren<Button>().Single(b => b.name == "Publish").onClick.Invoke();
            Assert.True(Until(() => !panel.gameObject.activeSelf), "the panel closes once the item is published");
            return Game.Model.GeneralModel.PublishedFileId.V;
        }

        IWorkshopObject Find(ulong id)
        {
            bool finished = false;
            Finished onFinish = () => finished = true;
            Vendors.Workshop.OnFinish += onFinish;
            Vendors.Workshop.ReloadObjects();
            Assert.True(Until(() => finished));
            Vendors.Workshop.OnFinish -= onFinish;
            return Vendors.Workshop.WorkshopObjects.FirstOrDefault(o => o.Id == id);
        }

        [Fact]
        public void PublishedLevelIsFoundSubscribedInstalledAndPlayed()
        {
            StartLevel(editor: true);
            ulong id = PublishFromEditor("Drake Line");
            Assert.NotEqual(0ul, id);
            Assert.Equal(Vendors.Workshop.CurrentUserId, Game.Model.GeneralModel.AuthorSteamId.V);
            // The editor was hidden for the screenshot and shown again: the object panel lists each resource once.
            var objects = UnityEngine.Object.FindObjectOfType<LevelEditorObjectVC>();
            Assert.Equal(((Shared.Model.ResourceType[])typeof(LevelEditorObjectVC).GetField("_resourceValues", Flags).GetValue(objects)).Length,
                ((Dropdown)typeof(LevelEditorObjectVC).GetField("_customResource", Flags).GetValue(objects)).options.Count);

            var item = Find(id);
            Assert.NotNull(item);
            Assert.Equal("Drake Line", item.Title);
            Assert.Contains("level", item.Tags);
            Assert.True(item.IsSubscribed && item.Installed, "the publisher subscribes its own item");

            string error = "none";
            item.Unsubscribe(e => error = e);
            Assert.True(Until(() => error != "none"));
            Assert.Null(error);
            Assert.False(item.IsSubscribed || item.Installed);
            Assert.Equal("", item.DataPath);
            error = "none";
            item.Subscribe(e => error = e);
            Assert.True(Until(() => error != "none"));
            Assert.Null(error);
            Assert.True(item.IsSubscribed && item.Installed);
            Assert.True(File.Exists(Path.Combine(item.DataPath, "tv2level.bytes")));

            // Play, as the workshop menu's Play button does.
            var editor = Game.Instance;
            editor.StartCoroutine(WorkshopMenu.LoadLevel(item, null));
            Assert.True(Until(() => !editor && Game.Instantinated));
            Assert.Equal((id, "Drake Line"), (LevelLoader.CurrentParameters.WorkshopId, Game.Model.GeneralModel.Title.V));
            Assert.False(LevelLoader.IsEditing);
            // Play time is tracked on the item until the level is left.
            Host.Scenes.Load("MainMenu");
            UnityHost.Frames(3);
            Assert.Contains("\"PlaytimeSessions\": 1", File.ReadAllText(Path.Combine(Folder, "steam", "workshop", "index.json")));
            NoExceptions();
        }

        [Fact]
        public void WorkshopObjectVotesAuthorPreviewScoreAndCache()
        {
            StartLevel(editor: true);
            ulong id = PublishFromEditor("Vote Line");
            var item = Find(id);

            var votes = new System.Collections.Generic.List<Vote>();
            item.UserVote.SetVote(Vote.Negative, votes.Add);
            Assert.True(Until(() => votes.Count == 1));
            item.UserVote.GetVote(votes.Add);
            Assert.True(Until(() => votes.Count == 2));
            Assert.Equal(new[] { Vote.Negative, Vote.Negative }, votes);

            string name = null;
            item.Author.GetName(n => name = n);
            Assert.True(Until(() => name != null));
            Assert.Equal(Environment.UserName, name);

            item.ShowObjectPage();
            Assert.EndsWith("?id=" + id, Steamworks.SteamStandIn.LastOverlayPage);

            Texture preview = null;
            item.Preview.GetTexture(t => preview = t);
            Assert.True(Until(() => preview != null));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "previews", id + ".png")));

            // A better run is kept, a worse one leaves the stored score.
            item.UserScore.Update(2, true, false, new HighScores.LevelResult { Time = 300, Funds = 50, Realtime = 310 });
            item.UserScore.Update(1, false, false, new HighScores.LevelResult { Time = 200, Funds = 10, Realtime = 210 });

            // The listing comes back from its cache as new objects, which read the stored score.
            byte[] cache = Vendors.Workshop.GetObjectsCache();
            Vendors.Workshop.LoadFromCache(cache);
            var cached = Vendors.Workshop.WorkshopObjects.Single(o => o.Id == id);
            Assert.NotSame(item, cached);
            Assert.Equal(("Vote Line", item.Author.Id), (cached.Title, cached.Author.Id));
            Assert.Equal(item.Tags, cached.Tags);
            Assert.Equal((2, true, false, 3, 300), (cached.UserScore.TimeStars, cached.UserScore.ChallengeA, cached.UserScore.ChallengeB, cached.UserScore.TotalStars, cached.UserScore.Result.Time));
            NoExceptions();
        }

        // A level object's upload (LevelEditorWorkshopObjectVC) names the item it made before; when that item is gone,
        // autoCreate makes a new one, and without it the caller hears that the item was not found (LevelPublisher).
        [Fact]
        public void UploadToAMissingItemCreatesOneOnlyWithAutoCreate()
        {
            string dir = Path.Combine(Folder, "model");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "hut.obj"), "o hut");
            File.WriteAllBytes(Path.Combine(Application.temporaryCachePath, "screenshot.png"), new byte[64]);
            var results = new System.Collections.Generic.List<(ulong id, string error, bool notFound)>();
            Vendors.Workshop.UpdateItem(999, dir, new[] { "hut.obj" }, "hut", "a hut", new[] { "LevelObject" }, (i, e, n) => results.Add((i, e, n)));
            Assert.True(Until(() => results.Count == 1));
            Assert.Equal((0ul, true), (results[0].id, results[0].notFound));

            Vendors.Workshop.UpdateItem(999, dir, new[] { "hut.obj" }, "hut", "a hut", new[] { "LevelObject" }, (i, e, n) => results.Add((i, e, n)), true);
            Assert.True(Until(() => results.Count == 2));
            var item = Find(results[1].id);
            Assert.Null(results[1].error);
            Assert.Equal("hut", item.Title);
            Assert.Equal(new[] { "levelobject" }, item.Tags);
            Assert.True(File.Exists(Path.Combine(item.DataPath, "hut.obj")));
            NoExceptions();
        }

        // A level that names an item which is gone from the workshop is published as a new item.
        [Fact]
        public void LevelWhoseItemIsGoneIsPublishedAnew()
        {
            StartLevel(editor: true);
            Game.Model.BeginUpdate();
            Game.Model.GeneralModel.PublishedFileId.V = 999;
            Game.Model.GeneralModel.AuthorSteamId.V = Vendors.Workshop.CurrentUserId;
            Game.Model.EndUpdate();
            ulong id = PublishFromEditor("Lost Line");
            Assert.NotEqual(999ul, id);
            Assert.Equal("Lost Line", Find(id).Title);
            NoExceptions();
        }

        // The workshop page, opened from the main menu's Editor entry once the workshop items are reloaded.
        WorkshopMenu OpenWorkshop()
        {
            Find(0);
            Host.Scenes.Load("MainMenu");
            UnityHost.Frames(3);
            UnityEngine.Object.FindObjectsOfType<Menu.MainMenuItem>().Single(i => i.name == "Editor").GetComponent<Button>().onClick.Invoke();
            return UnityEngine.Object.FindObjectOfType<WorkshopMenu>();
        }

        // The workshop menu lists levels in the order chosen: the better rated first, then the newer first.
        [Fact]
        public void WorkshopListFollowsTheChosenOrder()
        {
            File.WriteAllBytes(Path.Combine(Application.temporaryCachePath, "screenshot.png"), new byte[64]);
            var ids = new System.Collections.Generic.List<ulong>();
            foreach (string title in new[] { "Older", "Newer" })
            {
                if (ids.Count > 0) System.Threading.Thread.Sleep(1000);   // items are dated to the second
                Vendors.Workshop.UpdateItem(0, Folder, new string[0], title, "", new[] { "level" }, (i, e, n) => ids.Add(i), true);
                Assert.True(Until(() => ids.Count == (title == "Older" ? 1 : 2)));
            }
            bool voted = false;
            Find(ids[0]).UserVote.SetVote(Vote.Positive, v => voted = true);
            Assert.True(Until(() => voted));
            var menu = OpenWorkshop();
            var order = (Dropdown)typeof(WorkshopMenu).GetField("_orderDropdown", Flags).GetValue(menu);
            foreach (var (choice, first) in new[] { (0, "Older"), (1, "Newer") })
            {
                order.value = choice;
                Assert.Equal(new[] { first, first == "Older" ? "Newer" : "Older" }, menu.GetComponentsInChildren<WorkshopListItem>().Select(i => i.WorkshopLevel.Title));
            }
            NoExceptions();
        }

        // The workshop page's page field: clicked into, a page number typed and Enter pressed, that page shows (51 levels:
        // the second holds one); the first-page button goes back.
        [Fact]
        public void PageFieldEnterShowsThatPage()
        {
            File.WriteAllBytes(Path.Combine(Application.temporaryCachePath, "screenshot.png"), new byte[64]);
            int published = 0;
            for (int i = 1; i <= 51; i++)                       // one publishing at a time
            {
                Vendors.Workshop.UpdateItem(0, Folder, new string[0], "Line " + i, "", new[] { "level" }, (id, e, n) => published++, true);
                Assert.True(Until(() => published == i));
            }
            var menu = OpenWorkshop();
            var page = (InputField)typeof(WorkshopMenu).GetField("_currentPageField", Flags).GetValue(menu);
            page.Select();
            page.text = "2";
            UnityHost.SetKey(KeyCode.Return, true);
            UnityHost.Frames(2);
            UnityHost.SetKey(KeyCode.Return, false);
            Assert.Single(menu.GetComponentsInChildren<WorkshopListItem>());
            ((Button)typeof(WorkshopMenu).GetField("_firstPageButton", Flags).GetValue(menu)).onClick.Invoke();
            UnityHost.Frames(2);
            Assert.Equal(("1", 50), (page.text, menu.GetComponentsInChildren<WorkshopListItem>().Length));
            NoExceptions();
        }

        // The listing asks Steam for 50 items a page until it has them all, and shows them only then.
        [Fact]
        public void ListingPagesThroughEveryItem()
        {
            string dir = Path.Combine(Folder, "content");
            Directory.CreateDirectory(dir);
            // Other players' items, published straight through Steam.
            var app = Steamworks.SteamUtils.GetAppID();
            for (ulong id = 1; id <= 51; id++)
            {
                Steamworks.SteamUGC.CreateItem(app, Steamworks.EWorkshopFileType.k_EWorkshopFileTypeFirst);
                var h = Steamworks.SteamUGC.StartItemUpdate(app, new Steamworks.PublishedFileId_t(id));
                Steamworks.SteamUGC.SetItemContent(h, dir);
                Steamworks.SteamUGC.SetItemVisibility(h, Steamworks.ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);
                Steamworks.SteamUGC.SubmitItemUpdate(h, "");
            }
            UnityHost.Frames(5);
            var progress = new System.Collections.Generic.List<(float, int)>();
            Progress onProgress = (p, levels) => progress.Add((p, levels.Count()));
            Vendors.Workshop.OnProgress += onProgress;
            try { Find(0); }
            finally { Vendors.Workshop.OnProgress -= onProgress; }
            Assert.Equal(new[] { (0.5f, 50), (1f, 51) }, progress);
            Assert.Equal(51, Vendors.Workshop.WorkshopObjects.Count());
        }
    }
}
