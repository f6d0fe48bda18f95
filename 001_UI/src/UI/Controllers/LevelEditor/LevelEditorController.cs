/*
 * Drives the level editor's toolbar and menu. Buttons and function keys write a mode, brush size
 * or selection into the shared LevelEditorRuntime and then call NotifyChanged, so listeners react
 * once per batch of changes. Naming goes through one panel whose confirmation either builds a new
 * model or renames the current one, and then saves. Update also autosaves a named level once more
 * than 60 seconds of real time have passed since the last save. Play serializes the live model
 * into memory and reloads it as a preview, opening a level clears the undo history first, and undo
 * restores the newest serialized model snapshot.
 */
using Client;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using ClientModelSerializer = Client.ModelSerializer;
using static Server.TVClient;

namespace UI.Controllers.LevelEditor
{
    [DisallowMultipleComponent]
    public sealed class LevelEditorController : MonoBehaviour
    {
        [SerializeField]
        private Button _collapseEditor;
        [SerializeField]
        private Button _expandEditor;
        [SerializeField]
        private Button _changeLevelMode;
        [SerializeField]
        private Button _setLevelMode;
        [SerializeField]
        private Button _paintMode;
        [SerializeField]
        private Button _objectsMode;
        [SerializeField]
        private Button _workshopObjectsMode;
        [SerializeField]
        private Button _railsMode;
        [SerializeField]
        private Button _settingsMode;
        [SerializeField]
        private GameObject _levelNamePanel;
        [SerializeField]
        private InputField _levelNameInputField;
        [SerializeField]
        private GameObject _savedNotification;
        [SerializeField]
        private UI.LevelEditor.ResizeLevelEditorVC _resizeLevelEditorVC;
        [SerializeField]
        private UI.LevelEditor.PublishLevelEditorVC _publishLevelEditorVC;
        [SerializeField]
        private Button _undoButton;

        /// <summary>
        /// Set by OnNewClick and cleared by OnSaveAsClick; OnOkLevelName reads it to choose between
        /// creating a fresh model and renaming the current one.
        /// </summary>
        private bool _creatingLevel;
        /// <summary>
        /// Real time of the last save; a save at 100 s makes Update autosave on the first frame
        /// after 160 s.
        /// </summary>
        private float _lastSaveTime;

        /// <summary>
        /// Wired to every mode button; a button not matched below leaves toMode null and changes
        /// nothing.
        /// </summary>
        public void OnModeChane(Button button)
        {
            Client.Runtime.LevelEditorRuntime.LevelEditorStateMode? toMode = null;
            if (button == _changeLevelMode) toMode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.ChangeLevel;
            else if (button == _setLevelMode) toMode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.SetLevel;
            else if (button == _paintMode) toMode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Paint;
            else if (button == _objectsMode) toMode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Objects;
            else if (button == _workshopObjectsMode) toMode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.WorkshopObjects;
            else if (button == _railsMode) toMode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Rails;
            else if (button == _settingsMode) toMode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Settings;
            else if (button == _collapseEditor) toMode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.None;
            else if (button == _expandEditor) toMode = LastMode;

            if (toMode != null)
            {
                // None is never stored, so collapsing and then expanding returns to the mode in
                // use before the collapse.
                if (toMode.Value != Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.None)
                    LastMode = toMode.Value;
                Client.Game.Runtime.LevelEditorRuntime.Mode = toMode.Value;
                Client.Game.Runtime.LevelEditorRuntime.NotifyChanged();
            }
        }

        public void OnNewClick()
        {
            _creatingLevel = true;
            _levelNameInputField.text = "";
            _levelNamePanel.SetActive(true);
        }

        public void OnOpenClick()
        {
            Client.Game.Runtime.LevelEditorRuntime.Mode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.OpenLevel;
            Client.Game.Runtime.LevelEditorRuntime.NotifyChanged();
        }

        public void OnSaveClick()
        {
            // An unnamed level cannot be saved directly, so the name panel opens instead and the
            // save happens from OnOkLevelName.
            if (Client.Game.Model.GeneralModel.LevelName.V == "")
            {
                OnSaveAsClick();
                return;
            }

            // Reset before saving, so the autosave timer in Update counts from this save, whether
            // it was manual or automatic.
            _lastSaveTime = Time.realtimeSinceStartup;

            Client.Game.Save();

            StartCoroutine(ShowSavedNotification());
        }

        public void OnSaveAsClick()
        {
            // Pre-fills the current name; OnOkLevelName clears PublishedFileId on this path, so
            // LevelPublisher creates a new item for the renamed copy.
            _levelNameInputField.text = Client.Game.Model.GeneralModel.LevelName.V;
            _creatingLevel = false;
            _levelNamePanel.SetActive(true);
        }

