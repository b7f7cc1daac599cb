using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace ObsaRa.Tests
{
    public class MainMenuTests
    {
        [Fact]
        public void MenuMovesAndOpensTheInstructions()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                xDriver.Frames(5);
                Assert.Equal("MainMenuState", xDriver.CurrentState);
                Color[] axScreen = xDriver.Screenshot();
                Assert.Equal(new Color(30, 40, 90), xDriver.Pixel(20, 700));
                xDriver.Press(GameDriver.Button.DPadDown);
                xDriver.Press(GameDriver.Button.A);
                xDriver.Frames(2);
                Assert.Equal("InstructionsState", xDriver.CurrentState);
                xDriver.Press(GameDriver.Button.B);
                xDriver.Frames(2);
                Assert.Equal("MainMenuState", xDriver.CurrentState);
            });
        }
    }
}
