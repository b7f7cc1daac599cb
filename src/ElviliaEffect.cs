/*
 * Wraps a private clone of the Shader0 effect and mirrors each shader parameter in a field whose
 * property setter pushes the new value into the effect, most of them also marking it dirty.
 * CommitChanges applies the first pass of the current technique only when something changed since
 * the last apply. Point lights live in a list; CommitPointLights picks up to eight that pass a
 * frustum test and uploads them as fixed arrays. Init has to run before any setter, since each
 * setter writes to the effect. Light save data is read out of, and rebuilt into, the list and the
 * ambient light.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

using ObsaRa;
namespace ObsaRa
{
    public class ElviliaEffect
    {
        /// <summary>
        /// Initial ambient light; Init assigns an equal value again through the setter.
        /// </summary>
        DirectionalLight m_xAmbientLight = new DirectionalLight(new Vector3(0, 0, 1),  new Vector4(1.25f, 1.25f, 1.25f, 1));

        /// <summary>
        /// Public, so lights can also be added outside CreatePointLight; CommitPointLights walks
        /// the list in order, so earlier entries win the eight slots.
        /// </summary>
        public List<PointLight> m_axPointLights = new List<PointLight>();

        public Game1 m_xGame;

        Effect m_xEffect;
        Matrix m_mProjection;
        Matrix m_mView;
        Matrix m_mWorld;

        Texture2D m_xTexture;

        float m_fTime;

        /// <summary>
        /// Modifiers start at 1; Init sends these starting values, because the setters send only
        /// changes.
        /// </summary>
        float m_fModifier0 = 1;
        float m_fModifier1 = 1;
        float m_fModifier2 = 1;
        float m_fModifier3 = 1;


        Flag m_eFlag;
        /// <summary>
        /// Bit flags combined with | and sent to the shader as one int in iFlags; for example,
        /// NORMAL_MAP with WAVE sends 3.
        /// </summary>
        [Flags]
        public enum Flag
        {
            NORMAL_MAP = 1,
            WAVE = 2,
            TILE_TEXTURE = 4,
            SCROLL_TEXTURE = 8,
            SELF_ILLUM = 16,
            SELF_ILLUM_AND_ALPHA = 32,
            WAVE_2 = 64,
            BLINK_SELF_ILLUM_AND_ALPHA = 128,
        }

        /// <summary>
        /// Eight slots, matching the cap in CommitPointLights; slots past the current count keep
        /// values from earlier commits.
        /// </summary>
        Vector4[] m_avPointLightsPosition = new Vector4[8];
        Vector4[] m_avPointLightsDiffuseColor = new Vector4[8];

        Vector3 m_vCameraPosition = new Vector3();

        /// <summary>
        /// Dirty flag: it starts true so the first CommitChanges applies the pass; setters set it,
        /// and CommitChanges clears it.
        /// </summary>
        bool m_bCommitChanges = true;

        public void Init(Game1 xGame)
        {
            m_xGame = xGame;

            // A clone of its own, so the content manager's shared effect is left to it.
            m_xEffect = m_xGame.Content.Load<Effect>("Shader0").Clone();
            // Sends the fields' current values, so Projection, View and World get whatever their
            // fields held before Init, which by default is a Matrix with every element zero.
            m_xEffect.CurrentTechnique = m_xEffect.Techniques["TransformAndTexture"];

            m_xEffect.Parameters["World"].SetValue(World);
            m_xEffect.Parameters["View"].SetValue(View);
            m_xEffect.Parameters["Projection"].SetValue(Projection);
            m_xEffect.Parameters["UserTexture"].SetValue(m_xTexture);
            m_xEffect.Parameters["TimeElapsed"].SetValue(Time);
            
            m_xEffect.Parameters["Modifier0"].SetValue(Modifier0);
            m_xEffect.Parameters["Modifier1"].SetValue(Modifier1);
            m_xEffect.Parameters["Modifier2"].SetValue(Modifier2);
            m_xEffect.Parameters["Modifier3"].SetValue(Modifier3);

            m_xEffect.Parameters["AmbientLightDirection"].SetValue(AmbientLight.Direction);
            m_xEffect.Parameters["AmbientLightDiffuseColor"].SetValue(AmbientLight.DiffuseColor);

            m_xEffect.Parameters["iFlags"].SetValue((int)m_eFlag);

            // Goes through the setter, which pushes the direction and colour again.
            AmbientLight = new DirectionalLight(new Vector3(0, 0, 1), new Vector4(1.25f, 1.25f, 1.25f, 1));
        }
        public DirectionalLight AmbientLight
        {
            get
            {
                return m_xAmbientLight;
            }
            set
            {
                // Writes both parameters every time, without comparing against the old value.
                m_xAmbientLight = value;
                m_xEffect.Parameters["AmbientLightDirection"].SetValue(m_xAmbientLight.Direction);
                m_xEffect.Parameters["AmbientLightDiffuseColor"].SetValue(m_xAmbientLight.DiffuseColor);
            }
        }

        /// <summary>
        /// The finalizer runs on the GC thread at an unpredictable time, so the lifetime of the
        /// wrapper's own clone is tied to this wrapper being collected; without Init there is none.
        /// </summary>
        ~ElviliaEffect()
        {
            if (m_xEffect != null)
                m_xEffect.Dispose();
        }

        public Matrix Projection
        {
            get
            {
                return m_mProjection;
            }
            set
            {
                // Each change-checked setter skips the parameter write and the dirty flag when the
                // value is equal, so setting the same matrix every frame costs only the
                // comparison.
                if (m_mProjection != value)
                {
                    m_mProjection = value;
                    m_xEffect.Parameters["Projection"].SetValue(m_mProjection);

                    m_bCommitChanges = true;
                }
            }
        }
        public Matrix View
        {
            get
            {
                return m_mView;
            }
            set
            {
                if (m_mView != value)
                {
                    m_mView = value;
                    m_xEffect.Parameters["View"].SetValue(m_mView);

                    m_bCommitChanges = true;
                }
            }
        }

        public Matrix World
        {
            get
            {
                return m_mWorld;
            }
            set
            {
                if (m_mWorld != value)
                {
                    m_mWorld = value;
                    m_xEffect.Parameters["World"].SetValue(m_mWorld);

                    m_bCommitChanges = true;
                }
            }
        }

        public Vector3 CameraPosition
        {
            get
            {
                return m_vCameraPosition;
            }
            set
            {
                if (m_vCameraPosition != value)
                {
                    m_vCameraPosition = value;
                    m_xEffect.Parameters["CameraPosition"].SetValue(m_vCameraPosition);

                    m_bCommitChanges = true;
                }
            }
        }

        public Texture2D Texture
        {
            get
            {
                return m_xTexture;
            }
            set
            {
                // Always written, even when equal, and always marks the effect dirty.
                m_xTexture = value;
                m_xEffect.Parameters["UserTexture"].SetValue(m_xTexture);

                if (m_xTexture != null)
                {

                    // The normal map is found by name, the texture's name plus NormalMap, so a
                    // texture named Rock looks for RockNormalMap.
                    String sNormalMap = m_xGame.m_xTextureManager.GetTexture(m_xTexture).Name + "NormalMap";

                    Texture xNormalMap = m_xGame.m_xTextureManager.GetTexture(sNormalMap);

                    // An ID above 0 counts as a found texture; anything else clears the NORMAL_MAP
                    // bit, as a null texture does.
                    if (xNormalMap.ID > 0)
                    {
                        SetFlag(Flag.NORMAL_MAP);
                        m_xEffect.Parameters["NormalMap"].SetValue(xNormalMap.m_xTexture);
                    }
                    else
                    {
                        UnSetFlag(Flag.NORMAL_MAP);
                    }
                }
                else
                {
                    UnSetFlag(Flag.NORMAL_MAP);
                }

                m_bCommitChanges = true;
            }
        }

        public void Begin()
        {
        }

        public void End()
        {

        }

        public EffectTechnique CurrentTechnique
        {
            get
            {
                return m_xEffect.CurrentTechnique;
            }
        }

        public float Time
        {
            get
            {
                return m_fTime;
            }
            set
            {
                if (m_fTime != value)
                {
                    m_fTime = value;
                    m_xEffect.Parameters["TimeElapsed"].SetValue(m_fTime);
                    m_bCommitChanges = true;
                }
            }
        }


        public float Modifier0
        {
            get
            {
                return m_fModifier0;
            }
            set
            {
                if (m_fModifier0 != value)
                {
                    m_fModifier0 = value;
                    m_xEffect.Parameters["Modifier0"].SetValue(m_fModifier0);
                    m_bCommitChanges = true;
                }
            }
        }
        public float Modifier1
        {
            get
            {
                return m_fModifier1;
            }
            set
            {
                if (m_fModifier1 != value)
                {
                    m_fModifier1 = value;
                    m_xEffect.Parameters["Modifier1"].SetValue(m_fModifier1);
                    m_bCommitChanges = true;
                }
            }
        }
        public float Modifier2
        {
            get
            {
                return m_fModifier2;
            }
            set
            {
                if (m_fModifier2 != value)
                {
                    m_fModifier2 = value;
                    m_xEffect.Parameters["Modifier2"].SetValue(m_fModifier2);
                    m_bCommitChanges = true;
                }
            }
        }
        public float Modifier3
        {
            get
            {
                return m_fModifier3;
            }
            set
            {
                if (m_fModifier3 != value)
                {
                    m_fModifier3 = value;
                    m_xEffect.Parameters["Modifier3"].SetValue(m_fModifier3);
                    m_bCommitChanges = true;
                }
            }
        }

        public void SetFlag(Flag eFlag)
        {
            // Goes through Flags so the shader int and the dirty flag update; setting a bit that
            // is already set changes nothing.
            Flags |= eFlag;
        }
        public void UnSetFlag(Flag eFlag)
        {
            // Clears only the given bits: unsetting WAVE from 3 leaves 1.
            Flags = Flags & ~eFlag;
        }

        public Flag Flags
        {
            get
            {
                return m_eFlag;
            }
            set
            {
                if (m_eFlag != value)
                {
                    m_eFlag = value;
                    m_xEffect.Parameters["iFlags"].SetValue((int)m_eFlag);
                    m_bCommitChanges = true;
                }
            }
        }

        public PointLight CreatePointLight()
        {
            PointLight xLight = new PointLight();

            // The light is stored before it is returned, so the caller's later changes show in
            // later commits; DestoyPointLight takes it out again.
            m_axPointLights.Add(xLight);
            xLight.m_xGame = m_xGame;
            return xLight;
        }
        public LightSaveData GetLightSaveData()
        {
            LightSaveData xSaveData = new LightSaveData();
            
            foreach(PointLight xLight in m_axPointLights)
            {
                xSaveData.m_axPointLights.Add(xLight.SaveData);
            }
            // The ambient light goes in as is, alongside one save record per point light in list
            // order.
            xSaveData.m_xDirectionalLight = m_xAmbientLight;
            return xSaveData;
        }

        public void ClearLights()
        {
            m_axPointLights.Clear();
        }
        public void SetLightSaveData(LightSaveData xSaveData)
        {
            // Null data is ignored. New lights are appended and existing ones stay; ClearLights is
            // what empties the list.
            if (xSaveData == null)
                return;

            AmbientLight = xSaveData.m_xDirectionalLight;
            foreach (PointLight.PointLightSaveData xLightData in xSaveData.m_axPointLights)
            {
                // Each light is made through CreatePointLight so it joins the list and gets the
                // game reference before its save data is applied.
                PointLight xLight = CreatePointLight();
                xLight.SaveData = xLightData;
            }
        }

        public void DestoyPointLight(PointLight xLight)
        {
            m_axPointLights.Remove(xLight);
        }

        public void CommitPointLights()
        {
            Frustum xFrustum = m_xGame.m_xRenderManager.RenderFrustum;
            int numberOfLights = 0;
            for (int i = 0; i < m_axPointLights.Count; i++)
            {
                // Each light is updated with delta 0 before the cap test, so the light after the
                // eighth accepted one is also updated before the loop stops.
                m_axPointLights[i].Update(0);
                // Stops once 8 lights are taken, filling slots 0 to 7; lights outside the frustum
                // don't use a slot, so a visible light late in the list can still get in.
                if (numberOfLights > 7)
                {
                    break;
                }

                Vector4 vVec;
                vVec = new Vector4();

                vVec.X = m_axPointLights[i].PositionAndRadius.X;
                vVec.Y = m_axPointLights[i].PositionAndRadius.Y;
                vVec.Z = m_axPointLights[i].PositionAndRadius.Z;
                // A light with W of 10 is tested as a sphere of radius 60; the uploaded value
                // keeps W at 10.
                vVec.W = m_axPointLights[i].PositionAndRadius.W + 50.0f;
                if (xFrustum.SphereInFrustum(vVec))
                {
                    m_avPointLightsPosition[numberOfLights] = m_axPointLights[i].PositionAndRadius;
                    m_avPointLightsDiffuseColor[numberOfLights] = m_axPointLights[i].DiffuseColor;

                    ++numberOfLights;
                }
            }
            // All eight slots are uploaded each time, and the count tells the shader how many are
            // current.
            m_xEffect.Parameters["iNumberOfPointLights"].SetValue(numberOfLights);
            m_xEffect.Parameters["avPointLightsPosition"].SetValue(m_avPointLightsPosition);
            m_xEffect.Parameters["avPointLightsColor"].SetValue(m_avPointLightsDiffuseColor);
        }

        public void CommitChanges()
        {
            if (m_bCommitChanges)
            {
                // Applies pass 0 of the current technique, which commits the parameters set since
                // the last apply, then clears the flag.
                m_xEffect.CurrentTechnique.Passes[0].Apply();
                m_bCommitChanges = false;
            }
        }
        
    }
}