        public void OnResizeClick()
        {
            // Toggling off and on reruns the panel's enable handling even when it is already open.
            _resizeLevelEditorVC.gameObject.SetActive(false);
            _resizeLevelEditorVC.gameObject.SetActive(true);
        }

        public void OnPublishLevelClick()
        {
            _publishLevelEditorVC.gameObject.SetActive(false);
            _publishLevelEditorVC.gameObject.SetActive(true);
        }

        public void OnQuitClick()
        {
            // Empties the preview cache before the workshop scene is loaded.
            Utilities.LevelEditor.LevelEditorPreviewGenerator.Previews.Clear();
            LevelLoader.LoadWorkshop();
        }

        public void OnOkLevelName()
        {
            string levelName = _levelNameInputField.text;
            // Keeps only ASCII letters, digits, space and underscore, so "My-Level 2!" becomes
            // "MyLevel 2"; if nothing is left, the panel stays open and nothing happens.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(levelName.Length);
            string allowedChars = "QWERTYUIOPASDFGHJKLZXCVBNMqwertyuiopasdfghjklzxcvbnm1234567890 _";
            foreach (var ch in levelName)
            {
                if (allowedChars.IndexOf(ch) != -1)
                    sb.Append(ch);
            }
            levelName = sb.ToString();
            if (levelName.Length == 0) return;

            _levelNamePanel.SetActive(false);

            if (_creatingLevel)
            {
                // New level: the controller's model is replaced by a freshly created one built
                // from the name.
                Game.Controller.Model = ClientModelSerializer.Create(levelName);
            }
            else
            {
                Game.Model.BeginUpdate();
                Game.Model.GeneralModel.LevelName.V = levelName;
                // A zero id makes the next publish create a new workshop item.
                Game.Model.GeneralModel.PublishedFileId.V = 0UL;
                Game.Model.EndUpdate();
                Game.Runtime.LevelEditorRuntime.NotifyChanged();
            }
            // On the rename path the name is now non-empty, so OnSaveClick saves directly.
            OnSaveClick();
        }

        private System.Collections.IEnumerator ShowSavedNotification()
        {
            _savedNotification.SetActive(true);
            // The wait uses real time, so the notice hides after three seconds even when game time
            // is scaled or paused.
            yield return new WaitForSecondsRealtime(3);
            _savedNotification.SetActive(false);
        }

        public void OnCancelLevelName()
        {
            _levelNamePanel.SetActive(false);
        }

        public void OnPlayClick()
        {
            SwitchToRuntime();
        }

        public static void OpenLevel(string name)
        {
            // Undo snapshots belong to the previous model, so they are dropped before another
            // level is loaded.
            Undo.Clear();
            LevelLoader.LoadGame(new GameRunParameters
            {
                IsEditor = true,
                SavedLevel = ClientModelSerializer.OpenStream(name),
            });
        }

