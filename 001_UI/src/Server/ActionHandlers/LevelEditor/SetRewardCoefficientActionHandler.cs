/*
 * Handles a SetRewardCoefficientAction by writing its coefficient into the color-trains
 * RewardCoefficient collection under action.Mask; no other state changes.
 */
using System.Collections;
using Replicator.Interface.Controller;
using Shared.Actions.LevelEditor;
using Shared.Model;

namespace Server.ActionHandlers.LevelEditor
{
	public class SetRewardCoefficientActionHandler : IActionHandler<TVController, TVModel, SetRewardCoefficientAction, TVClient>
	{
		public IEnumerator HandleAction(TVModel model, SetRewardCoefficientAction action, TVClient client, TVController controller)
		{
			model.ColorTrainsModel.RewardCoefficient[action.Mask] = action.Coefficient;
			return null;
		}
	}
}
