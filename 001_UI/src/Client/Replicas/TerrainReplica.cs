using System.Collections.Generic;
using Hull.Unity.Pooling;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;
using Utilities;
using World;

namespace Client.Replicas
{
	/// <summary>
	/// Shows the terrain as chunks of up to ChunkSize by ChunkSize cells, rebuilt on every change.
	/// The statics give the height of that mesh, so objects stand on what is drawn.
	/// </summary>
	public sealed class TerrainReplica : TVReplica<TerrainModel>
	{
		private const int ChunkSize = 16;

		/// <summary>
		/// TerrainObject.Rebuild draws this many random numbers per cell: one diagonal per
		/// quadrant, and two texture picks for each of the last three quadrants.
		/// </summary>
		private const int DrawsPerCell = 10;
		private static readonly int[] DiagonalDraws = { 0, 1, 4, 7 };

		private readonly List<TerrainObject> _chunks = new List<TerrainObject>();

		protected override void ReplicaAdded(TerrainModel property, TVModel model)
		{
			PropertyChanged(property, model);
		}

		protected override void ReplicaRemoved(TVModel model)
		{
			foreach (var chunk in _chunks)
				Pool.Destroy(chunk);
			_chunks.Clear();
		}

		protected override void PropertyChanged(TerrainModel property, TVModel model)
		{
			int width = property.Width.V, height = property.Height.V;
			var count = ((width + ChunkSize - 1) / ChunkSize) * ((height + ChunkSize - 1) / ChunkSize);
			while (_chunks.Count > count)
			{
				Pool.Destroy(_chunks[_chunks.Count - 1]);
				_chunks.RemoveAt(_chunks.Count - 1);
			}
			while (_chunks.Count < count)
				_chunks.Add(Pool.Instantiate(PrefabsHolder.Prefabs.TerrainObject));

			var i = 0;
			for (int y = 0; y < height; y += ChunkSize)
			{
				for (int x = 0; x < width; x += ChunkSize)
				{
					var chunk = _chunks[i++];
					chunk.ChunkX = x;
					chunk.ChunkY = y;
					chunk.ChunkWidth = Mathf.Min(ChunkSize, width - x);
					chunk.ChunkHeigh = Mathf.Min(ChunkSize, height - y);
					chunk.Rebuild(property);
				}
			}
		}

		public static Vector3 GetPointOnSurface(TerrainModel terrainModel, Vector3 point)
		{
			return GetPointOnSurface(terrainModel, point.x, point.z);
		}

		public static Vector3 GetPointOnSurface(TerrainModel terrainModel, float x, float z)
		{
			return new Vector3(x, GetMeshHeight(terrainModel, x, z), z);
		}

		/// <summary>
		/// The height of the terrain mesh at (x, z), off-map points taking the nearest cell. Each
		/// cell is four quadrants between its corners, edge middles and centre, and each quadrant
		/// is split along the diagonal its chunk's random sequence chose. The border skirt is not
		/// followed.
		/// </summary>
		public static float GetMeshHeight(TerrainModel terrainModel, float x, float z)
		{
			int width = terrainModel.Width.V, height = terrainModel.Height.V;
			int cx = Mathf.Clamp(Mathf.FloorToInt(x), 0, width - 1);
			int cy = Mathf.Clamp(Mathf.FloorToInt(z), 0, height - 1);
			float fx = Mathf.Clamp01(x - cx), fz = Mathf.Clamp01(z - cy);

			var h = new float[3, 3];
			h[0, 0] = TerrainModelUtils.GetLevel(terrainModel, cx, cy) * TerrainModel.LevelHeight;
			h[2, 0] = TerrainModelUtils.GetLevel(terrainModel, cx + 1, cy) * TerrainModel.LevelHeight;
			h[0, 2] = TerrainModelUtils.GetLevel(terrainModel, cx, cy + 1) * TerrainModel.LevelHeight;
			h[2, 2] = TerrainModelUtils.GetLevel(terrainModel, cx + 1, cy + 1) * TerrainModel.LevelHeight;
			h[1, 0] = (h[0, 0] + h[2, 0]) * 0.5f;
			h[1, 2] = (h[0, 2] + h[2, 2]) * 0.5f;
			h[0, 1] = (h[0, 0] + h[0, 2]) * 0.5f;
			h[2, 1] = (h[2, 0] + h[2, 2]) * 0.5f;
			h[1, 1] = (Mathf.Min(h[0, 0], h[2, 0], h[0, 2], h[2, 2]) + Mathf.Max(h[0, 0], h[2, 0], h[0, 2], h[2, 2])) * 0.5f;

			int qx = fx < 0.5f ? 0 : 1, qy = fz < 0.5f ? 0 : 1;
			float u = fx * 2 - qx, v = fz * 2 - qy;
			float a = h[qx, qy], b = h[qx + 1, qy], c = h[qx, qy + 1], d = h[qx + 1, qy + 1];

			// Replays the chunk's sequence up to this cell's draws.
			int chunkX = cx / ChunkSize * ChunkSize, chunkY = cy / ChunkSize * ChunkSize;
			var rnd = new Randomizer { Seed = terrainModel.RandomSeed.V };
			var draws = ((cy - chunkY) * Mathf.Min(ChunkSize, width - chunkX) + cx - chunkX) * DrawsPerCell + DiagonalDraws[qy * 2 + qx];
			for (int i = 0; i < draws; i++)
				rnd.NextInt(2);

			// 0 splits the quadrant from its lower-left to its upper-right corner, 1 the other way.
			if (rnd.NextInt(2) == 0)
				return u >= v ? a + (b - a) * u + (d - b) * v : a + (d - c) * u + (c - a) * v;
			return u + v <= 1 ? a + (b - a) * u + (c - a) * v : d - (d - c) * (1 - u) - (d - b) * (1 - v);
		}
	}
}
