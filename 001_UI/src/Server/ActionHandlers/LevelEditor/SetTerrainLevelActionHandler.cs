/*
 * Applies a batch of vertex height edits. Each entry's X and Y become a vertex index through
 * GetVertexIndex and its level is written there; entries apply in order, so the last one for a
 * vertex wins.
 */
using System.Collections;
using Replicator.Implementation.Model;
using Replicator.Interface.Controller;
using Shared.Actions.LevelEditor;
using Shared.Model;
using Shared.Model.Utils;

namespace Server.ActionHandlers.LevelEditor
{
	public class SetTerrainLevelActionHandler : IActionHandler<TVController, TVModel, SetTerrainLevelAction, TVClient>
	{
		public IEnumerator HandleAction(TVModel model, SetTerrainLevelAction action, TVClient client, TVController controller)
		{
			TerrainModel terrain = model.TerrainModel;
			ListModelProperty<int> levels = terrain.Levels;
			foreach (SetTerrainLevelAction.LevelData data in action.Level)
				levels[TerrainModelUtils.GetVertexIndex(terrain, data.X, data.Y)] = data.Level;

			return null;
		}
	}
}
