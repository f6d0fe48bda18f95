/*
 * Action data for placing a level object by prefab id at a position; Rotation is nullable, so it
 * may be left out, and the other string fields carry link, metadata and copy details.
 */
using Replicator.Interface.Interaction;
using UnityEngine;

namespace Shared.Actions {
	public struct AddLevelObjectAction: IAction {
		public string PrefabId;
		public Vector3 Position;
		public float? Rotation;
		public bool KeepAltitude;
		public int LinkedObjectId;
		public string Metadata;
		public string ActiveObjectArgs;
		public string CopyFromId;
	}
}
