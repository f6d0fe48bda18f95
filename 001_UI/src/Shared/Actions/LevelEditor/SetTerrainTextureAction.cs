/*
 * Level-editor action carrying per-cell texture indices as X, Y and index triples in one array, so
 * many cells change in a single action.
 */
using Replicator.Interface.Interaction;
using UnityEngine;

namespace Shared.Actions.LevelEditor {
	public struct SetTerrainTextureAction: IAction {
		public TextureData[] Texture;

		public struct TextureData {
			public int X;
			public int Y;
			public int TextureIndex;
		}
	}
}
