/*
 * Encodes which direction masks a cell's rails may form. Twelve two-direction masks count as
 * single rails: the four straight lines plus the eight bends whose ends are three compass steps
 * apart. GetRailIndex numbers these for AnimationDirections. IsValidPair accepts 24
 * three-direction masks, each holding two single rails that share a direction, plus two
 * four-direction crossings. SplitMask recovers the two rails from such a mask, and MergedRails
 * decides what a cell's mask becomes when a direction is added.
 */
using System;
using Hull.Extensions;
using Hull.Types;
using JetBrains.Annotations;
using Shared.Model;
using Shared.Model.Utils;

namespace Utilities
{
    public static class RailsUtils
    {
        /// <summary>
        /// Integer forms of the twelve single rails, compared against ToInt() of the argument.
        /// </summary>
        private static readonly int Direction_N_SE = (Direction.N | Direction.SE).ToInt();
        private static readonly int Direction_N_S = (Direction.N | Direction.S).ToInt();
        private static readonly int Direction_N_SW = (Direction.N | Direction.SW).ToInt();
        private static readonly int Direction_E_NW = (Direction.E | Direction.NW).ToInt();
        private static readonly int Direction_E_W = (Direction.E | Direction.W).ToInt();
        private static readonly int Direction_E_SW = (Direction.E | Direction.SW).ToInt();
        private static readonly int Direction_S_NE = (Direction.S | Direction.NE).ToInt();
        private static readonly int Direction_S_NW = (Direction.S | Direction.NW).ToInt();
        private static readonly int Direction_W_NE = (Direction.W | Direction.NE).ToInt();
        private static readonly int Direction_W_SE = (Direction.W | Direction.SE).ToInt();
        private static readonly int Direction_SE_NW = (Direction.NW | Direction.SE).ToInt();
        private static readonly int Direction_SW_NE = (Direction.SW | Direction.NE).ToInt();

        /// <summary>
        /// Exact match only: an empty mask, a lone direction or any extra bit returns false.
        /// </summary>
        public static bool IsValidRail(DirectionMask d)
        {
            var c = d.ToInt();
            if (c == Direction_N_SE)
                return true;
            if (c == Direction_N_S)
                return true;
            if (c == Direction_N_SW)
                return true;
            if (c == Direction_E_NW)
                return true;
            if (c == Direction_E_W)
                return true;
            if (c == Direction_E_SW)
                return true;
            if (c == Direction_S_NE)
                return true;
            if (c == Direction_S_NW)
                return true;
            if (c == Direction_W_NE)
                return true;
            if (c == Direction_W_SE)
                return true;
            if (c == Direction_SE_NW)
                return true;
            if (c == Direction_SW_NE)
                return true;

            return false;
        }

        /// <summary>
        /// Indexed by GetRailIndex; entry i is one end of rail i. For example, entry 0 is the SE of
        /// N|SE and entry 4 is the W of E|W.
        /// </summary>
        public static readonly Direction[] AnimationDirections =
        {
            Direction.SE, Direction.N, Direction.SW, Direction.NW, Direction.W, Direction.SW,
            Direction.NE, Direction.NW, Direction.NE, Direction.SE, Direction.NW, Direction.SW
        };

        /// <summary>
        /// Uses the same order as the checks in IsValidRail; returns -1 for anything that is not a
        /// single rail.
        /// </summary>
        public static int GetRailIndex(DirectionMask d)
        {
            var c = d.ToInt();
            if (c == Direction_N_SE)
                return 0;
            if (c == Direction_N_S)
                return 1;
            if (c == Direction_N_SW)
                return 2;
            if (c == Direction_E_NW)
                return 3;
            if (c == Direction_E_W)
                return 4;
            if (c == Direction_E_SW)
                return 5;
            if (c == Direction_S_NE)
                return 6;
            if (c == Direction_S_NW)
                return 7;
            if (c == Direction_W_NE)
                return 8;
            if (c == Direction_W_SE)
                return 9;
            if (c == Direction_SE_NW)
                return 10;
            if (c == Direction_SW_NE)
                return 11;
            return -1;
        }

        private static readonly DirectionMask[] ValidPairs;

