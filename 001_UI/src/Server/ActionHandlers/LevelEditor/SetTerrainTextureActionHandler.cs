/*
 * Applies a batch of per-cell texture edits. Each entry's X and Y become a cell index through
 * GetCellIndex, not a vertex index, and its TextureIndex is written there; later duplicates for a
 * cell win.
 */
using System.Collections;
using Replicator.Implementation.Model;
using Replicator.Interface.Controller;
using Shared.Actions.LevelEditor;
using Shared.Model;
using Shared.Model.Utils;

namespace Server.ActionHandlers.LevelEditor
{
	public class SetTerrainTextureActionHandler : IActionHandler<TVController, TVModel, SetTerrainTextureAction, TVClient>
	{
		public IEnumerator HandleAction(TVModel model, SetTerrainTextureAction action, TVClient client, TVController controller)
		{
			TerrainModel terrain = model.TerrainModel;
			ListModelProperty<int> textureIndices = terrain.TextureIndices;
			foreach (SetTerrainTextureAction.TextureData data in action.Texture)
				textureIndices[TerrainModelUtils.GetCellIndex(terrain, data.X, data.Y)] = data.TextureIndex;

			return null;
		}
	}
}
