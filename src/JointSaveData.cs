/*
 * Plain data holders for three kinds of joints, each linking two bodies named by numeric IDs along
 * with anchors and limit or motor settings; JointSaveData gathers them into one list per kind.
 */
namespace ObsaRa
{
	using System.Collections.Generic;

	using Microsoft.Xna.Framework;

	public class DistanceJointSaveData
	{
		/// <summary>
		/// Bodies are referenced by uint ID, not by object, so these records hold no links to live
		/// objects.
		/// </summary>
		public uint m_iBodyID1;
		public uint m_iBodyID2;
		public bool m_bCollideConnected;

		public float m_fDampingRatio;
		public float m_fFrequencyHz;

		public Vector2 m_vAnchor1;
		public Vector2 m_vAnchor2;

		public float m_fLength;
	}

	public class RevoluteJointSaveData
	{
		public uint m_iBodyID1;
		public uint m_iBodyID2;
		public bool m_bCollideConnected;
		public Vector2 m_vAnchor1;
		public Vector2 m_vAnchor2;
		public float m_fLowerAngle;
		public float m_fUpperAngle;
		public bool m_bEnableLimit;
		public float m_fMaxMotorTorque;
		public float m_fMotorSpeed;
		public bool m_bEnableMotor;
		public float m_fReferenceAngle;
	}

	public class PrismaticJointSaveData
	{
		public uint m_iBodyID1;
		public uint m_iBodyID2;
		public bool m_bCollideConnected;
		public Vector2 m_vAnchor1;
		public Vector2 m_vAnchor2;
		public Vector2 m_vAxis;
		public bool m_bEnableLimit;
		public bool m_bEnableMotor;
		public float m_fLowerTranslation;
		public float m_fUpperTranslation;
		public float m_fMaxMotorForce;
		public float m_fMotorSpeed;
		public float m_fReferenceAngle;
	}

	public class JointSaveData
	{
		/// <summary>
		/// The lists start empty rather than null, so a JointSaveData with no joints of a kind
		/// still yields an empty list.
		/// </summary>
		public List<DistanceJointSaveData> m_axDistanceJoints = new List<DistanceJointSaveData>();
		public List<RevoluteJointSaveData> m_axRevoluteJoints = new List<RevoluteJointSaveData>();
		public List<PrismaticJointSaveData> m_axPrismaticJoints = new List<PrismaticJointSaveData>();
	}
}
