/*
 * Action data carrying a batch of per-cell rail direction masks, plus a flag telling whether the
 * user started the change.
 */
using Replicator.Interface.Interaction;
using Hull.Types;

namespace Shared.Actions {
	public struct SetRailsAction: IAction {
		public RailsData[] Rails;
		public bool InitiatedByUser;

		public struct RailsData {
			public int X, Y;
			public DirectionMask RailsMask;
			public bool SetUndeletable;
			public DirectionMask Undeletable; //undeletable exits/entries
		}
	}
}
