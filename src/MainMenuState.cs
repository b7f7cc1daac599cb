/*
 * Runs the title menu with three entries: index 0 goes to ChooseLevelState, 1 to InstructionsState
 * and 2 saves progress and exits. The d-pad moves the selection at once. The left stick moves it
 * only after more than 10 frames since the last change, which acts as a repeat delay; both are
 * clamped to 0..2 without wrapping. Each frame StateSpecific queues the background, a bobbing buy
 * prompt in trial mode, and the three buttons, with the selected one bobbing and a spinning wheel
 * beside it. It then advances the frame counters. Begin starts an engine sound cue and the
 * game-wide title music, and End stops the engine and pauses the music.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ObsaRa
{
    class MainMenuState : State
    {
        /// <summary>
        /// Stays within 0..2 through clamping in both Input overloads.
        /// </summary>
        int m_iSelectedIndex;
        /// <summary>
        /// Drives the sine and cosine bobbing.
        /// </summary>
        int m_iFrameCount;
        /// <summary>
        /// Reset to 0 on each selection change; it gates stick repeat and speeds up the wheel.
        /// </summary>
        int m_iFrameCountFromSwitch;
        float m_fWheelRotation;
        /// <summary>
        /// Fetched in Begin and stopped in End or just before exiting.
        /// </summary>
        Cue m_xEngineCue;

        public override bool Input(int iControllerID, InputEvents eInputEvent)
        {
            switch (eInputEvent)
            {
                case InputEvents.ON_BUTTON_A_DOWN:
                    // Plays for every press, since the index is always 0, 1 or 2.
                    m_xGame.m_xSoundBank.PlayCue("OK3");
                    if (m_iSelectedIndex == 0)
                    {
                        m_xGame.m_xStateManager.ChangeState("ChooseLevelState");
                    }
                    else if (m_iSelectedIndex == 1)
                    {
                        m_xGame.m_xStateManager.ChangeState("InstructionsState");
                    }

                    else if (m_iSelectedIndex == 2)
                    {
                        // Stops the engine, saves progress, then exits.
                        m_xEngineCue.Stop(AudioStopOptions.Immediate);
                        m_xGame.m_xGameProgress.Save();
                        m_xGame.Exit();
                    }
                    break;
                case InputEvents.ON_DPAD_DOWN_DOWN:
                    // The sound plays even when the index is already at the end and is clamped
                    // back.
                    m_iSelectedIndex++;

                    if (m_iSelectedIndex > 2)
                    {
                        m_iSelectedIndex = 2;
                    }
                    m_iFrameCountFromSwitch = 0;

                    m_xGame.m_xSoundBank.PlayCue("GasaTill");
                    break;

                case InputEvents.ON_DPAD_UP_DOWN:
                    m_iSelectedIndex--;

                    if (m_iSelectedIndex < 0)
                    {
                        m_iSelectedIndex = 0;
                    }
                    m_iFrameCountFromSwitch = 0;

                    m_xGame.m_xSoundBank.PlayCue("GasaTill");
                    break;
                case InputEvents.ON_BUTTON_X_DOWN:
                    // X only acts in trial mode. Controller IDs 0 to 3 map to PlayerIndex One to
                    // Four, and other IDs do nothing.
                    if (Guide.IsTrialMode)
                    {
                        if (iControllerID == 0)
                        {
                            try
                            {
                                // If the player cannot buy, or the check throws
                                // GamerPrivilegeException, the sign-in guide opens with one pane,
                                // online profiles only.
                                if (HelperFunctions.CanPlayerBuyGame(PlayerIndex.One))
                                {
                                    Guide.ShowMarketplace(PlayerIndex.One);
                                }
                                else
                                {
                                    Guide.ShowSignIn(1, true);
                                }
                            }
                            catch (GamerPrivilegeException)
                            {
                                Guide.ShowSignIn(1, true);
                            }
                        }
                        else if (iControllerID == 1)
                        {
                            try
                            {
                                if (HelperFunctions.CanPlayerBuyGame(PlayerIndex.Two))
                                {
                                    Guide.ShowMarketplace(PlayerIndex.Two);
                                }
                                else
                                {
                                    Guide.ShowSignIn(1, true);
                                }
                            }
                            catch (GamerPrivilegeException)
                            {
                                Guide.ShowSignIn(1, true);
                            }
                        }
                        else if (iControllerID == 2)
                        {
                            try
                            {
                                if (HelperFunctions.CanPlayerBuyGame(PlayerIndex.Three))
                                {
                                    Guide.ShowMarketplace(PlayerIndex.Three);
                                }
                                else
                                {
                                    Guide.ShowSignIn(1, true);
                                }
                            }
                            catch (GamerPrivilegeException)
                            {
                                Guide.ShowSignIn(1, true);
                            }
                        }
                        else if (iControllerID == 3)
                        {
                            try
                            {
                                if (HelperFunctions.CanPlayerBuyGame(PlayerIndex.Four))
                                {
                                    Guide.ShowMarketplace(PlayerIndex.Four);
                                }
                                else
                                {
                                    Guide.ShowSignIn(1, true);
                                }
                            }
                            catch (GamerPrivilegeException)
                            {
                                Guide.ShowSignIn(1, true);
                            }
                        }
                    }
                    break;
            }
            return true;
        }
        public override bool Input(int iControllerID, InputEvents eInputEvent, Vector2 vValue)
        {
            switch (eInputEvent)
            {
                case InputEvents.CONTROLLER_LEFT_STICK:
                    // Stick Y below -0.5 is a downward push and moves to the next entry, while
                    // above 0.5 moves back. The counter must exceed 10, so the first stick move
                    // comes 11 frames after the last change.
                    if (vValue.Y < -0.5f)
                    {
                        if (m_iFrameCountFromSwitch > 10)
                        {
                            m_iSelectedIndex++;
                            m_xGame.m_xSoundBank.PlayCue("GasaTill");
                            if (m_iSelectedIndex > 2)
                            {
                                m_iSelectedIndex = 2;
                            }
                            m_iFrameCountFromSwitch = 0;
                        }
                    }
                    else if (vValue.Y > 0.5f)
                    {
                        if (m_iFrameCountFromSwitch > 10)
                        {
                            m_iSelectedIndex--;
                            m_xGame.m_xSoundBank.PlayCue("GasaTill");
                            if (m_iSelectedIndex < 0)
                            {
                                m_iSelectedIndex = 0;
                            }
                            m_iFrameCountFromSwitch = 0;
                        }
                    }

                    break;
            }
            return true;
        }
        public override bool Begin()
        {
            // A new cue is fetched on every Begin, with its EnginePitch variable set to 0.
            m_xEngineCue = m_xGame.m_xSoundBank.GetCue("BilLjudet");
            m_xEngineCue.Play();
            m_xEngineCue.SetVariable("EnginePitch", 0f);
            // The music cue lives on the game object. It is created and played only the first
            // time, and later Begins resume it after End paused it.
            if (m_xGame.m_xMusic == null)
            {
                m_xGame.m_xMusic = m_xGame.m_xSoundBank.GetCue("Titel1");
                m_xGame.m_xMusic.Play();
            }
            m_xGame.m_xMusic.Resume();
            return true;
        }

        /// <summary>
        /// Returns the top-left that centres the screen-scaled texture. For example, a 400x200
        /// texture on 1280x720 with reference 1920x1080 scales to 266x133, and (640 - 133, 360 -
        /// 66.5) gives (507, 293).
        /// </summary>
        public Point GetCenter(Texture2D xTexture)
        {
            Vector2 vCenter = new Vector2(m_xGame.m_xScreenRect.Center.X, m_xGame.m_xScreenRect.Center.Y);
            Vector2 vTextureSize = new Vector2();
            vTextureSize.X = xTexture.Width * m_xGame.m_xScreenRect.Width / m_xGame.m_iScreenMaxSizeX;
            vTextureSize.Y = xTexture.Height * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
            vCenter -= vTextureSize / 2;
            return new Point((int)vCenter.X, (int) vCenter.Y);
        }
        public void PlaceMenyButtons()
        {
            Texture2D StartSel = m_xGame.m_xTextureManager.GetTexture("StartSel").m_xTexture;
            Texture2D StartUnSel = m_xGame.m_xTextureManager.GetTexture("StartUnSel").m_xTexture;
            Texture2D InstructionsSel = m_xGame.m_xTextureManager.GetTexture("InstructionsSel").m_xTexture;
            Texture2D InstructionsUnSel = m_xGame.m_xTextureManager.GetTexture("InstructionsUnSel").m_xTexture;
            Texture2D ExitSel = m_xGame.m_xTextureManager.GetTexture("ExitSel").m_xTexture;
            Texture2D ExitUnSel = m_xGame.m_xTextureManager.GetTexture("ExitUnSel").m_xTexture;
            Texture2D weel = m_xGame.m_xTextureManager.GetTexture("SelectionWeel").m_xTexture;

            // The wheel turns 0.01 per frame. For 50 frames after a selection change it gets up to
            // 0.05 more: 0.06 just after the change, tapering to 0.01.
            m_fWheelRotation += 0.01f;
            if (m_iFrameCountFromSwitch < 50)
            {
                m_fWheelRotation += 0.001f * (50 - m_iFrameCountFromSwitch);
            }
            Point Placement;
            float fRotation = m_fWheelRotation;
            int iModX = 60;
            int iModY = 55;
            // Positions are in reference pixels scaled to the screen: Start sits 150 above centre,
            // Instructions at centre and Exit 150 below. Only the selected button bobs.
            if (m_iSelectedIndex == 0)
            {
                Placement = GetCenter(StartSel);
                Placement.Y += -150* m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
                // The bob is ±10 reference pixels with a period of about 63 frames (2π / 0.1). It
                // is truncated to int before scaling.
                Placement.Y += (int)(Math.Sin((m_iFrameCount) * 0.1) * 10) * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
                m_xGame.m_xGUIManager.DrawImage(StartSel, Placement, Color.White);
                // The wheel point is the button's top-left plus (-85 + 60, 55). Rotated images are
                // centred on their position, so this is the wheel's centre. The X offset differs
                // per button (-85, -75, -60).
                Placement.X += -85 * m_xGame.m_xScreenRect.Width / m_xGame.m_iScreenMaxSizeX;
                Placement.X += iModX * m_xGame.m_xScreenRect.Width / m_xGame.m_iScreenMaxSizeX;
                Placement.Y += iModY * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
                m_xGame.m_xGUIManager.DrawImage(weel, Placement, Color.White, fRotation);
            }
            else
            {
                Placement = GetCenter(StartUnSel);
                Placement.Y += -150 * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
                m_xGame.m_xGUIManager.DrawImage(StartUnSel, Placement, Color.White);
            }
            if (m_iSelectedIndex == 1)
            {
                Placement = GetCenter(InstructionsSel);
                Placement.Y += (int)(Math.Sin((m_iFrameCount) * 0.1) * 10) * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
                m_xGame.m_xGUIManager.DrawImage(InstructionsSel, Placement, Color.White);
                Placement.X += -75 * m_xGame.m_xScreenRect.Width / m_xGame.m_iScreenMaxSizeX;
                Placement.X += iModX * m_xGame.m_xScreenRect.Width / m_xGame.m_iScreenMaxSizeX;
                Placement.Y += iModY * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
                m_xGame.m_xGUIManager.DrawImage(weel, Placement, Color.White, fRotation);
            }
            else
            {
                Placement = GetCenter(InstructionsUnSel);
                m_xGame.m_xGUIManager.DrawImage(InstructionsUnSel, Placement, Color.White);
            }
            if (m_iSelectedIndex == 2)
            {
                Placement = GetCenter(ExitSel);
                Placement.Y += 150 * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
                Placement.Y += (int)(Math.Sin((m_iFrameCount) * 0.1) * 10) * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
                m_xGame.m_xGUIManager.DrawImage(ExitSel, Placement, Color.White);
                Placement.X += -60 * m_xGame.m_xScreenRect.Width / m_xGame.m_iScreenMaxSizeX;
                Placement.X += iModX* m_xGame.m_xScreenRect.Width/m_xGame.m_iScreenMaxSizeX;
                Placement.Y += iModY * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
                m_xGame.m_xGUIManager.DrawImage(weel, Placement, Color.White, fRotation);
            }
            else
            {
                Placement = GetCenter(ExitUnSel);
                Placement.Y += 150 * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
                m_xGame.m_xGUIManager.DrawImage(ExitUnSel, Placement, Color.White);
            }
        }

        public void DrawBuy()
        {
            if (Guide.IsTrialMode)
            {
                Texture2D buy = m_xGame.m_xTextureManager.GetTexture("Buy").m_xTexture;
                Point Placement = GetCenter(buy);
                // The buy prompt sits 500 reference pixels left of centre and bobs ±100 on a
                // cosine of the same frame counter.
                Placement.X += -500 * m_xGame.m_xScreenRect.Width / m_xGame.m_iScreenMaxSizeX;
                Placement.Y = Placement.Y + (int) (Math.Cos((m_iFrameCount)* 0.1) * 100) * m_xGame.m_xScreenRect.Height / m_xGame.m_iScreenMaxSizeY;
                m_xGame.m_xGUIManager.DrawImage(buy, Placement, Color.White);
            }

        }
        
        public override bool StateSpecific()
        {
            Texture2D background = m_xGame.m_xTextureManager.GetTexture("MainBack").m_xTexture;
            // Queued first so the background is issued before the buttons drawn over it.
            m_xGame.m_xGUIManager.DrawImage(background, GetCenter(background), Color.White);
            DrawBuy();
            
            PlaceMenyButtons();
            // The counters advance after drawing, so this frame's wheel speed uses the count
            // before the increment.
            m_iFrameCount ++;
            m_iFrameCountFromSwitch++;

            return true;
        }
        public override bool End()
        {
            m_xEngineCue.Stop(AudioStopOptions.Immediate);
            // Paused rather than stopped so the next Begin can resume it.
            m_xGame.m_xMusic.Pause();
                       
            return true;
        }
    }
}
