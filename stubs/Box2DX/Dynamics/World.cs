// Stand-in for Box2DX: a small copy of its API that hands the physics work to Aether.Physics2D.
using AWorld = nkast.Aether.Physics2D.Dynamics.World;
using ABody = nkast.Aether.Physics2D.Dynamics.Body;
using ABodyType = nkast.Aether.Physics2D.Dynamics.BodyType;
using ASolverIterations = nkast.Aether.Physics2D.Dynamics.SolverIterations;
using AContact = nkast.Aether.Physics2D.Dynamics.Contacts.Contact;
using AContactSolver = nkast.Aether.Physics2D.Dynamics.Contacts.ContactSolver;
using AVelocityConstraint = nkast.Aether.Physics2D.Dynamics.Contacts.ContactVelocityConstraint;
using AManifold = nkast.Aether.Physics2D.Collision.Manifold;
using APointState = nkast.Aether.Physics2D.Collision.PointState;
using ACollision = nkast.Aether.Physics2D.Collision.Collision;
using ATransform = nkast.Aether.Physics2D.Common.Transform;
using AVector2 = nkast.Aether.Physics2D.Common.Vector2;
using ASettings = nkast.Aether.Physics2D.Settings;

namespace Box2DX.Dynamics
{
    using Box2DX.Collision;
    using Box2DX.Common;

    /// <summary>
    /// Owns bodies and joints and steps them through an Aether world.
    /// </summary>
    public class World
    {
        private readonly AWorld m_xWorld;
        private readonly bool m_bDoSleep;
        private ContactListener m_xListener;
        private Joint m_xJointList;
        private ASolverIterations m_xIterations;
        /// <summary>
        /// Inverse of the last non-zero step, used for joint reaction forces.
        /// </summary>
        internal float m_fInvDt;

        /// <summary>
        /// The bounds are not enforced; Aether's broadphase has none. With doSleep false no body
        /// ever sleeps.
        /// </summary>
        public World(AABB worldAABB, Vector2 vGravity, bool bDoSleep)
        {
            m_xWorld = new AWorld(vGravity.ToAether());
            m_bDoSleep = bDoSleep;
            m_xWorld.ContactManager.PreSolve += OnPreSolve;
            m_xWorld.ContactManager.PostSolve += OnPostSolve;
            m_xWorld.ContactManager.EndContact += OnEndContact;
        }

        /// <summary>
        /// Advances the world. The iteration count is used for both velocity and position
        /// passes. A zero step only updates contacts and keeps applied forces for the next one.
        /// </summary>
        public void Step(float fSeconds, int iIterations)
        {
            m_xIterations.VelocityIterations = iIterations;
            m_xIterations.PositionIterations = iIterations;
            m_xIterations.TOIVelocityIterations = iIterations;
            m_xIterations.TOIPositionIterations = ASettings.TOIPositionIterations;
            m_xIterations.AutoClearForces = fSeconds > 0.0f;
            if (fSeconds > 0.0f)
            {
                for (Joint xJoint = m_xJointList; xJoint != null; xJoint = xJoint.m_xNext)
                {
                    xJoint.PreStep(fSeconds);
                }
            }
            m_xWorld.Step(fSeconds, ref m_xIterations);
            if (fSeconds > 0.0f)
            {
                m_fInvDt = 1.0f / fSeconds;
                for (Joint xJoint = m_xJointList; xJoint != null; xJoint = xJoint.m_xNext)
                {
                    xJoint.PostStep();
                }
            }
        }

        public Body CreateBody(BodyDef xDef)
        {
            ABody xBody = m_xWorld.CreateBody(xDef.Position.ToAether(), xDef.Angle, ABodyType.Static);
            xBody.SleepingAllowed = xDef.AllowSleep && m_bDoSleep;
            xBody.IsBullet = xDef.IsBullet;
            return new Body(this, xBody, xDef);
        }

        /// <summary>
        /// Removes the body with its shapes and joints. Null, or a body already destroyed, is
        /// ignored.
        /// </summary>
        public void DestroyBody(Body xBody)
        {
            if (xBody == null || xBody.m_bDestroyed)
            {
                return;
            }
            xBody.m_bDestroyed = true;
            Joint[] axJoints = xBody.m_axJoints.ToArray();
            for (int i = 0; i < axJoints.Length; ++i)
            {
                DestroyJoint(axJoints[i]);
            }
            if (xBody.m_xBody.World == m_xWorld)
            {
                m_xWorld.Remove(xBody.m_xBody);
            }
        }

        /// <summary>
        /// Returns a RevoluteJoint, PrismaticJoint or DistanceJoint to match the def.
        /// </summary>
        public Joint CreateJoint(JointDef xDef)
        {
            Joint xJoint = xDef.Create(this);
            m_xWorld.Add(xJoint.m_xJoint);
            xJoint.m_xNext = m_xJointList;
            if (m_xJointList != null)
            {
                m_xJointList.m_xPrev = xJoint;
            }
            m_xJointList = xJoint;
            xJoint.GetBody1().m_axJoints.Add(xJoint);
            xJoint.GetBody2().m_axJoints.Add(xJoint);
            return xJoint;
        }

        /// <summary>
        /// Newest joint first; walk on with Joint.GetNext.
        /// </summary>
        public Joint GetJointList()
        {
            return m_xJointList;
        }

        /// <summary>
        /// Null removes the listener.
        /// </summary>
        public void SetContactListener(ContactListener xListener)
        {
            m_xListener = xListener;
        }

