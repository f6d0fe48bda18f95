using System;

namespace Hull.Types
{
    /// <summary>
    /// Integer cell coordinate on the grid. The fields are public because level files store the
    /// struct field by field.
    /// </summary>
    public struct Vector2I : IEquatable<Vector2I>
    {
        public int X;
        public int Y;

        public static readonly Vector2I Zero = new Vector2I(0, 0);

        public Vector2I(int x, int y)
        {
            X = x;
            Y = y;
        }

        public float Magnitude
        {
            get { return (float)Math.Sqrt((double)X * X + (double)Y * Y); }
        }

        /// <summary>Each component clamped to -1..1, e.g. (2,-5) gives the step (1,-1).</summary>
        public Vector2I Clamped()
        {
            return new Vector2I(Math.Sign(X), Math.Sign(Y));
        }

        public static Vector2I operator +(Vector2I a, Vector2I b) { return new Vector2I(a.X + b.X, a.Y + b.Y); }
        public static Vector2I operator -(Vector2I a, Vector2I b) { return new Vector2I(a.X - b.X, a.Y - b.Y); }
        public static Vector2I operator *(Vector2I a, int k) { return new Vector2I(a.X * k, a.Y * k); }
        public static Vector2I operator /(Vector2I a, int k) { return new Vector2I(a.X / k, a.Y / k); }
        public static bool operator ==(Vector2I a, Vector2I b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2I a, Vector2I b) { return !(a == b); }

        public bool Equals(Vector2I other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector2I && this == (Vector2I)obj; }
        public override int GetHashCode() { return X * 73856093 ^ Y * 19349663; }
    }
}
