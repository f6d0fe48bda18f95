/*
 * Responds to an UpdateBoosterRadiusAction only by calling
 * ProductionsUpdater.RecalculateBoostableFlag on the model. The action's own fields are never read
 * here.
 */
using System.Collections;
using Replicator.Interface.Controller;
using Server.Updaters;
using Shared.Actions.LevelEditor;
using Shared.Model;

namespace Server.ActionHandlers.LevelEditor
{
	public class UpdateBoosterRadiusActionHandler : IActionHandler<TVController, TVModel, UpdateBoosterRadiusAction, TVClient>
	{
		public IEnumerator HandleAction(TVModel model, UpdateBoosterRadiusAction action, TVClient client, TVController controller)
		{
			ProductionsUpdater.RecalculateBoostableFlag(model, controller);
			return null;
		}
	}
}
