/*
 * Action data applying a stop, resume, reverse or combined stop-and-reverse command to a train id,
 * flagged by whether a user issued it.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions {
	public struct ControlTrainAction: IAction {
		public ControlTrainActionType Type;
		public int TrainId;
		public bool ByUser;
	}

	public enum ControlTrainActionType {
		Stop,
		Resume,
		Reverse,
		StopAndReverse
	}
}
