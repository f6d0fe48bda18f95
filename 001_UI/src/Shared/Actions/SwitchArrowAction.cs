/*
 * Action data naming, by X and Y, the cell whose arrow switches.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions {
	public struct SwitchArrowAction: IAction {
		public int CellX, CellY;
	}
}
