/*
 * Extracts six clip planes from the combined model-view and projection matrices and tests bounding
 * spheres against them. CalculateFrustum must run whenever the camera or projection changes,
 * before SphereInFrustum is used.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace ObsaRa
{
    public struct Plane
    {
        /// <summary>
        /// Plane A·x + B·y + C·z + D = 0; after ExtractPlane, (A, B, C) is a unit normal, so the
        /// expression gives a signed distance.
        /// </summary>
        public float    m_fA;
        public float    m_fB;
        public float    m_fC;
        public float    m_fD;

        public void ExtractPlane(Matrix mFrustum, int iRow)
        {
            // The sign of iRow chooses adding or subtracting, and its size picks the stride-4
            // series that starts at position |iRow| - 1: iRow -2 subtracts positions 1, 5, 9 and
            // 13 from positions 3, 7, 11 and 15.
            int iCorrectedRow = iRow < 0 ? -1 : 1;
            iRow = Math.Abs(iRow) - 1;

            m_fA = HelperFunctions.GetValueInPosition(mFrustum, 3) + iCorrectedRow * HelperFunctions.GetValueInPosition(mFrustum, iRow);
            m_fB = HelperFunctions.GetValueInPosition(mFrustum, 7) + iCorrectedRow * HelperFunctions.GetValueInPosition(mFrustum, iRow + (1*4));
            m_fC = HelperFunctions.GetValueInPosition(mFrustum, 11) + iCorrectedRow * HelperFunctions.GetValueInPosition(mFrustum, iRow + (2 * 4));
            m_fD = HelperFunctions.GetValueInPosition(mFrustum, 15) + iCorrectedRow * HelperFunctions.GetValueInPosition(mFrustum, iRow + (3 * 4));
         
            // Dividing all four values by the normal's length keeps the same plane but turns its
            // value into a true distance, which SphereInFrustum compares with the radius.
            float fLengthOfNormal = (float)Math.Sqrt(m_fA * m_fA + m_fB * m_fB + m_fC * m_fC);
            m_fA = m_fA / fLengthOfNormal;
            m_fB = m_fB / fLengthOfNormal;
            m_fC = m_fC / fLengthOfNormal;
            m_fD = m_fD / fLengthOfNormal;
        }
    };

    public class Frustum
    {
        private Plane[] m_xPlanes = new Plane[6];

        /// <summary>
        /// X, Y and Z are the centre and W the radius. A sphere is rejected as soon as it lies
        /// wholly behind one plane, or just touches it from behind; a sphere near a corner outside
        /// the frustum can still pass.
        /// </summary>
        public bool SphereInFrustum(Vector4 vSphere)
        {
            for (int i = 0; i < 6; ++i)
            {
                float fDistance = m_xPlanes[i].m_fA * vSphere.X + m_xPlanes[i].m_fB *
                                    vSphere.Y + m_xPlanes[i].m_fC * vSphere.Z + m_xPlanes[i].m_fD;

                if (fDistance <= -vSphere.W)
                    return false;
            }
            return true;
        }
        public void CalculateFrustum(Matrix mProjection, Matrix mModelView)
        {
            // XNA multiplies row vectors, so model-view comes first. The planes are then filled in
            // pairs for rows ±1, ±2 and ±3.
            Matrix mFrustum = mModelView * mProjection;
            m_xPlanes[0].ExtractPlane(mFrustum, 1);
            m_xPlanes[1].ExtractPlane(mFrustum, -1);

            m_xPlanes[2].ExtractPlane(mFrustum, 2);
            m_xPlanes[3].ExtractPlane(mFrustum, -2);

            m_xPlanes[4].ExtractPlane(mFrustum, 3);
            m_xPlanes[5].ExtractPlane(mFrustum, -3);
        }

    }
}