        /// <summary>
        /// Each of these 24 masks is two single rails sharing one direction; for example, N|SE|S
        /// holds N|SE and N|S.
        /// </summary>
        private static readonly int Direction_N_SE_S = (Direction.N | Direction.SE | Direction.S).ToInt();
        private static readonly int Direction_N_SE_SW = (Direction.N | Direction.SE | Direction.SW).ToInt();
        private static readonly int Direction_N_SE_W = (Direction.N | Direction.SE | Direction.W).ToInt();
        private static readonly int Direction_N_SE_NW = (Direction.N | Direction.SE | Direction.NW).ToInt();
        private static readonly int Direction_N_S_SW = (Direction.N | Direction.S | Direction.SW).ToInt();
        private static readonly int Direction_N_NE_S = (Direction.N | Direction.NE | Direction.S).ToInt();
        private static readonly int Direction_N_S_NW = (Direction.N | Direction.S | Direction.NW).ToInt();
        private static readonly int Direction_N_E_SW = (Direction.N | Direction.E | Direction.SW).ToInt();
        private static readonly int Direction_N_NE_SW = (Direction.N | Direction.NE | Direction.SW).ToInt();
        private static readonly int Direction_E_W_NW = (Direction.E | Direction.W | Direction.NW).ToInt();
        private static readonly int Direction_E_SW_NW = (Direction.E | Direction.SW | Direction.NW).ToInt();
        private static readonly int Direction_E_S_NW = (Direction.E | Direction.S | Direction.NW).ToInt();
        private static readonly int Direction_E_SE_NW = (Direction.E | Direction.SE | Direction.NW).ToInt();
        private static readonly int Direction_E_SW_W = (Direction.E | Direction.SW | Direction.W).ToInt();
        private static readonly int Direction_NE_E_W = (Direction.NE | Direction.E | Direction.W).ToInt();
        private static readonly int Direction_E_SE_W = (Direction.E | Direction.SE | Direction.W).ToInt();
        private static readonly int Direction_NE_E_SW = (Direction.NE | Direction.E | Direction.SW).ToInt();
        private static readonly int Direction_NE_S_NW = (Direction.NE | Direction.S | Direction.NW).ToInt();
        private static readonly int Direction_NE_S_W = (Direction.NE | Direction.S | Direction.W).ToInt();
        private static readonly int Direction_NE_S_SW = (Direction.NE | Direction.S | Direction.SW).ToInt();
        private static readonly int Direction_SE_S_NW = (Direction.SE | Direction.S | Direction.NW).ToInt();
        private static readonly int Direction_NE_SE_W = (Direction.NE | Direction.SE | Direction.W).ToInt();
        private static readonly int Direction_NE_SW_W = (Direction.NE | Direction.SW | Direction.W).ToInt();
        private static readonly int Direction_SE_W_NW = (Direction.SE | Direction.W | Direction.NW).ToInt();

        /// <summary>
        /// Two straight rails crossing: N|S with E|W, and NE|SW with NW|SE.
        /// </summary>
        private static readonly int Direction_N_E_S_W = (Direction.N | Direction.E | Direction.S | Direction.W).ToInt();
        private static readonly int Direction_NE_SE_SW_NW = (Direction.NE | Direction.SE | Direction.SW | Direction.NW).ToInt();

        /// <summary>
        /// Exact match only, so a plain single rail returns false; callers combine this with
        /// IsValidRail.
        /// </summary>
        public static bool IsValidPair(DirectionMask d)
        {
            var c = d.ToInt();
            if (c == Direction_N_SE_S)
                return true;
            if (c == Direction_N_SE_SW)
                return true;
            if (c == Direction_N_SE_W)
                return true;
            if (c == Direction_N_SE_NW)
                return true;
            if (c == Direction_N_S_SW)
                return true;
            if (c == Direction_N_NE_S)
                return true;
            if (c == Direction_N_S_NW)
                return true;
            if (c == Direction_N_E_SW)
                return true;
            if (c == Direction_N_NE_SW)
                return true;
            if (c == Direction_E_W_NW)
                return true;
            if (c == Direction_E_SW_NW)
                return true;
            if (c == Direction_E_S_NW)
                return true;
            if (c == Direction_E_SE_NW)
                return true;
            if (c == Direction_E_SW_W)
                return true;
            if (c == Direction_NE_E_W)
                return true;
            if (c == Direction_E_SE_W)
                return true;
            if (c == Direction_NE_E_SW)
                return true;
            if (c == Direction_NE_S_NW)
                return true;
            if (c == Direction_NE_S_W)
                return true;
            if (c == Direction_NE_S_SW)
                return true;
            if (c == Direction_SE_S_NW)
                return true;
            if (c == Direction_NE_SE_W)
                return true;
            if (c == Direction_NE_SW_W)
                return true;
            if (c == Direction_SE_W_NW)
                return true;
            if (c == Direction_N_E_S_W)
                return true;
            if (c == Direction_NE_SE_SW_NW)
                return true;
            return false;
        }

