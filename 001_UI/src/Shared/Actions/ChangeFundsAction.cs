/*
 * Action data carrying a funds change as a signed integer delta.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions {
	public struct ChangeFundsAction: IAction {
		public int FundsDelta;
	}
}
