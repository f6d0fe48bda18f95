/*
 * Level-editor action carrying a new level name.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions.LevelEditor {
	public struct RenameLevelAction: IAction {
		public string LevelName;
	}
}
