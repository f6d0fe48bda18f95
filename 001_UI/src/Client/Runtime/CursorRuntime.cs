/*
 * Monitored runtime-tree node that stores the cursor's current and previous world points and two
 * cell readings. Each cell reading is paired with a changed flag, and the nullable fields let any
 * value be absent.
 */
using Hull.Types;
using UnityEngine;
using Replicator.Implementation.View;
using Replicator.Interface.View;

namespace Client.Runtime
{
	public class CursorRuntime : AbstractMonitoredTree
	{
		public CursorRuntime(IMonitoredTree parentRuntime) :
			base(parentRuntime)
		{
			
		}

		public Vector3? PrevCursorPoint;
		public Vector3? CursorPoint;
		public Vector2I? CursorCell;
		public bool CursorCellChanged;
		public Vector2I? AccurateCursorCell;
        public bool AccurateCursorCellChanged;
	}
}
