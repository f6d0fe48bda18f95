/*
 * Bends a rail or arrow mesh onto the terrain by rebuilding a per-object copy of its shared mesh.
 * Each vertex's local z is raised by a height interpolated between corner surface values according
 * to the direction mask, UV0 is offset by UvCorrection, and UV1 is filled with build-animation
 * values. The shared mesh's vertices, UVs and triangles are read once on the first UpdateMesh and
 * reused, so later calls always start from the unmodified geometry.
 */
using System;
using System.Collections.Generic;
using Hull.Types;
using Hull.Unity.Types;
using UnityEngine;

namespace World
{
    [RequireComponent(typeof (MeshFilter))]
    public class TerrainAlignedMesh : CachedComponentsBehaviour
    {
        /// <summary>
        /// Scratch lists shared by every instance; UpdateMesh clears them at the start of each
        /// call.
        /// </summary>
        private readonly static List<Vector3> VerticesCache = new List<Vector3>();
        private readonly static List<Vector4> Uvs0Cache = new List<Vector4>();
        private readonly static List<Vector4> Uvs1Cache = new List<Vector4>();

        public const float AnimationLength = 0.25f;

        public enum RailsBenderAnimationType
        {
            None,
            Forward,
            Reverse
        }

        [NonSerialized] public Vector4 UvCorrection;
        [NonSerialized] public RailsBenderAnimationType AnimationType;
        [NonSerialized] public float AnimationTime;
        [NonSerialized] public Vector4I SurfacePoints;
        [NonSerialized] public DirectionMask Mask;

        [SerializeField, HideInInspector, CacheComponent]
        private MeshFilter _meshFilter;

        private readonly List<Vector3> _originalVertices = new List<Vector3>();
        private readonly List<Vector4> _originalUvs0 = new List<Vector4>();
        private readonly List<Vector4> _originalUvs1 = new List<Vector4>();
        private readonly List<int> _originalTriangles = new List<int>();

        private Mesh _mesh;

        public void UpdateMesh()
        {
            if (!_mesh)
            {
                var originalMesh = _meshFilter.sharedMesh;
                // Reading .mesh gives this filter its own mesh instance, so the edits below do not
                // reach other users of the shared mesh.
                _mesh = _meshFilter.mesh;

                originalMesh.GetVertices(_originalVertices);
                originalMesh.GetUVs(0, _originalUvs0);
                originalMesh.GetUVs(1, _originalUvs1);
                originalMesh.GetTriangles(_originalTriangles, 0);
            }

            VerticesCache.Clear();
            Uvs0Cache.Clear();
            Uvs1Cache.Clear();
            const float twoSqrt = 1.4142135f;

            var minZ = float.MaxValue;
            var maxZ = float.MinValue;

            for (int i = 0; i < _originalVertices.Count; i++)
            {
                var vertex = _originalVertices[i];
                var uv = _originalUvs0[i];
                if (AnimationType != RailsBenderAnimationType.None)
                {
                    Vector4 uv1 = _originalUvs1[i];
                    if (AnimationType == RailsBenderAnimationType.Reverse)
                    {
                        // Reverse maps uv1.x from [0,1] onto [0.25,0], e.g. 0.4 becomes 0.15,
                        // where Forward would give 0.1; vertices that pass the UV test get an
                        // extra 0.125.
                        uv1.x = AnimationLength - uv1.x * AnimationLength;

                        if ((uv.y > 0.75f || uv.x > 0.125f) && uv.x < 0.125)
                            uv1.x += 0.125f;
                    }
                    else
                        uv1.x = AnimationLength * uv1.x;

                    // Vertices in this UV region take -AnimationTime instead, and every vertex
                    // carries AnimationTime in uv1.y.
                    if (uv.y < 0.75f && uv.x < 0.125)
                        uv1.x = -AnimationTime;

                    uv1.y = AnimationTime;

                    Uvs1Cache.Add(uv1);
                }

                Uvs0Cache.Add(uv + UvCorrection);

                float shift;

                var p1 = vertex.x;
                var p2 = vertex.y;

                // The shift is linear along the track: N|S blends SurfacePoints Z to X over x from
                // -0.5 to 0.5, and E|W blends X to Y, e.g. X=2, Y=4 shifts a vertex at x=0 by 3.
                // Diagonals project (x, 0, 1-y) onto (1,0,1) and use the length divided by √2 as
                // the blend factor; any other mask uses X alone.
                if (Mask == (Direction.N | Direction.S))
                    shift = Mathf.Lerp(SurfacePoints.Z, SurfacePoints.X, p1 + 0.5f);
                else if (Mask == (Direction.E | Direction.W))
                    shift = Mathf.Lerp(SurfacePoints.X, SurfacePoints.Y, p1 + 0.5f);
                else if (Mask == (Direction.NE | Direction.SW))
                {
                    var p = Vector3.Project(new Vector3(p1, 0, 1 - p2), new Vector3(1, 0, 1));
                    shift = Mathf.Lerp(SurfacePoints.X, SurfacePoints.W, p.magnitude / twoSqrt);
                }
                else if (Mask == (Direction.NW | Direction.SE))
                {
                    var p = Vector3.Project(new Vector3(p1, 0, 1 - p2), new Vector3(1, 0, 1));
                    shift = Mathf.Lerp(SurfacePoints.Z, SurfacePoints.Y, p.magnitude / twoSqrt);
                }
                else
                    shift = SurfacePoints.X;

                // Half the blended height plus a small constant lift, e.g. shift 3 raises z by
                // 1.535.
                vertex.z += shift * .5f + 0.035f;

                VerticesCache.Add(vertex);

                minZ = Mathf.Min(minZ, vertex.z);
                maxZ = Mathf.Max(maxZ, vertex.z);
            }

            _mesh.SetVertices(VerticesCache);
            _mesh.SetUVs(0, Uvs0Cache);
            if (AnimationType != RailsBenderAnimationType.None)
                _mesh.SetUVs(1, Uvs1Cache);
            _mesh.SetTriangles(_originalTriangles, 0);
            // Only the z range of the bounds is replaced with the measured min and max, so culling
            // follows the shifted heights.
            var bounds = _mesh.bounds;
            var min = bounds.min;
            min.z = minZ;
            bounds.min = min;
            var max = bounds.max;
            max.z = maxZ;
            bounds.max = max;
            _mesh.bounds = bounds;
        }
    }
}
