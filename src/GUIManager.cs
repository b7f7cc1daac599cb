/*
 * Queues strings and images during a frame and issues them all in Render, which then empties both
 * queues, so each queued item is drawn once. Init must run first: DrawImage reads screen sizes
 * from the game and Render uses the loaded font. Image sizes are authored against a reference
 * resolution (m_iScreenMaxSizeX/Y) and scaled to the real screen rectangle, except by the
 * rectangle-with-rotation overload.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ObsaRa
{
    public class GUIManager
    { 
        struct RenderString
        {
            public string sText;
            public Vector2 vPosition;
            public Color xColor;
            public Alignment eAlignment;
            public float fSize;
        }
        struct RenderImage
        {
            public Texture2D xTexture;
            public Rectangle xDestination;
            public Color xColor;
            public float fRotation;    
        }
     
        List<RenderString> m_axStrings = new List<RenderString>();
        List<RenderImage> m_axImages = new List<RenderImage>();
        public Game1 m_xGame;
        public SpriteFont m_xFont;
        public void Init(Game1 xGame)
        {
            m_xGame = xGame;
            m_xFont = m_xGame.Content.Load<SpriteFont>("TestFont");
        }
        public void DrawString(string sText, Vector2 vPosition, Color xColor, Alignment eAlignment, float fSize)
        {
            RenderString a_RenderString;
            a_RenderString.sText = sText;
            a_RenderString.vPosition = vPosition;
            a_RenderString.xColor = xColor;
            a_RenderString.eAlignment = eAlignment;
            a_RenderString.fSize = fSize;
            m_axStrings.Add(a_RenderString);
        }
        public void DrawImage(Texture2D xTexture, Rectangle xDestination, Color eColor)
        {
            RenderImage a_Render;
            a_Render = new RenderImage();
            a_Render.xColor = eColor;
            // Multiplies before dividing in integers, so truncation happens once. For example,
            // width 200 on a 1280-wide screen with reference 1920 gives 200 * 1280 / 1920 = 133.
            xDestination.Width = xDestination.Width * m_xGame.m_xScreenRect.Width / m_xGame.m_iScreenMaxSizeX;
            xDestination.Height = xDestination.Height * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
            a_Render.xDestination = xDestination;
            a_Render.xTexture = xTexture;
            a_Render.fRotation = 0.0f;
            m_axImages.Add(a_Render);
        }
        /// <summary>
        /// The position is the top-left corner; the size is the texture size scaled to the screen.
        /// </summary>
        public void DrawImage(Texture2D xTexture, Point vPosition, Color eColor)
        {
            RenderImage a_Render;
            a_Render = new RenderImage();
            a_Render.xColor = eColor;
            a_Render.xDestination.X = vPosition.X;
            a_Render.xDestination.Y = vPosition.Y;
            a_Render.xDestination.Width = xTexture.Width * m_xGame.m_xScreenRect.Width / m_xGame.m_iScreenMaxSizeX;
            a_Render.xDestination.Height = xTexture.Height * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
            a_Render.xTexture = xTexture;
            a_Render.fRotation = 0;
            m_axImages.Add(a_Render);
        }
        /// <summary>
        /// Takes the destination rectangle as given, with no scaling.
        /// </summary>
        public void DrawImage(Texture2D xTexture, Rectangle xDestination, Color eColor, float fRotation)
        {
            RenderImage a_Render;
            a_Render = new RenderImage();
            a_Render.xColor = eColor;
            a_Render.xDestination = xDestination;
            a_Render.xTexture = xTexture;
            a_Render.fRotation = fRotation;
            m_axImages.Add(a_Render);
        }
        /// <summary>
        /// Rotated images use the texture centre as origin in Render, so this position ends up as
        /// the image centre rather than its top-left.
        /// </summary>
        public void DrawImage(Texture2D xTexture, Point vPosition, Color eColor, float fRotation)
        {
            RenderImage a_Render;
            a_Render = new RenderImage();
            a_Render.xColor = eColor;
            a_Render.xDestination.X = vPosition.X;
            a_Render.xDestination.Y = vPosition.Y;
            a_Render.xDestination.Width = xTexture.Width * m_xGame.m_xScreenRect.Width / m_xGame.m_iScreenMaxSizeX;
            a_Render.xDestination.Height = xTexture.Height * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
            a_Render.xTexture = xTexture;
            a_Render.fRotation = fRotation;
            m_axImages.Add(a_Render);
        }

        /// <summary>
        /// The viewport's title-safe rectangle.
        /// </summary>
        public Rectangle SafeArea
        {
            get
            {
                return m_xGame.GraphicsDevice.Viewport.TitleSafeArea;
            }
        }

        /// <summary>
        /// Uses the game's sprite batch without calling Begin or End, so it must run between the
        /// caller's Begin and End. Images are issued in queue order, then strings.
        /// </summary>
        public void Render()
        {
            for (int i = 0; i < m_axImages.Count; i++)
            {
                RenderImage a_Render = m_axImages[i];
                if (a_Render.fRotation != 0.0f)
                {
                    // With a non-zero rotation, the origin is half the texture size in source
                    // pixels, so the image spins about its centre and the destination X/Y marks
                    // that centre.
                    m_xGame.m_xSpriteBatch.Draw(a_Render.xTexture, a_Render.xDestination, null,  a_Render.xColor, a_Render.fRotation, new Vector2(a_Render.xTexture.Width / 2, a_Render.xTexture.Height / 2), SpriteEffects.None, 0);
                }
                else
                {
                    m_xGame.m_xSpriteBatch.Draw(a_Render.xTexture, a_Render.xDestination, null,  a_Render.xColor, a_Render.fRotation, new Vector2(0, 0), SpriteEffects.None, 0);
                }
            }
            for (int i = 0; i < m_axStrings.Count; i++)
            {
                RenderString a_Render = m_axStrings[i];
                m_xGame.m_xSpriteBatch.DrawString(m_xFont, a_Render.sText, a_Render.vPosition, a_Render.xColor, a_Render.eAlignment, a_Render.fSize);
            }
            // Clearing after drawing means callers must queue again every frame.
            m_axStrings.Clear();
            m_axImages.Clear();
        }
    }
}
