using Replicator.Interface.Interaction;

namespace Shared.Actions {
	/// <summary>
	/// Carries the number of rail tiles a built bridge or tunnel spans.
	/// </summary>
	public struct BridgeBuiltAction: IAction {
		public int RailsCount;
	}
}
