/*
 * Level-editor action editing an object by runtime id; every change field is nullable, so any
 * subset of cell, offset, rotation and scale can be sent.
 */
using Replicator.Interface.Interaction;
using Hull.Types;
using UnityEngine;

namespace Shared.Actions.LevelEditor {
	public struct ChangeLevelObjectAction : IAction {
		public string RuntimeId;
		public Vector2I? Cell;
		public Vector3? Offset;
		public float? Rotation;
		public float? Scale;
	}
}