        private void DestroyJoint(Joint xJoint)
        {
            if (xJoint.m_xPrev != null)
            {
                xJoint.m_xPrev.m_xNext = xJoint.m_xNext;
            }
            if (xJoint.m_xNext != null)
            {
                xJoint.m_xNext.m_xPrev = xJoint.m_xPrev;
            }
            if (m_xJointList == xJoint)
            {
                m_xJointList = xJoint.m_xNext;
            }
            xJoint.m_xPrev = null;
            xJoint.m_xNext = null;
            xJoint.GetBody1().m_axJoints.Remove(xJoint);
            xJoint.GetBody2().m_axJoints.Remove(xJoint);
            if (xJoint.m_xJoint.World == m_xWorld)
            {
                m_xWorld.Remove(xJoint.m_xJoint);
            }
        }

        #region Contact reports

        /// <summary>
        /// Runs after each contact is updated and before the solver, so velocities are still
        /// those of the approach. Points new to the manifold are added, kept ones persist and
        /// vanished ones are removed.
        /// </summary>
        private void OnPreSolve(AContact xContact, ref AManifold xOldManifold)
        {
            ContactListener xListener = m_xListener;
            if (xListener == null)
            {
                return;
            }
            ACollision.GetPointStates(out var aeOld, out var aeNew, ref xOldManifold, ref xContact.Manifold);

            if (xOldManifold.PointCount > 0)
            {
                GetWorldPoints(xContact, ref xOldManifold, out AVector2 vNormal, out var avPoints);
                for (int i = 0; i < xOldManifold.PointCount; ++i)
                {
                    if (aeOld[i] == APointState.Remove)
                    {
                        xListener.Remove(MakePoint(xContact, vNormal, avPoints[i]));
                    }
                }
            }
            if (xContact.Manifold.PointCount > 0)
            {
                GetWorldPoints(xContact, ref xContact.Manifold, out AVector2 vNormal, out var avPoints);
                for (int i = 0; i < xContact.Manifold.PointCount; ++i)
                {
                    if (aeNew[i] == APointState.Add)
                    {
                        xListener.Add(MakePoint(xContact, vNormal, avPoints[i]));
                    }
                    else if (aeNew[i] == APointState.Persist)
                    {
                        xListener.Persist(MakePoint(xContact, vNormal, avPoints[i]));
                    }
                }
            }
        }

        /// <summary>
        /// A touching contact destroyed outright (bodies parted in the broadphase, a body
        /// removed) still holds its points; those are removed here. A contact that stops
        /// touching in an update has an empty manifold and was handled in OnPreSolve.
        /// </summary>
        private void OnEndContact(AContact xContact)
        {
            ContactListener xListener = m_xListener;
            if (xListener == null || xContact.Manifold.PointCount == 0)
            {
                return;
            }
            GetWorldPoints(xContact, ref xContact.Manifold, out AVector2 vNormal, out var avPoints);
            for (int i = 0; i < xContact.Manifold.PointCount; ++i)
            {
                xListener.Remove(MakePoint(xContact, vNormal, avPoints[i]));
            }
        }

        private void OnPostSolve(AContact xContact, AVelocityConstraint xImpulse)
        {
            ContactListener xListener = m_xListener;
            if (xListener == null)
            {
                return;
            }
            GetWorldPoints(xContact, ref xContact.Manifold, out AVector2 vNormal, out var avPoints);
            int iCount = System.Math.Min(xImpulse.pointCount, xContact.Manifold.PointCount);
            for (int i = 0; i < iCount; ++i)
            {
                ContactResult xResult = new ContactResult();
                xResult.Shape1 = xContact.FixtureA.Tag as Shape;
                xResult.Shape2 = xContact.FixtureB.Tag as Shape;
                xResult.Position = avPoints[i].ToBox2D();
                xResult.Normal = vNormal.ToBox2D();
                xResult.NormalImpulse = xImpulse.points[i].normalImpulse;
                xResult.TangentImpulse = xImpulse.points[i].tangentImpulse;
                xListener.Result(xResult);
            }
        }

        private static void GetWorldPoints(AContact xContact, ref AManifold xManifold, out AVector2 vNormal,
                                           out nkast.Aether.Physics2D.Common.FixedArray2<AVector2> avPoints)
        {
            ABody xBodyA = xContact.FixtureA.Body;
            ABody xBodyB = xContact.FixtureB.Body;
            xBodyA.GetTransform(out ATransform xfA);
            xBodyB.GetTransform(out ATransform xfB);
            AContactSolver.WorldManifold.Initialize(ref xManifold, ref xfA, xContact.FixtureA.Shape.Radius,
                                                    ref xfB, xContact.FixtureB.Shape.Radius, out vNormal, out avPoints);
        }

        /// <summary>
        /// Velocity is that of the point on shape 2 relative to the point on shape 1.
        /// </summary>
        private static ContactPoint MakePoint(AContact xContact, AVector2 vNormal, AVector2 vPoint)
        {
            ContactPoint xPoint = new ContactPoint();
            xPoint.Shape1 = xContact.FixtureA.Tag as Shape;
            xPoint.Shape2 = xContact.FixtureB.Tag as Shape;
            xPoint.Position = vPoint.ToBox2D();
            xPoint.Normal = vNormal.ToBox2D();
            AVector2 v1 = xContact.FixtureA.Body.GetLinearVelocityFromWorldPoint(vPoint);
            AVector2 v2 = xContact.FixtureB.Body.GetLinearVelocityFromWorldPoint(vPoint);
            xPoint.Velocity = (v2 - v1).ToBox2D();
            xPoint.Friction = xContact.Friction;
            xPoint.Restitution = xContact.Restitution;
            return xPoint;
        }

        #endregion
    }
}
