// Stand-in for Box2DX: a small copy of its API that hands the physics work to Aether.Physics2D.
namespace Box2DX.Collision
{
    /// <summary>
    /// Collision filter of a shape. Two shapes with the same non-zero GroupIndex always collide
    /// when it is positive and never when it is negative; otherwise each shape's MaskBits must
    /// share a bit with the other's CategoryBits. Public fields, so XmlSerializer can save it.
    /// </summary>
    public struct FilterData
    {
        public ushort CategoryBits;
        public ushort MaskBits;
        public short GroupIndex;

        /// <summary>
        /// Category 1, colliding with every category, no group.
        /// </summary>
        public FilterData()
        {
            CategoryBits = 0x0001;
            MaskBits = 0xFFFF;
            GroupIndex = 0;
        }
    }
}
