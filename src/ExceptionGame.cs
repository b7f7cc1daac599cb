/*
 * Runs as a game of its own that holds one exception and redraws its message every frame on a dark
 * blue screen. LoadContent has to run before the first Draw, because Draw uses the sprite batch
 * and font that it creates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObsaRa
{
    /// <summary>
    /// Shown by Program.Run when a game throws: the exception's message in a window until it is
    /// closed.
    /// </summary>
    public class ExceptionGame : Game
    {
        private Exception m_xException;
        private GraphicsDeviceManager m_xGraphicsDeviceManager;
        private SpriteBatch m_xSpriteBatch;
        private SpriteFont m_xFont;

        public ExceptionGame(Exception xException)
        {
            m_xException = xException;
            m_xGraphicsDeviceManager = new GraphicsDeviceManager(this);
            // The root has to be set before LoadContent, which loads TestFont relative to it.
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            m_xSpriteBatch = new SpriteBatch(GraphicsDevice);
            m_xFont = Content.Load<SpriteFont>("TestFont");
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.DarkBlue);
            m_xSpriteBatch.Begin();
            // Only the Message is shown, starting at pixel (20, 20); DrawString does not wrap long
            // lines.
            m_xSpriteBatch.DrawString(m_xFont, m_xException.Message, new Vector2(20, 20), Color.White);
            m_xSpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