        /// <summary>
        /// Takes up to four directions in FirstDirection order and tests the six two-direction
        /// combinations in turn. The first single rail found goes to railsA, and every later one
        /// overwrites railsB, so both stay empty when none is valid. Example: N|E|S|W contains only
        /// N|S and E|W as single rails, so each output gets one of them.
        /// </summary>
        public static void SplitMask(DirectionMask mask, out DirectionMask railsA, out DirectionMask railsB)
        {
            var d0 = mask.FirstDirection;
            mask = mask.Without(d0);
            var d1 = mask.FirstDirection;
            mask = mask.Without(d1);
            var d2 = mask.FirstDirection;
            mask = mask.Without(d2);
            var d3 = mask.FirstDirection;

            var o0 = d0 | d1;
            var o1 = d0 | d2;
            var o2 = d0 | d3;
            var o3 = d1 | d2;
            var o4 = d1 | d3;
            var o5 = d2 | d3;

            railsA = default(DirectionMask);
            railsB = default(DirectionMask);

            if (IsValidRail(o0))
            {
                if (railsA.IsEmpty)
                    railsA = o0;
                else
                    railsB = o0;
            }

            if (IsValidRail(o1))
            {
                if (railsA.IsEmpty)
                    railsA = o1;
                else
                    railsB = o1;
            }

            if (IsValidRail(o2))
            {
                if (railsA.IsEmpty)
                    railsA = o2;
                else
                    railsB = o2;
            }

            if (IsValidRail(o3))
            {
                if (railsA.IsEmpty)
                    railsA = o3;
                else
                    railsB = o3;
            }

            if (IsValidRail(o4))
            {
                if (railsA.IsEmpty)
                    railsA = o4;
                else
                    railsB = o4;
            }

            if (IsValidRail(o5))
            {
                if (railsA.IsEmpty)
                    railsA = o5;
                else
                    railsB = o5;
            }
        }

        /// <summary> Gets rails on a given cell with "required" rail added or, gets new rails if there are no exising ones</summary>
        [NotNull]
        public static DirectionMask MergedRails(TerrainModel terrainModel, RailsModel railsModel, Vector2I cell, Direction required)
        {
            // Tries, in order: keep an existing pair, bend a single rail whose far end is loose
            // toward required, add required to what is there, and finally lay a straight line
            // through required.
            var mask = terrainModel.GetRails(railsModel, cell);
            var undeletable = terrainModel.GetUndeletable(railsModel, cell);
            // When IsValidPair matches, required is added if a pair remains; failing that,
            // required plus its opposite is added. If neither is a pair, the existing rails give
            // way to a straight line.
            if (IsValidPair(mask))
            {
                if (IsValidPair(mask | required))
                    return mask | required;
                if (IsValidPair(mask | required | required.Negative))
                    return mask | required | required.Negative;
                return required | required.Negative;
            }

            // d1 and d2 are the mask's first two directions; for a single rail they are its two
            // ends.
            var d1 = mask.FirstDirection;
            var d2 = mask.Without(d1).FirstDirection;
            // Drops d2 and bends d1 toward required only when d2 is deletable and the neighbour
            // through d2 has no rail pointing back. Example: with d1 N, d2 S and a loose S end,
            // required SE returns N|SE.
            if (d1 != Direction.Invalid && !undeletable.Contains(d2))
            {
                var mask2 = terrainModel.GetRails(railsModel, cell + d2.Delta);
                if (!mask2.Contains(d2.Negative))
                {
                    var candidate = d1 | required;
                    if (IsValidRail(candidate))
                        return candidate;
                }
            }

            // Mirror case: drops d1 and keeps d2, under the same loose-end test on d1.
            if (d2 != Direction.Invalid && !undeletable.Contains(d1))
            {
                var mask2 = terrainModel.GetRails(railsModel, cell + d1.Delta);
                if (!mask2.Contains(d1.Negative))
                {
                    var candidate = d2 | required;
                    if (IsValidRail(candidate))
                        return candidate;
                }
            }

            // Keeps every existing direction when the result is still a single rail or a listed
            // pair.
            var dir = mask | required;
            if (IsValidRail(dir) || IsValidPair(dir))
                return dir;

            // Example: E|W with required N fails above, because N|E|W is not listed, but gives the
            // crossing N|E|S|W here.
            dir = mask | required | required.Negative;
            if (IsValidRail(dir) || IsValidPair(dir))
                return dir;
            // Last resort: a straight line through the cell that discards whatever rails it had.
            return required | required.Negative;
        }
    }
}
