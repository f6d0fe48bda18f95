/*
 * Bundles the four replica prefabs (terrain, level object, rails, train) assigned in the inspector
 * and exposes them read-only. GamePrefabs serializes one instance and returns it through its
 * Replicas property.
 */
using System;
using UnityEngine;

namespace Prefabs
{
	[Serializable]
	public class Replicas
	{
		[SerializeField] private Client.Replicas.TerrainReplica _terrain;
		[SerializeField] private Client.Replicas.LevelObjectReplica _levelObject;
		[SerializeField] private Client.Replicas.RailsReplica _rails;
		[SerializeField] private Client.Replicas.TrainReplica _train;

		public Client.Replicas.TerrainReplica Terrain { get { return _terrain; } }
		public Client.Replicas.LevelObjectReplica LevelObject { get { return _levelObject; } }
		public Client.Replicas.RailsReplica Rails { get { return _rails; } }
		public Client.Replicas.TrainReplica Train { get { return _train; } }
	}
}
