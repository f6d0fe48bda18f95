/*
 * Scale handle: it finds a center on the y=0 plane under the handle, and takes the cursor's
 * distance from that center at drag start as the base radius. Each drag step multiplies the stored
 * scale by the current distance divided by that radius. The handle takes that scale as feedback
 * and goes back to one on release.
 */
using Client;
using UnityEngine;

namespace LevelEditor
{
    [AddComponentMenu("")]
    public class ScaleGizmoAxis : GizmoAxis
    {
        private Plane _plane = new Plane(Vector3.up, 0f);
        
        private float _initialRadius;
        private Vector3 _center;

        protected override void BeginDrag()
        {
            base.BeginDrag();
            
            float enter;

            var p = Client.Game.Camera.WorldToScreenPoint(transform.position);

            var ray = Game.Camera.ScreenPointToRay(p);

            if (_plane.Raycast(ray, out enter))
            {
                 _center = ray.GetPoint(enter);
            }
            
            ray = Game.Camera.ScreenPointToRay(Input.mousePosition);

            if (_plane.Raycast(ray, out enter))
            {
                var o = ray.GetPoint(enter);

                // Base radius for the ratio in Dragging. If this ray misses the plane, the earlier
                // radius is kept.
                _initialRadius = (o - _center).magnitude;
            }
        }

        protected override void Dragging()
        {
            base.Dragging();

            float enter;
            
            var scale = GizmoObject.StoredScale;

            var ray = Client.Game.Camera.ScreenPointToRay(Input.mousePosition);

            if (_plane.Raycast(ray, out enter))
            {
                var d = (ray.GetPoint(enter) - _center).magnitude;
                
                // The same factor is used on all axes. For example, radius 2, current distance 3
                // and stored (1,2,1) give (1.5,3,1.5).
                scale *= d / _initialRadius;
            }

            // If the ray misses the plane, the stored scale is sent unchanged.
            GizmoObject.Scale(scale);
            
            transform.localScale = scale;
        }

        protected override void EndDrag()
        {
            base.EndDrag();
            
            transform.localScale = Vector3.one;
        }
    }
}
