/*
 * Level-editor action setting a city's quest slot, chosen by index, to a resource and count.
 */
using Replicator.Interface.Interaction;
using Shared.Model;

namespace Shared.Actions.LevelEditor {
	public struct SetQuestAction: IAction {
		public string CityId;
		public int Index;
		public int Count;
		public ResourceType ResourceType;
	}
}
