using System.Linq;
using Client;
using Hull.Types;
using LevelEditor;
using Shared.Actions;
using UnityEngine;
using Utilities.LevelEditor;
using Shared.Model;
using World;
using Xunit;

namespace GameTests
{
    public class ClientEditorTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one.
        /// </summary>
        public ClientEditorTests() { ClientRun.Folder("editor"); }

        /// <summary>
        /// Relies on the editor selecting the object it has just added; the returned object is that
        /// selection.
        /// </summary>
        static LevelObject AddRock(float x, float z)
        {
            ClientRun.Send(new AddLevelObjectAction { PrefabId = "Rock", Position = new Vector3(x, 0, z) });
            return Game.Runtime.LevelEditorRuntime.SelectedLevelObject;
        }

        [Fact]
        public void GizmoMovesTurnsAndScalesTheSelectedObject()
        {
            var model = ClientRun.Level(editor: true);
            Game.Runtime.LevelEditorRuntime.Mode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Objects;
            var rock = AddRock(20.5f, 20.5f);
            var gizmo = GizmoObject.Instance;
            // The object panel shows the gizmo on the object the editor selected.
            Assert.Same(rock.gameObject, gizmo.Selection);
            gizmo.StoreTransform();
            gizmo.Translate(new Vector3(25.5f, 0, 22.5f), false);
            // The model is read after two frames; the asserts below expect the change to have
            // reached it by then.
            UnityHost.Frames(2);
            var o = model.LevelObjectsModel.Objects[rock.RuntimeId];
            // The cell is the whole part of the position: 25.5, 22.5 gives cell (25, 22), while
            // the transform keeps 25.5.
            Assert.Equal(new Vector2I(25, 22), o.Cell.V);
            Assert.Equal(25.5f, rock.transform.position.x, 3);
            gizmo.Rotate(90);
            UnityHost.Frames(2);
            Assert.Equal(90f, o.Rotation.V);
            // Each drag starts from the stored transform; scale is held between 1 / (size + 1) and 1 / (1 - tolerance).
            gizmo.StoreTransform();
            // Five times the stored scale is held at 1. Rotation must still read 90, so scaling
            // leaves it alone.
            gizmo.Scale(Vector3.one * 5);
            UnityHost.Frames(2);
            Assert.Equal((90f, 1f), (o.Rotation.V, o.Scale.V));
            gizmo.Scale(Vector3.one * 0.1f);
            UnityHost.Frames(2);
            // For this rock 1 / (size + 1) gives 0.5, so 0.1 is raised to 0.5.
            Assert.Equal(0.5f, o.Scale.V);
            // Clearing the selection must also remove the axis handles.
            gizmo.Selection = null;
            Assert.Empty(gizmo.GetComponentsInChildren<GizmoAxis>());
            ClientRun.NoExceptions();
        }

        [Fact]
        public void ThumbnailsAreRenderedOnceAndTheSceneLightsRestored()
        {
            ClientRun.Level(editor: true);
            var light = new GameObject("Sun").AddComponent<Light>();
            // Counted first so the check below shows that any camera used for rendering is gone
            // afterwards.
            int cameras = ClientRun.All<Camera>().Length;
            var objects = PrefabsHolder.Prefabs.LevelObjects.Values.ToList();
            Game.Instance.StartCoroutine(LevelEditorPreviewGenerator.GeneratePreviews(objects));
            // One frame per object; every preview must exist by then.
            UnityHost.Frames(objects.Count);
            Assert.True(objects.All(o => LevelEditorPreviewGenerator.Previews.ContainsKey(o.PrefabId)));
            Assert.Equal(128, LevelEditorPreviewGenerator.Previews["Rock"].width);
            Assert.True(light.enabled);
            Assert.Equal(cameras, ClientRun.All<Camera>().Length);
            var rock = LevelEditorPreviewGenerator.Previews["Rock"];
            // Called without StartCoroutine. Cached prefab ids make the first step end it, and the
            // stored texture stays the same instance.
            var again = LevelEditorPreviewGenerator.GeneratePreviews(objects);
            Assert.False(again.MoveNext());
            Assert.Same(rock, LevelEditorPreviewGenerator.Previews["Rock"]);

            var preview = LevelEditorPreviewGenerator.CreateWorkshopItemPreview(AddRock(30.5f, 30.5f).gameObject);
            // 896 × 504 is 16:9: both are multiples of 56, giving 16 and 9.
            Assert.Equal((896, 504), (preview.width, preview.height));
            ClientRun.NoExceptions();
        }

