/*
 * Each frame while the editor is expanded and the cursor point has moved, rebuilds
 * LevelEditorRuntime.SelectedVertices for the current mode. It calls NotifyChanged only if the
 * selection was touched. Objects mode selects the footprint of the object being placed, and Rails
 * mode selects the single cell under the cursor. Every other mode except Settings selects a square
 * or circular brush area around the cursor, while Settings leaves the selection alone.
 */
using Client;
using UnityEngine;

using Hull.Types;
using Shared.Model.Utils;

using Client.Runtime.Utils;

namespace UI.Controllers.LevelEditor
{
    public class LevelEditorCursorController : MonoBehaviour
    {
        /// <summary>
        /// Indexed directly by BrushSize, so brush sizes must stay within 0..8.
        /// </summary>
        private static readonly float[] CircleBrushRadiuses = new float[]{
            1,
            2,
            3.75f,
            20,
            40,
            60,
            150,
            250,
            380
        };

        private void Update()
        {
            var editorRuntime = Game.Runtime.LevelEditorRuntime;
            var cursorRuntime = Game.Runtime.CursorRuntime;

            if (editorRuntime.Mode != Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.None)
            {
                if (!System.Nullable.Equals(cursorRuntime.PrevCursorPoint, cursorRuntime.CursorPoint) && cursorRuntime.CursorPoint != null)
                {
                    bool changed = false;
                    if (editorRuntime.Mode == Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Objects)
                    {
                        if (editorRuntime.PlacingLevelObject)
                        {
                            Vector2I pos;
                            Vector3 offset;
                            // The footprint starts at the best grid position found for the object
                            // and spans its Width by Height. For example, pos (10,4) with width 3
                            // and height 2 selects x 10..12 and y 4..5, six vertices.
                            LevelObjectModelUtils.GetBestPosition(Game.Model.TerrainModel, editorRuntime.PlacingLevelObject.Parameters, cursorRuntime.CursorPoint.Value, 0, true, out pos, out offset);
                            int originX = pos.X;
                            int originZ = pos.Y;
                            int maxX = originX + editorRuntime.PlacingLevelObject.Parameters.Width;
                            int maxY = originZ + editorRuntime.PlacingLevelObject.Parameters.Height;

                            editorRuntime.SelectedVertices.Clear();
                            for (int y = originZ; y < maxY; y++)
                                for (int x = originX; x < maxX; x++)
                                    editorRuntime.SelectedVertices.Add(new Vector2I(x, y));

                            changed = true;
                        }
                        else if (editorRuntime.SelectedVertices.Count > 0)
                        {
                            // With nothing being placed, a leftover selection is cleared once;
                            // later moves find it empty and send no notification.
                            changed = true;
                            editorRuntime.SelectedVertices.Clear();
                        }
                    }
                    else if (editorRuntime.Mode == Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Rails)
                    {
                        // The selection is rewritten only when it is not already exactly the
                        // cursor cell, which avoids redundant notifications.
                        if (editorRuntime.SelectedVertices.Count != 1 || editorRuntime.SelectedVertices[0] != cursorRuntime.CursorCell.Value)
                        {
                            changed = true;
                            editorRuntime.SelectedVertices.Clear();
                            editorRuntime.SelectedVertices.Add(cursorRuntime.CursorCell.Value);
                        }
                    }
                    else if (editorRuntime.Mode != Client.Runtime.LevelEditorRuntime.LevelEditorStateMode.Settings && cursorRuntime.CursorCellChanged)
                    {
                        // The brush selection is rebuilt only when the cursor enters a new cell,
                        // not on every move inside a cell.
                        changed = true;
                        bool hmCentered = LevelEditorRuntimeUtils.AreMarkersCentered(editorRuntime);

                        Vector3 offset = Vector3.one * 0.5f;
                        Vector3 cursorPoint = cursorRuntime.CursorPoint.Value;

                        int size = editorRuntime.BrushSize;

                        // The bounds span the brush size around the cursor, and the 0.001 on the
                        // maxima keeps the top loop step from being lost to float rounding. For
                        // example, x 5.2 with size 2 gives minX 4.2 and maxX 6.201, so x steps
                        // through 4.2, 5.2 and 6.2, which round to 4, 5 and 6.
                        float minX = cursorPoint.x - size * 0.5f;
                        float maxX = cursorPoint.x + size * 0.5f + 0.001f;
                        float minY = cursorPoint.z - size * 0.5f;
                        float maxY = cursorPoint.z + size * 0.5f + 0.001f;

                        // With centered markers the whole window shifts down by half a cell on
                        // both axes.
                        if (hmCentered)
                        {
                            minX -= offset.x;
                            minY -= offset.z;
                            maxX -= offset.x;
                            maxY -= offset.z;
                        }

                        // Midpoint of the window, used as the centre for the circle test.
                        float cX = Mathf.Lerp(minX, maxX, 0.5f);
                        float cY = Mathf.Lerp(minY, maxY, 0.5f);

                        float radius = CircleBrushRadiuses[size];

                        var model = Game.Model.TerrainModel;
                        bool circle = editorRuntime.BrushShape == Client.Runtime.LevelEditorRuntime.LevelEditorStateBrushShape.Circle;

                        editorRuntime.SelectedVertices.Clear();

                        // Steps by whole units from the fractional minimum, and each sample is
                        // rounded to its nearest vertex.
                        for (float y = minY; y <= maxY; ++y)
                        {
                            for (float x = minX; x <= maxX; ++x)
                            {
                                if (circle)
                                {
                                    float dist = (x - cX) * (x - cX) + (y - cY) * (y - cY);
                                    if (dist * dist > radius)
                                        continue;
                                }

                                // Clamped into the map, up to Width/Height inclusive or one less
                                // when centered. Samples past the edge collapse onto border
                                // vertices, and the Contains check keeps each vertex once.
                                Vector2I pos = new Vector2I(Mathf.Clamp(Mathf.RoundToInt(x), 0, model.Width.V - (hmCentered ? 1 : 0)), Mathf.Clamp(Mathf.RoundToInt(y), 0, model.Height.V - (hmCentered ? 1 : 0)));
                                if (!editorRuntime.SelectedVertices.Contains(pos))
                                    editorRuntime.SelectedVertices.Add(pos);
                            }
                        }
                    }

                    if (changed)
                    {
                        editorRuntime.NotifyChanged();
                    }
                }
            }
        }
    }
}
