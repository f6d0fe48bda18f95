using System;

namespace Hull.Types
{
    /// <summary>
    /// Four integers, e.g. the corner heights of a terrain cell. The indexer reads X, Y, Z, W as
    /// 0..3. The fields are public because level files store the struct field by field.
    /// </summary>
    public struct Vector4I : IEquatable<Vector4I>
    {
        public int X;
        public int Y;
        public int Z;
        public int W;

        public Vector4I(int x, int y, int z, int w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public int this[int i]
        {
            get
            {
                switch (i)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    case 3: return W;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public static bool operator ==(Vector4I a, Vector4I b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(Vector4I a, Vector4I b) { return !(a == b); }

        public bool Equals(Vector4I other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector4I && this == (Vector4I)obj; }
        public override int GetHashCode() { return ((X * 397 ^ Y) * 397 ^ Z) * 397 ^ W; }
    }
}
