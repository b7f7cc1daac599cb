using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Vector2 = Microsoft.Xna.Framework.Vector2;

using Box2DX.Collision;
using Box2DX.Common;


//Because serialization wont for c#
using System.Xml.Serialization;

namespace ObsaRa
{
    /// <summary>
    /// Plain fields that serialize through XmlSerializer. A field must stay public to be saved.
    /// </summary>
    public struct NonPhysicalEntitySaveData
    {
        //Id of the entity.
        public uint m_iID;

        //Everything needed to render the non-physical entity.
        public string m_sTexture;
        public string m_sName;
        /// <summary>
        /// Must be within 0..10 to be valid as a render layer.
        /// </summary>
        public uint m_uiLayer;
        public bool m_bRender;

        //All needed to update the non-physical entity.
        public Vector2 m_vVelocity;
        public Vector2 m_vAcceleration;

        public Vector2 m_vPosition;
        public float m_fRotation;
        public float m_fRotationVelocity;

        public Vector2 m_vSize;

        public ElviliaEffect.Flag m_eShaderFlag;

        public float m_fModifier0;
        public float m_fModifier1;
        public float m_fModifier2;
        public float m_fModifier3;

        //Possible mount Id
        public uint m_iMount;
        public Vector2 m_vMountOffset;
    }

    //This is what we need to serialize a physical entity.
    public struct PhysicalEntitySaveData
    {
        //Id of the entity.
        public uint m_iID;

        //Everything needed to render the non-physical entity.
        public string m_sTexture;
        public string m_sName;
        public uint m_uiLayer;
        public bool m_bRender;

        //Physical body data
     
        public List<Vector2[]> m_aaxVertices;
         
        public List<int> m_aiVertexCount;

        /// <summary>
        /// Corners of the body's bounding box.
        /// </summary>
        public Vector2 m_vLowerBound;
        public Vector2 m_vUpperBound;

        public float m_fAngle;
        public Vector2 m_vPosition;

        public bool m_bSleep;

        //Shape data
        public float m_fDensity;
        public float m_fFriction;
        /// <summary>
        /// Box2D collision filter data for the shape.
        /// </summary>
        public FilterData m_xFilterData;
        public float m_fRestitution;

        //Texture data
        public List<Vector2> m_avVertices;
        public Vector2 m_vTextureSize;
        public Vector2 m_vTextureOffset;
    }
}
