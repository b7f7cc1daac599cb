// Stand-in for Box2DX: a small copy of its API that hands the physics work to Aether.Physics2D.
using System;

namespace Box2DX.Common
{
    /// <summary>
    /// A body's transform: origin position and rotation angle in radians.
    /// </summary>
    public struct XForm
    {
        public Vector2 Position;
        public float Angle;

        public XForm(Vector2 position, float angle)
        {
            Position = position;
            Angle = angle;
        }

        /// <summary>
        /// Maps a body-local point to world coordinates.
        /// </summary>
        internal Vector2 Apply(Vector2 vLocal)
        {
            float fCos = MathF.Cos(Angle);
            float fSin = MathF.Sin(Angle);
            return new Vector2(Position.X + fCos * vLocal.X - fSin * vLocal.Y,
                               Position.Y + fSin * vLocal.X + fCos * vLocal.Y);
        }
    }
}
