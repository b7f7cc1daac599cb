/*
 * Adds GameThread, a game component that runs a queued action in its next Update and carries any
 * exception back to the test script. GameThread also builds boxes, reads texels and scans
 * screenshots. PartsTests covers the minimap, debug drawing and layer visibility, saving and
 * rebuilding bodies, joints and lights, sign bounds, splitting static entities, the frame counter,
 * the polygon helpers, time formatting, and Program.Run's exception screen. Control flows from the
 * script thread to Run, which queues the action and lets one frame pass so that Update invokes it
 * on the game thread. Run then rethrows anything the action threw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Box2DX.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace ObsaRa.Tests
{
    /// <summary>
    /// Runs an action in the game's Update, on the game's thread, where MonoGame makes its
    /// graphics calls (buffers, render targets, read-backs).
    /// </summary>
    internal class GameThread : GameComponent
    {
        /// <summary>
        /// Run writes this from the script thread, and Update reads and clears it; GameDriver's
        /// semaphores keep the two threads from running at once.
        /// </summary>
        private Action m_xAction;
        /// <summary>
        /// Update stores the action's exception here, and Run rethrows it.
        /// </summary>
        private Exception m_xFailure;

        private GameThread(Game xGame) : base(xGame)
        {
        }

        public static void Play(string sStartState, Action<GameDriver, GameThread> xScript)
        {
            // Both lambdas capture this local. The before-run callback assigns it before the game
            // runs, so by the first Draw, where the script starts, it is set.
            GameThread xGameThread = null;
            GameDriver.Play(sStartState, xDriver => xScript(xDriver, xGameThread), xGame => xGame.Components.Add(xGameThread = new GameThread(xGame)));
        }

        /// <summary>
        /// This runs every frame and does nothing when no action is queued.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            try
            {
                m_xAction?.Invoke();
            }
            catch (Exception xException)
            {
                m_xFailure = xException;
            }
            // The action is cleared even after a failure, so each queued action runs at most once.
            m_xAction = null;
        }

        public void Run(GameDriver xDriver, Action xAction)
        {
            m_xAction = xAction;
            // Frames(1) releases the game and waits for the next Draw. Update comes before Draw
            // within a frame, so the action has run by the time Frames returns.
            xDriver.Frames(1);
            if (m_xFailure != null)
            {
                // The game-thread exception becomes the inner exception, so its stack trace is
                // kept.
                throw new Exception("On the game thread: " + m_xFailure.Message, m_xFailure);
            }
        }

        /// <summary>
        /// A square of half side fHalf at vPosition; a density of 0 makes it static.
        /// </summary>
        public static PhysicalEntity Box(Game1 xGame, Vector2 vPosition, float fHalf, float fDensity, string sTexture)
        {
            // The corners are in counter-clockwise order with y up; the box is 2 × fHalf on a
            // side, centred on its position.
            List<Vector2> avVertices = new List<Vector2> { new Vector2(-fHalf, -fHalf), new Vector2(fHalf, -fHalf), new Vector2(fHalf, fHalf), new Vector2(-fHalf, fHalf) };
            PhysicalEntity xBox = xGame.m_xEntityManager.CreateEntity(avVertices, fDensity, 0.5f, 0.0f, false);
            xBox.Position = vPosition;
            // The entity stores only the texture's ID, looked up by the texture's name.
            xBox.TextureID = xGame.m_xTextureManager.GetTexture(sTexture).ID;
            return xBox;
        }

        public static Color Texel(Game1 xGame, string sTexture)
        {
            Color[] axTexel = new Color[1];
            // Only the pixel at (0, 0) of the top mip level is read, into a one-element array.
            xGame.m_xTextureManager.GetTexture(sTexture).m_xTexture.GetData(0, new Rectangle(0, 0, 1, 1), axTexel, 0, 1);
            return axTexel[0];
        }

        /// <summary>
        /// Whether the last screenshot shows anything but black in the rectangle.
        /// </summary>
        public static bool Lit(GameDriver xDriver, int iLeft, int iTop, int iRight, int iBottom)
        {
            // The right and bottom bounds are exclusive: (930, 505, 931, 506) scans one pixel. The
            // scan returns at the first pixel that is not black.
            for (int y = iTop; y < iBottom; y++)
            {
                for (int x = iLeft; x < iRight; x++)
                {
                    if (xDriver.Pixel(x, y) != Color.Black)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public class PartsTests
    {
        [Fact]
        public void MiniMapDrawsThePhysicalEntitiesIntoItsQuarterSizeTexture()
        {
            // The whole test runs inside one Run, because the minimap's texture is drawn and read
            // back on the game thread.
            GameThread.Play("CrabState", (xDriver, xGameThread) => xGameThread.Run(xDriver, () =>
            {
                Game1 xGame = xDriver.m_xGame;
                // A static box, 8 units on a side, sits at the world origin.
                GameThread.Box(xGame, Vector2.Zero, 4, 0, "Goal");
                MiniMap xMiniMap = new MiniMap();
                xMiniMap.Init(xGame);
                xMiniMap.LoadContent();
                xMiniMap.UpdateMinimap();
                // The array holds 320 × 180 = 57,600 pixels, a quarter of 1280 × 720 on each side,
                // and GetData fills it from the texture.
                Color[] axPixels = new Color[320 * 180];
                xMiniMap.m_xTexture.GetData(axPixels);
                // Index 90 × 320 + 160 is the centre pixel (160, 90). The box at the origin must
                // show the Goal texel colour there, while the corner pixel stays black.
                Assert.Equal(GameThread.Texel(xGame, "Goal"), axPixels[90 * 320 + 160]);
                Assert.Equal(Color.Black, axPixels[0]);
            }));
        }

        [Fact]
        public void DebugShapesShowOnTheNextRenderAndLayersHideAndShow()
        {
            GameThread.Play("CrabState", (xDriver, xGameThread) =>
            {
                RenderManager xRenderManager = xDriver.m_xGame.m_xRenderManager;
                // The default camera is 30 units out: a unit is 29 pixels, the origin at (640, 360).
                xRenderManager.DrawLine(new Vector2(-5, 5), new Vector2(5, 5));
                // With 29 pixels to a unit, the centre (0, −5) is at y 505; the checked square
                // around (640, 418) sits 87 pixels, or 3 units, above it, on the circle's top
                // edge.
                xRenderManager.DrawCircle(new Vector4(0, -5, 0, 3));
                // (−10, 0.5) maps to x 640 − 290 = 350 and y 360 − 14.5 ≈ 346, the centre of the
                // square checked below.
                xRenderManager.DrawPoint(new Vector3(-10, 0.5f, 0));
                xDriver.Screenshot();
                // The line at y 5 maps to pixel row 360 − 145 = 215, and the checked square
                // straddles it.
                Assert.True(GameThread.Lit(xDriver, 638, 213, 643, 218), "line");
                Assert.True(GameThread.Lit(xDriver, 638, 416, 643, 421), "circle");
                Assert.True(GameThread.Lit(xDriver, 348, 343, 353, 348), "point");
                // Between the line (row 215) and the circle's top (row 418) nothing is drawn, so
                // this area stays black.
                Assert.False(GameThread.Lit(xDriver, 600, 250, 680, 330));
                // Nothing is queued again, so the second screenshot shows that debug shapes are
                // drawn for one frame only.
                xDriver.Screenshot();
                Assert.False(GameThread.Lit(xDriver, 638, 213, 643, 218), "drawn once");

                // A box at (10, −5) maps to pixel (640 + 290, 360 + 145) = (930, 505), the single
                // pixel checked below.
                xGameThread.Run(xDriver, () => GameThread.Box(xDriver.m_xGame, new Vector2(10, -5), 1, 0, "Goal"));
                // After ChangeLayerRender(5), the box's pixel must be black; setting LayersShow[5]
                // back to true must show it again.
                xRenderManager.ChangeLayerRender(5);
                xDriver.Screenshot();
                Assert.False(GameThread.Lit(xDriver, 930, 505, 931, 506));
                xRenderManager.LayersShow[5] = true;
                xDriver.Screenshot();
                Assert.True(GameThread.Lit(xDriver, 930, 505, 931, 506));
            });
        }

        [Fact]
        public void SaveDataRebuildsTheSameBodiesJointsAndLights()
        {
            GameThread.Play("CrabState", (xDriver, xGameThread) => xGameThread.Run(xDriver, () =>
            {
                Game1 xGame = xDriver.m_xGame;
                EntityManager xEntityManager = xGame.m_xEntityManager;
                ElviliaEffect xEffect = xGame.m_xRenderManager.m_xBasicEffect;
                // There are two dynamic boxes with a density of 1 and one static box; their IDs,
                // taken before Clear, are compared after the rebuild.
                PhysicalEntity xA = GameThread.Box(xGame, new Vector2(-3, 2), 1, 1, "Goal");
                PhysicalEntity xB = GameThread.Box(xGame, new Vector2(3, 2), 1, 1, "Ground");
                PhysicalEntity xC = GameThread.Box(xGame, new Vector2(0, -5), 2, 0, "Ground");
                RevoluteJointDef xRevolute = new RevoluteJointDef();
                xRevolute.Initialize(xA.Body, xB.Body, new Box2DX.Common.Vector2(0, 2));
                DistanceJointDef xDistance = new DistanceJointDef();
                xDistance.Initialize(xA.Body, xC.Body, new Box2DX.Common.Vector2(-3, 2), new Box2DX.Common.Vector2(0, -5));
                PrismaticJointDef xPrismatic = new PrismaticJointDef();
                // The prismatic joint runs along (0, 1); its reference angle is set after
                // Initialize, so the save data must carry 0.5.
                xPrismatic.Initialize(xC.Body, xB.Body, new Box2DX.Common.Vector2(3, 2), new Box2DX.Common.Vector2(0, 1));
                xPrismatic.ReferenceAngle = 0.5f;
                foreach (JointDef xDef in new JointDef[] { xRevolute, xDistance, xPrismatic })
                {
                    // Each joint is made directly in the Box2D world, with its definition kept as
                    // the joint's UserData.
                    xEntityManager.m_xB2World.CreateJoint(xDef).UserData = xDef;
                }
                NonPhysicalEntity xSign = xEntityManager.CreateEntity<NonPhysicalEntity>();
                xSign.Name = "Sign";
                xSign.Position = new Vector2(1, 7);
                PointLight xLight = xEffect.CreatePointLight();
                xLight.Owner = xA;
                xLight.Position = new Vector3(-3, 3, 2);
                xLight.DiffuseColor = new Vector4(1, 0.5f, 0.25f, 1);

                // The save data is taken before Clear, because Clear removes the entities it is
                // read from.
                List<PhysicalEntitySaveData> axBodies = xEntityManager.GetAllPhysicalEntities().Select(x => x.GetPhysicalEntitySaveData()).ToList();
                NonPhysicalEntitySaveData xSignData = xSign.GetNonPhysicalEntitySaveData();
                JointSaveData xJoints = xEntityManager.GetJointSaveData();
                LightSaveData xLights = xEffect.GetLightSaveData();
                xEntityManager.Clear();
                foreach (PhysicalEntitySaveData xBody in axBodies)
                {
                    xEntityManager.CreateEntity(xBody);
                }
                xEntityManager.CreateEntity(xSignData);
                // The saved ID is taken now, so the copy is kept under a fresh one.
                NonPhysicalEntity xSignCopy = xEntityManager.CreateEntity(xSignData);
                // Looking up the copy's fresh ID returns the copy, not the first sign.
                Assert.Same(xSignCopy, xEntityManager.Get(xSignCopy.ID));
                xEntityManager.CreateJoints(xJoints);
                xEffect.SetLightSaveData(xLights);

                List<PhysicalEntity> axRebuilt = xEntityManager.GetAllPhysicalEntities();
                // The bodies come back in the saved order with their saved IDs, which is why
                // xA.ID, xB.ID and xC.ID still name them below.
                Assert.Equal(axBodies.Select(x => x.m_iID), axRebuilt.Select(x => x.ID));
                Assert.Equal(axBodies.Select(x => x.m_vPosition), axRebuilt.Select(x => x.Position));
                // The vertices of all polygons, flattened in order, must match the saved ones
                // exactly.
                Assert.Equal(axBodies.SelectMany(x => x.m_aaxVertices.SelectMany(v => v)), axRebuilt.SelectMany(x => x.GetPhysicalEntitySaveData().m_aaxVertices.SelectMany(v => v)));
                // Both signs share the name and the position (1, 7), so a lookup by name finds
                // that position.
                Assert.Equal(new Vector2(1, 7), xEntityManager.Get("Sign").Position);
                JointSaveData xJointsAgain = xEntityManager.GetJointSaveData();
                // A joint's bodies are compared as an ordered pair of IDs, so swapped bodies would
                // fail.
                Assert.Equal((xA.ID, xB.ID), xJointsAgain.m_axRevoluteJoints.Select(x => (x.m_iBodyID1, x.m_iBodyID2)).Single());
                Assert.Equal((xA.ID, xC.ID), xJointsAgain.m_axDistanceJoints.Select(x => (x.m_iBodyID1, x.m_iBodyID2)).Single());
                Assert.Equal((xC.ID, xB.ID, 0.5f), xJointsAgain.m_axPrismaticJoints.Select(x => (x.m_iBodyID1, x.m_iBodyID2, x.m_fReferenceAngle)).Single());
                PointLight xLightAgain = xEffect.m_axPointLights.Single();
                // The light's owner is saved by ID and must come back pointing at A's ID.
                Assert.Equal((int)xA.ID, xLightAgain.SaveData.m_iOwnerID);
                Assert.Equal(new Vector3(-3, 3, 2), xLightAgain.Position);
                Assert.Equal(new Vector4(1, 0.5f, 0.25f, 1), xLightAgain.DiffuseColor);
            }));
        }

        [Fact]
        public void NonPhysicalEntityBoundsAndOutlineMatchItsDrawnQuad()
        {
            GameThread.Play("CrabState", (xDriver, xGameThread) => xGameThread.Run(xDriver, () =>
            {
                // A 2 by 1 quad sits at (3, 0), turned a quarter turn.
                NonPhysicalEntity xSign = xDriver.m_xGame.m_xEntityManager.CreateEntity<NonPhysicalEntity>();
                xSign.Position = new Vector2(3, 0);
                xSign.Size = new Vector2(2, 1);
                xSign.Rotation = MathHelper.PiOver2;
                // World scales, then turns: the 2 by 1 quad stands up, 1 wide and 2 high.
                Box2DX.Collision.AABB xBounds = xSign.BoxAABB;
                // Half extents of 0.5 by 1 around (3, 0) give x from 2.5 to 3.5 and y from −1 to
                // 1. Rounding to 4 places absorbs the float error left by turning through π/2.
                Assert.Equal(new[] { 2.5f, -1, 3.5f, 1 }, new[] { xBounds.LowerBound.X, xBounds.LowerBound.Y, xBounds.UpperBound.X, xBounds.UpperBound.Y }.Select(f => MathF.Round(f, 4)));
                // Each corner lies 0.5 from x = 3 and 1 from y = 0, matching the 1 wide, 2 high
                // rectangle.
                Assert.All(xSign.GetConvexPolygon(), v => Assert.Equal(new Vector2(0.5f, 1), new Vector2(MathF.Round(Math.Abs(v.X - 3), 4), MathF.Round(Math.Abs(v.Y), 4))));
                // Render is called on the game thread; this part passes as long as it does not
                // throw.
                xSign.Render();
            }));
        }

        [Fact]
        public void SplitStaticMakesOneEntityPerPolygon()
        {
            GameThread.Play("CrabState", (xDriver, xGameThread) =>
            {
                EntityManager xEntityManager = xDriver.m_xGame.m_xEntityManager;
                // The L is counter-clockwise, with its inner corner at (1, 1), so it cannot be a
                // single convex polygon.
                List<Vector2> avLShape = new List<Vector2> { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 1), new Vector2(1, 1), new Vector2(1, 4), new Vector2(0, 4) };
                int iShapes = 0;
                xGameThread.Run(xDriver, () =>
                {
                    // A density of 0 makes it static; the 0.25 and the trailing 3 come back below
                    // as each piece's friction and filter group index.
                    PhysicalEntity xL = xEntityManager.CreateEntity(avLShape, 0.0f, 0.25f, 0.0f, false, 3);
                    iShapes = xL.m_axPolygons.Count;
                    xL.SplitStatic();
                });
                xDriver.Frames(1);
                List<PhysicalEntity> axPieces = xEntityManager.GetAllPhysicalEntities();
                Assert.True(iShapes > 1);
                // This count matches only while CrabState holds no physical entity of its own
                // besides the pieces.
                Assert.Equal(iShapes, axPieces.Count);
                Assert.All(axPieces, xPiece =>
                {
                    // GetNext being null means each piece's body has exactly one shape.
                    Assert.Null(xPiece.Body.GetShapeList().GetNext());
                    Assert.True(xPiece.Body.IsStatic());
                    Assert.Equal(0.25f, xPiece.Body.GetShapeList().Friction);
                    Assert.Equal(3, xPiece.Body.GetShapeList().FilterData.GroupIndex);
                });
            });
        }

        [Fact]
        public void PerformanceCalculatorCountsFramesPerSecondOfGameTime()
        {
            PerformanceCalculator xCalculator = new PerformanceCalculator();
            // One frame is 10,000,000 / 60 = 166,666 ticks, truncated by integer division.
            TimeSpan xFrame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            // After 60 updates the total is 60 × 166,666 = 9,999,960 ticks, just under a second,
            // so FPS is still 0 before the 61st update. That update passes one second and yields
            // the rate.
            for (int i = 1; i <= 61; i++)
            {
                Assert.Equal(0.0f, xCalculator.FPS);
                xCalculator.Update(new GameTime(xFrame * i, xFrame));
            }
            // The comparison is to one decimal place.
            Assert.Equal(60.0f, xCalculator.FPS, 1);
        }

        [Fact]
        public void PolygonsSplitIntoConvexPiecesAndPointsAndLinesAreTested()
        {
            // This L has the same shape as in the test above but is wound clockwise with y up.
            List<Vector2> avLShape = new List<Vector2> { new Vector2(0, 0), new Vector2(0, 4), new Vector2(1, 4), new Vector2(1, 1), new Vector2(4, 1), new Vector2(4, 0) };
            List<List<Vector2>> aavPieces = HelperFunctions.SplitConcavePolygon(avLShape);
            Assert.True(aavPieces.Count > 1);
            Assert.All(aavPieces, avPiece => Assert.True(HelperFunctions.IsPolygonConvex(avPiece)));
            // The pieces cover the L without overlapping when their areas add up to its 7.
            Assert.Equal(7.0f, aavPieces.Sum(avPiece => Math.Abs(Enumerable.Range(0, avPiece.Count).Sum(i => avPiece[i].X * avPiece[(i + 1) % avPiece.Count].Y - avPiece[(i + 1) % avPiece.Count].X * avPiece[i].Y)) / 2), 3);
            Assert.True(HelperFunctions.IsPointInAnyConvexPolygon(aavPieces, new Vector2(0.5f, 3.5f)));
            Assert.True(HelperFunctions.IsPointInAnyConvexPolygon(aavPieces, new Vector2(3.5f, 0.5f)));
            // (0.5, 3.5) lies in the upright arm and (3.5, 0.5) in the foot, but (2.5, 2.5) lies
            // in the notch outside the L.
            Assert.False(HelperFunctions.IsPointInAnyConvexPolygon(aavPieces, new Vector2(2.5f, 2.5f)));
            // A point on an edge leaves three vertices in a line, where no piece starts.
            List<Vector2> avSquare = new List<Vector2> { new Vector2(0, 0), new Vector2(0, 2), new Vector2(2, 2), new Vector2(2, 0), new Vector2(1, 0) };
            // The split runs on a task with a 10-second wait, so a split that never ends fails the
            // test instead of hanging it.
            Task<List<List<Vector2>>> xSplit = Task.Run(() => HelperFunctions.SplitConcavePolygon(avSquare));
            Assert.True(xSplit.Wait(10000), "the split never ends");
            // Only a single piece of 4 vertices passes, so the extra point at (1, 0) on the edge
            // is dropped.
            Assert.Equal(4, xSplit.Result.Single().Count);
            // The result is never negative: −4 mod 3 gives 2, where C#'s % gives −1.
            Assert.Equal(2.0f, HelperFunctions.Modulus(-4, 3));
            Assert.Equal(0.0f, HelperFunctions.Modulus(6, 3));

            Vector2 vA = new Vector2(0, 0), vB = new Vector2(0, 4), vC = new Vector2(4, 0);
            Assert.True(HelperFunctions.IsPointInTriangle(vA, vB, vC, new Vector2(1, 1)));
            // (1, 1) lies inside the triangle, but (3, 3) lies beyond the hypotenuse x + y = 4.
            Assert.False(HelperFunctions.IsPointInTriangle(vA, vB, vC, new Vector2(3, 3)));
            // The diagonals of the 2 by 2 square cross at (1, 1).
            LinesIntercept xCross = HelperFunctions.LineToLineIntersect(0, 0, 2, 2, 0, 2, 2, 0);
            Assert.Equal((true, 1.0f, 1.0f), (xCross.bIntersects, xCross.x, xCross.y));
            // Parallel horizontal segments report no intersection.
            Assert.False(HelperFunctions.LineToLineIntersect(0, 0, 2, 0, 0, 1, 2, 1).bIntersects);
            // The lines y = x and y = 3 − x meet at (1.5, 1.5), which is outside both segments (x
            // from 0 to 1 and from 2 to 3).
            Assert.False(HelperFunctions.LineToLineIntersect(0, 0, 1, 1, 3, 0, 2, 1).bIntersects);
        }

        [Fact]
        public void TimesAreWrittenAsMinutesSecondsAndHundredths()
        {
            // 75.25 seconds is 1 minute, 15 seconds and 25 hundredths.
            Assert.Equal("1:15:25", HelperFunctions.ConvertTimeToString(75.25f));
            // 65.5 seconds gives seconds padded to two digits, "05:", and 50 hundredths.
            Assert.Equal(new List<string> { "1:", "05:", "50" }, HelperFunctions.ConvertTimeToStringArray(65.5f));
        }

        /// <summary>
        /// Throws in Initialize, having queued for the next game's loop a look at what that game
        /// draws.
        /// </summary>
        private class ThrowingGame : Game
        {
            // Kept, undisposed, as GameDriver keeps its games: disposing one quits SDL and OpenAL
            // and leaves its GL context to be deleted in the next game's loop, which crashes.
            private static List<Game> s_axGames = new List<Game>();
            /// <summary>
            /// These are static because Program.Run creates the game itself; the test reads them
            /// after Run returns.
            /// </summary>
            public static Color[] s_axScreen;
            public static float s_fMessageWidth;

            public ThrowingGame()
            {
                s_axGames.Add(this);
                // The manager registers itself with the game, so it does not need to be stored.
                new GraphicsDeviceManager(this);
            }

            protected override void Initialize()
            {
                // This runs later, on MonoGame's UI thread. It reads the non-public static
                // Game.Instance, which is the game shown after the throw, keeps that game alive
                // and adds a Capture to it.
                Action xLook = () =>
                {
                    Game xShown = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    s_axGames.Add(xShown);
                    xShown.Components.Add(new Capture(xShown));
                };
                // OnUIThread is MonoGame's internal, non-public method, reached by reflection; it
                // queues xLook instead of running it now.
                typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("OnUIThread", BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(Action) }).Invoke(null, new object[] { xLook });
                // This message is the text whose drawn width the test measures.
                throw new InvalidOperationException("Boom in the test");
            }

            private class Capture : DrawableGameComponent
            {
                public Capture(Game xGame) : base(xGame)
                {
                }

                public override void Draw(GameTime gameTime)
                {
                    // 800 × 480 is MonoGame's default back buffer size, and the array must match
                    // it.
                    s_axScreen = new Color[800 * 480];
                    GraphicsDevice.GetBackBufferData(s_axScreen);
                    // A new ContentManager over the shown game's services loads the test font, so
                    // the message is measured as it would be drawn in that font.
                    s_fMessageWidth = new ContentManager(Game.Services, "Content").Load<SpriteFont>("TestFont").MeasureString("Boom in the test").X;
                    // The shown game exits after its first draw, so Program.Run can return.
                    Game.Exit();
                    // Program.Run's Dispose then leaves it alone.
                    typeof(Game).GetField("_isDisposed", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Game, true);
                }
            }
        }

        [Fact]
        public void RunShowsTheExceptionOfAGameThatThrowsUntilClosed()
        {
            Program.Run<ThrowingGame>();
            Color[] axScreen = ThrowingGame.s_axScreen;
            // The top-left pixel shows the exception screen's dark blue background.
            Assert.Equal(Color.DarkBlue, axScreen[0]);
            // White text from (20, 20), as wide as the message.
            int iRight = Enumerable.Range(20 * 800, 40 * 800).Where(i => axScreen[i].R > 128).Max(i => i % 800);
            // The scanned indices run from 16,000 to 47,999, rows 20 to 59. The rightmost column
            // whose red channel is above 128 must end within 6 pixels short of 20 plus the
            // measured width.
            Assert.InRange(iRight, 20 + ThrowingGame.s_fMessageWidth - 6, 20 + ThrowingGame.s_fMessageWidth);
        }
    }
}
