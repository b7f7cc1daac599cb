/*
 * Drives the game from its main menu through the virtual controller and checks what is on screen
 * and which state is current. The tests check the first screen and the save file, clamping of the
 * selection, the instructions screen and back, the X button, Exit saving and ending the game, and
 * a start state named on the command line. The selected menu item is told apart by its highlight
 * colour in a screenshot. Each test calls ClearSaves first, so a save found later was written by
 * that run.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace ObsaRa.Tests
{
    public class MainMenuTests
    {
        /// <summary>
        /// Each item shows one of these colours only while it is selected: a screenshot that
        /// contains one and lacks another shows which item is selected.
        /// </summary>
        private static readonly Color s_xStartSel = new Color(255, 200, 0);
        private static readonly Color s_xInstructionsSel = new Color(0, 200, 255);
        private static readonly Color s_xExitSel = new Color(255, 60, 60);

        [Fact]
        public void StartShowsTheMainMenuWithBuyAndLoadsProgress()
        {
            // This points XDG_DATA_HOME at a temp folder and deletes the save folder, so the
            // Progress.sav checked below can only come from this run.
            GameDriver.ClearSaves();
            // A null start state starts the main menu, as with no argument.
            GameDriver.Play(null, xDriver =>
            {
                // Five frames let the first state come up and progress be read and written before
                // anything is checked.
                xDriver.Frames(5);
                Assert.Equal("MainMenuState", xDriver.CurrentState);
                Assert.True(xDriver.m_xGame.m_xGameProgress.DeviceSet);
                Assert.True(File.Exists(Path.Combine(GameDriver.SaveFolder, "Progress.sav")));
                Color[] axScreen = xDriver.Screenshot();
                // A pixel near the lower left corner must have the menu's background colour.
                Assert.Equal(new Color(30, 40, 90), xDriver.Pixel(20, 700));
                Assert.Contains(s_xStartSel, axScreen);
                Assert.Contains(new Color(255, 0, 255), axScreen);
            });
        }

        [Fact]
        public void SelectionIsClampedAtBothEndsAndFollowsTheLeftStick()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                xDriver.Frames(5);
                // From the first item, three downs would land back on it if the selection wrapped;
                // instead Exit must stay selected.
                for (int i = 0; i < 3; i++)
                {
                    xDriver.Press(GameDriver.Button.DPadDown);
                }
                Color[] axScreen = xDriver.Screenshot();
                Assert.Contains(s_xExitSel, axScreen);
                Assert.DoesNotContain(s_xInstructionsSel, axScreen);
                // Three ups from Exit must stop on the first item, not wrap to Instructions.
                for (int i = 0; i < 3; i++)
                {
                    xDriver.Press(GameDriver.Button.DPadUp);
                }
                axScreen = xDriver.Screenshot();
                Assert.Contains(s_xStartSel, axScreen);
                Assert.DoesNotContain(s_xInstructionsSel, axScreen);
                // The stick moves once every 11 frames while held; +1 here is the stick pushed down.
                xDriver.Frames(12);
                xDriver.SetAxis(GameDriver.Axis.LeftY, 1f);
                // The stick is held for 3 frames, fewer than the 11 between moves, so the
                // selection moves exactly once, from Start to Instructions.
                xDriver.Frames(3);
                xDriver.SetAxis(GameDriver.Axis.LeftY, 0f);
                axScreen = xDriver.Screenshot();
                Assert.Contains(s_xInstructionsSel, axScreen);
                Assert.DoesNotContain(s_xStartSel, axScreen);
            });
        }

        [Fact]
        public void AOnInstructionsShowsThemAndBReturns()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                xDriver.Frames(5);
                // One down from Start selects Instructions; A then opens it.
                xDriver.Press(GameDriver.Button.DPadDown);
                xDriver.Press(GameDriver.Button.A);
                Assert.Equal("InstructionsState", xDriver.CurrentState);
                xDriver.Screenshot();
                // The instructions screen has its own background colour, checked at the same pixel
                // as the menu's.
                Assert.Equal(new Color(40, 70, 40), xDriver.Pixel(20, 700));
                // Press runs six frames, so the state change is already visible on the next line.
                xDriver.Press(GameDriver.Button.B);
                Assert.Equal("MainMenuState", xDriver.CurrentState);
            });
        }

        [Fact]
        public void XInTrialModeLetsTheGameGoOnAndAOnStartOpensTheChooser()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                xDriver.Frames(5);
                xDriver.Press(GameDriver.Button.X);
                // Frames returns false if the game ended, so true shows the game kept running
                // after X.
                Assert.True(xDriver.Frames(10));
                Assert.Equal("MainMenuState", xDriver.CurrentState);
                // The selection is still on Start, so A opens the level chooser.
                xDriver.Press(GameDriver.Button.A);
                Assert.Equal("ChooseLevelState", xDriver.CurrentState);
            });
        }

        [Fact]
        public void AOnExitSavesProgressAndEndsTheGame()
        {
            GameDriver.ClearSaves();
            string sSave = Path.Combine(GameDriver.SaveFolder, "Progress.sav");
            // This starts true, so the assertion below passes only when Frames really reports that
            // the game ended.
            bool bRanOn = true;
            GameDriver.Play(null, xDriver =>
            {
                xDriver.Frames(5);
                // The file is deleted after start-up wrote it, so its existence after the game
                // ends shows that Exit wrote it.
                File.Delete(sSave);
                // Two downs from Start reach Exit.
                xDriver.Press(GameDriver.Button.DPadDown);
                xDriver.Press(GameDriver.Button.DPadDown);
                xDriver.Press(GameDriver.Button.A);
                // The game ends on A, so Frames stops early and returns false.
                bRanOn = xDriver.Frames(5);
            });
            // Play returns only after the game has ended, so the file checks run once the game is
            // over.
            Assert.False(bRanOn);
            Assert.True(File.Exists(sSave));
        }

        [Fact]
        public void AStateNamedOnTheCommandLineIsTheFirstState()
        {
            GameDriver.ClearSaves();
            // The state name goes to Game1's string constructor in place of the main menu.
            GameDriver.Play("InstructionsState", xDriver =>
            {
                xDriver.Frames(2);
                Assert.Equal("InstructionsState", xDriver.CurrentState);
            });
        }
    }
}
