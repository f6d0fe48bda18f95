/*
 * Adapts the shared rails controller for the level editor. It paints with the editor's rails
 * painter, is active only in Rails mode while editing when no gizmo is being dragged and no bridge
 * or tunnel is being built, and deletes while Shift is held. Bridge and tunnel building are
 * toggled from the UI, one excluding the other. While either is on, runtime and cursor changes
 * re-plan it at the accurate cursor cell, and releasing the pointer accepts the plan and ends that
 * mode. UpdateAvailableCells clears every highlight before the base recomputes them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities;
using Client;
using Client.Runtime;
using Client.Runtime.Utils;
using Hull.Types;
using Shared.Model;
using Shared.Model.Utils;

namespace UI.Controllers.LevelEditor
{
    public class RailsEditorController : AbstractRailsController
    {
        protected override RailsPainter RailsPainter { get { return RailsPainter.GetPainter(true); } }
        /// <summary>
        /// Building a bridge or tunnel makes the controller inactive, leaving that input to the
        /// bridge and tunnel handling in this class.
        /// </summary>
        protected override bool IsActive { get { var er = Game.Runtime.LevelEditorRuntime; return !er.DraggingGizmo && !er.BuildingBridge && !er.BuildingTunnel && er.Mode == Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Rails && LevelLoader.IsEditing; } }
        protected override bool ShouldDelete { get { return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift); } }

        public void OnBuildBridgeToggle(Toggle toggle)
        {
            // Starting a bridge switches tunnel building off first; clicking again while building
            // cancels the planned bridge.
            if (Game.Runtime.LevelEditorRuntime.BuildingTunnel)
                Game.Runtime.LevelEditorRuntime.BuildingTunnel = false;

            if (Game.Runtime.LevelEditorRuntime.BuildingBridge)
            {
                RailsPainter.BridgePainter.CancelBridge();
                Game.Runtime.LevelEditorRuntime.BuildingBridge = false;
                Game.Runtime.LevelEditorRuntime.NotifyChanged();
            }
            else
            {
                Game.Runtime.LevelEditorRuntime.BuildingBridge = true;
                Game.Runtime.LevelEditorRuntime.NotifyChanged();
            }
        }

        public void OnBuildTunnelToggle(Toggle toggle)
        {
            if (Game.Runtime.LevelEditorRuntime.BuildingBridge)
                Game.Runtime.LevelEditorRuntime.BuildingBridge = false;

            if (Game.Runtime.LevelEditorRuntime.BuildingTunnel)
            {
                RailsPainter.TunnelPainter.CancelBridge();
                Game.Runtime.LevelEditorRuntime.BuildingTunnel = false;
                Game.Runtime.LevelEditorRuntime.NotifyChanged();
            }
            else
            {
                Game.Runtime.LevelEditorRuntime.BuildingTunnel = true;
                Game.Runtime.LevelEditorRuntime.NotifyChanged();
            }
        }

        /// <summary>
        /// Handles change events from both the editor runtime and the cursor runtime, but plans
        /// only in Rails mode while a bridge or tunnel is being built.
        /// </summary>
        private void OnRuntimeChange()
        {
            var runtime = Game.Runtime.LevelEditorRuntime;
            bool bridge = runtime.BuildingBridge;
            if (runtime.Mode == Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Rails)
            {
                if (bridge || runtime.BuildingTunnel)
                {
                    if (LevelLoader.IsEditing)
                    {
                        var cursor = Game.Runtime.CursorRuntime;
                        // Re-plans only when the accurate cursor cell changed and is known. The
                        // prefab is looked up from the model's bridge or tunnel id, with the
                        // second argument true for tunnels.
                        if (cursor.AccurateCursorCellChanged && cursor.AccurateCursorCell != null)
                        {
                            (bridge ? RailsPainter.BridgePainter : RailsPainter.TunnelPainter).PlanBridge(
                                Game.Model,
                                PrefabsHolder.Prefabs.FindBridgeObject(bridge ? Game.Model.GeneralModel.BridgeId.V : Game.Model.GeneralModel.TunnelId.V, !bridge),
                                cursor.AccurateCursorCell.Value);
                        } 
                    }
                }
            }
        }

        private void OnEnable()
        {
            // Subscribed only while enabled; OnDisable removes both handlers, so a disabled
            // controller stops planning.
            Game.Runtime.LevelEditorRuntime.Changed += OnRuntimeChange;
            Game.Runtime.CursorRuntime.Changed += OnRuntimeChange;
        }

        private void OnDisable()
        {
            Game.Runtime.LevelEditorRuntime.Changed -= OnRuntimeChange;
            Game.Runtime.CursorRuntime.Changed -= OnRuntimeChange;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);

            // Runs after the base pointer handling; each building mode is accepted and ended on
            // its own.
            if (Game.Runtime.LevelEditorRuntime.BuildingBridge)
            {
                RailsPainter.BridgePainter.AcceptBridge();
                Game.Runtime.LevelEditorRuntime.BuildingBridge = false;
                Game.Runtime.LevelEditorRuntime.NotifyChanged();
            }
            if (Game.Runtime.LevelEditorRuntime.BuildingTunnel)
            {
                RailsPainter.TunnelPainter.AcceptBridge();
                Game.Runtime.LevelEditorRuntime.BuildingTunnel = false;
                Game.Runtime.LevelEditorRuntime.NotifyChanged();
            }
        }

        public override void UpdateAvailableCells()
        {
            var runtime = Game.Runtime.RailsRuntime;

            TerrainModel map = Game.Model.TerrainModel;
            int height = map.Height.V;
            int width = map.Width.V;
            // Every cell is reset to None first, so highlights from an earlier pass don't remain
            // where the base sets nothing.
            for (int z = 0; z < height; z++)
                for (int x = 0; x < width; x++)
                    runtime.CellHilights[map.GetCellIndex(x, z)] = RailsRuntime.CellHilight.None;

            base.UpdateAvailableCells();
        }
    }
}
