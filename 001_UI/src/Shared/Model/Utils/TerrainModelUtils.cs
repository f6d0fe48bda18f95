/*
 * Converts between terrain coordinates and array indices. Cells form a Width by Height grid stored
 * row by row, while height levels sit on a Width+1 by Height+1 vertex grid. Cell lookups return -1
 * or a default value when out of range; level and texture lookups clamp instead. GetSurfaceLevels
 * caches each cell's four corner levels in Client.GameCaches and recomputes them while editing.
 */
using UnityEngine;

namespace Shared.Model.Utils
{
    public static class TerrainModelUtils
    {
        public static int GetLevel(this TerrainModel terrainModel, int x, int y)
        {
            // Clamped to Width rather than Width-1 because vertices run one past the last cell;
            // with width 4, x can reach 4.
            x = Mathf.Clamp(x, 0, terrainModel.Width.V);
            y = Mathf.Clamp(y, 0, terrainModel.Height.V);

            return terrainModel.Levels[GetVertexIndex(terrainModel, x, y)];
        }

        public static int GetTextureIndex(TerrainModel terrainModel, int x, int y)
        {
            x = Mathf.Clamp(x, 0, terrainModel.Width.V - 1);
            y = Mathf.Clamp(y, 0, terrainModel.Height.V - 1);
            int result = terrainModel.TextureIndices[x + y*terrainModel.Width.V];
            // A negative stored index reads as texture 0.
            return result >= 0 ? result : 0;
        }

        public static int GetCellIndex(this TerrainModel terrainModel, int x, int y)
        {
            if(x < 0 || y < 0 || x >= terrainModel.Width.V || y >= terrainModel.Height.V)
            {
                // -1 reports an out-of-range cell instead of throwing.
                return -1;
            }

            return x + y*terrainModel.Width.V;
        }

        public static int GetCellIndex(this TerrainModel terrainModel, Hull.Types.Vector2I cell)
        {
            if (cell.X < 0 || cell.Y < 0 || cell.X >= terrainModel.Width.V || cell.Y >= terrainModel.Height.V)
            {
                return -1;
            }

            return cell.X + cell.Y*terrainModel.Width.V;
        }

        public static int GetVertexIndex(TerrainModel terrainModel, int x, int y)
        {
            return x + y*(terrainModel.Width.V + 1);
        }

        public static Hull.Types.Vector4I GetSurfaceLevels(this TerrainModel terrainModel, Hull.Types.Vector2I cell)
        {
            // The key uses the vertex stride Width+1, so it equals the index of the cell's
            // lower-left vertex. Example: width 4 and cell (2,1) give 2+1*5 = 7.
            int key = cell.X + cell.Y * (terrainModel.Width.V + 1);
            // X and Y may equal Width and Height, one past the last cell, and GetLevel then clamps
            // the outer corners.
            if (cell.X < 0 || cell.X > terrainModel.Width.V || cell.Y < 0 || cell.Y > terrainModel.Height.V)
                return new Hull.Types.Vector4I();
            Hull.Types.Vector4I singular = Client.GameCaches.SurfaceLevels[key];
            // int.MinValue in X marks an empty cache slot. While editing, levels are recomputed
            // every time because they can change.
            if (singular.X == int.MinValue || Client.LevelLoader.IsEditing)
            {
                singular = new Hull.Types.Vector4I(GetLevel(terrainModel, cell.X, cell.Y), 
                    GetLevel(terrainModel, cell.X + 1, cell.Y), 
                    GetLevel(terrainModel, cell.X, cell.Y + 1), 
                    GetLevel(terrainModel, cell.X + 1, cell.Y + 1));
                Client.GameCaches.SurfaceLevels[key] = singular;
            }
            return singular;
        }

        public static Hull.Types.Vector4I GetSurfaceLevels(TerrainModel terrainModel, int index)
        {
            int width = terrainModel.Width.V;
            // Converts the index with the cell stride Width, then uses the vertex-keyed overload.
            // Example: width 4 and index 6 give cell (2,1).
            return GetSurfaceLevels(terrainModel, new Hull.Types.Vector2I(index % width, index / width));
        }

        public static Vector3 GetCellCenter(this TerrainModel terrainModel, int x, int y)
        {
            // Height is level times 0.5, so each level step is half a world unit. The level comes
            // from the cell's lower-left vertex.
            return new Vector3(x + 0.5f, GetLevel(terrainModel, x, y)*0.5f, y + 0.5f);
        }

        public static Hull.Types.Vector2I GetCell(this Vector3 position)
        {
            return GetCell(position.x, position.z);
        }

        public static Hull.Types.Vector2I GetCell(float x, float z)
        {
            // Flooring maps negative positions downward, so -0.3 lands in cell -1.
            return new Hull.Types.Vector2I(Mathf.FloorToInt(x), Mathf.FloorToInt(z));
        }

        public static Hull.Types.Vector2I GetCell(this TerrainModel terrainModel, int index)
        {
            return new Hull.Types.Vector2I(index % terrainModel.Width.V, index / terrainModel.Width.V);
        }

        public static bool IsCellValid(TerrainModel terrainModel, Hull.Types.Vector2I cell)
        {
            return cell.X >= 0 && cell.Y >= 0 && cell.X < terrainModel.Width.V && cell.Y < terrainModel.Height.V;
        }
    }
}
