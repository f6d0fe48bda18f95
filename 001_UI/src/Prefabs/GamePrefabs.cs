/*
 * Holds the prefab and asset references set in the Unity inspector and hands them out through
 * read-only properties and lookup methods. Level objects are stored as named groups and merged
 * into one dictionary keyed by PrefabId on the first read of LevelObjects. Engines, wagons and
 * bridges are found by a linear search on PrefabId. Workshop level objects live in a static
 * dictionary shared by all instances. Adding or clearing them also edits the merged dictionary of
 * the instance at Client.PrefabsHolder.Prefabs, so that instance's LevelObjects must be read
 * before AddWorkshopLevelObject runs.
 */
using System;
using System.Collections.Generic;
using Hull.Extensions;
using Hull.Unity.Rendering;
using UnityEngine;

namespace Prefabs
{
	[Serializable]
	public sealed class GamePrefabs
	{
		[Serializable]
		public class LevelObjectGroup
		{
			public string Name;
			public List<World.LevelObject> LevelObjects;
		}

		/// <summary>
		/// Static, so one registry is shared by every GamePrefabs instance; keyed by PrefabId, and
		/// a later object with the same id replaces the earlier one.
		/// </summary>
		private static readonly Dictionary<string, World.WorkshopLevelObject> _workshopLevelObjects = new Dictionary<string, World.WorkshopLevelObject>();

		[SerializeField] private LevelObjectGroup[] _levelObjects;
		[SerializeField] private World.EngineObject[] _engineObjects;
		[SerializeField] private World.VagonObject[] _vagonObjects;
		[SerializeField] private World.BridgeObject[] _bridgeObjects;
		[SerializeField] private World.TerrainObject _terrainObject;
		[SerializeField] private LevelEditorPrefabs _levelEditor;
		[SerializeField] private World.RailsPair _railsPair;
		[SerializeField] private World.RailsPair _railsPairWired;
		[SerializeField] private PlanesMesh _cellHighlightsPlanesMesh;
		[SerializeField] private GameObject _explosion;
		[SerializeField] private GameObject _construction;
		[SerializeField] private World.LevelObject _crater;
		[SerializeField] private Replicas _replicas;
		[SerializeField] private Material _opaqueMaterial;
		[SerializeField] private Material _transparentMaterial;
		[SerializeField] private GameObject _destroyMarker;
		[SerializeField] private GameObject _buildMarker;
		[SerializeField] private UIPrefabs _ui;
		[SerializeField] private SoundPrefabs _sound;
		[SerializeField] private World.EngineObject _longNonControllableTrain;
		[SerializeField] private World.EngineObject _hogwartsExpress;
		[SerializeField] private World.EngineObject _ushuaiaEngine;
		[SerializeField] private World.EngineObject _shortNonControllableTrain;
		[SerializeField] private World.VagonObject _hogwartsVagon;
		[SerializeField] private World.VagonObject[] _workersVagonsPrefabs;

		/// <summary>
		/// Null until LevelObjects is first read, then built once and reused.
		/// </summary>
		private Dictionary<string, World.LevelObject> _mergedLevelObjects;

		public Dictionary<string, World.LevelObject> LevelObjects
		{
			get
			{
				// Compares the reference directly, so the merge runs only on the first access.
				if ((object)_mergedLevelObjects == null)
				{
					_mergedLevelObjects = new Dictionary<string, World.LevelObject>();
					// Groups and their lists are walked in array order; Dictionary.Add throws if
					// two groups share a PrefabId. Assigning GrouppedLevelObjects afterwards does
					// not rebuild this dictionary.
					foreach (LevelObjectGroup group in _levelObjects)
						foreach (World.LevelObject levelObject in group.LevelObjects)
							_mergedLevelObjects.Add(levelObject.PrefabId, levelObject);
				}
				return _mergedLevelObjects;
			}
		}

		public World.EngineObject[] EngineObjects { get { return _engineObjects; } }
		public World.VagonObject[] VagonObjects { get { return _vagonObjects; } }
		public World.BridgeObject[] BridgeObjects { get { return _bridgeObjects; } }
		public LevelEditorPrefabs LevelEditor { get { return _levelEditor; } }
		public World.RailsPair RailsPair { get { return _railsPair; } }
		public World.RailsPair RailsPairWired { get { return _railsPairWired; } }
		public PlanesMesh CellHighlightsPlanesMesh { get { return _cellHighlightsPlanesMesh; } }
		public Replicas Replicas { get { return _replicas; } }
		public UIPrefabs UI { get { return _ui; } }
		public SoundPrefabs Sound { get { return _sound; } }

