/*
 * Tracks cameras created for the game and, on each Update call, advances every tracked camera by
 * the last frame's elapsed time.
 */
using System.Collections.Generic;

namespace ObsaRa
{
    public class CameraManager
    {
        public Game1 m_xGame;

        // The list of cameras.
        private List<Camera> m_axCameras = new List<Camera>();

        /// <summary>
        /// Must be called before CreateCamera, since each new camera is initialised with this
        /// stored game.
        /// </summary>
        public void Init(Game1 xGame)
        {
            m_xGame = xGame;
        }

        public Camera CreateCamera()
        {
            Camera tempCamera = new Camera();

            m_axCameras.Add(tempCamera);
            tempCamera.Init(m_xGame);

            return tempCamera;
        }

        public void DeleteCamera(Camera xCamera)
        {
            // Removes only the first matching entry; an untracked camera leaves the list
            // unchanged.
            m_axCameras.Remove(xCamera);
        }

        public void Update()
        {
            for (int i = 0; i < m_axCameras.Count; i++)
            {
                // Passes the whole elapsed time in whole milliseconds, seconds included.
                m_axCameras[i].Update((int)m_xGame.GameTimer.ElapsedGameTime.TotalMilliseconds);
            }
        }
    }
}
