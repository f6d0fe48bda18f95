/*
 * Sets or removes one quest of a city. The city's quest list is first padded with default quests
 * up to action.Index, then that slot is overwritten or removed.
 */
using System.Collections;
using Replicator.Interface.Controller;
using Shared.Actions.LevelEditor;
using Shared.Model;

namespace Server.ActionHandlers.LevelEditor
{
	public class SetQuestActionHandler : IActionHandler<TVController, TVModel, SetQuestAction, TVClient>
	{
		public IEnumerator HandleAction(TVModel model, SetQuestAction action, TVClient client, TVController controller)
		{
			CityModel city = model.LevelObjectsModel.Cities[action.CityId];
			while (city.Quests.Count <= action.Index)
				city.Quests.Add(default(CityQuest));

			// A quest is removed only when the count is not positive and the stored quest's count
			// is positive; otherwise the slot is overwritten, even with a non-positive count.
			if (action.Count <= 0 && city.Quests[action.Index].Count > 0)
				city.Quests.RemoveAt(action.Index);
			else
				city.Quests[action.Index] = new CityQuest { Count = action.Count, ResourceType = action.ResourceType };

			return null;
		}
	}
}
