// Stand-in for Box2DX: a small copy of its API that hands the physics work to Aether.Physics2D.
using Box2DX.Common;

namespace Box2DX.Collision
{
    /// <summary>
    /// Axis-aligned box. The bounds are public fields so their X and Y can be set in place.
    /// </summary>
    public struct AABB
    {
        public Vector2 LowerBound;
        public Vector2 UpperBound;
    }
}
