/*
 * Collects the inspector-assigned prefabs used by the level editor: a terrain vertex marker, three
 * UI item templates and the gizmo. Each is exposed through a read-only property, and GamePrefabs
 * hands them out together through its LevelEditor property.
 */
using System;
using UnityEngine;

namespace Prefabs
{
	[Serializable]
	public sealed class LevelEditorPrefabs
	{
		[SerializeField] private GameObject _terrainVertexMarker;
		[SerializeField] private UI.LevelEditor.ObjectsGroupUI _objectsGroupUI;
		[SerializeField] private UI.LevelEditor.ObjectPreviewUI _objectPreviewUI;
		[SerializeField] private UI.LevelEditor.OpenFileItemUI _openFileItemUI;
		[SerializeField] private LevelEditor.GizmoObject _gizmo;

		public GameObject TerrainVertexMarker { get { return _terrainVertexMarker; } }
		public UI.LevelEditor.ObjectsGroupUI ObjectsGroupUI { get { return _objectsGroupUI; } }
		public UI.LevelEditor.ObjectPreviewUI ObjectPreviewUI { get { return _objectPreviewUI; } }
		public LevelEditor.GizmoObject Gizmo { get { return _gizmo; } }
		public UI.LevelEditor.OpenFileItemUI OpenFileItemUI { get { return _openFileItemUI; } }
	}
}
