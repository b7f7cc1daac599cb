using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace ObsaRa
{
    public struct Polygon
    {
        public VertexPositionNormalTexture[] m_axVertices;
        public short[] m_aiIndices;

        public int m_iVerticesCount;
        /// <summary>
        /// Three indices per triangle, so this count is a multiple of 3.
        /// </summary>
        public int m_iIndicesCount;         //will always be a factor of 3.  for triangleStrip.
    }
}
