/*
 * Handles the terrain editor panel. Sliders, the toggle, the brush-shape buttons and atlas clicks
 * write brush settings into the shared LevelEditorRuntime and then call NotifyChanged. A left
 * pointer release turns the current vertex selection into a terrain action sent through
 * Game.ActionSender. What the release sends depends on the runtime's mode: a one-step level
 * change, levels set or stepped toward a target, or a texture index. Releases are ignored while a
 * gizmo is being dragged.
 */
using Client;
using Replicator.Interface.Model;
using static Client.Runtime.LevelEditorRuntime;
using Hull.Extensions;
using Hull.Types;
using Shared.Actions.LevelEditor;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using World;
using Random = UnityEngine.Random;

namespace UI.Controllers.LevelEditor
{
  public class TerrainEditorController : MonoBehaviour, IPointerUpHandler
  {
    [SerializeField] Slider _brushSizeSlider;
    [SerializeField] Slider _targetLevelSlider;
    [SerializeField] Button _circleBrush;
    [SerializeField] Button _squareBrush;
    [SerializeField] RawImage _textureAtlas;

    public void OnRandomizeClick()
    {
      Game.ActionSender.SendAction(new RandomizeLevelAction());
    }

    /// <summary>
    /// The slider value is truncated to int. The runtime is updated and notified only when that int
    /// changes, so moving within one integer step sends no notification.
    /// </summary>
    public void OnBrushSizeChane()
    {
      if (Game.Runtime.LevelEditorRuntime.BrushSize != (int)_brushSizeSlider.value)
      {
        Game.Runtime.LevelEditorRuntime.BrushSize = (int)_brushSizeSlider.value;
        Game.Runtime.LevelEditorRuntime.NotifyChanged();
      }
    }

    public void OnTargetLevelChane()
    {
      if (Game.Runtime.LevelEditorRuntime.TargetLevel != (int)_targetLevelSlider.value)
      {
        Game.Runtime.LevelEditorRuntime.TargetLevel = (int)_targetLevelSlider.value;
        Game.Runtime.LevelEditorRuntime.NotifyChanged();
      }
    }

    public void OnKeepAltitudesChange(Toggle toggle)
    {
      if (Game.Runtime.LevelEditorRuntime.KeepAltitudes != toggle.isOn)
      {
        Game.Runtime.LevelEditorRuntime.KeepAltitudes = toggle.isOn;
        Game.Runtime.LevelEditorRuntime.NotifyChanged();
      }
    }

    public void OnAtlasClick(BaseEventData data)
    {
      var rt = _textureAtlas.GetComponent<RectTransform>();
      var localPos = rt.InverseTransformPoint(((PointerEventData)data).pressPosition);

      // Maps the local press point, from zero to the atlas size on each axis, onto a cell of the
      // texture grid, and numbers the cells row by row. Example: in a grid 4 wide and 2 high, a
      // press at 60% of the width and 70% of the height gives x 2, y 1 and index 2 + 1 × 4 = 6.
      int x = Mathf.FloorToInt((localPos.x / rt.sizeDelta.x) * TerrainObject.TexturesCountX);
      int y = Mathf.FloorToInt((localPos.y / rt.sizeDelta.y) * TerrainObject.TexturesCountY);

      int index = x + y * TerrainObject.TexturesCountX;

      Game.Runtime.LevelEditorRuntime.TextureIndex = index;
      Game.Runtime.LevelEditorRuntime.NotifyChanged();
    }

    public void OnBrushShapeChange(Button button)
    {
      LevelEditorStateBrushShape? target = null;

      if (button == _circleBrush)
        target = LevelEditorStateBrushShape.Circle;
      else if (button == _squareBrush)
        target = LevelEditorStateBrushShape.Square;

      // A button that is neither brush leaves the shape unchanged and sends no notification.
      if (target.HasValue)
      {
        Game.Runtime.LevelEditorRuntime.BrushShape = target.Value;
        Game.Runtime.LevelEditorRuntime.NotifyChanged();
      }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      var state = Game.Runtime.LevelEditorRuntime;
      var terrainState = Game.Model.TerrainModel;

      if (state.DraggingGizmo)
        return;

      switch (state.Mode)
      {
        case LevelEditorStateMode.ChangeLevel:
          if (eventData.button == PointerEventData.InputButton.Left)
          {
            // Each selected vertex is raised by one from its current terrain level, or lowered by
            // one while Left Shift is held.
            Game.ActionSender.SendAction(new SetTerrainLevelAction
            {
              Level = state.SelectedVertices.Map(v => new SetTerrainLevelAction.LevelData
              {
                X = v.X,
                Y = v.Y,
                Level = terrainState.GetLevel(v.X, v.Y) + (Input.GetKey(KeyCode.LeftShift) ? -1 : 1)
              }).ToArray()
            });
            // Use marks the event as consumed once the action is sent. Other buttons fall through
            // without sending anything.
            eventData.Use();
          }
          break;

        case LevelEditorStateMode.SetLevel:
          if (eventData.button == PointerEventData.InputButton.Left)
          {
            // Without Left Shift, every selected vertex is set to the target level. With it, each
            // vertex moves one step toward the target, and a vertex already at the target stays
            // there. Example: with target 2, shift moves level 5 to 4 and level 0 to 1.
            var targetLevel = state.TargetLevel;
            Game.ActionSender.SendAction(new SetTerrainLevelAction
            {
              Level = state.SelectedVertices.Map(v =>
              {
                var resultLevel = targetLevel;
                if (Input.GetKey(KeyCode.LeftShift))
                {
                  resultLevel = terrainState.GetLevel(v.X, v.Y);
                  if (resultLevel > targetLevel)
                  {
                    resultLevel--;
                  }
                  else if (resultLevel < targetLevel)
                  {
                    resultLevel++;
                  }
                }

                return new SetTerrainLevelAction.LevelData
                {
                  Level = resultLevel,
                  X = v.X,
                  Y = v.Y
                };
              }).ToArray()
            });
            eventData.Use();
          }
          break; 
        
        case LevelEditorStateMode.Paint:
          if (eventData.button == PointerEventData.InputButton.Left)
          {
            // Every selected vertex gets the same texture index, the one last picked on the atlas.
            Game.ActionSender.SendAction(new SetTerrainTextureAction
            {
              Texture = state.SelectedVertices.Map(v => new SetTerrainTextureAction.TextureData
              {
                X = v.X,
                Y = v.Y,
                TextureIndex = state.TextureIndex
              }).ToArray()
            });
            eventData.Use();
          }
          break;
      }
    }
  }
}
