using System;
using Microsoft.Xna.Framework;

namespace ObsaRa
{
    /// <summary>
    /// Looks from Position at LookAt with Y up. A shake offsets both for its duration, fading out
    /// as the time runs down, then the camera settles back where it was.
    /// </summary>
    public class Camera
    {
        public Game1 m_xGame;

        private Vector3 m_vPosition = new Vector3(0, 0, 30);
        private Vector3 m_vLookAt = Vector3.Zero;

        private float m_fShakeDuration;
        private float m_fShakeTimeLeft;
        private Vector2 m_vShakeMagnitude;
        private Vector2 m_vShakeFrequency;
        private Vector2 m_vShakeOffset;

        public void Init(Game1 xGame)
        {
            m_xGame = xGame;
        }

        public Vector3 Position
        {
            get { return m_vPosition; }
            set { m_vPosition = value; }
        }

        public Vector3 LookAt
        {
            get { return m_vLookAt; }
            set { m_vLookAt = value; }
        }

        public Matrix View
        {
            get
            {
                Vector3 vOffset = new Vector3(m_vShakeOffset, 0);
                return Matrix.CreateLookAt(m_vPosition + vOffset, m_vLookAt + vOffset, Vector3.Up);
            }
        }

        /// <summary>
        /// fDuration is in milliseconds, the magnitude in world units and the frequency in radians
        /// per second, each per axis.
        /// </summary>
        public void Shake(float fDuration, Vector2 vMagnitude, Vector2 vFrequency)
        {
            m_fShakeDuration = fDuration;
            m_fShakeTimeLeft = fDuration;
            m_vShakeMagnitude = vMagnitude;
            m_vShakeFrequency = vFrequency;
        }

        /// <summary>
        /// fDeltaTime is in milliseconds.
        /// </summary>
        public void Update(float fDeltaTime)
        {
            m_fShakeTimeLeft -= fDeltaTime;
            if (m_fShakeTimeLeft <= 0)
            {
                m_fShakeTimeLeft = 0;
                m_vShakeOffset = Vector2.Zero;
                return;
            }
            float fSeconds = (m_fShakeDuration - m_fShakeTimeLeft) * 0.001f;
            float fFade = m_fShakeTimeLeft / m_fShakeDuration;
            m_vShakeOffset.X = m_vShakeMagnitude.X * fFade * (float)Math.Sin(fSeconds * m_vShakeFrequency.X + 1.0f);
            m_vShakeOffset.Y = m_vShakeMagnitude.Y * fFade * (float)Math.Cos(fSeconds * m_vShakeFrequency.Y);
        }
    }
}
