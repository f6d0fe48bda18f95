/*
 * Handles a SetBuildScheduleAction by writing action.Item into BuildSchedule at action.Index.
 * Nothing here grows the schedule, so the index must already exist.
 */
using System.Collections;
using Replicator.Interface.Controller;
using Shared.Actions.LevelEditor;
using Shared.Model;

namespace Server.ActionHandlers.LevelEditor
{
	public class SetBuildScheduleActionHandler : IActionHandler<TVController, TVModel, SetBuildScheduleAction, TVClient>
	{
		public IEnumerator HandleAction(TVModel model, SetBuildScheduleAction action, TVClient client, TVController controller)
		{
			model.ColorTrainsModel.BuildSchedule[action.Index] = action.Item;
			return null;
		}
	}
}
