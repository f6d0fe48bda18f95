/*
 * Level-editor action giving a new terrain size and an X/Y offset.
 */
using Replicator.Interface.Interaction;

namespace Shared.Actions.LevelEditor {
	public struct ResizeTerrainAction: IAction {
		public int Size;
		public int OffsetX;
		public int OffsetY;
	}
}
