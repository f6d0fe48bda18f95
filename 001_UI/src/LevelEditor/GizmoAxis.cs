/*
 * Base class for one gizmo handle. Each frame it raycasts the mouse against its own collider: a
 * hit swaps in the hover material and claims GizmoObject.CurrentAxis, and a left click on it
 * starts a drag. While the button is held, Dragging runs only on frames when the mouse has moved,
 * and EndDrag runs once the button is up. Subclasses override the three drag hooks and call the
 * base versions, which set the dragging flag and save the selection's transform. GizmoObject must
 * be assigned before the first Update.
 */
using UnityEngine;

namespace LevelEditor
{
    [AddComponentMenu("")]
    public class GizmoAxis : MonoBehaviour
    {
        [SerializeField] private Material _hoverMaterial;
        
        [System.NonSerialized] public GizmoObject GizmoObject;
        
        private Material _normalMaterial;
        private MeshRenderer _meshRenderer;

        private Collider _collider;
        private bool _dragging;
        private Vector3 _prevMousePos;

        private void Awake()
        {
            _collider = GetComponent<Collider>();
            _meshRenderer = GetComponent<MeshRenderer>();

            // The material present at Awake counts as the normal look that Deselect restores.
            _normalMaterial = _meshRenderer.sharedMaterial;
        }
        
        private void Select()
        {
            if (_meshRenderer.sharedMaterial != _hoverMaterial)
            {
                _meshRenderer.sharedMaterial = _hoverMaterial;
            }
        }
        
        private void Deselect()
        {
            // The shared CurrentAxis is cleared only if this handle holds it, so a handle that is
            // not hovered cannot clear another handle's claim.
            if (GizmoObject.CurrentAxis == this) GizmoObject.CurrentAxis = null;
            if (_meshRenderer.sharedMaterial != _normalMaterial)
            {
                _meshRenderer.sharedMaterial = _normalMaterial;
            }
        }

        private void Update()
        {
            var ray = Client.Game.Camera.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;
            
            // Select
            
            if (_collider.Raycast(ray, out hit, float.MaxValue))
            {
                // Un-highlights the previous owner first, so at most one handle shows the hover
                // material.
                GizmoObject.CurrentAxis?.Deselect();
                GizmoObject.CurrentAxis = this;
                
                Select();

                if (Input.GetMouseButtonDown(0))
                {
                    BeginDrag();
                }
            }
            else
            {
                // Runs whenever the cursor is off this handle, even mid-drag. The drag goes on
                // because _dragging does not depend on hover.
                Deselect();
            }
            
            // Drag
            
            if(_dragging && Input.GetMouseButton(0))
            {
                // capture prev mouse position
                if(_prevMousePos != Input.mousePosition)
                {
                    _prevMousePos = Input.mousePosition;
                    
                    Dragging();
                }
            }
            
            // End Drag
            
            else if(_dragging)
            {
                // Reached on the first frame the button is not held while dragging, so release
                // ends the drag immediately.
                EndDrag();
            }
        }
        
        protected virtual void BeginDrag()
        {
            _dragging = true;

            // Subclasses call base.BeginDrag first, so the stored position, yaw and scale are
            // fresh before they compute their offsets.
            GizmoObject.StoreTransform();
        }

        protected virtual void Dragging()
        {
            
        }

        protected virtual void EndDrag()
        {
            _dragging = false;
        }
    }
}
