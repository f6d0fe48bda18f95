/*
 * Extension that returns true only when the level editor is in Paint, Objects or Rails mode.
 */
namespace Client.Runtime.Utils
{
	public static class LevelEditorRuntimeUtils
	{
		public static bool AreMarkersCentered(this LevelEditorRuntime runtime)
		{
			return runtime.Mode == LevelEditorRuntime.LevelEditorStateMode.Paint ||
				runtime.Mode == LevelEditorRuntime.LevelEditorStateMode.Objects ||
				runtime.Mode == LevelEditorRuntime.LevelEditorStateMode.Rails;
		}
	}
}