		/// <summary>
		/// Goes through LevelObjects, so the first call builds the merged dictionary; returns null
		/// for an unknown id.
		/// </summary>
		public World.LevelObject FindLevelObject(string id)
		{
			World.LevelObject levelObject;
			LevelObjects.TryGetValue(id, out levelObject);
			return levelObject;
		}

		public World.EngineObject FindEngineObject(string id)
		{
			// Null engine entries are skipped here, while FindVagonObject and FindBridgeObject
			// read PrefabId without a null check.
			return _engineObjects.Find(eo => eo != null && eo.PrefabId == id);
		}

		public World.VagonObject FindVagonObject(string id)
		{
			return _vagonObjects.Find(vo => vo.PrefabId == id);
		}

		/// <summary>
		/// isTunnel matters only when no bridge has this id: the first entry in array order whose
		/// IsTunnel equals the flag is returned instead, e.g. an unknown id with isTunnel true
		/// yields the first tunnel. The result stays null if no entry has that flag either.
		/// </summary>
		public World.BridgeObject FindBridgeObject(string id, bool isTunnel)
		{
			World.BridgeObject bridge = _bridgeObjects.Find(vo => vo.PrefabId == id);
			if (bridge == null)
			{
				foreach (World.BridgeObject candidate in _bridgeObjects)
				{
					if (candidate.IsTunnel == isTunnel)
					{
						bridge = candidate;
						break;
					}
				}
			}
			return bridge;
		}

		public GameObject Explosion { get { return _explosion; } }
		public GameObject Construction { get { return _construction; } }
		public World.TerrainObject TerrainObject { get { return _terrainObject; } }

		public LevelObjectGroup[] GrouppedLevelObjects
		{
			get { return _levelObjects; }
			// Replaces the groups but leaves any already built merged dictionary as it was.
			set { _levelObjects = value; }
		}

		public World.LevelObject Crater { get { return _crater; } }

		public static void AddWorkshopLevelObject(World.WorkshopLevelObject wlo)
		{
			_workshopLevelObjects[wlo.PrefabId] = wlo;
			// Writes through the indexer, so a workshop object overwrites a built-in entry with
			// the same PrefabId instead of throwing.
			Client.PrefabsHolder.Prefabs._mergedLevelObjects[wlo.PrefabId] = wlo;
		}

		public static bool HasWorkshopLevelObject(string id)
		{
			return _workshopLevelObjects.ContainsKey(id);
		}

		/// <summary>
		/// Removes each workshop id from the merged dictionary and destroys the object's
		/// GameObject; the Unity bool check skips objects already destroyed. If a workshop object
		/// had replaced a built-in entry, that id is removed entirely and the built-in entry is not
		/// restored.
		/// </summary>
		public static void ClearWorkshopLevelObjects()
		{
			foreach (KeyValuePair<string, World.WorkshopLevelObject> item in _workshopLevelObjects)
			{
				Client.PrefabsHolder.Prefabs._mergedLevelObjects.Remove(item.Key);
				World.WorkshopLevelObject workshopObject = item.Value;
				if (workshopObject)
					UnityEngine.Object.Destroy(workshopObject.gameObject);
			}
			_workshopLevelObjects.Clear();
		}

		/// <summary>
		/// Exposes the live static dictionary, so it must not be enumerated while
		/// AddWorkshopLevelObject or ClearWorkshopLevelObjects changes it.
		/// </summary>
		public static IEnumerable<KeyValuePair<string, World.WorkshopLevelObject>> WorkshopLevelObjects
		{
			get { return _workshopLevelObjects; }
		}

		public Material OpaqueMaterial { get { return _opaqueMaterial; } }
		public Material TransparentMaterial { get { return _transparentMaterial; } }
		public World.EngineObject LongNonControllableTrain { get { return _longNonControllableTrain; } }
		public World.EngineObject HogwartsExpress { get { return _hogwartsExpress; } }
		public World.EngineObject UshuaiaEngine { get { return _ushuaiaEngine; } }
		public World.EngineObject ShortNonControllableTrain { get { return _shortNonControllableTrain; } }
		public World.VagonObject HogwartsVagon { get { return _hogwartsVagon; } }
		public World.VagonObject[] WorkersVagonsPrefabs { get { return _workersVagonsPrefabs; } }
		public GameObject DestroyMarker { get { return _destroyMarker; } }
		/// <summary>
		/// Returns the _buildMarker field.
		/// </summary>
		public GameObject RailsMarker { get { return _buildMarker; } }
	}
}
