using System;
using Hull.Types;
using Hull.Unity.Types;
using UnityEngine;

namespace World
{
	/// <summary>
	/// The switch arrow of a junction cell, bent to the terrain like the rails it sits on; a
	/// blocked arrow takes the other half of the texture.
	/// </summary>
	[DisallowMultipleComponent]
	[RequireComponent(typeof (TerrainAlignedMesh))]
	[AddComponentMenu("Train Valley 2/Arrow Object")]
	public sealed class ArrowObject : CachedComponentsBehaviour
	{
		[NonSerialized] public DirectionMask Mask;
		[NonSerialized] public Vector4I SurfacePoints;
		[NonSerialized] public bool Blocked;
		[NonSerialized] public Vector2I Cell;

		[SerializeField, HideInInspector, CacheComponent] private TerrainAlignedMesh _terrainAlignedMesh;

		public void RebuildMesh()
		{
			_terrainAlignedMesh.AnimationType = TerrainAlignedMesh.RailsBenderAnimationType.None;
			_terrainAlignedMesh.Mask = Mask;
			_terrainAlignedMesh.SurfacePoints = SurfacePoints;
			_terrainAlignedMesh.UvCorrection = new Vector4(Blocked ? 0.5f : 0f, 0f, 0f, 0f);
			_terrainAlignedMesh.UpdateMesh();
		}
	}
}
