/*
 * Drives the whole game from its menus to check driving, the timer, best times and medals, secrets
 * and falling out of the level. It does this by pressing buttons, setting axes, stepping frames
 * and sampling screenshots. Each test clears the saves first so level 1 starts uncleared, and
 * several read back the progress file the game writes. WaitForPlay and FramesWhile bound every
 * wait by a frame count, so a stalled state fails an assertion instead of hanging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Box2DX.Dynamics;
using Xunit;

namespace ObsaRa.Tests
{
    public class PlayLevelTests
    {
        private const GameDriver.Button A = GameDriver.Button.A;
        private const GameDriver.Axis RT = GameDriver.Axis.RightTrigger;

        /// <summary>
        /// A on Start, A on the first level, then the count runs out.
        /// </summary>
        private static void StartLevel1(GameDriver xDriver)
        {
            // Five frames let the main menu come up before the two presses.
            xDriver.Frames(5);
            xDriver.Press(A);
            xDriver.Press(A);
            WaitForPlay(xDriver);
        }

        private static void WaitForPlay(GameDriver xDriver)
        {
            // Must be called right after a level is chosen: the state has to be LoadLevelState
            // already. Up to 70 frames then pass for the count, and PlayLevelState is required
            // after that.
            Assert.Equal("LoadLevelState", xDriver.CurrentState);
            for (int i = 0; i < 70 && xDriver.CurrentState == "LoadLevelState"; i++)
            {
                xDriver.Frames(1);
            }
            Assert.Equal("PlayLevelState", xDriver.CurrentState);
        }

        private static void FramesWhile(GameDriver xDriver, int iMaxFrames, Func<bool> xCondition)
        {
            // The condition is checked before each frame, so a condition that is false at the
            // start steps no frames. Running out of frames is not an error here; callers assert
            // the state afterwards.
            for (int i = 0; i < iMaxFrames && xCondition(); i++)
            {
                xDriver.Frames(1);
            }
        }

        private static ProgressLevelData SavedLevel1()
        {
            // File.OpenRead throws if the game has not yet written Progress.sav.
            using (FileStream xStream = File.OpenRead(Path.Combine(GameDriver.SaveFolder, "Progress.sav")))
            {
                return ((GameProgress.Progress)new XmlSerializer(typeof(GameProgress.Progress)).Deserialize(xStream)).m_axProgressLevelData[0];
            }
        }

        /// <summary>
        /// The pixels of a band of the last screenshot.
        /// </summary>
        private static Color[] Band(GameDriver xDriver, int iLeft, int iTop, int iWidth, int iHeight)
        {
            List<Color> axBand = new List<Color>();
            // Reads row by row from the top-left corner. A band of 200 by 45 yields 9000 colours
            // in the same order for the same bounds, which is what lets whole bands be compared.
            for (int y = iTop; y < iTop + iHeight; y++)
            {
                for (int x = iLeft; x < iLeft + iWidth; x++)
                {
                    axBand.Add(xDriver.Pixel(x, y));
                }
            }
            return axBand.ToArray();
        }

        [Fact]
        public void PadDrivesLocksJumpsAndTiltsTheCarAfterTheCount()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                xDriver.Frames(5);
                xDriver.Press(A);
                xDriver.Press(A);
                // Held through the count, the trigger only drives once play begins.
                xDriver.SetAxis(RT, 1f);
                // The trigger is already held, so the car must still be within half a unit of x =
                // 0 when play begins, then pass x = 3 within 60 frames.
                WaitForPlay(xDriver);
                Car xCar = xDriver.m_xGame.m_xCar;
                Body xBody = xCar.m_xBodyEntity.Body;
                Body xWheel = xCar.m_xLeftWheelEntity.Body;
                Assert.InRange(xCar.Position.X, -0.5f, 0.5f);
                xDriver.Frames(60);
                Assert.True(xCar.Position.X > 3, "x " + xCar.Position.X);

                // A locks the wheels: they keep their angle and the car, rolling at about 14, all
                // but stops.
                xDriver.SetAxis(RT, 0f);
                xDriver.Hold(A, true);
                xDriver.Frames(1);
                // The angle is taken one frame after the lock and must be exactly equal 45 frames
                // later, so any wheel turn while locked fails.
                float fWheelAngle = xWheel.GetAngle();
                xDriver.Frames(45);
                Assert.Equal(fWheelAngle, xWheel.GetAngle());
                Assert.InRange(xBody.GetLinearVelocity().X, -2f, 2f);
                xDriver.Hold(A, false);
                xDriver.Frames(90);

                // X crouches while held and throws the car up when let go.
                float fRestY = xCar.Position.Y;
                xDriver.Hold(GameDriver.Button.X, true);
                xDriver.Frames(30);
                xDriver.Hold(GameDriver.Button.X, false);
                // The highest Y over the 30 frames after release must be more than 1.5 above the
                // rest height.
                float fTop = fRestY;
                for (int i = 0; i < 30; i++)
                {
                    xDriver.Frames(1);
                    fTop = Math.Max(fTop, xCar.Position.Y);
                }
                Assert.True(fTop > fRestY + 1.5f, "rest " + fRestY + " top " + fTop);

                // The stick to the right turns the car clockwise.
                float fAngle = xBody.GetAngle();
                xDriver.SetAxis(GameDriver.Axis.LeftX, 1f);
                xDriver.Frames(10);
                xDriver.SetAxis(GameDriver.Axis.LeftX, 0f);
                // In Box2D a falling angle is a clockwise turn; it must exceed 0.2 rad after 10
                // frames of full stick.
                Assert.True(xBody.GetAngle() < fAngle - 0.2f, "angle " + fAngle + " to " + xBody.GetAngle());
            });
        }

        [Fact]
        public void TimerShowsAtTheTopAndCounts()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                StartLevel1(xDriver);
                xDriver.Screenshot();
                // The 200 by 45 band starting at (540, 0) must hold more than 20 near-white
                // pixels, with every channel above 200. It must also change over 60 frames as the
                // time counts.
                Color[] axFirst = Band(xDriver, 540, 0, 200, 45);
                xDriver.Frames(60);
                xDriver.Screenshot();
                Color[] axLater = Band(xDriver, 540, 0, 200, 45);
                Assert.True(axLater.Count(x => x.R > 200 && x.G > 200 && x.B > 200) > 20);
                Assert.NotEqual(axFirst, axLater);
            });
        }

        [Fact]
        public void ReachingTheGoalKeepsTheBestTimeAndShowsItWithAMedal()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                xDriver.Frames(5);
                xDriver.Press(A);
                xDriver.Screenshot();
                // Taken on the level-choosing screen before any time is recorded. Pixel (510, 46)
                // is sampled for the medal colour (255, 215, 0), which must not show yet.
                Color[] axNoTime = Band(xDriver, 440, 255, 400, 40);
                Assert.NotEqual(new Color(255, 215, 0), xDriver.Pixel(510, 46));
                xDriver.Press(A);
                WaitForPlay(xDriver);
                xDriver.SetAxis(RT, 1f);
                // Full trigger for up to 400 frames, stopping as soon as the game leaves play;
                // reaching the goal must lead back to ChooseLevelState.
                FramesWhile(xDriver, 400, () => xDriver.CurrentState == "PlayLevelState");
                xDriver.SetAxis(RT, 0f);
                Assert.Equal("ChooseLevelState", xDriver.CurrentState);

                ProgressLevelData xSaved = SavedLevel1();
                Assert.True(xSaved.bHasClearedLevel);
                // Under the 8 s gold time of Level1.
                Assert.InRange(xSaved.fBestTime, 2f, 8f);
                xDriver.Screenshot();
                // After the clear, the medal colour appears at the same pixel and the time band
                // differs from its empty look.
                Assert.Equal(new Color(255, 215, 0), xDriver.Pixel(510, 46));
                Assert.NotEqual(axNoTime, Band(xDriver, 440, 255, 400, 40));
            });
        }

        [Fact]
        public void SecretOnceTakenStaysSavedAndIsGoneOnTheNextLoad()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                StartLevel1(xDriver);
                EntityManager xEntities = xDriver.m_xGame.m_xEntityManager;
                Assert.NotNull(xEntities.Get("Secret"));
                // Slow enough to roll through the secret behind the bump.
                xDriver.SetAxis(RT, 1f);
                xDriver.Frames(30);
                xDriver.SetAxis(RT, 0f);
                // After 30 frames of trigger, the car coasts for up to 300 frames until the secret
                // entity is removed. The save must then record the find while still in the level.
                FramesWhile(xDriver, 300, () => xEntities.Get("Secret") != null);
                Assert.Null(xEntities.Get("Secret"));
                Assert.True(SavedLevel1().bHasFoundSecret);

                xDriver.Press(GameDriver.Button.B);
                // B returns to the level list in a single press. Loading the level again must
                // bring back the goal, which proves a level loaded, but not the taken secret.
                Assert.Equal("ChooseLevelState", xDriver.CurrentState);
                xDriver.Press(A);
                WaitForPlay(xDriver);
                Assert.NotNull(xEntities.Get("Goal"));
                Assert.Null(xEntities.Get("Secret"));
            });
        }

        [Fact]
        public void DrivingOffTheEndReloadsTheLevelWithOneCar()
        {
            GameDriver.ClearSaves();
            GameDriver.Play(null, xDriver =>
            {
                StartLevel1(xDriver);
                // Backwards off the ground's left end at x = -20 and down out of the bounds.
                xDriver.SetAxis(GameDriver.Axis.LeftTrigger, 1f);
                // Leaving play here must lead straight into LoadLevelState, which WaitForPlay
                // checks, rather than to a menu.
                FramesWhile(xDriver, 900, () => xDriver.CurrentState == "PlayLevelState");
                xDriver.SetAxis(GameDriver.Axis.LeftTrigger, 0f);
                WaitForPlay(xDriver);
                List<EntityBase> axEntities = xDriver.m_xGame.m_xEntityManager.GetAllEntities();
                // Exactly one car and one ground after the reload show the old entities were
                // removed, and the car is back near its start at x = 0.
                Assert.Single(axEntities.OfType<Car>());
                Assert.Single(axEntities, x => x.Name == "Ground");
                Assert.InRange(xDriver.m_xGame.m_xCar.Position.X, -0.5f, 0.5f);
            });
        }
    }
}
