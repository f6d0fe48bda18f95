using Replicator.Interface.Interaction;

namespace Shared.Actions.LevelEditor {
	/// <summary>
	/// Sent after a booster radius edit so boostable flags are recalculated.
	/// </summary>
	public struct UpdateBoosterRadiusAction: IAction {
	}
}
