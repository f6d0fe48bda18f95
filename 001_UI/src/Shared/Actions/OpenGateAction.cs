/*
 * Action data naming, by id, a gate to open.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions {
	public struct OpenGateAction: IAction {
		public string Id;
	}
}
