/*
 * Rotation handle: it places a center where the handle's screen point meets the y=0 plane, and
 * reads the mouse angle around that center. The selection turns by how much that angle has changed
 * since the drag began. The handle spins along as feedback and returns to its rest pose on
 * release.
 */
using Client;
using UnityEngine;

namespace LevelEditor
{
    [AddComponentMenu("")]
    public class RotateGizmoAxis : GizmoAxis
    {
        private Plane _plane = new Plane(Vector3.up, 0f);
        
        private float _initialAngle;
        private Vector3 _center;

        protected override void BeginDrag()
        {
            base.BeginDrag();

            float enter;

            // The ray goes through the handle's screen position, so the center is the ground point
            // that appears under the handle. If the ray misses, _center keeps its earlier value.
            var p = Client.Game.Camera.WorldToScreenPoint(transform.position);

            var ray = Client.Game.Camera.ScreenPointToRay(p);

            if (_plane.Raycast(ray, out enter))
            {
                 _center = ray.GetPoint(enter);
            }
            
            _initialAngle = Angle;
        }

        public float Angle
        {
            get
            {
                float enter;

                var ray = Game.Camera.ScreenPointToRay(Input.mousePosition);

                if (_plane.Raycast(ray, out enter))
                {
                    var p = (ray.GetPoint(enter) - _center).normalized;

                    // Atan2(z, x) measures from +X toward +Z. For example, (0,0,1) gives 90, and
                    // (0,0,-1) gives -90, which becomes 270.
                    var angle = Mathf.Atan2(p.z, p.x) * Mathf.Rad2Deg;

                    if (angle < 0) angle += 360;

                    return angle;
                }

                // When the mouse ray misses the ground plane, the angle counts as 0.
                return 0;
            }
        }

        protected override void Dragging()
        {
            base.Dragging();

            var angle = GizmoObject.StoredRotation;

            // Initial minus current, added to the stored yaw. For example, stored 30, start 90 and
            // current 80 give 40.
            var offset = _initialAngle - Angle;

            angle += offset;

            GizmoObject.Rotate(angle);

            var eulerAngles = transform.eulerAngles;
            
            eulerAngles.y = angle;

            transform.eulerAngles = eulerAngles;
        }

        protected override void EndDrag()
        {
            base.EndDrag();
            
            // Puts the handle back to its rest orientation of -90 about X.
            transform.eulerAngles = new Vector3(-90, 0, 0);
        }
    }
}
