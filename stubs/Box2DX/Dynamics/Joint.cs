// Stand-in for Box2DX: a small copy of its API that hands the physics work to Aether.Physics2D.
using System;
using AJ = nkast.Aether.Physics2D.Dynamics.Joints;

namespace Box2DX.Dynamics
{
    using Box2DX.Common;

    public enum JointType
    {
        UnknownJoint,
        RevoluteJoint,
        PrismaticJoint,
        DistanceJoint,
    }

    /// <summary>
    /// A live joint made by World.CreateJoint; an Aether joint does the work.
    /// </summary>
    public abstract class Joint
    {
        internal readonly AJ.Joint m_xJoint;
        internal Joint m_xPrev;
        internal Joint m_xNext;
        private readonly World m_xWorld;
        private readonly Body m_xBody1;
        private readonly Body m_xBody2;
        private readonly JointType m_eType;

        internal Joint(World xWorld, JointDef xDef, AJ.Joint xJoint, JointType eType)
        {
            m_xWorld = xWorld;
            m_xJoint = xJoint;
            m_xBody1 = xDef.Body1;
            m_xBody2 = xDef.Body2;
            m_eType = eType;
            xJoint.CollideConnected = xDef.CollideConnected;
            xJoint.Tag = this;
        }

        /// <summary>
        /// Free for the caller; the joint never reads it.
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// Force the joint applied on body2 in the last non-zero step.
        /// </summary>
        public Vector2 ReactionForce
        {
            get { return m_xJoint.GetReactionForce(m_xWorld.m_fInvDt).ToBox2D(); }
        }

        public Body GetBody1()
        {
            return m_xBody1;
        }

        public Body GetBody2()
        {
            return m_xBody2;
        }

        /// <summary>
        /// Next joint in the world's list; null after the last.
        /// </summary>
        public Joint GetNext()
        {
            return m_xNext;
        }

        public new JointType GetType()
        {
            return m_eType;
        }

        /// <summary>
        /// Called by World.Step before each step of fDt seconds (fDt > 0).
        /// </summary>
        internal virtual void PreStep(float fDt)
        {
        }

        /// <summary>
        /// Called by World.Step after each step that PreStep prepared.
        /// </summary>
        internal virtual void PostStep()
        {
        }
    }

    public class RevoluteJoint : Joint
    {
        // Limits closer than this are held as one fixed angle by Aether.
        private const float c_fEqualRange = 0.07f;
        private readonly AJ.RevoluteJoint m_xRevolute;
        private float m_fLowerAngle;
        private float m_fUpperAngle;
        private float m_fMotorSpeed;

        internal RevoluteJoint(World xWorld, JointDef xDef, AJ.RevoluteJoint xJoint)
            : base(xWorld, xDef, xJoint, JointType.RevoluteJoint)
        {
            m_xRevolute = xJoint;
            m_fLowerAngle = xJoint.LowerLimit;
            m_fUpperAngle = xJoint.UpperLimit;
            m_fMotorSpeed = xJoint.MotorSpeed;
        }

        /// <summary>
        /// Body2 angle minus body1 angle minus the reference angle, in radians.
        /// </summary>
        public float JointAngle
        {
            get { return m_xRevolute.JointAngle; }
        }

        public float MotorSpeed
        {
            get { return m_fMotorSpeed; }
            set
            {
                m_fMotorSpeed = value;
                m_xRevolute.MotorSpeed = value;
            }
        }

        // The next three are written on live joints and act from the next step.

        public float _lowerAngle
        {
            get { return m_fLowerAngle; }
            set
            {
                m_fLowerAngle = value;
                m_xRevolute.LowerLimit = value;
            }
        }

        public float _upperAngle
        {
            get { return m_fUpperAngle; }
            set
            {
                m_fUpperAngle = value;
                m_xRevolute.UpperLimit = value;
            }
        }

        public bool _enableLimit
        {
            get { return m_xRevolute.LimitEnabled; }
            set { m_xRevolute.LimitEnabled = value; }
        }

        /// <summary>
        /// Aether only holds a limit that the joint is already at when a step starts, so a fast
        /// joint can run well past it within one step. For that one step a joint about to cross
        /// a limit is stopped where it is, and a motor never aims past a limit.
        /// </summary>
        internal override void PreStep(float fDt)
        {
            float fLower = m_fLowerAngle;
            float fUpper = m_fUpperAngle;
            float fSpeed = m_fMotorSpeed;
            if (m_xRevolute.LimitEnabled && fUpper - fLower >= c_fEqualRange)
            {
                float fAngle = m_xRevolute.JointAngle;
                float fReach = fAngle + m_xRevolute.JointSpeed * fDt;
                if (fAngle < fUpper && fReach > fUpper && fAngle - fLower >= c_fEqualRange)
                {
                    fUpper = fAngle - 1e-5f;
                }
                else if (fAngle > fLower && fReach < fLower && fUpper - fAngle >= c_fEqualRange)
                {
                    fLower = fAngle + 1e-5f;
                }
                if (m_xRevolute.MotorEnabled && fSpeed > 0.0f && fAngle < m_fUpperAngle)
                {
                    fSpeed = MathF.Min(fSpeed, (m_fUpperAngle - fAngle) / fDt);
                }
                else if (m_xRevolute.MotorEnabled && fSpeed < 0.0f && fAngle > m_fLowerAngle)
                {
                    fSpeed = MathF.Max(fSpeed, (m_fLowerAngle - fAngle) / fDt);
                }
            }
            Apply(fLower, fUpper, fSpeed);
        }

        internal override void PostStep()
        {
            Apply(m_fLowerAngle, m_fUpperAngle, m_fMotorSpeed);
        }

        /// <summary>
        /// Aether wakes the bodies on every write, so only changes are written.
        /// </summary>
        private void Apply(float fLower, float fUpper, float fSpeed)
        {
            if (m_xRevolute.LowerLimit != fLower || m_xRevolute.UpperLimit != fUpper)
            {
                m_xRevolute.SetLimits(fLower, fUpper);
            }
            if (m_xRevolute.MotorSpeed != fSpeed)
            {
                m_xRevolute.MotorSpeed = fSpeed;
            }
        }
    }

    public class PrismaticJoint : Joint
    {
        internal PrismaticJoint(World xWorld, JointDef xDef, AJ.PrismaticJoint xJoint)
            : base(xWorld, xDef, xJoint, JointType.PrismaticJoint)
        {
        }
    }

    public class DistanceJoint : Joint
    {
        private readonly AJ.DistanceJoint m_xDistance;

        internal DistanceJoint(World xWorld, JointDef xDef, AJ.DistanceJoint xJoint)
            : base(xWorld, xDef, xJoint, JointType.DistanceJoint)
        {
            m_xDistance = xJoint;
        }

        /// <summary>
        /// Spring frequency, written on the live joint; 0 makes it rigid.
        /// </summary>
        public float _frequencyHz
        {
            get { return m_xDistance.Frequency; }
            set { m_xDistance.Frequency = value; }
        }
    }
}
