/*
 * Action data naming, by id, a train to upgrade.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions {
	public struct UpgradeTrainAction : IAction {
		public int TrainId;
	}
}
