// Stand-in for Box2DX: a small copy of its API that hands the physics work to Aether.Physics2D.
using System.Collections.Generic;
using ABody = nkast.Aether.Physics2D.Dynamics.Body;
using ABodyType = nkast.Aether.Physics2D.Dynamics.BodyType;
using AFixture = nkast.Aether.Physics2D.Dynamics.Fixture;

namespace Box2DX.Dynamics
{
    using Box2DX.Collision;
    using Box2DX.Common;

    /// <summary>
    /// Settings for World.CreateBody. The values are copied, so one def can be reused.
    /// </summary>
    public class BodyDef
    {
        public Vector2 Position;
        public float Angle;
        public bool AllowSleep = true;
        public bool IsSleeping;
        public bool IsBullet;
    }

    /// <summary>
    /// A rigid body. It is static until SetMassFromShapes finds a shape with density, then
    /// dynamic. Its position is the body origin, not the centre of mass.
    /// </summary>
    public class Body
    {
        internal readonly ABody m_xBody;
        internal readonly List<Joint> m_axJoints = new List<Joint>();
        internal bool m_bDestroyed;
        private readonly World m_xWorld;
        private Shape m_xShapeList;
        private Shape m_xLastShape;
        private object m_xUserData;
        private bool m_bStartAsleep;

        internal Body(World xWorld, ABody xBody, BodyDef xDef)
        {
            m_xWorld = xWorld;
            m_xBody = xBody;
            m_bStartAsleep = xDef.IsSleeping;
            xBody.Tag = this;
        }

        public Shape CreateShape(ShapeDef xDef)
        {
            Shape xShape = xDef.CreateShape();
            AFixture xFixture = m_xBody.CreateFixture(xShape.CreateAetherShape(xDef.Density));
            xShape.Attach(this, xFixture, xDef);
            if (m_xLastShape == null)
            {
                m_xShapeList = xShape;
            }
            else
            {
                m_xLastShape.m_xNext = xShape;
            }
            m_xLastShape = xShape;
            return xShape;
        }

        /// <summary>
        /// Computes mass from the shapes' densities. Any density makes the body dynamic; none
        /// leaves it static. A body defined as sleeping goes to sleep once it is dynamic.
        /// </summary>
        public void SetMassFromShapes()
        {
            bool bHasMass = false;
            for (Shape xShape = m_xShapeList; xShape != null; xShape = xShape.m_xNext)
            {
                bHasMass |= xShape.Density > 0.0f;
            }
            ABodyType eType = bHasMass ? ABodyType.Dynamic : ABodyType.Static;
            if (m_xBody.BodyType != eType)
            {
                m_xBody.BodyType = eType;
            }
            else
            {
                m_xBody.ResetMassData();
            }
            if (bHasMass && m_bStartAsleep && m_xBody.SleepingAllowed)
            {
                m_xBody.Awake = false;
            }
            m_bStartAsleep = false;
        }

        /// <summary>
        /// First shape, in creation order; walk on with Shape.GetNext.
        /// </summary>
        public Shape GetShapeList()
        {
            return m_xShapeList;
        }

        public Vector2 GetPosition()
        {
            return m_xBody.Position.ToBox2D();
        }

        public float GetAngle()
        {
            return m_xBody.Rotation;
        }

        public XForm GetXForm()
        {
            return new XForm(GetPosition(), GetAngle());
        }

        /// <summary>
        /// Moves the body origin and sets the angle. Returns false for a destroyed body, which is
        /// still moved but no longer in the world.
        /// </summary>
        public bool SetXForm(Vector2 vPosition, float fAngle)
        {
            if (m_xBody.World == null)
            {
                m_xBody.Position = vPosition.ToAether();
                m_xBody.Rotation = fAngle;
                return false;
            }
            m_xBody.SetTransform(vPosition.ToAether(), fAngle);
            return true;
        }

        /// <summary>
        /// Velocity of the centre of mass.
        /// </summary>
        public Vector2 GetLinearVelocity()
        {
            return m_xBody.LinearVelocity.ToBox2D();
        }

        public void SetLinearVelocity(Vector2 v)
        {
            m_xBody.LinearVelocity = v.ToAether();
        }

        public float GetAngularVelocity()
        {
            return m_xBody.AngularVelocity;
        }

        public void SetAngularVelocity(float w)
        {
            m_xBody.AngularVelocity = w;
        }

        /// <summary>
        /// Impulse at a world point; wakes the body. No effect on a static body.
        /// </summary>
        public void ApplyImpulse(Vector2 vImpulse, Vector2 vPoint)
        {
            m_xBody.ApplyLinearImpulse(vImpulse.ToAether(), vPoint.ToAether());
        }

        /// <summary>
        /// Torque for the next step; wakes the body. No effect on a static body.
        /// </summary>
        public void ApplyTorque(float fTorque)
        {
            m_xBody.ApplyTorque(fTorque);
        }

        public Vector2 GetWorldCenter()
        {
            return m_xBody.WorldCenter.ToBox2D();
        }

        public Vector2 GetWorldPoint(Vector2 vLocal)
        {
            return m_xBody.GetWorldPoint(vLocal.ToAether()).ToBox2D();
        }

        public Vector2 GetLocalPoint(Vector2 vWorld)
        {
            return m_xBody.GetLocalPoint(vWorld.ToAether()).ToBox2D();
        }

        internal Vector2 GetLocalVector(Vector2 vWorld)
        {
            return m_xBody.GetLocalVector(vWorld.ToAether()).ToBox2D();
        }

        internal Vector2 GetWorldVector(Vector2 vLocal)
        {
            return m_xBody.GetWorldVector(vLocal.ToAether()).ToBox2D();
        }

        /// <summary>
        /// Zero for a static body.
        /// </summary>
        public float GetMass()
        {
            return IsStatic() ? 0.0f : m_xBody.Mass;
        }

        public bool IsStatic()
        {
            return m_xBody.BodyType == ABodyType.Static;
        }

        public bool IsSleeping()
        {
            return !m_xBody.Awake;
        }

        public object GetUserData()
        {
            return m_xUserData;
        }

        public void SetUserData(object xData)
        {
            m_xUserData = xData;
        }
    }
}
