/*
 * Groups the saved state of a scene's lights: one directional light and a list of point-light save
 * records.
 */
namespace ObsaRa
{
    using System.Collections.Generic;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Storage;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Input;

    public class LightSaveData
    {
        public DirectionalLight     m_xDirectionalLight;
        public List<PointLight.PointLightSaveData> m_axPointLights;

        /// <summary>
        /// Fills both fields, so a fresh instance has an empty list and a default light rather than
        /// nulls.
        /// </summary>
        public LightSaveData()
        {
            m_axPointLights = new List<PointLight.PointLightSaveData>();
            m_xDirectionalLight = new DirectionalLight();
        }
    }
}
