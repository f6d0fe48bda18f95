/*
 * Action data naming, by id, a production for train dispatch.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions {
	public struct DispatchTrainAction : IAction {
		public string ProductionId;
	}
}
