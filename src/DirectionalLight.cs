/*
 * Holds a directional light's direction and diffuse color as plain values that other code reads
 * and writes through its properties, with no logic of its own.
 */
namespace ObsaRa
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Storage;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Input;

    public class DirectionalLight
    {
        /// <summary>
        /// Both fields start as zero vectors, so a light made with the parameterless constructor
        /// has no direction and an all-zero color until they are set.
        /// </summary>
        private Vector3 m_vDirection = new Vector3();
        private Vector4 m_vDiffuseColor = new Vector4();

        public DirectionalLight()
        {

        }
        public DirectionalLight(Vector3 vDirection, Vector4 vDiffuseColor)
        {
            Direction = vDirection;
            DiffuseColor = vDiffuseColor;
        }

        public Vector3 Direction
        {
            get { return m_vDirection; }
            set { m_vDirection = value; }
        }

        public Vector4 DiffuseColor
        {
            get { return m_vDiffuseColor; }
            set { m_vDiffuseColor = value; }
        }
    }
}
