/*
 * Renders every physical entity into an off-screen target a quarter of the back buffer's size,
 * from a camera pulled back along Z, and exposes the result as m_xTexture. Init and then
 * LoadContent must run before UpdateMinimap, which clears and redraws the whole target on each
 * call; m_xTexture stays null until the first call.
 */
#region Using Statements
using System.Collections.Generic;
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
    public class MiniMap
    {
        private Game1 m_xGame;
        private RenderTarget2D m_xRenderTarget;
        public Texture2D m_xTexture;
        private Effect m_xVeryBasicEffect;
        public int m_iWidth;
        public int m_iHeight;


        public void Init(Game1 xGame)
        {
            m_xGame = xGame;
        }
        public void LoadContent()
        {
            GraphicsDevice xGraphicsDevice = m_xGame.GraphicsDevice;
            // For example, a 1280×720 back buffer gives a 320×180 minimap.
            m_iWidth = xGraphicsDevice.PresentationParameters.BackBufferWidth / 4;
            m_iHeight = xGraphicsDevice.PresentationParameters.BackBufferHeight / 4;
            // Create a render target with the backbuffer format, but without depth
            m_xRenderTarget = new RenderTarget2D(
                xGraphicsDevice, m_iWidth, m_iHeight, false, xGraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.None, m_xGame.m_eMultiSampleType, RenderTargetUsage.DiscardContents);

            m_xVeryBasicEffect = m_xGame.Content.Load<Effect>("VeryBasicEffect");
        }
        public void UpdateMinimap()
        {
            m_xGame.GraphicsDevice.SetRenderTarget(m_xRenderTarget);
            m_xGame.GraphicsDevice.Clear(Color.Black);
            Vector3 v = m_xGame.m_xRenderManager.m_xCamera.Position;
            // Only Z is scaled and the look-at target stays, so with the main projection reused
            // the camera sees a wider area: a camera at Z 10 moves to Z 40.
            v.Z *= 4;
            m_xVeryBasicEffect.Parameters["View"].SetValue(Matrix.CreateLookAt(v, m_xGame.m_xRenderManager.m_xCamera.LookAt, Vector3.Up));
            m_xVeryBasicEffect.Parameters["Projection"].SetValue(m_xGame.m_xRenderManager.m_xBasicEffect.Projection);
            // Entities that are not PhysicalEntity are never drawn on the minimap.
            List<PhysicalEntity> axEntities = m_xGame.m_xEntityManager.GetAllPhysicalEntities();
            // Iterate through each pass in the effect.
            foreach (EffectPass xPass in m_xVeryBasicEffect.CurrentTechnique.Passes)
            {
                xPass.Apply();
                foreach (var xEntity in axEntities)
                {
                    {
                        m_xVeryBasicEffect.Parameters["World"].SetValue(Matrix.CreateRotationZ(xEntity.Rotation) * Matrix.CreateTranslation(xEntity.Position.X, xEntity.Position.Y, 0));
                        m_xVeryBasicEffect.Parameters["UserTexture"].SetValue(xEntity.m_xTexture);
                        xPass.Apply();

                        var xPoly = xEntity.m_xRenderPolygon;
                        // Draws each entity's render polygon with its own texture, so
                        // Apply must follow the parameter changes above for each entity.
                        m_xGame.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, xPoly.m_axVertices, 0, xPoly.m_iVerticesCount, xPoly.m_aiIndices, 0, xEntity.m_iPrimitiveCount);
                    }
                }
            
            }
            // The back buffer is restored before the render target is used as a texture.
            m_xGame.GraphicsDevice.SetRenderTarget(null);
            // RenderTarget2D is a Texture2D, so the same object is handed out each time, and the
            // next UpdateMinimap overwrites its contents.
            m_xTexture = m_xRenderTarget;
        }
    }
}
