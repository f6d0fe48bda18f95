using System;

namespace Hull.Types
{
    /// <summary>
    /// A set of directions (the rail ends in a cell) as bits, one per Direction. The field is
    /// public because level files store the struct field by field.
    /// </summary>
    public struct DirectionMask : IEquatable<DirectionMask>
    {
        public int Bits;

        public static readonly DirectionMask Empty = default(DirectionMask);

        public DirectionMask(int bits)
        {
            Bits = bits & 0xFF;
        }

        public bool IsEmpty
        {
            get { return Bits == 0; }
        }

        /// <summary>The set direction that comes first clockwise from N; Invalid when empty.</summary>
        public Direction FirstDirection
        {
            get { return Bits == 0 ? Direction.Invalid : new Direction { Bit = Bits & -Bits }; }
        }

        /// <summary>Every direction turned by 90 degrees counter-clockwise (two steps).</summary>
        public DirectionMask NextCCW4
        {
            get { return new DirectionMask((Bits >> 2) | (Bits << 6)); }
        }

        public int ToInt()
        {
            return Bits;
        }

        public bool Contains(Direction direction)
        {
            return direction.Bit != 0 && (Bits & direction.Bit) == direction.Bit;
        }

        public DirectionMask Without(DirectionMask mask)
        {
            return new DirectionMask(Bits & ~mask.Bits);
        }

        public static DirectionMask operator |(DirectionMask a, DirectionMask b) { return new DirectionMask(a.Bits | b.Bits); }
        public static implicit operator DirectionMask(Direction direction) { return new DirectionMask(direction.Bit); }
        public static DirectionMask operator &(DirectionMask a, DirectionMask b) { return new DirectionMask(a.Bits & b.Bits); }
        public static bool operator ==(DirectionMask a, DirectionMask b) { return a.Bits == b.Bits; }
        public static bool operator !=(DirectionMask a, DirectionMask b) { return a.Bits != b.Bits; }

        public bool Equals(DirectionMask other) { return Bits == other.Bits; }
        public override bool Equals(object obj) { return obj is DirectionMask && Bits == ((DirectionMask)obj).Bits; }
        public override int GetHashCode() { return Bits; }
    }
}
