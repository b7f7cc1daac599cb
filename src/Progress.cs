/*
 * Keeps the level list, a parsed copy of each level, and the player's saved progress. Init reads
 * the level list from the title folder. SetDevice asks the player for a storage device, and its
 * callback runs Load, which reads or recreates the save and checks it against the level list.
 * Scoring compares best times with each parsed level's medal times, so LoadLevels must run before
 * GetPoints. Every progress change is written back at once through Save.
 */
namespace ObsaRa
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Storage;

    /// <summary>
    /// En bana
    /// </summary>
    public struct LevelData
    {
        /// <summary>
        /// LoadLevels uses this as the stem of the level file name, adding ".LVL".
        /// </summary>
        public string sName;
        /// <summary>
        /// Points needed to unlock this level, as checked by NumberOfUnlockedLevels.
        /// </summary>
        public int iPoints;

        public LevelData(string sName, int iPoints)
        {
            this.iPoints = iPoints;
            this.sName = sName;
        }
    }

    /// <summary>
    /// Game progress holder. Store the level list and how each level has been played.
    /// </summary>
    public class GameProgress
    {
        public string sLevelListFileName = "LevelList.lls";

        public Game1 m_xGame;

        /// <summary>
        /// Levels in the game. Only used for defaults.
        /// </summary>
        public LevelList m_xLevelList;
        public List<Level> m_axLevels = new List<Level>();
        public Progress m_xProgress;

        #region IO
        /// <summary>
        /// Starts true and is cleared only when opening the save container fails. After that, Save
        /// writes nothing.
        /// </summary>
        private bool m_bDeviceIsSelected = true;
        StorageDevice m_xDevice;
        IAsyncResult m_xResult;
        /// <summary>
        /// Callback for the asynchronous device selector. It finishes the selection and goes
        /// straight on to Load.
        /// </summary>
        private void GetDevice(IAsyncResult result)
        {
            m_xDevice = Guide.EndShowStorageDeviceSelector(result);
            m_xResult = result;
            Load();
        }
        /// <summary>
        /// Set only at the end of Load, so it marks that progress exists after device selection.
        /// </summary>
        public bool DeviceSet = false;
        public void SetDevice(int iControllerID)
        {
            Guide.BeginShowStorageDeviceSelector(GetDevice, null);
        }
        #endregion

        /// <summary>
        /// Create the level class.
        /// Note that this only loads the level list, not the actual levels.
        /// </summary>
        /// <param name="xGame"></param>
        public void Init(Game1 xGame)
        {
            m_xGame = xGame;

            // TitleLocation is the game's install folder, so the list is read-only content, not
            // part of the player's save.
            string sFileName = Path.Combine(StorageContainer.TitleLocation, sLevelListFileName);

            // A missing or malformed list throws out of Init, since nothing here catches the
            // exception.
            FileStream xStream = File.Open(sFileName, FileMode.Open, FileAccess.Read);
            XmlSerializer xReader = new XmlSerializer(typeof(LevelList));
            m_xLevelList = (LevelList)xReader.Deserialize(xStream);
            xStream.Close();
        }

        /// <summary>
        /// Create all the levels from their level files without building them.
        /// </summary>
        public void LoadLevels()
        {
            // Each level is only parsed here; LoadLevel builds one later. Indices in m_axLevels
            // follow the level list order, which GetPoints relies on.
            for (int a = 0; a < m_xLevelList.m_axLevelData.Count; ++a)
            {
                Level xLevel = new Level();
                xLevel.Init(m_xGame);
                string sFileName = Path.Combine(Path.Combine(StorageContainer.TitleLocation, "Levels"), m_xLevelList.m_axLevelData[a].sName + ".LVL");
                xLevel.LoadDoNotCreate(sFileName);
                m_axLevels.Add(xLevel);
            }
        }

        /// <summary>
        /// Load the progress from file.
        /// </summary>
        public void Load()
        {
            bool bFailedToLoad = false;
            // The outer catch covers opening the container, and it also turns off saving. The
            // inner catch covers a missing, unreadable or incomplete save file. In both cases
            // fresh progress is created and then validated like a loaded save.
            try
            {
                StorageContainer xContainer = m_xDevice.OpenContainer("Exhaust");
                string filename = Path.Combine(xContainer.Path, "Progress.sav");
                FileStream xStream = null;
                try
                {
                    xStream = File.Open(filename, FileMode.Open, FileAccess.Read);
                    XmlSerializer xReader = new XmlSerializer(typeof(Progress));
                    m_xProgress = (Progress)xReader.Deserialize(xStream);
                    xStream.Close();

                    // A file that deserializes without a level list counts as failed, because
                    // ValidateProgress reads that list's count.
                    if (m_xProgress.m_axLevelData == null)
                    {
                        bFailedToLoad = true;
                    }
                }
                catch (Exception)
                {
                    // Close the stream a failed read left open, so the fresh progress can be saved.
                    if (xStream != null)
                    {
                        xStream.Close();
                    }
                    bFailedToLoad = true;
                }

                xContainer.Dispose();
            }
            catch (Exception)
            {
                bFailedToLoad = true;
                m_bDeviceIsSelected = false;
            }

            if (bFailedToLoad)
            {
                CreateNewProgress();
            }

            ValidateProgress();

            // The saved car skin is pushed into the game only after validation, so a reset save
            // gives skin 0.
            m_xGame.m_iCarSkin = m_xProgress.iCarSkin;

            DeviceSet = true;
        }

        /// <summary>
        /// Checks if the progress is correct.
        /// </summary>
        public void ValidateProgress()
        {
            // A save is kept only if it lists the same levels, in the same order, with the same
            // names and point thresholds as the current level list. Any difference discards all
            // progress and writes a new save.
            if (m_xProgress.m_axLevelData.Count != m_xLevelList.m_axLevelData.Count)
            {
                CreateNewProgress();
            }
            else
            {
                for (int a = 0; a < m_xLevelList.m_axLevelData.Count; ++a)
                {
                    if (m_xLevelList.m_axLevelData[a].sName != m_xProgress.m_axLevelData[a].sName ||
                        m_xLevelList.m_axLevelData[a].iPoints != m_xProgress.m_axLevelData[a].iPoints)
                    {
                        CreateNewProgress();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Create new progress.
        /// </summary>
        public void CreateNewProgress()
        {
            // Each level starts uncleared, with no secret found and a best time of 999999, and the
            // new progress is saved at once.
            m_xProgress = new Progress();
            m_xProgress.m_axLevelData = m_xLevelList.m_axLevelData; // Copy leveldata.
            m_xProgress.m_axProgressLevelData = new List<ProgressLevelData>();
            m_xProgress.iCarSkin = 0;

            for (int a = 0; a < m_xLevelList.m_axLevelData.Count; ++a)
            {
                ProgressLevelData xCur = new ProgressLevelData();
                xCur.bHasClearedLevel = false;
                xCur.bHasFoundSecret = false;
                xCur.fBestTime = 999999.0f;
                xCur.sLevelName = m_xLevelList.m_axLevelData[a].sName;
                m_xProgress.m_axProgressLevelData.Add(xCur);
            }

            Save();
        }

        /// <summary>
        /// Update progress if level is done faster.
        /// </summary>
        /// <param name="fTime"></param>
        /// <param name="iLevelID"></param>
        public void UpdateProgress(float fTime, int iLevelID)
        {
            // Records the run when it beats the best time or when it is the level's first clear.
            // The entry is replaced at the same index through RemoveAt and Insert, so list order
            // is kept.
            if (m_xProgress.m_axProgressLevelData[iLevelID].fBestTime > fTime ||
                m_xProgress.m_axProgressLevelData[iLevelID].bHasClearedLevel == false)
            {
                ProgressLevelData kNew = m_xProgress.m_axProgressLevelData[iLevelID];
                kNew.bHasClearedLevel = true;
                kNew.fBestTime = fTime;
                m_xProgress.m_axProgressLevelData.RemoveAt(iLevelID);
                m_xProgress.m_axProgressLevelData.Insert(iLevelID, kNew);
                Save();
            }
        }

        #region Save and load
        public void FoundSecret(int iLevelID)
        {
            // Reads the entry, changes it and writes it back at the same index, then saves.
            // Calling it again only rewrites the same true flag.
            ProgressLevelData kCur = m_xProgress.m_axProgressLevelData[iLevelID];
            kCur.bHasFoundSecret = true;
            m_xProgress.m_axProgressLevelData[iLevelID] = kCur;

            Save();
        }
        public bool HasFoundSecret(int iLevelID)
        {
            // IDs at or above the count give false instead of throwing.
            return iLevelID < m_xProgress.m_axProgressLevelData.Count ? m_xProgress.m_axProgressLevelData[iLevelID].bHasFoundSecret : false;
        }

        public List<Level> GetLevels()
        {
            return m_axLevels;
        }

        public Progress GetProgress()
        {
            return m_xProgress;
        }

        /// <summary>
        /// Return how many levels the player has unlocked.
        /// </summary>
        /// <returns></returns>
        public int NumberOfUnlockedLevels()
        {
            // Counts levels from the start while the earned points reach each level's threshold,
            // and stops at the first it cannot reach. With thresholds 0, 30 and 60 and 40 points,
            // it returns 2. A lower threshold further on unlocks nothing past that point.
            int iLevels = 0;

            int iCurNumOfStars = GetPoints();

            for (int a = 0; a < m_xProgress.m_axLevelData.Count; ++a)
            {
                if (m_xProgress.m_axLevelData[a].iPoints > iCurNumOfStars)
                {
                    return iLevels; // First not unlocked level.
                }

                ++iLevels;
            }

            return iLevels; // All levels unlocked.
        }
        
        /// <summary>
        /// Get number of earned points.
        /// </summary>
        /// <returns></returns>
        public int GetPoints()
        {
            // Each cleared level adds the points for its best medal only, using strict less-than.
            // A best time under the silver time but not under the gold time adds 20. A time at or
            // above the bronze time adds nothing, and uncleared levels never score.
            int iPoints = 0;

            for (int a = 0; a < m_xProgress.m_axProgressLevelData.Count; ++a)
            {
                ProgressLevelData kCur = m_xProgress.m_axProgressLevelData[a];
                if (kCur.bHasClearedLevel)
                {
                    float fTime = kCur.fBestTime;
                    
                    if (fTime < m_axLevels[a].m_xLevelData.m_fGoldTime)
                    {
                        iPoints += 40;
                    }
                    else if (fTime < m_axLevels[a].m_xLevelData.m_fSilverTime)
                    {
                        iPoints += 20;
                    }
                    else if (fTime < m_axLevels[a].m_xLevelData.m_fBronsTime)
                    {
                        iPoints += 10;
                    }
                }
            }

            return iPoints;
        }

        /// <summary>
        /// Load given level.
        /// </summary>
        /// <param name="iID"></param>
        public void LoadLevel(int iID)
        {
            // Builds the level that LoadLevels parsed; iID indexes m_axLevels.
            m_axLevels[iID].Create();
        }
        #endregion

        /// <summary>
        /// Save progress.
        /// </summary>
        public void Save()
        {
            // Writes nothing when the device was never usable or has since been disconnected. The
            // car skin is copied in from the game first, and FileMode.Create replaces any earlier
            // file.
            if (m_bDeviceIsSelected && m_xDevice.IsConnected)
            {
                m_xProgress.iCarSkin = m_xGame.m_iCarSkin;
                StorageContainer xContainer = m_xDevice.OpenContainer("Exhaust");
                string filename = Path.Combine(xContainer.Path, "Progress.sav");
                FileStream xStream = null;
                try
                {
                    xStream = File.Open(filename, FileMode.Create);
                    XmlSerializer xWriter = new XmlSerializer(typeof(Progress));
                    xWriter.Serialize(xStream, m_xProgress);
                }
                finally
                {
                    // A failed write still releases the file and the container.
                    if (xStream != null)
                    {
                        xStream.Close();
                    }
                    xContainer.Dispose();
                }
            }
        }

        /// <summary>
        /// Save file struct.
        /// </summary>
        [Serializable]
        public struct Progress
        {
            /// <summary>
            /// Holds the level list as it was when the progress was created, so ValidateProgress
            /// can spot a changed list.
            /// </summary>
            public List<LevelData> m_axLevelData;
            /// <summary>
            /// One entry per level, in the same order as m_axLevelData.
            /// </summary>
            public List<ProgressLevelData> m_axProgressLevelData;

            public int iCarSkin;
        }
    }
}
