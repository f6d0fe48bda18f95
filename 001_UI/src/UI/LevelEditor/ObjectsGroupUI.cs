/*
 * A collapsible group in the level editor palette that lists previews for LevelObjects. Opening it
 * with OnClick starts FillPreviews. When AuthorId is set, FillPreviews first loads the workshop
 * objects, then waits for preview generation and adds one ObjectPreviewUI under _content for each
 * non-internal object. The pending indicator blocks clicks while filling, and disabling the group
 * stops the fill and clears the previews.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Hull.Unity.Pooling;
using Hull.Unity.Extensions;
using Utilities.LevelEditor;
using Pellaren.Workshop;
using World;
using Object = UnityEngine.Object;

namespace UI.LevelEditor
{
    [DisallowMultipleComponent]
    public class ObjectsGroupUI : MonoBehaviour
    {
        [SerializeField] private Text _label;
        [SerializeField] private GameObject _pendingIndicator;
        [SerializeField] private GameObject _content;

        [System.NonSerialized]
        public IEnumerable<LevelObject> LevelObjects;

        /// <summary>
        /// Handle of the running FillPreviews, kept so OnDisable can stop it.
        /// </summary>
        private Coroutine _authorPending;
        private IWorkshopAuthor _authorId;

        /// <summary>
        /// Marks each preview whose Id equals the value as selected and every other preview as not
        /// selected.
        /// </summary>
        public string SelectedLevelObjectPrototypeId
        {
            set
            {
                foreach (Transform child in _content.transform)
                {
                    var preview = child.GetComponent<ObjectPreviewUI>();
                    if (preview)
                    {
                        preview.Selected = preview.Id == value;
                    }
                }
            }
        }

        public IWorkshopAuthor AuthorId
        {
            get { return _authorId; }
            // Shows "?" until the name lookup calls back with the author's name.
            set
            {
                _authorId = value;
                if (_authorId != null)
                {
                    this.Label = "?";
                    _authorId.GetName(n => { this.Label = n; });
                }
            }
        }

        public string Label
        {
            get { return _label.text; }
            set { _label.text = value; }
        }

        /// <summary>
        /// The indicator's active state doubles as the busy flag.
        /// </summary>
        private bool IsPending
        {
            get { return _pendingIndicator.activeSelf; }
            set { _pendingIndicator.SetActive(value); }
        }

        /// <summary>
        /// Ignored while filling. Otherwise it toggles the content, clears the old previews, and
        /// refills only when the group has just opened.
        /// </summary>
        public void OnClick()
        {
            if (!IsPending)
            {
                _content.SetActive(!_content.activeSelf);

                RemoveChildren();

                if (_content.activeSelf)
                {
                    _authorPending = StartCoroutine(FillPreviews());
                }
            }
        }

        private void RemoveChildren()
        {
            // Walks from the last child down and stops before index 0, so the first child of
            // _content is kept.
            for (int i = _content.transform.childCount - 1; i > 0; --i)
            {
                _content.transform.GetChild(i).Destroy();
            }
        }

        private void OnDisable()
        {
            // Stops a fill in progress so it cannot add previews to a hidden group.
            if (_authorPending != null)
            {
                StopCoroutine(_authorPending);
                _authorPending = null;
            }

            IsPending = false;
            RemoveChildren();
        }

        private IEnumerator FillPreviews()
        {
            IsPending = true;

            // For author groups, each frame calls Load on every unloaded object that is not
            // already pending, until a pass finds them all loaded.
            if (AuthorId != null)
            {
                while (true)
                {
                    var loaded = true;

                    foreach (WorkshopLevelObject lo in LevelObjects)
                    {
                        if (!lo.Loaded)
                        {
                            loaded = false;

                            if (!lo.Pending)
                            {
                                lo.Load();
                            }
                        }
                    }

                    if (loaded)
                    {
                        break;
                    }

                    yield return null;
                }
            }

            // Waits for the generator coroutine; afterwards Previews is read by PrefabId.
            yield return LevelEditorPreviewGenerator.GeneratePreviews(LevelObjects);

            foreach (var lo in LevelObjects)
            {
                var localLo = lo;
                // Internal objects get no preview.
                if (!localLo.Parameters.Internal)
                {
                    var preview = Client.PrefabsHolder.Prefabs.LevelEditor.ObjectPreviewUI.Instantiate();
                    preview.Image = LevelEditorPreviewGenerator.Previews[lo.PrefabId];
                    preview.Id = lo.PrefabId;
                    // Underscores become spaces, so "Stone_Wall" is labelled "Stone Wall".
                    preview.Label = localLo.gameObject.name.Replace('_', ' ');
                    preview.transform.SetParent(_content.transform, false);
                }
            }

            IsPending = false;
        }
    }
}
