/*
 * Turns edits made with the level-editor gizmo into change actions for the selected level object,
 * and tracks whether a gizmo drag is in progress. The handler is attached to the gizmo's transform
 * event on enable and detached on disable. Each change marks the drag as active, snaps the
 * position through GetBestPosition, clamps the scale and sends a ChangeLevelObjectAction. The
 * pointer-up that ends a drag clears the flag again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Controllers.LevelEditor
{
  public class GizmoController : MonoBehaviour, IPointerUpHandler
  {

    private void OnEnable()
    {
      global::LevelEditor.GizmoObject.Instance.TransfornmChanged += GizmoTransformChanged;
    }

    void OnDisable()
    {
      // Checking IsAlive first keeps Instance from being reached once the gizmo is no longer
      // alive, for example during teardown.
      if (global::LevelEditor.GizmoObject.IsAlive)
      {
        global::LevelEditor.GizmoObject.Instance.TransfornmChanged -= GizmoTransformChanged;
      }
    }

    private void GizmoTransformChanged(Vector3 position, float rotation, Vector3 scale, bool altitude)
    {
      var runtime = Client.Game.Runtime.LevelEditorRuntime;
      runtime.DraggingGizmo = true;
      runtime.NotifyChanged();

      var model = Client.Game.Model;
      var terrainModel = model.TerrainModel;
      var pos = model.LevelObjectsModel.Objects[runtime.SelectedLevelObject.RuntimeId].Offset.V;
      float y = pos.y;
      
      Hull.Types.Vector2I cell;
      Vector3 actualPosition;
      Shared.Model.Utils.LevelObjectModelUtils.GetBestPosition(terrainModel, runtime.SelectedLevelObject.Parameters, position, rotation, false, out cell, out actualPosition);
      // Without an altitude change, the object keeps its stored height, and only the snapped
      // horizontal position is applied.
      if (!altitude)
      {
        actualPosition.y = y;
      }

      // With PlacementTolerance 0.2 the largest scale is 1/0.8 = 1.25; with Width 2 and Height 3
      // the smallest is 1/(2+1) ≈ 0.33. Only scale.x is clamped and sent.
      float maxScale = 1 / (1 - runtime.SelectedLevelObject.Parameters.PlacementTolerance);
      float minScale = 1f / (Mathf.Min(runtime.SelectedLevelObject.Parameters.Width, runtime.SelectedLevelObject.Parameters.Height) + 1);

      Client.Game.ActionSender.SendAction(new Shared.Actions.LevelEditor.ChangeLevelObjectAction
        {
          RuntimeId = runtime.SelectedLevelObject.RuntimeId,
          Cell = cell,
          Offset = actualPosition,
          Rotation = rotation,
          Scale = Mathf.Clamp(scale.x, minScale, maxScale)
        });
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      var runtime = Client.Game.Runtime.LevelEditorRuntime;
      // The event is consumed only when a drag was flagged, so plain clicks still reach other
      // handlers.
      if (runtime.DraggingGizmo)
      {
        eventData.Use();
        runtime.DraggingGizmo = false;
        runtime.NotifyChanged();
      }
    }

  }
}
