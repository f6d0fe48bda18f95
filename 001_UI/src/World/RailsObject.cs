/*
 * Holds the state of one rail piece (direction mask, building flag, animation direction, surface
 * heights, build time) and pushes it into the TerrainAlignedMesh on the same object when
 * RebuildMesh is called; setting the fields alone changes nothing until that call.
 */
using System;
using Client;
using Client.Runtime.Utils;
using Hull.Types;
using Hull.Unity.Pooling;
using Hull.Unity.Types;
using UnityEngine;
using Utilities;

namespace World
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof (TerrainAlignedMesh))]
    [AddComponentMenu("Train Valley 2/Rails Object")]
    public sealed class RailsObject : CachedComponentsBehaviour
    {
        [NonSerialized] public DirectionMask Mask;
        [NonSerialized] public bool Building;
        [NonSerialized] public bool InvertAnimation;
        [NonSerialized] public Vector4I SurfacePoints;
        [NonSerialized] public float BuildTime;

        [SerializeField, HideInInspector, CacheComponent] private TerrainAlignedMesh _terrainAlignedMesh;

        public void RebuildMesh()
        {
            Vector4 correction = new Vector4();
            // While building, UVs shift by 0.5 in y, and by 0.5 in x only when the current
            // building price does not exceed the available money, so affordable and unaffordable
            // previews sample different texture regions.
            if (Building)
            {
                correction.x = RailsRuntimeUtils.CurrentBuildingPrice > Game.Model.GeneralModel.Money ? 0 : 0.5f;
                correction.y = 0.5f;
            }

            // Pieces still being placed get -1 as animation time; finished pieces get their stored
            // build time.
            _terrainAlignedMesh.AnimationTime = Building ? -1 : BuildTime;
            _terrainAlignedMesh.AnimationType = InvertAnimation
                ? TerrainAlignedMesh.RailsBenderAnimationType.Reverse
                : TerrainAlignedMesh.RailsBenderAnimationType.Forward;

            _terrainAlignedMesh.Mask = Mask;
            _terrainAlignedMesh.SurfacePoints = SurfacePoints;
            _terrainAlignedMesh.UvCorrection = correction;
            _terrainAlignedMesh.UpdateMesh();
        }
    }
}
