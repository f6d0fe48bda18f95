/*
 * Level-editor action carrying per-cell terrain levels as X, Y and level triples in one array.
 */
using Replicator.Interface.Interaction;
using UnityEngine;

namespace Shared.Actions.LevelEditor {
	public struct SetTerrainLevelAction: IAction {
		public LevelData[] Level;

		public struct LevelData {
			public int X;
			public int Y;
			public int Level;
		}
	}
}
