/*
 * Action data for adding a bridge, with flags for tunnel and silent.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions {
	public struct AddBridgeAction: IAction
	{
		public bool IsTunnel;
		public bool Silent;
	}
}
