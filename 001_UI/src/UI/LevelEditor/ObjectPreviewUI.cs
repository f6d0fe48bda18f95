/*
 * A clickable thumbnail in the level editor object palette: it shows an image and label, marks
 * selection with a child object, and on a left press picks or drops the level object whose prefab
 * id is in Id.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.LevelEditor
{
    [DisallowMultipleComponent]
    public class ObjectPreviewUI : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField] private RawImage _image;
        [SerializeField] private Text _label;
        [SerializeField] private GameObject _selection;

        [System.NonSerialized]
        public string Id;

        private void OnEnable()
        {
            // The preview starts unselected each time it is enabled.
            Selected = false;
        }

        /// <summary>
        /// Selection is the active state of _selection, and the setter toggles it only when the
        /// value changes.
        /// </summary>
        public bool Selected
        {
            get { return _selection.activeSelf; }
            set
            {
                if (_selection.activeSelf != value)
                {
                    _selection.SetActive(value);
                }
            }
        }

        public Texture Image
        {
            get { return _image.texture; }
            set { _image.texture = value; }
        }

        public string Label
        {
            get { return _label.text; }
            set { _label.text = value; }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                World.LevelObject lo = null;
                // An unselected preview looks up its prefab. For a workshop object, its parameters
                // are registered in the game configuration under its prefab id before placing.
                if (!Selected)
                {
                    lo = Client.PrefabsHolder.Prefabs.FindLevelObject(Id);
                    var wlo = lo.GetComponent<World.WorkshopLevelObject>();
                    if (wlo)
                    {
                        Client.Game.Controller.Configuration.LevelObjectParameters[wlo.PrefabId] = wlo.Parameters;
                    }
                }

                // If the preview was already selected, lo stays null, so a second press clears the
                // object being placed. The selected object is cleared either way and listeners are
                // notified.
                Client.Game.Runtime.LevelEditorRuntime.PlacingLevelObject = lo;

                Client.Game.Runtime.LevelEditorRuntime.SelectedLevelObject = null;
                Client.Game.Runtime.LevelEditorRuntime.NotifyChanged();
            }
        }
    }
}
