/*
 * Level-editor action pairing a mask with a reward coefficient.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions.LevelEditor {
	public struct SetRewardCoefficientAction: IAction {
		public int Mask;
		public int Coefficient;
	}
}
