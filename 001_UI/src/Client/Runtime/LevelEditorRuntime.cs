/*
 * Monitored runtime-tree node holding level-editor state: the active mode, brush shape and size,
 * target level, texture, selected vertices and level objects, and gizmo, bridge and tunnel flags.
 */
using Hull.Types;
using System.Collections.Generic;
using World;
using Replicator.Interface.View;
using Replicator.Implementation.View;

namespace Client.Runtime
{
	public sealed class LevelEditorRuntime : AbstractMonitoredTree
	{
		public LevelEditorRuntime(IMonitoredTree parentRuntime) :
			base(parentRuntime)
		{
			
		}

		/// <summary>
		/// Bounds for BrushSize, from 0 to 8. Nothing in this class clamps BrushSize, and its
		/// default of 2 lies inside them.
		/// </summary>
		public static readonly int MinBrushSize = 0;
		public static readonly int MaxBrushSize = 8;

		public LevelEditorStateMode Mode;
		public LevelEditorStateBrushShape BrushShape;
		public int BrushSize = 2;
		public int TargetLevel;
		public int TextureIndex;
		public bool KeepAltitudes = true;
		public List<Vector2I> SelectedVertices = new List<Vector2I>();
		public LevelObject PlacingLevelObject;
		public LevelObject SelectedLevelObject;
        public bool DraggingGizmo;
        public bool BuildingBridge;
		public bool BuildingTunnel;

		public enum LevelEditorStateBrushShape
		{
			Circle,
			Square
		}

		public enum LevelEditorStateMode
		{
			None,
			ChangeLevel,
			SetLevel,
			Paint,
			Objects,
			Rails,
			Settings,
			OpenLevel,
			WorkshopObjects
		}
	}
}
