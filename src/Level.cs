using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ObsaRa
{
    /// <summary>
    /// What a level file holds: its entities, joints and lights as save data, its bounds and its
    /// medal times in seconds. The car leaves the bounds left of X, right of X + W or below Y - H.
    /// </summary>
    public class LevelSaveData
    {
        public float m_fBoundsX;
        public float m_fBoundsY;
        public float m_fBoundsW;
        public float m_fBoundsH;

        public float m_fGoldTime;
        public float m_fSilverTime;
        public float m_fBronsTime;

        public List<PhysicalEntitySaveData> m_axPhysicalEntities = new List<PhysicalEntitySaveData>();
        public List<NonPhysicalEntitySaveData> m_axNonPhysicalEntities = new List<NonPhysicalEntitySaveData>();
        public JointSaveData m_xJointSaveData = new JointSaveData();
        public LightSaveData m_xLightSaveData = new LightSaveData();
    }

    /// <summary>
    /// A level read from its XML file, built into the EntityManager on Create.
    /// </summary>
    public class Level
    {
        public Game1 m_xGame;
        public LevelSaveData m_xLevelData = new LevelSaveData();

        public void Init(Game1 xGame)
        {
            m_xGame = xGame;
        }

        /// <summary>
        /// Reads the file and keeps its data without building anything.
        /// </summary>
        public void LoadDoNotCreate(string sFileName)
        {
            FileStream xStream = File.Open(sFileName, FileMode.Open, FileAccess.Read);
            XmlSerializer xReader = new XmlSerializer(typeof(LevelSaveData));
            m_xLevelData = (LevelSaveData)xReader.Deserialize(xStream);
            xStream.Close();
        }

        /// <summary>
        /// Physical entities come first, since mounts, joints and light owners refer to them by ID.
        /// </summary>
        public void Create()
        {
            foreach (PhysicalEntitySaveData xData in m_xLevelData.m_axPhysicalEntities)
            {
                m_xGame.m_xEntityManager.CreateEntity(xData);
            }
            foreach (NonPhysicalEntitySaveData xData in m_xLevelData.m_axNonPhysicalEntities)
            {
                m_xGame.m_xEntityManager.CreateEntity(xData);
            }
            m_xGame.m_xEntityManager.CreateJoints(m_xLevelData.m_xJointSaveData);
            m_xGame.m_xRenderManager.m_xBasicEffect.SetLightSaveData(m_xLevelData.m_xLightSaveData);
        }

        public void LoadLevel(string sFileName)
        {
            LoadDoNotCreate(sFileName);
            Create();
        }
    }
}
