/*
 * Action data changing pause state and speed, each optional through a nullable field.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions {
	public struct ChangeGameStatusAction: IAction {
		public bool? IsPaused;
		public float? Speed;
		public bool SuppressTriggerEvent;
	}
}
