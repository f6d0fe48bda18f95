/*
 * Level-editor action storing a build-schedule item at an index.
 */
using Replicator.Interface.Interaction;
using Shared.Model;

namespace Shared.Actions.LevelEditor {
	public struct SetBuildScheduleAction: IAction {
		public int Index;
		public BuildScheduleItem Item;
	}
}
