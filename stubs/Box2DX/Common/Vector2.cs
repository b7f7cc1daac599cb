// Stand-in for Box2DX: a small copy of its API that hands the physics work to Aether.Physics2D.
using System;
using AVector2 = nkast.Aether.Physics2D.Common.Vector2;

namespace Box2DX.Common
{
    /// <summary>
    /// Mutable 2D vector with public fields, so callers can write v.X = ... on a field.
    /// </summary>
    public struct Vector2 : IEquatable<Vector2>
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2 Zero
        {
            get { return new Vector2(0.0f, 0.0f); }
        }

        public void Set(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float Length()
        {
            return MathF.Sqrt(X * X + Y * Y);
        }

        public float LengthSquared()
        {
            return X * X + Y * Y;
        }

        /// <summary>
        /// Scales to unit length and returns the old length. A near-zero vector is left as it is
        /// and 0 is returned.
        /// </summary>
        public float Normalize()
        {
            float fLength = Length();
            if (fLength < float.Epsilon)
            {
                return 0.0f;
            }
            float fInv = 1.0f / fLength;
            X *= fInv;
            Y *= fInv;
            return fLength;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2 operator -(Vector2 v)
        {
            return new Vector2(-v.X, -v.Y);
        }

        public static Vector2 operator *(Vector2 v, float f)
        {
            return new Vector2(v.X * f, v.Y * f);
        }

        public static Vector2 operator *(float f, Vector2 v)
        {
            return new Vector2(v.X * f, v.Y * f);
        }

        public static bool operator ==(Vector2 a, Vector2 b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Vector2 a, Vector2 b)
        {
            return !(a == b);
        }

        public bool Equals(Vector2 other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2 && this == (Vector2)obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }

    /// <summary>
    /// Conversions to and from Aether's vector, for use inside this library only.
    /// </summary>
    internal static class AetherConvert
    {
        internal static AVector2 ToAether(this Vector2 v)
        {
            return new AVector2(v.X, v.Y);
        }

        internal static Vector2 ToBox2D(this AVector2 v)
        {
            return new Vector2(v.X, v.Y);
        }
    }
}
