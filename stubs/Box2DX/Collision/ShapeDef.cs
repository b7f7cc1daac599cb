// Stand-in for Box2DX: a small copy of its API that hands the physics work to Aether.Physics2D.
using Box2DX.Common;

namespace Box2DX.Collision
{
    /// <summary>
    /// Settings shared by every shape. A body's mass comes from its shapes' densities when
    /// Body.SetMassFromShapes is called; density 0 adds no mass.
    /// </summary>
    public abstract class ShapeDef
    {
        public float Density = 0.0f;
        public float Friction = 0.2f;
        public float Restitution = 0.0f;
        public FilterData Filter = new FilterData();

        /// <summary>
        /// Makes the shape object, not yet attached to a body.
        /// </summary>
        internal abstract Shape CreateShape();
    }

    /// <summary>
    /// Convex polygon in body-local coordinates, counter-clockwise. Only the first VertexCount
    /// entries of Vertices are used.
    /// </summary>
    public class PolygonDef : ShapeDef
    {
        public Vector2[] Vertices = new Vector2[8];
        public int VertexCount = 0;

        /// <summary>
        /// A box centred on the body origin, given half its width and half its height.
        /// </summary>
        public void SetAsBox(float fHalfWidth, float fHalfHeight)
        {
            if (Vertices == null || Vertices.Length < 4)
            {
                Vertices = new Vector2[8];
            }
            VertexCount = 4;
            Vertices[0].Set(-fHalfWidth, -fHalfHeight);
            Vertices[1].Set(fHalfWidth, -fHalfHeight);
            Vertices[2].Set(fHalfWidth, fHalfHeight);
            Vertices[3].Set(-fHalfWidth, fHalfHeight);
        }

        internal override Shape CreateShape()
        {
            return new PolygonShape(Vertices, VertexCount);
        }
    }

    /// <summary>
    /// Circle centred on the body origin.
    /// </summary>
    public class CircleDef : ShapeDef
    {
        public float Radius = 1.0f;

        internal override Shape CreateShape()
        {
            return new CircleShape(Radius);
        }
    }
}
