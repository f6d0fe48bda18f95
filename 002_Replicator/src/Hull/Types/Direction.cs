using System;
using System.Collections.Generic;
using System.Numerics;

namespace Hull.Types
{
    /// <summary>
    /// One of the eight compass steps on the cell grid, kept as its bit in a DirectionMask:
    /// N, NE, E, SE, S, SW, W, NW clockwise from bit 0. E is +X and N is +Y.
    /// None and Invalid carry no bit, so they add nothing to a mask and have no delta.
    /// The field is public because level files store the struct field by field.
    /// </summary>
    public struct Direction : IEquatable<Direction>
    {
        public int Bit;

        public static readonly Direction N = new Direction(0);
        public static readonly Direction NE = new Direction(1);
        public static readonly Direction E = new Direction(2);
        public static readonly Direction SE = new Direction(3);
        public static readonly Direction S = new Direction(4);
        public static readonly Direction SW = new Direction(5);
        public static readonly Direction W = new Direction(6);
        public static readonly Direction NW = new Direction(7);

        public static readonly Direction None = default(Direction);
        public static readonly Direction Invalid = default(Direction);

        public static readonly IEnumerable<Direction> All = new[] { N, NE, E, SE, S, SW, W, NW };
        public static readonly IEnumerable<Direction> All4 = new[] { N, E, S, W };

        private static readonly int[] DeltaX = { 0, 1, 1, 1, 0, -1, -1, -1 };
        private static readonly int[] DeltaY = { 1, 1, 0, -1, -1, -1, 0, 1 };

        private Direction(int index)
        {
            Bit = 1 << index;
        }

        /// <summary>0..7 clockwise from N, or -1 for None/Invalid.</summary>
        internal int Index
        {
            get { return Bit == 0 ? -1 : BitOperations.TrailingZeroCount(Bit); }
        }

        private Direction Turned(int steps)
        {
            return Bit == 0 ? this : new Direction((Index + steps + 8) % 8);
        }

        public Vector2I Delta
        {
            get { return Bit == 0 ? Vector2I.Zero : new Vector2I(DeltaX[Index], DeltaY[Index]); }
        }

        public Direction Negative { get { return Turned(4); } }
        public Direction NextCW { get { return Turned(1); } }
        public Direction NextCCW { get { return Turned(-1); } }

        /// <summary>The direction of a step whose components are in -1..1; Invalid for (0,0).</summary>
        public static Direction FromDelta(Vector2I delta)
        {
            for (int i = 0; i < 8; i++)
            {
                if (DeltaX[i] == delta.X && DeltaY[i] == delta.Y)
                    return new Direction(i);
            }
            return Invalid;
        }

        public static DirectionMask operator |(Direction a, Direction b) { return new DirectionMask(a.Bit | b.Bit); }
        public static bool operator ==(Direction a, Direction b) { return a.Bit == b.Bit; }
        public static bool operator !=(Direction a, Direction b) { return a.Bit != b.Bit; }

        public bool Equals(Direction other) { return Bit == other.Bit; }
        public override bool Equals(object obj) { return obj is Direction && Bit == ((Direction)obj).Bit; }
        public override int GetHashCode() { return Bit; }
    }
}