        private void Start()
        {
            // Copies this panel's rect offsets onto the productions layer so both cover the same
            // screen area.
            RectTransform rt = GetComponent<RectTransform>();
            RectTransform productionLayer = Game.GameCanvasVC.ProductionsLayer;
            productionLayer.offsetMin = rt.offsetMin;
            productionLayer.offsetMax = rt.offsetMax;

            _lastSaveTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// True while any InputField has keyboard focus; recomputed every Update after input has
        /// been handled.
        /// </summary>
        public static bool FocusGrabbed { get; private set; }

        /// <summary>
        /// Static, so the last chosen mode survives scene reloads; Objects is what expanding gives
        /// before any mode button has been used.
        /// </summary>
        public static Client.Runtime.LevelEditorRuntime.LevelEditorStateMode LastMode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Objects;

        private void Update()
        {
            UpdateInput();

            // Cleared first so the flag reflects only this frame; the scan stops at the first
            // focused field.
            FocusGrabbed = false;
            foreach (var selectable in Selectable.allSelectables)
            {
                if (selectable is InputField && (selectable as InputField).isFocused)
                {
                    FocusGrabbed = true;
                    break;
                }
            }

            // Keeps the undo button disabled while the history is empty, since OnUndoButtonClick
            // reads Undo.Last without checking.
            _undoButton.interactable = Undo.Count > 0;

            // Autosave only applies to named levels; otherwise OnSaveClick would open the name
            // panel every minute.
            if (Game.Model.GeneralModel.LevelName.V != "" && _lastSaveTime + 60f < Time.realtimeSinceStartup)
                OnSaveClick();
        }

        private void UpdateInput()
        {
            bool changed = false;

            // Function keys set the mode without updating LastMode, unlike the mode buttons. If
            // several keys are released in one frame, the last one checked wins, so F7 beats F1.
            if (InputManager.GetKeyUp("Editor_Hide", KeyCode.F12))
            {
                Game.Runtime.LevelEditorRuntime.Mode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.None;
                changed = true;
            }

            if (InputManager.GetKeyUp("Editor_ChangeLevel", KeyCode.F1))
            {
                Game.Runtime.LevelEditorRuntime.Mode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.ChangeLevel;
                changed = true;
            }
            if (InputManager.GetKeyUp("Editor_SetLevel", KeyCode.F2))
            {
                Game.Runtime.LevelEditorRuntime.Mode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.SetLevel;
                changed = true;
            }
            if (InputManager.GetKeyUp("Editor_Paint", KeyCode.F3))
            {
                Game.Runtime.LevelEditorRuntime.Mode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Paint;
                changed = true;
            }
            if (InputManager.GetKeyUp("Editor_Rails", KeyCode.F4))
            {
                Game.Runtime.LevelEditorRuntime.Mode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Rails;
                changed = true;
            }
            if (InputManager.GetKeyUp("Editor_Objects", KeyCode.F5))
            {
                Game.Runtime.LevelEditorRuntime.Mode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Objects;
                changed = true;
            }
            if (InputManager.GetKeyUp("Editor_WorkshopObjects", KeyCode.F6))
            {
                Game.Runtime.LevelEditorRuntime.Mode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.WorkshopObjects;
                changed = true;
            }
            if (InputManager.GetKeyUp("Editor_Settings", KeyCode.F7))
            {
                Game.Runtime.LevelEditorRuntime.Mode = Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Settings;
                changed = true;
            }

            // Brush and cancel keys act only while the editor is expanded.
            if (Game.Runtime.LevelEditorRuntime.Mode != Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.None)
            {
                // The else-if lets at most one bracket key act per frame. The size is clamped to
                // MinBrushSize..MaxBrushSize, so pressing ] at the maximum leaves it unchanged.
                if (InputManager.GetKeyUp("Editor_BrushIncrease", KeyCode.RightBracket))
                {
                    Game.Runtime.LevelEditorRuntime.BrushSize = Mathf.Min(Game.Runtime.LevelEditorRuntime.BrushSize + 1, Client.Runtime.LevelEditorRuntime.MaxBrushSize);
                    changed = true;
                }
                else if (InputManager.GetKeyUp("Editor_BrushDecrease", KeyCode.LeftBracket))
                {
                    Game.Runtime.LevelEditorRuntime.BrushSize = Mathf.Max(Game.Runtime.LevelEditorRuntime.BrushSize - 1, Client.Runtime.LevelEditorRuntime.MinBrushSize);
                    changed = true;
                }

				if (Input.GetButtonUp(Utilities.InputMapping.Cancel))
                {
                    // Cancel drops both the object being placed and the selected object.
                    Game.Runtime.LevelEditorRuntime.PlacingLevelObject = null;
                    Game.Runtime.LevelEditorRuntime.SelectedLevelObject = null;
                    changed = true;
                }
            }

            // One notification covers every change made this frame.
            if (changed)
                Game.Runtime.LevelEditorRuntime.NotifyChanged();
        }

		public static void SwitchToRuntime()
		{
            // The current, possibly unsaved, model is serialized into memory and handed to the
            // loader as a preview run.
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            ClientModelSerializer.Serialize(ms, Game.Model);

            LevelLoader.LoadGame(new GameRunParameters
            {
                IsEditor = true,
                IsPreview = true,
                SavedLevel = ms,
            });
		}

        private static void SwitchToEditor()
        {
            // Reloads whatever SavedLevel the running parameters hold; after SwitchToRuntime that
            // is the in-memory snapshot taken when play began.
            LevelLoader.LoadGame(new GameRunParameters
            {
                IsEditor = true,
                SavedLevel = LevelLoader.CurrentParameters.SavedLevel,
            });
        }

        public void OnUndoButtonClick()
        {
            // The newest undo entry holds a serialized model. It is decoded before being removed,
            // then applied between BeginUpdate and EndUpdate and sent on through SendModelChange.
            var entry = new Shared.Model.TVModel(new System.IO.BinaryReader(new System.IO.MemoryStream(Undo.Last.Value)));
            Undo.RemoveLast();

            Game.Model.BeginUpdate();
            Game.Model.Set(entry);
            Game.Model.EndUpdate();
            Game.Controller.SendModelChange();
        }
    }
}
