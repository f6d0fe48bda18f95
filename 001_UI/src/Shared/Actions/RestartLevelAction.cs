using Replicator.Interface.Interaction;

namespace Shared.Actions {
	/// <summary>
	/// Resets the level to its start state. A struct, as it is sent as its default value.
	/// </summary>
	public struct RestartLevelAction: IAction {
	}
}
