/*
 * Level-editor action setting a production's required and additional resource arrays by id.
 */
using Replicator.Interface.Interaction;
using Shared.Model;

namespace Shared.Actions.LevelEditor {
	public struct ChangeProductionRequirementsAction : IAction {
		public string Id;
		public ResourceType[] Resources;
		public ResourceType[] AdditionalResources;
	}
}
