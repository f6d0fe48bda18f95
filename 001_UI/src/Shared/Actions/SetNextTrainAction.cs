/*
 * Action data naming the train id to set as next.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions {
	public struct SetNextTrainAction: IAction {
		public int TrainId;
	}
}
