/*
 * Checks how GameProgress loads, repairs, scores and saves progress. The tests either write
 * Progress.sav directly or call GameProgress on a running game, then read the file back. NewSave,
 * Clear and WriteSave build a save matching the LevelList.lls beside the program and then alter
 * it. This lets each test show that a matching save is kept, a mismatched or unreadable one is
 * replaced by fresh progress, and every change is written at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace ObsaRa.Tests
{
    public class ProgressTests
    {
        /// <summary>
        /// A save made for the level list beside the program: nothing cleared, no secrets.
        /// </summary>
        internal static GameProgress.Progress NewSave()
        {
            LevelList xList;
            using (FileStream xStream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "LevelList.lls")))
            {
                xList = (LevelList)new XmlSerializer(typeof(LevelList)).Deserialize(xStream);
            }
            GameProgress.Progress xSave = new GameProgress.Progress();
            xSave.m_axLevelData = xList.m_axLevelData;
            xSave.m_axProgressLevelData = new List<ProgressLevelData>();
            foreach (LevelData xLevel in xList.m_axLevelData)
            {
                // One entry per level, with a best time of 999999 and both flags left false;
                // entries follow the level list's order, so index i matches in both.
                xSave.m_axProgressLevelData.Add(new ProgressLevelData { sLevelName = xLevel.sName, fBestTime = 999999f });
            }
            return xSave;
        }

        internal static void Clear(GameProgress.Progress xSave, int iLevel, float fTime, bool bSecret)
        {
            // Replaces the whole entry rather than editing it, taking the name from the level list
            // at the same index.
            xSave.m_axProgressLevelData[iLevel] = new ProgressLevelData { sLevelName = xSave.m_axLevelData[iLevel].sName, bHasClearedLevel = true, fBestTime = fTime, bHasFoundSecret = bSecret };
        }

        internal static void WriteSave(GameProgress.Progress xSave)
        {
            // Earlier saves are cleared and the folder recreated before writing, so the file holds
            // only xSave.
            GameDriver.ClearSaves();
            Directory.CreateDirectory(GameDriver.SaveFolder);
            using (FileStream xStream = File.Create(Path.Combine(GameDriver.SaveFolder, "Progress.sav")))
            {
                new XmlSerializer(typeof(GameProgress.Progress)).Serialize(xStream, xSave);
            }
        }

        private static GameProgress.Progress ReadSave()
        {
            using (FileStream xStream = File.OpenRead(Path.Combine(GameDriver.SaveFolder, "Progress.sav")))
            {
                return (GameProgress.Progress)new XmlSerializer(typeof(GameProgress.Progress)).Deserialize(xStream);
            }
        }

        [Fact]
        public void ASaveForAnotherLevelListIsReplacedByAFreshOne()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                GameProgress xProgress = xDriver.m_xGame.m_xGameProgress;
                // The first change leaves the save matching. The others drop level 5, rename level
                // 2 to Level9, or set the number given with level 5 to 20.
                Action<GameProgress.Progress>[] axChanges =
                {
                    xSave => { },
                    xSave => xSave.m_axLevelData.RemoveAt(5),
                    xSave => xSave.m_axLevelData[2] = new LevelData("Level9", 0),
                    xSave => xSave.m_axLevelData[5] = new LevelData("Level6", 20)
                };
                for (int i = 0; i < axChanges.Length; i++)
                {
                    GameProgress.Progress xSave = NewSave();
                    Clear(xSave, 0, 7f, true);
                    axChanges[i](xSave);
                    WriteSave(xSave);
                    // Load runs again on the same GameProgress after each rewrite; in every case
                    // six levels end up in memory, those of the game's own list.
                    xProgress.Load();
                    // Only the matching save (the first) keeps its cleared level, in memory and on file.
                    Assert.Equal(i == 0, xProgress.m_xProgress.m_axProgressLevelData[0].bHasClearedLevel);
                    // The file is checked as well as memory, so a replaced save must also have
                    // been written back.
                    Assert.Equal(i == 0, ReadSave().m_axProgressLevelData[0].bHasClearedLevel);
                    Assert.Equal(6, xProgress.m_xProgress.m_axLevelData.Count);
                }
            });
        }

        [Fact]
        public void AnUnreadableSaveStartsTheGameWithFreshProgress()
        {
            GameDriver.ClearSaves();
            Directory.CreateDirectory(GameDriver.SaveFolder);
            // Written before the game starts, so start-up loading meets text that is not XML.
            File.WriteAllText(Path.Combine(GameDriver.SaveFolder, "Progress.sav"), "not xml at all");
            GameDriver.Play(null, xDriver =>
            {
                Assert.Equal("MainMenuState", xDriver.CurrentState);
                GameProgress.Progress xProgress = xDriver.m_xGame.m_xGameProgress.m_xProgress;
                Assert.Equal(6, xProgress.m_axProgressLevelData.Count);
                Assert.DoesNotContain(xProgress.m_axProgressLevelData, xLevel => xLevel.bHasClearedLevel);
                // The fresh progress is written back over the bad file, six entries long.
                Assert.Equal(6, ReadSave().m_axProgressLevelData.Count);
            });
        }

        [Fact]
        public void BestTimeAndPointsFollowTheMedalsAndUnlockTheLastLevel()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                GameProgress xProgress = xDriver.m_xGame.m_xGameProgress;
                Assert.Equal(5, xProgress.NumberOfUnlockedLevels());
                // Level1: gold under 8, silver under 13, bronze under 24. A first clear always
                // records; later only a faster run does.
                float[] afTimes = { 1000000f, 2000000f, 20f, 25f, 10f, 8f, 7f };
                // Traced: 1000000 is kept because a first clear always records, and 2000000 is
                // slower and ignored. 20 is bronze for 10 points, 25 is slower, and 10 is silver
                // for 20. 8 is not under 8 and stays silver, and 7 is gold for 40.
                float[] afBest = { 1000000f, 1000000f, 20f, 20f, 10f, 8f, 7f };
                int[] aiPoints = { 0, 0, 10, 10, 20, 20, 40 };
                for (int i = 0; i < afTimes.Length; i++)
                {
                    // The 0 passed with each time matches entry 0, whose best time is checked both
                    // in memory and in the file.
                    xProgress.UpdateProgress(afTimes[i], 0);
                    Assert.Equal(afBest[i], xProgress.m_xProgress.m_axProgressLevelData[0].fBestTime);
                    Assert.Equal(afBest[i], ReadSave().m_axProgressLevelData[0].fBestTime);
                    Assert.Equal(aiPoints[i], xProgress.GetPoints());
                }
                Assert.Equal(6, xProgress.NumberOfUnlockedLevels());
                // The count stops at the first level that needs more points, whatever follows.
                xProgress.m_xProgress.m_axLevelData[2] = new LevelData("Level3", 100);
                // With 40 points all six levels were open, so each needs at most 40. Index 2 now
                // needs 100, so only indices 0 and 1 count.
                Assert.Equal(2, xProgress.NumberOfUnlockedLevels());
            });
        }

        [Fact]
        public void AFoundSecretIsKeptAndSaved()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                GameProgress xProgress = xDriver.m_xGame.m_xGameProgress;
                xProgress.FoundSecret(2);
                Assert.True(xProgress.HasFoundSecret(2));
                Assert.False(xProgress.HasFoundSecret(1));
                // Index 6 lies past the six entries and still answers false; the find at index 2
                // has reached the file at once.
                Assert.False(xProgress.HasFoundSecret(6));
                Assert.True(ReadSave().m_axProgressLevelData[2].bHasFoundSecret);
            });
        }
    }
}
