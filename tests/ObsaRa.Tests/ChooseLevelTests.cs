/*
 * Drives the game through its level chooser with scripted pad input and checks both its state and
 * its rendered screenshots. Each test starts from a known save, either cleared or written through
 * ProgressTests, then runs the game inside GameDriver.Play and opens the chooser with OpenChooser.
 * Screen checks compare pixels against the flat colour read straight out of a texture's PNG, and
 * text positions against the font's own glyph metrics through AssertText. Guide.SimulateTrialMode
 * is static and shared, so the test that clears it restores it in a finally block.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace ObsaRa.Tests
{
    public class ChooseLevelTests
    {
        /// <summary>
        /// The placeholder textures are flat colours: the first pixel of the PNG's first row.
        /// </summary>
        private static Color PngColour(string sName)
        {
            byte[] auFile = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Content", "Textures", sName + ".png"));
            MemoryStream xData = new MemoryStream();
            // Chunks start after the 8-byte signature. Each one is a big-endian length, a 4-byte
            // type, the data and a 4-byte CRC, hence the step of iLength + 12. IDAT data is
            // concatenated because the zlib stream may be split over several chunks.
            for (int i = 8; i < auFile.Length; )
            {
                int iLength = BinaryPrimitives.ReadInt32BigEndian(auFile.AsSpan(i));
                if (Encoding.ASCII.GetString(auFile, i + 4, 4) == "IDAT")
                {
                    xData.Write(auFile, i + 8, iLength);
                }
                i += iLength + 12;
            }
            xData.Position = 0;
            byte[] auPixel = new byte[4];
            // Only four bytes are needed. A row begins with its filter-type byte, and for the
            // first pixel of the first row every filter predicts from zero, so bytes 1 to 3 are
            // its raw red, green and blue.
            new ZLibStream(xData, CompressionMode.Decompress).ReadExactly(auPixel);
            return new Color(auPixel[1], auPixel[2], auPixel[3]);
        }

        /// <summary>
        /// The last screenshot's white text in the line centred on iY ends where the last glyph of
        /// sText would end, drawn centred on the screen or from its left edge.
        /// </summary>
        private static void AssertText(GameDriver xDriver, string sText, bool bCentred, int iY)
        {
            SpriteFont xFont = xDriver.m_xGame.m_xGUIManager.m_xFont;
            float fWidth = xFont.MeasureString(sText).X;
            SpriteFont.Glyph xLast = xFont.GetGlyphs()[sText[sText.Length - 1]];
            // The last glyph's cell starts at the measured width less its Width and right bearing,
            // so its ink ends there plus its crop offset and its bitmap width.
            float fInk = fWidth - xLast.Width - xLast.RightSideBearing + xLast.Cropping.X + xLast.BoundsInTexture.Width;
            // For a centred string 100 wide on the 1280-wide screen, the text starts at 590. With
            // fInk at 98 the ink should end at 688, so a rightmost white pixel anywhere from 685
            // to 691 passes.
            int iEnd = (int)((bCentred ? 640 - fWidth / 2 : 0) + fInk);
            int iLast = -1;
            // Scans the 21 rows around iY across the full width for near-white pixels and keeps
            // the rightmost one.
            for (int y = iY - 10; y <= iY + 10; y++)
            {
                for (int x = 0; x < 1280; x++)
                {
                    Color xPixel = xDriver.Pixel(x, y);
                    if (xPixel.R > 200 && xPixel.G > 200 && xPixel.B > 200)
                    {
                        iLast = Math.Max(iLast, x);
                    }
                }
            }
            Assert.InRange(iLast, iEnd - 3, iEnd + 3);
        }

        private static void PullTrigger(GameDriver xDriver, GameDriver.Axis eTrigger)
        {
            // One call is a full pull and release, so the tests expect each call to step the skin
            // exactly once.
            xDriver.SetAxis(eTrigger, 1f);
            xDriver.Frames(2);
            xDriver.SetAxis(eTrigger, 0f);
            xDriver.Frames(12);
        }

        private static void OpenChooser(GameDriver xDriver)
        {
            xDriver.Frames(5);
            xDriver.Press(GameDriver.Button.A);
            xDriver.Frames(12);
        }

        [Fact]
        public void ChooserShowsTheFirstLevelWithItsTargetTimesAndBGoesBack()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                OpenChooser(xDriver);
                xDriver.Screenshot();
                Assert.Equal(PngColour("Level1"), xDriver.Pixel(640, 140));
                AssertText(xDriver, "Level1", true, 240);
                AssertText(xDriver, "Best Time: ---", true, 273);
                AssertText(xDriver, "0:8:00", true, 313);
                AssertText(xDriver, "0:13:00", true, 360);
                AssertText(xDriver, "0:24:00", true, 406);
                xDriver.Press(GameDriver.Button.B);
                Assert.Equal("MainMenuState", xDriver.CurrentState);
            });
        }

        [Fact]
        public void LeftAndRightMoveOverTheUnlockedLevelsOnly()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                OpenChooser(xDriver);
                for (int i = 0; i < 10; i++)
                {
                    xDriver.Press(GameDriver.Button.DPadRight);
                }
                // Level6 needs 40 points, so the selection stopped at Level5 (index 4).
                xDriver.Press(GameDriver.Button.DPadLeft);
                // One step left from the stop leaves index 3, which is the value m_iLevelToLoad
                // then holds.
                xDriver.Press(GameDriver.Button.A);
                Assert.Equal("LoadLevelState", xDriver.CurrentState);
                Assert.Equal(3, xDriver.m_xGame.m_iLevelToLoad);
            });
        }

        [Fact]
        public void AWrittenSaveShowsItsMedalSecretAndPointsAndTrialStopsAtTheUnlockedSixthLevel()
        {
            GameProgress.Progress xSave = ProgressTests.NewSave();
            // Level index 0 is cleared in 7.5 s with its secret. The chooser shows that as 0:7:50,
            // with the gold medal and secret icons.
            ProgressTests.Clear(xSave, 0, 7.5f, true);
            ProgressTests.WriteSave(xSave);
            try
            {
                GameDriver.Play(null, xDriver =>
                {
                    OpenChooser(xDriver);
                    xDriver.Screenshot();
                    Assert.Equal(PngColour("Gold"), xDriver.Pixel(510, 46));
                    Assert.Equal(PngColour("Secret01"), xDriver.Pixel(560, 46));
                    AssertText(xDriver, "Best Time: 0:7:50", true, 273);
                    // This line is drawn from x 0 and centred half a line above the bottom of the
                    // 720-high screen.
                    AssertText(xDriver, "  Total Points 40", false, 720 - xDriver.m_xGame.m_xGUIManager.m_xFont.LineSpacing / 2);
                    // Skin 26 needs gold on Level2..Level5 too, so both ways skip it.
                    PullTrigger(xDriver, GameDriver.Axis.LeftTrigger);
                    Assert.Equal(2, xDriver.m_xGame.m_iCarSkin);
                    PullTrigger(xDriver, GameDriver.Axis.RightTrigger);
                    Assert.Equal(0, xDriver.m_xGame.m_iCarSkin);
                    // Ten presses right stop at index 5, the sixth level, which the 40 points
                    // unlock. In trial mode, A leaves the chooser open; only with trial mode off
                    // does it load that level.
                    for (int i = 0; i < 10; i++)
                    {
                        xDriver.Press(GameDriver.Button.DPadRight);
                    }
                    xDriver.Press(GameDriver.Button.A);
                    Assert.Equal("ChooseLevelState", xDriver.CurrentState);
                    Guide.SimulateTrialMode = false;
                    xDriver.Press(GameDriver.Button.A);
                    Assert.Equal("LoadLevelState", xDriver.CurrentState);
                    Assert.Equal(5, xDriver.m_xGame.m_iLevelToLoad);
                });
            }
            finally
            {
                // Guide's trial flag is static, so it is restored even when an assertion fails,
                // and later tests still run in trial mode.
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void TriggersCycleTheEarnedCarSkinsOnly()
        {
            // Gold on every level but the last earns skin 26; only Level1's secret, so skin 2 of 2..25.
            GameProgress.Progress xSave = ProgressTests.NewSave();
            for (int i = 0; i < 5; i++)
            {
                ProgressTests.Clear(xSave, i, 1f, i == 0);
            }
            ProgressTests.WriteSave(xSave);
            GameDriver.Play(null, xDriver =>
            {
                OpenChooser(xDriver);
                // Pulling right steps up through the earned skins and wraps from 26 back to 0.
                // Pulling left walks the same list backwards.
                int[] aiUp = { 1, 2, 26, 0 };
                foreach (int iSkin in aiUp)
                {
                    PullTrigger(xDriver, GameDriver.Axis.RightTrigger);
                    Assert.Equal(iSkin, xDriver.m_xGame.m_iCarSkin);
                }
                int[] aiDown = { 26, 2 };
                foreach (int iSkin in aiDown)
                {
                    PullTrigger(xDriver, GameDriver.Axis.LeftTrigger);
                    Assert.Equal(iSkin, xDriver.m_xGame.m_iCarSkin);
                }
            });
        }
    }
}
