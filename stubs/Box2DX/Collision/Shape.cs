// Stand-in for Box2DX: a small copy of its API that hands the physics work to Aether.Physics2D.
using System;
using Box2DX.Common;
using Box2DX.Dynamics;
using AFixture = nkast.Aether.Physics2D.Dynamics.Fixture;
using ACategory = nkast.Aether.Physics2D.Dynamics.Category;
using AShape = nkast.Aether.Physics2D.Collision.Shapes.Shape;
using APolygonShape = nkast.Aether.Physics2D.Collision.Shapes.PolygonShape;
using ACircleShape = nkast.Aether.Physics2D.Collision.Shapes.CircleShape;
using AVertices = nkast.Aether.Physics2D.Common.Vertices;
using ASettings = nkast.Aether.Physics2D.Settings;

namespace Box2DX.Collision
{
    public enum ShapeType
    {
        UnknownShape = -1,
        CircleShape,
        PolygonShape,
    }

    /// <summary>
    /// A shape attached to a body. It keeps its own copy of the geometry it was made from and
    /// lets an Aether fixture do the collision work.
    /// </summary>
    public abstract class Shape
    {
        private readonly ShapeType m_eType;
        private AFixture m_xFixture;
        private Body m_xBody;
        private FilterData m_xFilter;
        private float m_fDensity;
        internal Shape m_xNext;

        protected Shape(ShapeType eType)
        {
            m_eType = eType;
        }

        public float Friction
        {
            get { return m_xFixture.Friction; }
        }

        public float Restitution
        {
            get { return m_xFixture.Restitution; }
        }

        public FilterData FilterData
        {
            get { return m_xFilter; }
        }

        internal float Density
        {
            get { return m_fDensity; }
        }

        public Body GetBody()
        {
            return m_xBody;
        }

        /// <summary>
        /// Next shape of the same body, in creation order; null after the last.
        /// </summary>
        public Shape GetNext()
        {
            return m_xNext;
        }

        public new ShapeType GetType()
        {
            return m_eType;
        }

        /// <summary>
        /// World bounds of this shape when its body has the transform xf.
        /// </summary>
        public abstract void ComputeAABB(out AABB aabb, XForm xf);

        internal abstract AShape CreateAetherShape(float fDensity);

        /// <summary>
        /// Hooks the shape to its body and fixture and copies the def's material and filter.
        /// The fixture must already be on the body, as Aether refilters through it.
        /// </summary>
        internal void Attach(Body xBody, AFixture xFixture, ShapeDef xDef)
        {
            m_xBody = xBody;
            m_xFixture = xFixture;
            m_xFilter = xDef.Filter;
            m_fDensity = xDef.Density;
            xFixture.Tag = this;
            xFixture.Friction = xDef.Friction;
            xFixture.Restitution = xDef.Restitution;
            xFixture.CollisionCategories = (ACategory)xDef.Filter.CategoryBits;
            xFixture.CollidesWith = (ACategory)xDef.Filter.MaskBits;
            xFixture.CollisionGroup = xDef.Filter.GroupIndex;
        }
    }

    public class PolygonShape : Shape
    {
        private readonly Vector2[] m_avVertices;

        internal PolygonShape(Vector2[] avVertices, int iVertexCount)
            : base(ShapeType.PolygonShape)
        {
            m_avVertices = new Vector2[iVertexCount];
            Array.Copy(avVertices, m_avVertices, iVertexCount);
        }

        public int VertexCount
        {
            get { return m_avVertices.Length; }
        }

        /// <summary>
        /// Body-local vertices in the order the def gave them.
        /// </summary>
        public Vector2[] GetVertices()
        {
            return m_avVertices;
        }

        public override void ComputeAABB(out AABB aabb, XForm xf)
        {
            aabb.LowerBound = new Vector2(float.MaxValue, float.MaxValue);
            aabb.UpperBound = new Vector2(-float.MaxValue, -float.MaxValue);
            for (int i = 0; i < m_avVertices.Length; ++i)
            {
                Vector2 v = xf.Apply(m_avVertices[i]);
                aabb.LowerBound.Set(MathF.Min(aabb.LowerBound.X, v.X), MathF.Min(aabb.LowerBound.Y, v.Y));
                aabb.UpperBound.Set(MathF.Max(aabb.UpperBound.X, v.X), MathF.Max(aabb.UpperBound.Y, v.Y));
            }
        }

        internal override AShape CreateAetherShape(float fDensity)
        {
            // Aether sizes its clipping buffers by this setting, so larger polygons raise it.
            if (m_avVertices.Length > ASettings.MaxPolygonVertices)
            {
                ASettings.MaxPolygonVertices = m_avVertices.Length;
            }
            AVertices axVertices = new AVertices(m_avVertices.Length);
            for (int i = 0; i < m_avVertices.Length; ++i)
            {
                axVertices.Add(m_avVertices[i].ToAether());
            }
            return new APolygonShape(axVertices, fDensity);
        }
    }

    public class CircleShape : Shape
    {
        private readonly float m_fRadius;

        internal CircleShape(float fRadius)
            : base(ShapeType.CircleShape)
        {
            m_fRadius = fRadius;
        }

        public float GetRadius()
        {
            return m_fRadius;
        }

        public override void ComputeAABB(out AABB aabb, XForm xf)
        {
            aabb.LowerBound = new Vector2(xf.Position.X - m_fRadius, xf.Position.Y - m_fRadius);
            aabb.UpperBound = new Vector2(xf.Position.X + m_fRadius, xf.Position.Y + m_fRadius);
        }

        internal override AShape CreateAetherShape(float fDensity)
        {
            return new ACircleShape(m_fRadius, fDensity);
        }
    }
}
