/*
 * Action data naming, by id, a production to build.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions {
	public struct BuildProductionAction : IAction {
		public string ProductionId;
	}
}
