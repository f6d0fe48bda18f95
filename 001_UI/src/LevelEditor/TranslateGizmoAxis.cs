/*
 * Move handle: it slides the selection across the y=0 plane by the cursor's offset from where the
 * drag began. Holding Shift sets the height to the start height and flags the move as altitude.
 * Holding Ctrl when the drag starts first sends an action that adds a copy of the selected level
 * object at its stored position and yaw, and the drag then goes on moving the current selection.
 */
using Client;
using Shared.Actions;
using UnityEngine;
using World;

namespace LevelEditor
{
    [AddComponentMenu("")]
    public class TranslateGizmoAxis : GizmoAxis
    {
        private Plane _plane = new Plane(Vector3.up, 0f);

        private Vector3 _initialPosition;
        private float _initialAltitude;

        protected override void BeginDrag()
        {
            base.BeginDrag();
            
            var ray = Game.Camera.ScreenPointToRay(Input.mousePosition);

            float enter;
            
            if (_plane.Raycast(ray, out enter))
            {
                var p = ray.GetPoint(enter);

                _initialPosition = p;
                // The handle follows the selection in GizmoObject.Update, so this is the
                // selection's height at the start of the drag.
                _initialAltitude = transform.position.y;
            }
            
            // Copy
            
            if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                LevelObject levelObject = Game.Runtime.LevelEditorRuntime.SelectedLevelObject;

                // The copy takes the prefab, the stored position and yaw, and the metadata and
                // active-object args from LevelObjectsModel. KeepAltitude is set. This needs a
                // selected level object whose RuntimeId is present in Objects.
                Game.ActionSender.SendAction(new AddLevelObjectAction
                {
                    PrefabId = levelObject.PrefabId,
                    Position = GizmoObject.StoredPosition,
                    Rotation = GizmoObject.StoredRotation,
                    KeepAltitude = true,
                    Metadata = Game.Model.LevelObjectsModel.Objects[levelObject.RuntimeId].Metadata.V,
                    ActiveObjectArgs = Game.Model.LevelObjectsModel.Objects[levelObject.RuntimeId].ActiveObjectArgs.V,
                    CopyFromId = levelObject.RuntimeId
                });
            }
        }

        protected override void Dragging()
        {
            base.Dragging();

            var ray = Game.Camera.ScreenPointToRay(Input.mousePosition);

            float enter;
            
            if (_plane.Raycast(ray, out enter))
            {
                var p = ray.GetPoint(enter);

                // Both points lie on y=0, so the offset has no Y part. For example, start (1,0,1)
                // and now (3,0,0) give (2,0,-1).
                var offset = p - _initialPosition;
                
                var isAltitude = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                
                var position = GizmoObject.StoredPosition + offset;

                if (isAltitude)
                {
                    // With Shift held, Y is set to the start height and true is passed to
                    // Translate. If the ray misses the plane, nothing is sent.
                    position.y = _initialAltitude;
                }
               
                GizmoObject.Translate(position, isAltitude);
            }
        }
    }
}
