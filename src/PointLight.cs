/*
 * Describes a point light whose position and radius share one four-component vector. The light can
 * be attached to a physics entity and follow it. Update copies the owner's body point into X and
 * Y. The SaveData property turns the light into a serializable record and back, storing the owner
 * by entity ID.
 */
namespace ObsaRa
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Storage;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Input;

    public class PointLight
    {

        #region SaveData
        public class PointLightSaveData
        {
            public int m_iOwnerID;
            public Vector2 m_vOwnerOffset;
            public Vector4 m_vPosition;
            public Vector4 m_vDiffuseColor;
        }

        /// <summary>
        /// The getter writes owner ID -1 when there is no owner and leaves the offset at its
        /// default. The setter resolves any other ID through the game's entity manager, so m_xGame
        /// must be set first. For -1, the setter leaves the current owner untouched.
        /// </summary>
        public PointLightSaveData SaveData
        {
            get
            {
                PointLightSaveData xSaveData = new PointLightSaveData();
                if(m_xOwner != null)
                {
                    xSaveData.m_iOwnerID = (int)m_xOwner.ID;
                    xSaveData.m_vOwnerOffset = HelperFunctions.Box2dVector2ToXna(m_vOwnerOffset);
                }
                else
                {
                    xSaveData.m_iOwnerID = -1;
                }
                
                xSaveData.m_vPosition = m_vPosition;
                xSaveData.m_vDiffuseColor = m_vDiffuseColor;

                return xSaveData;
            }
            set
            {
                if(value.m_iOwnerID != -1)
                {
                    // If the entity is not a PhysicalEntity, the as cast gives a null owner and
                    // the light no longer follows anything.
                    m_xOwner = m_xGame.m_xEntityManager.Get((uint)value.m_iOwnerID) as PhysicalEntity;
                    m_vOwnerOffset = HelperFunctions.XnaVector2ToBox2d(value.m_vOwnerOffset);
                }
                
                m_vPosition = value.m_vPosition;
                m_vDiffuseColor = value.m_vDiffuseColor;
            }
        }
        #endregion

        private Vector4 m_vDiffuseColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
        
        private PhysicalEntity m_xOwner;
        private Box2DX.Common.Vector2 m_vOwnerOffset;
        public Game1 m_xGame;

        public Vector4 PositionAndRadius
        {
            get { return m_vPosition; }
        }

        public Vector4 DiffuseColor
        {
            get { return m_vDiffuseColor; }
            set { m_vDiffuseColor = value; }
        }

        /// <summary>
        /// Stored in the W component of m_vPosition, which is why PositionAndRadius returns the
        /// whole vector.
        /// </summary>
        public float Radius
        {
            get { return m_vPosition.W; }
            set { m_vPosition.W = value; }
        }

        public PhysicalEntity Owner
        {
            get { return m_xOwner; }
            set { m_xOwner = value; }
        }

        public Vector2 OwnerOffset
        {
            get { return HelperFunctions.Box2dVector2ToXna(m_vOwnerOffset); }
            set { m_vOwnerOffset = HelperFunctions.XnaVector2ToBox2d(value); }
        }

        private Vector4 m_vPosition;
        public Vector3 Position
        {
            get
            {
                return new Vector3(m_vPosition.X, m_vPosition.Y, m_vPosition.Z);
            }
            set
            {
                m_vPosition.X = value.X;
                m_vPosition.Y = value.Y;
                m_vPosition.Z = value.Z;
            }
        }

        /// <summary>
        /// GetWorldPoint turns the offset from the owner body's local frame into world coordinates.
        /// Only X and Y are replaced, so Z and the radius in W keep their values.
        /// </summary>
        public void Update(float fDeltaTime)
        {
            if(m_xOwner != null)
            {
                Vector2 vPosition = HelperFunctions.Box2dVector2ToXna(m_xOwner.Body.GetWorldPoint(m_vOwnerOffset));
                m_vPosition.X = vPosition.X;
                m_vPosition.Y = vPosition.Y;
            }
        }
    }
}
