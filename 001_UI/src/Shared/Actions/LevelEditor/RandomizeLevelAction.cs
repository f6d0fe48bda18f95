using Replicator.Interface.Interaction;

namespace Shared.Actions.LevelEditor {
	/// <summary>
	/// Asks for a new terrain random seed.
	/// </summary>
	public struct RandomizeLevelAction: IAction {
	}
}
