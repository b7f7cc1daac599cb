/*
 * Wraps a Texture2D with the numeric id and name that TextureManager assigns. The finalizer
 * disposes the Texture2D if it is still set, so the GPU resource is freed only when the garbage
 * collector finalizes the wrapper.
 */
using Microsoft.Xna.Framework.Graphics;

namespace ObsaRa
{
    public class Texture
    {
        public Texture2D m_xTexture;
        private uint m_uiID;
        private string m_sName;

        public uint ID
        {
            get
            {
                return m_uiID;
            }
            set
            {
                m_uiID = value;
            }
        }
        public string Name
        {
            get
            {
                return m_sName;
            }
            set
            {
                m_sName = value;
            }
        }
        ~Texture()
        {
            if (m_xTexture != null)
            {
                m_xTexture.Dispose();
                m_xTexture = null;
            }
        }
    }  
}