        [Fact]
        public void PrefabRegistryOutlivesScenesAndDropsWorkshopObjectsWithTheLevel()
        {
            ClientRun.Level(editor: true);
            var prefabs = PrefabsHolder.Prefabs;
            Assert.True(PrefabsHolder.Check());
            var ws = new GameObject("ws").AddComponent<World.WorkshopLevelObject>();
            ws.PublishedFieldId = 77;
            Prefabs.GamePrefabs.AddWorkshopLevelObject(ws);
            // Workshop objects are looked up as "ws-" plus PublishedFieldId, here "ws-77".
            Assert.Same(ws, prefabs.FindLevelObject("ws-77"));
            Assert.Null(prefabs.FindEngineObject("none"));
            // An unknown id still yields a bridge object; with true it is a tunnel.
            Assert.True(prefabs.FindBridgeObject("none", true).IsTunnel);

            ClientRun.Menu();
            // The registry instance survives the scene change; only the level's workshop entries
            // are dropped.
            Assert.Same(prefabs, PrefabsHolder.Prefabs);
            Assert.Null(prefabs.FindLevelObject("ws-77"));
            // Unity's bool conversion is false for a destroyed object, so this shows the workshop
            // object was destroyed.
            Assert.False(ws);
            Assert.NotNull(prefabs.FindLevelObject("Rock"));
        }

        [Fact]
        public void MenuMusicPlaysAndStopsForTheLevel()
        {
            // Back from a played level (the editor's run parameters would keep the menu silent).
            ClientRun.Level();
            ClientRun.Menu();
            UnityHost.Frames(200);
            var music = ClientRun.All<Music>().Single();
            // Only the source that has a clip counts; other sources may have none.
            var source = music.GetComponentsInChildren<AudioSource>().Single(s => s.clip);
            Assert.Equal("Theme", source.clip.name);
            ClientRun.Level(editor: true);
            Assert.Empty(ClientRun.All<Music>());
        }

        [Fact]
        public void CameraQualityFollowsAppliedSettingsAndTheirTimeout()
        {
            ClientRun.Level();
            var camera = Game.Camera.GetComponent<CameraSettings>();
            var aa = camera.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>();
            var ssao = camera.GetComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientObscurance>();
            // Start with anti-aliasing off and the lowest quality level, so applying the screen's
            // values turns the effects on.
            PersistentData.SetInt("Options:AntiAliasing", 0);
            QualitySettings.SetQualityLevel(0);

            var interfaceVC = ClientRun.All<UI.ViewControllers.InterfaceVC>().Single();
            // Private fields are reached by name, so renaming any of them breaks this test. Menu
            // button 1 opens the settings screen.
            Get<UI.Gamepad.GamepadMenuButtonView[]>(interfaceVC, "_menuButtons")[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var settings = ClientRun.All<UI.ViewControllers.SettingsVC>().Single();
            Get<UnityEngine.UI.Toggle>(settings, "_antiAliasingCheckbox").isOn = true;
            Get<UnityEngine.UI.Slider>(settings, "_qualitySlider").value = 2;
            Get<UnityEngine.UI.Button>(settings, "_applyButton").onClick.Invoke();
            UnityHost.Frames(3);
            // Applying starts a countdown that shows 10 on the save button.
            Assert.Equal("Save (10)", Get<UI.Localized>(settings, "_saveButtonLabel").Label.text);
            Assert.True(aa.enabled);
            Assert.True(ssao.enabled);
            // Not saved within the countdown: the old settings come back.
            UnityHost.Frames(60 * 12);
            Assert.False(aa.enabled);
            Assert.False(ssao.enabled);
        }

        /// <summary>
        /// GetField returns null for an unknown name, and GetValue then throws
        /// NullReferenceException.
        /// </summary>
        static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);
    }
}
