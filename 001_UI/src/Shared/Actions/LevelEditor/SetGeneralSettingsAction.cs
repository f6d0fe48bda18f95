/*
 * Level-editor action setting the initial and maximum train count and train epoch.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions.LevelEditor {
	public struct SetGeneralSettingsAction: IAction {
		public int InitialTrainCount;
		public int MaximumTrainCount;
		public int InitialTrainEpoch;
		public int MaximumTrainEpoch;
	}
}
