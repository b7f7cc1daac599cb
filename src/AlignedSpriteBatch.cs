/*
 * Extends SpriteBatch so DrawString can treat the position as an anchor, shifted by the scaled
 * text size according to alignment flags.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace ObsaRa
{
    public class AlignedSpriteBatch : SpriteBatch
    {
        public AlignedSpriteBatch(GraphicsDevice graphicsDevice) : base(graphicsDevice)
        { }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, Alignment alignment, float fScale)
        {
            // Right wins over HorizontalCenter when both are set; e.g. text 100 wide at scale 2
            // with X 500 starts at X 300 when right-aligned and at X 400 when centered.
            if ((alignment & Alignment.Right) != 0)
            {
                position.X = position.X - spriteFont.MeasureString(text).X * fScale;
            }
            else if ((alignment & Alignment.HorizontalCenter) != 0)
            {
                position.X = position.X - spriteFont.MeasureString(text).X * fScale / 2;
            }
            // Uses one LineSpacing, not the measured height, so multi-line text shifts by one line
            // only.
            if ((alignment & Alignment.Bottom) != 0)
            {
                position.Y = position.Y - spriteFont.LineSpacing * fScale;
            }
            else if ((alignment & Alignment.VerticalCenter) != 0)
            {
                position.Y = position.Y - spriteFont.LineSpacing * fScale / 2;
            }
            DrawString(spriteFont, text, position, color, 0, new Vector2(0, 0), fScale, SpriteEffects.None, 0);
        }
    }
}
