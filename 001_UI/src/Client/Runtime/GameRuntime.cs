/*
 * Root of the monitored runtime tree. It is built with no parent, creates the rails, level-editor,
 * camera, cursor and interface nodes with itself as their parent, and exposes them as readonly
 * fields.
 */
using Replicator.Implementation.View;

namespace Client.Runtime
{
	public class GameRuntime : AbstractMonitoredTree
	{
		public GameRuntime() :
			base(null)
		{
			RailsRuntime = new RailsRuntime(this);
			LevelEditorRuntime = new LevelEditorRuntime(this);
			CameraRuntime = new CameraRuntime(this);
			CursorRuntime = new CursorRuntime(this);
			InterfaceRuntime = new InterfaceRuntime(this);
		}

		public readonly RailsRuntime RailsRuntime;
		public readonly LevelEditorRuntime LevelEditorRuntime;
		public readonly CameraRuntime CameraRuntime;
		public readonly CursorRuntime CursorRuntime;
		
		public readonly InterfaceRuntime InterfaceRuntime;
	}
}
