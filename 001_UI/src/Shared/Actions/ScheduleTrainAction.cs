using Replicator.Interface.Interaction;

namespace Shared.Actions {
	/// <summary>
	/// Schedules the next colour train now.
	/// </summary>
	public struct ScheduleTrainAction: IAction {
	}
}
