using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Box2DX.Collision;

namespace ObsaRa
{
    /// <summary>
    /// Base of everything the EntityManager holds. The manager sets the ID and the game references
    /// before Init; an entity flagged with SafeDelete is destroyed at the end of the next update.
    /// </summary>
    public abstract class EntityBase
    {
        public Game1 m_xGame;
        public GraphicsDeviceManager m_xGraphicsDeviceManager;

        private uint m_uiID;
        private string m_sName = "";
        private bool m_bEnable;
        private bool m_bSafeDelete;
        private uint m_uiLayer = 5;
        private uint m_uiTextureID;

        public Texture2D m_xTexture;
        public float m_fRadius;

        public ElviliaEffect.Flag m_eShaderFlag;
        public float m_fModifier0 = 1;
        public float m_fModifier1 = 1;
        public float m_fModifier2 = 1;
        public float m_fModifier3 = 1;

        public uint ID
        {
            get { return m_uiID; }
            set { m_uiID = value; }
        }
        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }
        /// <summary>
        /// Only enabled entities are drawn.
        /// </summary>
        public bool Enable
        {
            get { return m_bEnable; }
            set { m_bEnable = value; }
        }
        public bool SafeDelete
        {
            get { return m_bSafeDelete; }
            set { m_bSafeDelete = value; }
        }
        /// <summary>
        /// Render layer, 0 (back) to 10 (front).
        /// </summary>
        public uint Layer
        {
            get { return m_uiLayer; }
            set { m_uiLayer = value; }
        }
        /// <summary>
        /// Setting the id also picks up the texture it names; unknown ids give texture 0.
        /// </summary>
        public uint TextureID
        {
            get { return m_uiTextureID; }
            set
            {
                m_uiTextureID = value;
                m_xTexture = m_xGame.m_xTextureManager.GetTexture(value).m_xTexture;
            }
        }

        public virtual void Init()
        {
            TextureID = m_uiTextureID;
        }
        public virtual void Destroy()
        {
        }

        public abstract void Update(float fDeltaTime);
        public abstract void Render();

        public abstract Vector2 Position { get; set; }
        public abstract float Rotation { get; set; }
        public abstract Vector2 Velocity { get; set; }
        public abstract Vector2 Acceleration { get; set; }
        public abstract float RotationVelocity { get; set; }
        public abstract AABB BoxAABB { get; }

        /// <summary>
        /// Centre in X and Y, depth in Z and radius in W.
        /// </summary>
        public virtual Vector4 BoundingSphere
        {
            get { return new Vector4(Position, 0, m_fRadius); }
        }
    }
}
