// Stand-in for Box2DX: a small copy of its API that hands the physics work to Aether.Physics2D.
using System;

namespace Box2DX.Common
{
    public static class Math
    {
        /// <summary>
        /// Returns a limited to [low, high].
        /// </summary>
        public static float Clamp(float a, float low, float high)
        {
            return MathF.Max(low, MathF.Min(a, high));
        }
    }
}
