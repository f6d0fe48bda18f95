/*
 * Lazily created singleton that owns four gizmo handles, follows the selected object's position,
 * and turns handle drags into TransfornmChanged events. A handle calls StoreTransform when a drag
 * begins. Translate, Rotate and Scale then each report a full position, yaw and scale set, taking
 * the parts they don't change from that stored copy. The gizmo does not move the selection in this
 * code. Subscribers apply the change, and Update makes the gizmo follow.
 */
using Client;
using Hull.Unity.Pooling;
using UnityEngine;

namespace LevelEditor
{
    [AddComponentMenu("")]
    [DisallowMultipleComponent]
    public class GizmoObject : MonoBehaviour
    {
        [SerializeField] private GizmoAxis _translateGizmo;
        [SerializeField] private GizmoAxis _rotateGizmo;
        [SerializeField] private GizmoAxis _scaleGizmo;
        [SerializeField] private GizmoAxis _altitudeGizmo;

        private static GizmoObject _instance;

        public static GizmoObject Instance
        {
            get
            {
                // The check uses Unity's bool conversion, so a destroyed instance is also rebuilt.
                // Once the application is quitting, no new pooled gizmo is created.
                if (!_applicationIsQuiting && !_instance)
                {
                    _instance = Pool.Instantiate<GizmoObject>(PrefabsHolder.Prefabs.LevelEditor.Gizmo);

                    // Each handle gets its back reference here, before its Update can use
                    // GizmoObject.
                    _instance._translateGizmo.GizmoObject = _instance;
                    _instance._rotateGizmo.GizmoObject = _instance;
                    _instance._scaleGizmo.GizmoObject = _instance;
                    _instance._altitudeGizmo.GizmoObject = _instance;
                }
                
                return _instance;
            }
        }
        
        /// <summary>
        /// Lets callers check for an instance without creating one through Instance.
        /// </summary>
        public static bool IsAlive => _instance;

        public delegate void TransformChangedDelegate(Vector3 position, float rotation, Vector3 scale, bool altitude = false);
        /// <summary>
        /// Carries position, yaw in degrees, local scale, and whether the move is an altitude
        /// change. It is raised only when it has subscribers.
        /// </summary>
        public event TransformChangedDelegate TransfornmChanged;
        
        private GameObject _selection;
        
        private Vector3 _storedPosition;
        private float _storedRotation;
        private Vector3 _storedScale;
        
        private static bool _applicationIsQuiting;

        public GizmoAxis CurrentAxis;

        private void OnApplicationQuit()
        {
            _applicationIsQuiting = true;
        }

        private void Update()
        {
            if (Selection)
            {
                // Only position is followed, so the rotate and scale handles can rotate or resize
                // themselves as drag feedback.
                transform.position = Selection.transform.position;
            }
        }
        
        
        private bool IsVisible
        {
            set
            {
                _translateGizmo.gameObject.SetActive(value);
                _rotateGizmo.gameObject.SetActive(value);
                _scaleGizmo.gameObject.SetActive(value);
                _altitudeGizmo.gameObject.SetActive(value);
            }
        }
        
        public GameObject Selection
        {
            get
            {
                return _selection;
            }
            set
            {
                _selection = value;
                
                // Uses the GameObject's bool conversion: null hides all four handles, and a live
                // object shows them.
                IsVisible = value;
            }
        }

        public void StoreTransform()
        {
            // Needs a selection to be set, because it reads _selection.transform directly.
            _storedPosition = _selection.transform.position;
            // Only yaw is kept, so rotation is treated as a single angle about Y.
            _storedRotation = _selection.transform.eulerAngles.y;
            _storedScale = _selection.transform.localScale;
        }
        
        public Vector3 StoredPosition => _storedPosition;
        public float StoredRotation => _storedRotation;
        public Vector3 StoredScale => _storedScale;
        
        public void Translate(Vector3 position, bool altitude)
        {
            // The new position is paired with the stored yaw and scale, so a move never changes
            // rotation or scale.
            if (TransfornmChanged != null) TransfornmChanged(position, _storedRotation, _storedScale, altitude);
        }

        public void Rotate(float rotation)
        {
            // Keeps the stored position and scale, changing only the yaw.
            if (TransfornmChanged != null) TransfornmChanged(_storedPosition, rotation, _storedScale);
        }
        
        public void Scale(Vector3 scale)
        {
            // Keeps the stored position and yaw, changing only the scale.
            if (TransfornmChanged != null) TransfornmChanged(_storedPosition, _storedRotation, scale);
        }
    }
}
