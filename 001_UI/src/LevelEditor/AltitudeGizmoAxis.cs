/*
 * Handle that moves the selection vertically: it casts the mouse onto a vertical plane through the
 * handle that faces the camera, and reports only the height change since the drag began.
 */
using Client;
using UnityEngine;

namespace LevelEditor
{
    [AddComponentMenu("")]
    public class AltitudeGizmoAxis : GizmoAxis
    {
        private Vector3 _initialPosition;

        private Plane _plane;

        protected override void BeginDrag()
        {
            base.BeginDrag();
            
            var ray = Game.Camera.ScreenPointToRay(Input.mousePosition);

            // The reversed view direction with its Y removed gives a horizontal normal, so the
            // plane stands upright facing the camera; e.g. a ray along (0,-0.7,0.7) gives normal
            // (0,0,-1).
            var p = -ray.direction;
            p.y = 0; p = p.normalized;

            _plane = new Plane(p, transform.position);

            float enter; _plane.Raycast(ray, out enter);

            // Storing the first hit lets Dragging measure the offset from where the cursor touched
            // the plane, not from the handle's origin.
            _initialPosition = ray.GetPoint(enter);
        }

        protected override void Dragging()
        {
            base.Dragging();

            var ray = Game.Camera.ScreenPointToRay(Input.mousePosition);

            float enter; 
            _plane.Raycast(ray, out enter);
            
            var offset = ray.GetPoint(enter) - _initialPosition;

            // Only the height change is kept. For example, a hit moving from (2,1,5) to (2.3,4,5)
            // gives an offset of (0,3,0).
            offset.x = offset.z = 0;
            
            // The offset is added to the position stored at drag start, so repeated calls do not
            // add up. The true flag marks the move as an altitude change.
            GizmoObject.Translate(GizmoObject.StoredPosition + offset, true);
        }
    }
}
