// Stand-in for Box2DX: a small copy of its API that hands the physics work to Aether.Physics2D.
using AJ = nkast.Aether.Physics2D.Dynamics.Joints;

namespace Box2DX.Dynamics
{
    using Box2DX.Common;

    /// <summary>
    /// Settings for World.CreateJoint. Anchors and axes are in the local coordinates of their
    /// body. A def can be filled by Initialize or field by field, and can be reused.
    /// </summary>
    public abstract class JointDef
    {
        public Body Body1;
        public Body Body2;
        /// <summary>
        /// Whether the two joined bodies still collide with each other.
        /// </summary>
        public bool CollideConnected;

        internal abstract Joint Create(World xWorld);
    }

    /// <summary>
    /// Pins two bodies at a point. The joint angle is body2's angle minus body1's minus
    /// ReferenceAngle; a limit keeps it in [LowerAngle, UpperAngle], and a motor drives the
    /// relative speed to MotorSpeed with at most MaxMotorTorque.
    /// </summary>
    public class RevoluteJointDef : JointDef
    {
        public Vector2 LocalAnchor1;
        public Vector2 LocalAnchor2;
        public float ReferenceAngle;
        public bool EnableLimit;
        public float LowerAngle;
        public float UpperAngle;
        public bool EnableMotor;
        public float MotorSpeed;
        public float MaxMotorTorque;

        /// <summary>
        /// Uses a world anchor and the bodies' current angle difference as the reference.
        /// </summary>
        public void Initialize(Body xBody1, Body xBody2, Vector2 vAnchor)
        {
            Body1 = xBody1;
            Body2 = xBody2;
            LocalAnchor1 = xBody1.GetLocalPoint(vAnchor);
            LocalAnchor2 = xBody2.GetLocalPoint(vAnchor);
            ReferenceAngle = xBody2.GetAngle() - xBody1.GetAngle();
        }

        internal override Joint Create(World xWorld)
        {
            AJ.RevoluteJoint xJoint = new AJ.RevoluteJoint(Body1.m_xBody, Body2.m_xBody,
                                                           LocalAnchor1.ToAether(), LocalAnchor2.ToAether());
            xJoint.ReferenceAngle = ReferenceAngle;
            xJoint.SetLimits(LowerAngle, UpperAngle);
            xJoint.LimitEnabled = EnableLimit;
            xJoint.MaxMotorTorque = MaxMotorTorque;
            xJoint.MotorSpeed = MotorSpeed;
            xJoint.MotorEnabled = EnableMotor;
            return new RevoluteJoint(xWorld, this, xJoint);
        }
    }

    /// <summary>
    /// Lets body2 slide along an axis fixed in body1, with no relative rotation. The
    /// translation is limited to [LowerTranslation, UpperTranslation] when EnableLimit is set.
    /// </summary>
    public class PrismaticJointDef : JointDef
    {
        public Vector2 LocalAnchor1;
        public Vector2 LocalAnchor2;
        public Vector2 LocalAxis1 = new Vector2(1.0f, 0.0f);
        public float ReferenceAngle;
        public bool EnableLimit;
        public float LowerTranslation;
        public float UpperTranslation;
        public bool EnableMotor;
        public float MotorSpeed;
        public float MaxMotorForce;

        /// <summary>
        /// Uses a world anchor and a world axis, and the bodies' current angle difference.
        /// </summary>
        public void Initialize(Body xBody1, Body xBody2, Vector2 vAnchor, Vector2 vAxis)
        {
            Body1 = xBody1;
            Body2 = xBody2;
            LocalAnchor1 = xBody1.GetLocalPoint(vAnchor);
            LocalAnchor2 = xBody2.GetLocalPoint(vAnchor);
            LocalAxis1 = xBody1.GetLocalVector(vAxis);
            ReferenceAngle = xBody2.GetAngle() - xBody1.GetAngle();
        }

        internal override Joint Create(World xWorld)
        {
            // Aether takes the axis in world coordinates and stores it relative to body A.
            AJ.PrismaticJoint xJoint = new AJ.PrismaticJoint(Body1.m_xBody, Body2.m_xBody,
                                                             LocalAnchor1.ToAether(), LocalAnchor2.ToAether(),
                                                             Body1.GetWorldVector(LocalAxis1).ToAether());
            xJoint.ReferenceAngle = ReferenceAngle;
            xJoint.SetLimits(LowerTranslation, UpperTranslation);
            xJoint.LimitEnabled = EnableLimit;
            xJoint.MaxMotorForce = MaxMotorForce;
            xJoint.MotorSpeed = MotorSpeed;
            xJoint.MotorEnabled = EnableMotor;
            return new PrismaticJoint(xWorld, this, xJoint);
        }
    }

    /// <summary>
    /// Keeps the anchors Length apart. FrequencyHz 0 makes it rigid; above 0 it is a spring
    /// with that frequency, damped by DampingRatio (1 is critical).
    /// </summary>
    public class DistanceJointDef : JointDef
    {
        public Vector2 LocalAnchor1;
        public Vector2 LocalAnchor2;
        public float Length = 1.0f;
        public float FrequencyHz;
        public float DampingRatio;

        /// <summary>
        /// Uses two world anchors; Length becomes their distance.
        /// </summary>
        public void Initialize(Body xBody1, Body xBody2, Vector2 vAnchor1, Vector2 vAnchor2)
        {
            Body1 = xBody1;
            Body2 = xBody2;
            LocalAnchor1 = xBody1.GetLocalPoint(vAnchor1);
            LocalAnchor2 = xBody2.GetLocalPoint(vAnchor2);
            Length = (vAnchor2 - vAnchor1).Length();
        }

        internal override Joint Create(World xWorld)
        {
            AJ.DistanceJoint xJoint = new AJ.DistanceJoint(Body1.m_xBody, Body2.m_xBody,
                                                           LocalAnchor1.ToAether(), LocalAnchor2.ToAether());
            xJoint.Length = Length;
            xJoint.Frequency = FrequencyHz;
            xJoint.DampingRatio = DampingRatio;
            return new DistanceJoint(xWorld, this, xJoint);
        }
    }
}
