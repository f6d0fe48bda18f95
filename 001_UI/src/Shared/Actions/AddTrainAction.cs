using Replicator.Interface.Interaction;

namespace Shared.Actions {
	/// <summary>
	/// Buys one engine for the garage; the price is charged by the sender.
	/// </summary>
	public struct AddTrainAction: IAction {
	}
}
