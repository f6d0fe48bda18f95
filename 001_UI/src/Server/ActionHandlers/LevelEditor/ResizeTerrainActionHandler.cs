/*
 * Rebuilds the terrain and rails data for a square grid of action.Size cells. Each old vertex and
 * cell is copied to its position shifted by the action's offset, and anything that lands outside
 * is dropped. Vertices sit on a (size+1)×(size+1) row-major grid and cells on a size×size one.
 * Rails, arrows and undeletable flags move with their cells. Bridge, tunnel and surface-level
 * lists are reset and then rebuilt by RecalculateBridgesAndTunnels after level objects are
 * shifted. The rails runtime and cell caches are resized last.
 */
using System.Collections;
using System.Collections.Generic;
using Hull.Types;
using Replicator.Interface.Controller;
using Shared.Actions.LevelEditor;
using Shared.Model;
using Shared.Model.Utils;

namespace Server.ActionHandlers.LevelEditor
{
	public class ResizeTerrainActionHandler : IActionHandler<TVController, TVModel, ResizeTerrainAction, TVClient>
	{
		public IEnumerator HandleAction(TVModel model, ResizeTerrainAction action, TVClient client, TVController controller)
		{
			TerrainModel terrain = model.TerrainModel;
			RailsModel rails = model.RailsModel;
			Client.Runtime.RailsRuntime railsRuntime = Client.Game.Runtime.RailsRuntime;

			int newWidth = action.Size;
			int newHeight = action.Size;
			int offsetX = action.OffsetX;
			int offsetY = action.OffsetY;

			// Size 4 gives 25 vertices and 16 cells. The arrays start zeroed, so area added by
			// growing has level 0, texture 0 and no rails.
			int[] levels = new int[(newWidth + 1) * (newHeight + 1)];
			int[] textureIndices = new int[newWidth * newHeight];
			DirectionMask[] railMasks = new DirectionMask[newWidth * newHeight];
			bool[] arrowStates = new bool[newWidth * newHeight];
			DirectionMask[] undeletable = new DirectionMask[newWidth * newHeight];

			// Vertices
			for (int y = 0; y <= terrain.Height.V; y++)
			{
				int targetY = y + offsetY;
				// The vertex bound is inclusive because the vertex grid is one wider than the cell
				// grid. Example: old width 10, new 6, offset -2 keeps old x 2..8 as new x 0..6.
				if (targetY < 0 || targetY > newHeight)
					continue;

				for (int x = 0; x <= terrain.Width.V; x++)
				{
					int targetX = x + offsetX;
					if (targetX < 0 || targetX > newWidth)
						continue;

					levels[targetX + targetY * (newWidth + 1)] = TerrainModelUtils.GetLevel(terrain, x, y);
				}
			}

			// Cells
			for (int y = 0; y < terrain.Height.V; y++)
			{
				int targetY = y + offsetY;
				// Cell bounds are exclusive, unlike the vertex bounds above.
				if (targetY < 0 || targetY >= newHeight)
					continue;

				for (int x = 0; x < terrain.Width.V; x++)
				{
					int targetX = x + offsetX;
					if (targetX < 0 || targetX >= newWidth)
						continue;

					// Old values are read with the old width and height, which stay in place until
					// the assignments below, so all reads must finish first.
					int index = targetX + targetY * newWidth;
					Vector2I cell = new Vector2I(x, y);
					textureIndices[index] = TerrainModelUtils.GetTextureIndex(terrain, x, y);
					railMasks[index] = RailsModelUtils.GetRails(terrain, rails, cell);
					arrowStates[index] = RailsModelUtils.GetArrowState(terrain, rails, cell);
					undeletable[index] = RailsModelUtils.GetUndeletable(terrain, rails, cell);
				}
			}

			// Replaces whole lists only after every old value has been read; changing Width or
			// Height earlier would make the reads above use the new size.
			terrain.Levels.Value = new List<int>(levels);
			terrain.TextureIndices.Value = new List<int>(textureIndices);
			terrain.Width.V = newWidth;
			terrain.Height.V = newHeight;

			rails.Rails.Value = new List<DirectionMask>(railMasks);
			rails.ArrowDirection.Value = new List<bool>(arrowStates);
			// Fresh default lists; the recalculation below fills in bridges, tunnels and their
			// surface levels.
			rails.Bridges.Value = new List<DirectionMask>(new DirectionMask[newWidth * newHeight]);
			rails.Tunnels.Value = new List<DirectionMask>(new DirectionMask[newWidth * newHeight]);
			rails.BridgeSurfaceLevels.Value = new List<Vector4I>(new Vector4I[newWidth * newHeight]);
			rails.TunnelSurfaceLevels.Value = new List<Vector4I>(new Vector4I[newWidth * newHeight]);
			rails.Undeletable.Value = new List<DirectionMask>(undeletable);

			railsRuntime.SetTerrainSize(newWidth, newHeight);

			// Objects are shifted before the recalculation, so it sees their new cells; objects
			// may end up outside the new bounds.
			if (offsetX != 0 || offsetY != 0)
			{
				Vector2I offset = new Vector2I(offsetX, offsetY);
				foreach (KeyValuePair<string, LevelObjectModel> item in model.LevelObjectsModel.Objects)
					item.Value.Cell.V += offset;
			}
			// Runs after both the resize and the object shift, so it sees the final cells.
			RailsModelUtils.RecalculateBridgesAndTunnels(true, model, controller);

			Client.GameCaches.InitCells(model.TerrainModel.Width.V, model.TerrainModel.Height.V);
			return null;
		}
	}
}
