using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

namespace ObsaRa.Tests
{
    public class DeveloperSceneTests
    {
        private static TestState Scene(GameDriver xDriver)
        {
            return (TestState)xDriver.m_xGame.m_xStateManager.CurrentState;
        }

        [Fact]
        public void TestStateShowsLekaAndTheCarDrivesWithTheTriggers()
        {
            GameDriver.Play("TestState", xDriver =>
            {
                xDriver.Frames(60);
                Car xCar = Scene(xDriver).m_axCars.Single();
                Assert.True(xDriver.Screenshot().Count(x => x != Color.Black) > 10000);
                xDriver.SetAxis(GameDriver.Axis.LeftTrigger, 1);
                xDriver.Frames(45);
                xDriver.SetAxis(GameDriver.Axis.LeftTrigger, 0);
                Assert.True(xCar.Velocity.X < -3, "backward: " + xCar.Velocity);
                xDriver.SetAxis(GameDriver.Axis.RightTrigger, 1);
                xDriver.Frames(120);
                Assert.True(xCar.Velocity.X > 3, "forward: " + xCar.Velocity);
            });
        }

        [Fact]
        public void TestStateReloadsOnBackRumblesOnYAndSwitchesAvatarsOnTheDPad()
        {
            GameDriver.Play("TestState", xDriver =>
            {
                xDriver.Frames(5);
                EntityManager xEntities = xDriver.m_xGame.m_xEntityManager;
                int iEntities = xEntities.GetEntitiesToRender().Count;
                Car xFirst = Scene(xDriver).m_axCars[0];
                xDriver.Press(GameDriver.Button.Y);
                xDriver.Press(GameDriver.Button.Back);
                // The reload frees the level and cars it replaces.
                Assert.NotSame(xFirst, Scene(xDriver).m_axCars[0]);
                Assert.DoesNotContain(xFirst, xEntities.GetEntitiesToRender());
                Assert.Equal(iEntities, xEntities.GetEntitiesToRender().Count);
                xDriver.Frames(60);
                // Player one drives the first car until the d-pad moves it on to the second.
                xDriver.Press(GameDriver.Button.DPadRight);
                Car[] axCars = Scene(xDriver).m_axCars;
                Vector2 vFirst = axCars[0].Position;
                Vector2 vSecond = axCars[1].Position;
                xDriver.SetAxis(GameDriver.Axis.RightTrigger, 1);
                xDriver.Frames(90);
                Assert.True(axCars[1].Position.X > vSecond.X + 3);
                Assert.InRange(axCars[0].Position.X, vFirst.X - 0.5f, vFirst.X + 0.5f);
            }, xGame => xGame.m_xOptions.NumberOfPlayers = 2);
        }

        [Theory]
        [InlineData(2)]
        [InlineData(4)]
        public void TestStateSplitsTheScreenIntoOnePanePerPlayer(int iPlayers)
        {
            GameDriver.Play("TestState", xDriver =>
            {
                xDriver.Frames(30);
                Assert.Equal(iPlayers, Scene(xDriver).m_axCars.Length);
                xDriver.Screenshot();
                // The panes are a pixel apart: the gap stays black, each pane shows its car.
                Assert.False(GameThread.Lit(xDriver, 0, 360, 1280, 361));
                int iColumns = iPlayers == 4 ? 2 : 1;
                Assert.False(iColumns == 2 && GameThread.Lit(xDriver, 640, 0, 641, 720));
                for (int i = 0; i < iPlayers; i++)
                {
                    int iLeft = (i % iColumns) * 641, iTop = (i / iColumns) * 361;
                    Assert.True(GameThread.Lit(xDriver, iLeft, iTop, iLeft + 1280 / iColumns - 1, iTop + 359), "pane " + i);
                }
                // The last pane set ends at the back buffer's edge, not a pixel past it.
                Rectangle xLast = xDriver.GraphicsDevice.Viewport.Bounds;
                Assert.Equal(new Point(1280, 720), new Point(xLast.Right, xLast.Bottom));
            }, xGame => xGame.m_xOptions.NumberOfPlayers = iPlayers);
        }

