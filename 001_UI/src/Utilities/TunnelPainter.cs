/*
 * Reuses BridgePainter's logic for tunnels. The base level is the lowest of the four levels,
 * ShouldGoLower is false and IsTunnel is true. Only two parts are allocated, whatever the section
 * counts.
 */
using Client;
using Client.Runtime;
using Hull.Extensions;
using Hull.Types;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;
using World;

namespace Utilities
{
    public class TunnelPainter : BridgePainter
    {
        protected override int GetBaseLevel(Vector4I levels)
        {
            return Mathf.Min(levels.X, levels.Y, levels.Z, levels.W);
        }

        protected override bool ShouldGoLower
        {
            get { return false; }
        }

        protected override LevelObject[] AllocateBridgeParts(int mainSectionsNumber, int fillSectionsNumber)
        {
            return new LevelObject[2];
        }

        protected override bool IsTunnel
        {
            get { return true; }
        }
    }
}
