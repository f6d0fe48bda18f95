/*
 * Lets the level editor pick a .obj or .fbx file under a chosen root folder, preview it with
 * editable placement parameters, and publish it as a workshop item. Changing the root directory
 * refills the dropdown, and choosing an entry rebuilds _model through UpdatePreview. Slider,
 * toggle and field edits go through OnParametersChange into the model's LevelObject parameters,
 * which ShowProperties mirrors back into the controls. The parameters and the published item id
 * are kept in PlayerPrefs under keys built from the model's full path, so each file keeps its own
 * settings. Publishing runs as a coroutine that waits for the workshop callback to set _published
 * before it stores the returned id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Hull.Unity.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Client.Runtime;
using Utilities.LevelEditor;
using Pellaren;
using Pellaren.Workshop;
using Shared.Model;
using World;

namespace UI.LevelEditor
{
    public class LevelEditorWorkshopObjectVC : MonoBehaviour
    {
        /// <summary>
        /// Extra files to ship with the model. Publish briefly adds the model file name at the
        /// front and the ".data" file at the end, then removes both, so between publishes the list
        /// holds only entries added by OnTextureLoad.
        /// </summary>
        private readonly List<string> _usedTextures = new List<string>();

        /// <summary>
        /// Full path of the file _model was built from. Publish and OnPublishButtonClick use it for
        /// output paths and PlayerPrefs keys, so it must match _model.
        /// </summary>
        private string _modelName;

        /// <summary>
        /// Currently loaded model, or null when nothing is selected. UpdatePreview builds a new one
        /// only after OnModelDropdownChange has destroyed the old one.
        /// </summary>
        private GameObject _model;

        [SerializeField] private Button _workshopObjectsMode;
        [SerializeField] private GameObject _workshopObjectsPanel;
        [SerializeField] private InputField _rootDirectory;
        [SerializeField] private Dropdown _modelDropdown;
        [SerializeField] private RawImage _previewImage;
        [SerializeField] private Button _publishButton;
        [SerializeField] private Text _publishButtonLabel;
        [SerializeField] private Slider _width;
        [SerializeField] private Text _widthValue;
        [SerializeField] private Slider _height;
        [SerializeField] private Text _heightValue;
        [SerializeField] private Toggle _freeRotation;
        [SerializeField] private Slider _placementTolerance;
        [SerializeField] private Text _placementToleranceValue;
        [SerializeField] private InputField _destroyFee;
        [SerializeField] private Toggle _isPermanent;
        [SerializeField] private Toggle _doNotBlockDeletion;
        [SerializeField] private GameObject _parametersPanel;
        [SerializeField] private Text _publishResultLabel;
        [SerializeField] private GameObject _freeRotationPanel;
        [SerializeField] private GameObject _destroyPanel;
        [SerializeField] private GameObject _donNotBLockDeletionPanel;

        /// <summary>
        /// Workshop id of the current model, where 0 means it was never published. UpdatePreview
        /// loads it and OnPublished overwrites it.
        /// </summary>
        private ulong _publishedId;
        /// <summary>
        /// OnPublished sets this; Publish clears it before the upload and polls it every frame.
        /// </summary>
        private bool _published;

        protected void OnEnable()
        {
            // OnDisable removes this same handler, so a disabled panel gets no change callbacks.
            Client.Game.Runtime.LevelEditorRuntime.Changed += OnRuntimeChange;

            _rootDirectory.text = PlayerPrefs.GetString("WorkshopObjects:RootDirectory", "");
            // With no saved root, the default is a Models folder inside the parent of the data
            // folder, and the folder is created. Any failure is ignored, leaving whatever text was
            // already set.
            if (_rootDirectory.text == "")
            {
                try
                {
                    _rootDirectory.text = Path.Combine(Path.GetDirectoryName(Application.dataPath), "Models");
                    Directory.CreateDirectory(_rootDirectory.text);
                }
                catch (Exception)
                {
                }
            }

            // Nothing is selected yet, so the publish button, preview and parameters stay hidden
            // until UpdatePreview finds a model.
            _publishButton.interactable = false;
            _previewImage.gameObject.SetActive(false);
            _parametersPanel.SetActive(false);
        }

        protected void OnDisable()
        {
            Client.Game.Runtime.LevelEditorRuntime.Changed -= OnRuntimeChange;

            // CreateWorkshopItemPreview made this texture for this panel, so it is destroyed here
            // instead of outliving the panel.
            if (_previewImage.texture)
            {
                Destroy(_previewImage.texture);
                _previewImage.texture = null;
            }
        }

        private void OnRuntimeChange()
        {
            var runtime = Client.Game.Runtime.LevelEditorRuntime;
            // Mode None leaves the panel and mode button as they are; every other mode hides the
            // panel unless it is WorkshopObjects.
            if (runtime.Mode != LevelEditorRuntime.LevelEditorStateMode.None)
            {
                var m = runtime.Mode == LevelEditorRuntime.LevelEditorStateMode.WorkshopObjects;
                _workshopObjectsPanel.SetActive(m);
                _workshopObjectsMode.interactable = !m;
            }
        }

        public void OnRootDirectoryChange()
        {
            try
            {
                // Index 0 is always an empty entry, so a fresh list shows no model: UpdatePreview
                // joins the root with "", and File.Exists is false for a directory.
                _modelDropdown.options.Clear();
                _modelDropdown.options.Add(new Dropdown.OptionData {text = ""});
                _modelDropdown.value = 0;

                // Lists files recursively, and each match stores its path relative to the root so
                // UpdatePreview can rebuild the full path. For example, root "C:/M" and file
                // "C:/M/a/tree.fbx" give the entry "/a/tree.fbx".
                var files = Directory.GetFiles(_rootDirectory.text, "*", SearchOption.AllDirectories);
                foreach (var file in files)
                {
                    // ToLower lets ".FBX" and ".Obj" match too.
                    var extension = Path.GetExtension(file).ToLower();
                    if (extension == ".obj" || extension == ".fbx")
                    {
                        _modelDropdown.options.Add(new Dropdown.OptionData {text = file.Substring(_rootDirectory.text.Length)});
                    }
                }

                // The root is saved only after listing succeeds. A bad directory throws from
                // GetFiles, which skips both the save and the preview refresh, and the exception
                // is swallowed.
                PlayerPrefs.SetString("WorkshopObjects:RootDirectory", _rootDirectory.text);
                PlayerPrefs.Save();

                UpdatePreview();
            }
            catch (Exception)
            {
            }
        }

        public void OnModelDropdownChange()
        {
            // Clears the earlier result, then deactivates and destroys the old model so
            // UpdatePreview builds one for the new selection.
            _publishResultLabel.text = "";
            if (_model)
            {
                _model.SetActive(false);
                Destroy(_model);
                _model = null;
            }

            UpdatePreview();
        }

        /// <summary>
        /// Needs _model to be set, because it reads and edits that model's LevelObject parameters
        /// directly.
        /// </summary>
        public void OnParametersChange()
        {
            var parameters = _model.GetComponent<LevelObject>().Parameters;
            var width = Mathf.RoundToInt(_width.value);
            var height = Mathf.RoundToInt(_height.value);

            // Compared before the new values are written, so only a real size change regenerates
            // the preview.
            var sizeChanged = width != parameters.Width || height != parameters.Height;

            parameters.Width = width;
            parameters.Height = height;
            // When the text does not parse, TryParse writes 0 into DestroyFee.
            int.TryParse(_destroyFee.text, out parameters.DestroyFee);
            // Free rotation holds only for square footprints: width 2 and height 3 turn it off
            // even when the toggle is on.
            parameters.FreeRotation = _freeRotation.isOn && width == height;
            parameters.PlacementTolerance = Mathf.Clamp(_placementTolerance.value, 0, 0.75f);
            parameters.IsPermanent = _isPermanent.isOn;
            parameters.DoNotBlockDeletion = _doNotBlockDeletion.isOn;

            _publishButton.interactable = true;

            // Writes the normalized values back into the controls, so the clamped tolerance and
            // any cleared free rotation show up.
            ShowProperties(parameters);
            if (sizeChanged)
            {
                UpdatePreview();
            }
        }

        /// <summary>
        /// Shows the panel, copies each parameter into its control and label, and shows only the
        /// sub-panels that apply.
        /// </summary>
        private void ShowProperties(LevelObjectParameters p)
        {
            _parametersPanel.SetActive(true);

            _width.SetValueSilently(p.Width);
            _widthValue.text = p.Width.ToString();

            _height.SetValueSilently(p.Height);
            _heightValue.text = p.Height.ToString();

            _placementTolerance.SetValueSilently(p.PlacementTolerance);
            // Shows the fraction as a percent: 0.35 becomes "35%".
            _placementToleranceValue.text = Mathf.RoundToInt(100 * p.PlacementTolerance) + "%";

            _freeRotation.SetValueSilently(p.FreeRotation);

            _destroyFee.SetValueSilently(p.DestroyFee.ToString(CultureInfo.InvariantCulture));

            _isPermanent.SetValueSilently(p.IsPermanent);
            _doNotBlockDeletion.SetValueSilently(p.DoNotBlockDeletion);

            // Free rotation is offered only for square sizes, the destroy fee only for
            // non-permanent objects, and the deletion option only for permanent ones.
            _freeRotationPanel.SetActive(p.Width == p.Height);
            _destroyPanel.SetActive(!p.IsPermanent);
            _donNotBLockDeletionPanel.SetActive(p.IsPermanent);
        }

        private void UpdatePreview()
        {
            // Dropdown entries are relative to the root, so this concatenation gives the full
            // path, which is also the PlayerPrefs key prefix.
            var modelName = _rootDirectory.text + _modelDropdown.options[_modelDropdown.value].text;

            // Everything is reset and the old preview texture destroyed first, so a missing file
            // leaves the panel empty.
            _publishButton.interactable = false;
            _previewImage.gameObject.SetActive(false);
            _parametersPanel.SetActive(false);

            if (_previewImage.texture)
            {
                Destroy(_previewImage.texture);
                _previewImage.texture = null;
            }

            // A model is built only when none is loaded and the path is an existing file. Its
            // parameters come from PlayerPrefs, and empty bounds make the default size 1 by 1.
            if (!_model && File.Exists(modelName))
            {
                // The model importer is outside code: a blank object stands in for the model.
                _model = new GameObject(Path.GetFileName(modelName));
                _model.AddComponent<LevelObject>().Parameters = GetParameters(modelName, new Bounds());
                _modelName = modelName;
            }

            if (_model)
            {
                // Reads the stored id, or "0" when the model was never published, which picks the
                // "Publish" label instead of "Update".
                _publishedId = ulong.Parse(PlayerPrefs.GetString("Workshop:" + modelName + "/ID", "0"));

                _previewImage.texture = LevelEditorPreviewGenerator.CreateWorkshopItemPreview(_model);
                _publishButton.interactable = true;
                _previewImage.gameObject.SetActive(true);

                ShowProperties(_model.GetComponent<LevelObject>().Parameters);
                _publishButtonLabel.text = _publishedId == 0 ? "Publish" : "Update";
            }
        }

        private void OnTextureLoad(string sourcePath, Material material, string propertyName, Texture2D texture)
        {
            _usedTextures.Add(sourcePath);
        }

        private LevelObjectParameters GetParameters(string modelName, Bounds b)
        {
            // Each value is read under the model's full path plus a short suffix. Missing keys
            // fall back to a fee of 1000, a size rounded from the bounds and at least 1, and off
            // or 0 for the rest.
            var p = new LevelObjectParameters
            {
                DestroyFee = PlayerPrefs.GetInt("Workshop:" + modelName + "/DF", 1000),
                Width = PlayerPrefs.GetInt("Workshop:" + modelName + "/W", Mathf.Max(1, Mathf.RoundToInt(b.size.x))),
                Height = PlayerPrefs.GetInt("Workshop:" + modelName + "/H", Mathf.Max(1, Mathf.RoundToInt(b.size.z))),
                FreeRotation = PlayerPrefs.GetInt("Workshop:" + modelName + "/FR", 0) != 0,
                PlacementTolerance = PlayerPrefs.GetFloat("Workshop:" + modelName + "/PT", 0),
                IsPermanent = PlayerPrefs.GetInt("Workshop:" + modelName + "/IP", 0) != 0,
                DoNotBlockDeletion = PlayerPrefs.GetInt("Workshop:" + modelName + "/DNBD", 0) != 0,
                Type = LevelObjectType.Other
            };

            // A stored free rotation is dropped when the saved size is not square.
            p.FreeRotation &= p.Width == p.Height;

            return p;
        }

        /// <summary>
        /// Writes the same keys GetParameters reads, so the next load of this path restores these
        /// values.
        /// </summary>
        private void SaveParameters(string modelName, LevelObjectParameters lop)
        {
            PlayerPrefs.SetInt("Workshop:" + modelName + "/DF", lop.DestroyFee);
            PlayerPrefs.SetInt("Workshop:" + modelName + "/W", lop.Width);
            PlayerPrefs.SetInt("Workshop:" + modelName + "/H", lop.Height);
            PlayerPrefs.SetInt("Workshop:" + modelName + "/FR", lop.FreeRotation ? 1 : 0);
            PlayerPrefs.SetFloat("Workshop:" + modelName + "/PT", lop.PlacementTolerance);
            PlayerPrefs.SetInt("Workshop:" + modelName + "/IP", lop.IsPermanent ? 1 : 0);
            PlayerPrefs.SetInt("Workshop:" + modelName + "/DNBD", lop.DoNotBlockDeletion ? 1 : 0);
            PlayerPrefs.Save();
        }

        public void OnPublishButtonClick()
        {
            // StartCoroutine runs Publish up to its first yield, so the upload request is sent
            // before the parameters are saved.
            StartCoroutine(Publish());
            SaveParameters(_modelName, _model.GetComponent<LevelObject>().Parameters);
        }

        public void OnReloadModelsClick()
        {
            OnRootDirectoryChange();
        }

        private IEnumerator Publish()
        {
            // When the workshop is unavailable nothing happens, and _published keeps its old
            // value.
            if (Vendors.Workshop.Available)
            {
                _published = false;
                _publishButton.interactable = false;
                _publishButtonLabel.text = "Publishing...";

                // Saves the preview texture as a PNG in the temporary cache folder.
                var screenshot = ((Texture2D)_previewImage.mainTexture).EncodeToPNG();
                File.WriteAllBytes(Application.temporaryCachePath + "/screenshot.png", screenshot);

                // The upload folder is the model's own directory. The files array lists the model
                // file name, the extra entries, and the generated ".data" file.
                var contentFolder = Path.GetDirectoryName(_modelName);
                _usedTextures.Insert(0, Path.GetFileName(_modelName));
                _usedTextures.Add(_usedTextures[0] + ".data");
                var files = _usedTextures.ToArray();
                _usedTextures.RemoveAt(0);
                _usedTextures.RemoveAt(_usedTextures.Count - 1);

                var p = _model.GetComponent<LevelObject>().Parameters;
                // Writes the parameter text next to the model, so the ".data" entry in files
                // exists before the upload.
                File.WriteAllText(_modelName + ".data", p.ToString());

                const string Decoration = "Decoration";
                var description = string.Format("Type: {0}\nWidth: {1}\nHeight: {2}\nPlacement Tolerance: {3}%\nFree Rotation: {4}\nDestroy Fee: {5}\nIs Permanent: {6}\nDoes Not Block Deletion: {7}\n",
                    Decoration, p.Width, p.Height, Mathf.RoundToInt(p.PlacementTolerance * 100), p.FreeRotation, p.DestroyFee, p.IsPermanent, p.DoNotBlockDeletion);
                Vendors.Workshop.UpdateItem(_publishedId, contentFolder, files, _modelName, description, new[] {"levelobject"}, OnPublished, true);

                // Waits one frame at a time until OnPublished reports back.
                while (!_published)
                {
                    yield return null;
                }

                // A nonzero id is saved for this path and the model is reloaded. The reload clears
                // the result label, so "Published" is set afterwards.
                if (_publishedId != 0)
                {
                    PlayerPrefs.SetString("Workshop:" + _modelName + "/ID", _publishedId.ToString());
                    PlayerPrefs.Save();

                    OnModelDropdownChange();
                    _publishResultLabel.text = "Published";
                }
            }
        }

        /// <summary>
        /// Callback for UpdateItem: ends the wait in Publish and records the returned id; an error
        /// message is shown and logged.
        /// </summary>
        private void OnPublished(ulong id, string err, bool notFound)
        {
            _published = true;
            _publishedId = id;

            if (err != null)
            {
                _publishResultLabel.text = err;
                Debug.LogError(err);
            }
        }
    }
}