        [Fact]
        public void AShakeMovesTheCameraAndItSettlesBack()
        {
            Camera xCamera = new Camera();
            xCamera.Position = new Vector3(2, 3, 40);
            xCamera.LookAt = new Vector3(2, 3, 0);
            Matrix mView = xCamera.View;
            xCamera.Shake(100, new Vector2(3, 3), new Vector2(15, 15));
            xCamera.Update(16);
            Assert.NotEqual(mView, xCamera.View);
            xCamera.Update(80);
            Assert.NotEqual(mView, xCamera.View);
            xCamera.Update(16);
            Assert.Equal(mView, xCamera.View);
        }

        [Fact]
        public void AI_TestStateReplaysTheChainMovingOverTheGround()
        {
            GameDriver.Play("AI_TestState", xDriver =>
            {
                // The camera looks at the chain's fourth body, 15 units out; the ground's top is
                // a unit, 58 pixels, below.
                Camera xCamera = xDriver.m_xGame.m_xRenderManager.m_xCamera;
                Vector3 vStart = xCamera.LookAt;
                xDriver.Screenshot();
                Assert.True(GameThread.Lit(xDriver, 639, 359, 641, 361), "the chain");
                Assert.True(GameThread.Lit(xDriver, 0, 425, 1280, 470), "the ground");
                // Random weights may bring the chain back near its start, so the path it takes is
                // measured, not where it ends.
                float fPath = 0;
                Vector3 vLast = vStart;
                for (int i = 0; i < 120; i++)
                {
                    xDriver.Frames(1);
                    fPath += (xCamera.LookAt - vLast).Length();
                    vLast = xCamera.LookAt;
                }
                Assert.True(fPath > 0.1f);
                // Over the ground's top, and no higher than the fourth body stands with the last
                // three bodies upright on the ground (6.5), with a unit to spare for a hop.
                Assert.InRange(xCamera.LookAt.Y, -1.0f, 7.5f);
            });
        }

        /// <summary>
        /// Weights of -0.5 for the baseline run, which curls the chain back, and of 0 for the ten
        /// trials after it, which leave the chain lying still.
        /// </summary>
        private class BaselineCurlsTheChain : System.Random
        {
            private int m_iCalls;

            public override double NextDouble()
            {
                return m_iCalls++ < 16 * 120 + 121 * 5 ? 0.0 : 0.5;
            }
        }

        [Fact]
        public void AI_TestStateKeepsTheWeightsThatTakeTheChainsEndFurthest()
        {
            GameThread.Play("AI_TestState", (xDriver, xGameThread) =>
            {
                State xState = xDriver.m_xGame.m_xStateManager.CurrentState;
                BindingFlags eFlags = BindingFlags.NonPublic | BindingFlags.Instance;
                xGameThread.Run(xDriver, () =>
                {
                    typeof(AI_TestState).GetMethod("DestroyBodies", eFlags).Invoke(xState, null);
                    typeof(AI_TestState).GetField("m_xRandom", eFlags).SetValue(xState, new BaselineCurlsTheChain());
                    typeof(AI_TestState).GetMethod("Train", eFlags).Invoke(xState, null);
                });
                float[,] afWeights = (float[,])typeof(AI_TestState).GetField("wih", eFlags).GetValue(xState);
                Assert.Equal(0.0f, afWeights[0, 0]);
            });
        }

        [Fact]
        public void CrabStateRunsAndACrabsArmsFollowTheSticks()
        {
            GameThread.Play("CrabState", (xDriver, xGameThread) =>
            {
                Game1 xGame = xDriver.m_xGame;
                Assert.Equal("CrabState", xDriver.CurrentState);
                Crab xCrab = null;
                xGameThread.Run(xDriver, () => xCrab = xGame.m_xEntityManager.CreateEntity<Crab>());
                xDriver.Screenshot();
                Assert.True(GameThread.Lit(xDriver, 638, 358, 642, 362), "the crab's body");
                // Player one joins by default, on the only avatar; the arms were made just after it.
                xGame.m_xPlayerManager.Input(0, InputEvents.CONTROLLER_LEFT_STICK, new Vector2(1, 0));
                xGame.m_xPlayerManager.Input(0, InputEvents.CONTROLLER_RIGHT_STICK, new Vector2(-1, -1));
                Assert.Equal(MathHelper.PiOver2, xGame.m_xEntityManager.Get(xCrab.ID + 1).Rotation, 4);
                Assert.Equal(-3 * MathHelper.PiOver4, xGame.m_xEntityManager.Get(xCrab.ID + 2).Rotation, 4);
            });
        }
    }
}
