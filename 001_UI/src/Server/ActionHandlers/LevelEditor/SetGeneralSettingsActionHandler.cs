/*
 * Copies the initial and maximum train counts and epochs from a SetGeneralSettingsAction into the
 * trains model as given. Nothing checks that an initial value stays at or below its maximum.
 */
using System.Collections;
using Replicator.Interface.Controller;
using Shared.Actions.LevelEditor;
using Shared.Model;

namespace Server.ActionHandlers.LevelEditor
{
	public class SetGeneralSettingsActionHandler : IActionHandler<TVController, TVModel, SetGeneralSettingsAction, TVClient>
	{
		public IEnumerator HandleAction(TVModel model, SetGeneralSettingsAction action, TVClient client, TVController controller)
		{
			model.TrainsModel.InitialTrainCount.V = action.InitialTrainCount;
			model.TrainsModel.MaximumTrainCount.V = action.MaximumTrainCount;
			model.TrainsModel.InitialTrainEpoch.V = action.InitialTrainEpoch;
			model.TrainsModel.MaximumTrainEpoch.V = action.MaximumTrainEpoch;
			return null;
		}
	}
}
