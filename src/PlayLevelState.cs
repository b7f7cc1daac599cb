/*
 * Runs one attempt at a level. Begin zeroes the timer and puts the camera on the car. Each frame,
 * StateSpecific adds the frame's seconds, re-centres the camera, tests the car's position against
 * the boxes of the entities named "Secret" and "Goal", and draws the time. B or Back goes to the
 * level chooser, and every other input is passed on to the PlayerManager. End clears the entity
 * manager.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ObsaRa
{
    /// <summary>
    /// The car drives through the PlayerManager while the level time runs. Reaching "Goal" records
    /// the time and returns to the chooser; reaching "Secret" records it and removes it.
    /// </summary>
    class PlayLevelState : State
    {
        /// <summary>
        /// Seconds since Begin, summed from GameTimer's elapsed time for each frame.
        /// </summary>
        private float m_fTime;

        public override bool Begin()
        {
            m_fTime = 0;
            FollowCar();
            return true;
        }

        public override bool Input(int iControllerID, InputEvents eInputEvent)
        {
            if (eInputEvent == InputEvents.ON_BUTTON_B_DOWN || eInputEvent == InputEvents.ON_BUTTON_BACK_DOWN)
            {
                m_xGame.m_xSoundBank.PlayCue("back");
                m_xGame.m_xStateManager.ChangeState("ChooseLevelState");
                return true;
            }
            return m_xGame.m_xPlayerManager.Input(iControllerID, eInputEvent);
        }

        public override bool Input(int iControllerID, InputEvents eInputEvent, float fValue)
        {
            return m_xGame.m_xPlayerManager.Input(iControllerID, eInputEvent, fValue);
        }

        public override bool Input(int iControllerID, InputEvents eInputEvent, Vector2 vValue)
        {
            return m_xGame.m_xPlayerManager.Input(iControllerID, eInputEvent, vValue);
        }

        private void FollowCar()
        {
            Vector2 vPosition = m_xGame.m_xCar.Position;
            m_xGame.m_xRenderManager.m_xCamera.LookAt = new Vector3(vPosition, 0);
            // The camera keeps the car's X and Y and stands 30 units out along Z, so it looks
            // straight down -Z with no tilt.
            m_xGame.m_xRenderManager.m_xCamera.Position = new Vector3(vPosition, 30);
        }

        public override bool StateSpecific()
        {
            m_fTime += (float)m_xGame.GameTimer.ElapsedGameTime.TotalSeconds;
            FollowCar();

            Vector2 vCar = m_xGame.m_xCar.Position;
            EntityBase xSecret = m_xGame.m_xEntityManager.Get("Secret");
            // A flagged secret stays in the manager until the end of the next entity update, so
            // the SafeDelete test keeps FoundSecret from running again in the meantime.
            if (xSecret != null && !xSecret.SafeDelete && HelperFunctions.IsPointInAABB(xSecret.BoxAABB, vCar))
            {
                m_xGame.m_xGameProgress.FoundSecret(m_xGame.m_iLevelToLoad);
                xSecret.SafeDelete = true;
            }
            EntityBase xGoal = m_xGame.m_xEntityManager.Get("Goal");
            // ChangeState only takes effect at the next StateManager Update, so the rest of this
            // frame still runs and draws the time.
            if (xGoal != null && HelperFunctions.IsPointInAABB(xGoal.BoxAABB, vCar))
            {
                m_xGame.m_xGameProgress.UpdateProgress(m_fTime, m_xGame.m_iLevelToLoad);
                m_xGame.m_xStateManager.ChangeState("ChooseLevelState");
            }

            List<string> asTime = HelperFunctions.ConvertTimeToStringArray(m_fTime);
            Rectangle xSafeArea = m_xGame.m_xGUIManager.SafeArea;
            // Joins the first three strings that ConvertTimeToStringArray returns, centred at the
            // top of the safe area.
            m_xGame.m_xGUIManager.DrawString(asTime[0] + asTime[1] + asTime[2], new Vector2(xSafeArea.Center.X, xSafeArea.Top), Color.White, Alignment.TopCenter, 1f);
            return true;
        }

        /// <summary>
        /// The level's entities go with this state, so a reload builds it afresh.
        /// </summary>
        public override bool End()
        {
            m_xGame.m_xEntityManager.Clear();
            return true;
        }
    }
}
