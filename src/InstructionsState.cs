/*
 * Shows a fixed help screen, drawn afresh each frame from the static line list. B plays the back
 * cue and asks for the main menu. Input returns true for every event, B or not.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObsaRa
{
    /// <summary>
    /// How to play: the car's controls as Car.Input reads them. B goes back to the main menu.
    /// </summary>
    class InstructionsState : State
    {
        private static readonly string[] m_asLines =
        {
            "Right trigger: drive forward",
            "Left trigger: drive backward",
            "Left stick: tilt the car",
            "A: handbrake",
            "X: hold to crouch, let go to jump",
            "B: back"
        };

        public override bool Input(int iControllerID, InputEvents eInputEvent)
        {
            if (eInputEvent == InputEvents.ON_BUTTON_B_DOWN)
            {
                m_xGame.m_xSoundBank.PlayCue("back");
                m_xGame.m_xStateManager.ChangeState("MainMenuState");
            }
            return true;
        }

        public override bool Begin()
        {
            return true;
        }

        public override bool StateSpecific()
        {
            // The background goes first so the text is drawn over it.
            Texture2D background = m_xGame.m_xTextureManager.GetTexture("background").m_xTexture;
            m_xGame.m_xGUIManager.DrawImage(background, new Point(0, 0), Color.White);
            Rectangle xSafeArea = m_xGame.m_xGUIManager.SafeArea;
            for (int i = 0; i < m_asLines.Length; i++)
            {
                Vector2 vPosition = new Vector2(xSafeArea.Center.X, xSafeArea.Top + (200 + 70 * i) * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY);
                m_xGame.m_xGUIManager.DrawString(m_asLines[i], vPosition, Color.White, Alignment.Center, 1f);
            }
            return true;
        }

        public override bool End()
        {
            return true;
        }
    }
}
