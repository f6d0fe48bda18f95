/*
 * Handles a RenameLevelAction by writing its level name straight into GeneralModel.LevelName, with
 * no checks, all within the one call.
 */
using System.Collections;
using Replicator.Interface.Controller;
using Shared.Actions.LevelEditor;
using Shared.Model;

namespace Server.ActionHandlers.LevelEditor
{
	public class RenameLevelActionHandler : IActionHandler<TVController, TVModel, RenameLevelAction, TVClient>
	{
		public IEnumerator HandleAction(TVModel model, RenameLevelAction action, TVClient client, TVController controller)
		{
			model.GeneralModel.LevelName.V = action.LevelName;
			return null;
		}
	}
}
