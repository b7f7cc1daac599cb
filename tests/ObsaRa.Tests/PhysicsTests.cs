/*
 * Checks physics in a running game: a car that falls, settles and is driven by the trigger,
 * motorised chain joints kept near their angle limits, a contact listener told of a landing box,
 * and group filtering between boxes. The GameThread tests build their bodies inside xOnGame.Run
 * and only afterwards step the world with xDriver.Frames and read positions. Private fields are
 * reached by reflection, so renaming them breaks these tests only at run time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Box2DX.Dynamics;
using Xunit;

namespace ObsaRa.Tests
{
    public class PhysicsTests
    {
        /// <summary>
        /// Runs an action in the game's next update: entities make their GL buffers as they are
        /// built, which only the game's thread may do.
        /// </summary>
        private class AddListener : ContactListener
        {
            /// <summary>
            /// Each contact point reported as newly added, in the order reported; the list only
            /// grows during a test.
            /// </summary>
            public List<ContactPoint> m_axAdded = new List<ContactPoint>();

            public override void Add(ContactPoint point)
            {
                m_axAdded.Add(point);
            }
        }

        /// <summary>
        /// Builds an axis-aligned box centred on (fX, fY) from its four corners, counter-clockwise
        /// with y up; centre (0, 3) with half sizes 0.5 gives corners from (-0.5, 2.5) to (0.5,
        /// 3.5).
        /// </summary>
        private static PhysicalEntity CreateBox(EntityManager xEntities, float fX, float fY, float fHalfWidth, float fHalfHeight, float fDensity, short iGroupIndex)
        {
            List<Vector2> avVertices = new List<Vector2>();
            avVertices.Add(new Vector2(fX - fHalfWidth, fY - fHalfHeight));
            avVertices.Add(new Vector2(fX + fHalfWidth, fY - fHalfHeight));
            avVertices.Add(new Vector2(fX + fHalfWidth, fY + fHalfHeight));
            avVertices.Add(new Vector2(fX - fHalfWidth, fY + fHalfHeight));
            return xEntities.CreateEntity(avVertices, fDensity, 1.0f, 0.0f, false, iGroupIndex);
        }

        /// <summary>
        /// A static ground whose top is at y = 0.
        /// </summary>
        private static PhysicalEntity CreateGround(EntityManager xEntities)
        {
            // Centre (0, -5) with half sizes 100 and 5 spans x from -100 to 100 and y from -10 to
            // 0.
            return CreateBox(xEntities, 0, -5, 100, 5, 0.0f, 0);
        }

        [Fact]
        public void CarFallsOntoTheGroundRestsThereAndTheTriggerMovesIt()
        {
            GameThread.Play("CrabState", (xDriver, xOnGame) =>
            {
                EntityManager xEntities = xDriver.m_xGame.m_xEntityManager;
                Car xCar = null;
                xOnGame.Run(xDriver, () =>
                {
                    CreateGround(xEntities);
                    xCar = xEntities.CreateEntity<Car>();
                    xCar.Position = new Vector2(0, 6);
                    // The wheels keep their places under the body, so no joint jerks them back.
                    Body xLeftWheel = (Body)typeof(Car).GetField("m_xLeftWheel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(xCar);
                    // With the body at (0, 6), this pins the left wheel at an offset of (-2, -1)
                    // from it as soon as Position is set.
                    Assert.Equal(new Vector2(-2, 5), HelperFunctions.Box2dVector2ToXna(xLeftWheel.GetPosition()));
                });
                xDriver.Frames(25);
                Assert.True(xCar.Position.Y < 5.5f, "y " + xCar.Position.Y);
                // After 120 frames in all, the body must sit between 1 and 3 above the ground top
                // at y = 0. The next 30 frames may move it by at most 0.05, which shows it has
                // stopped bouncing.
                xDriver.Frames(95);
                float fRestY = xCar.Position.Y;
                Assert.InRange(fRestY, 1.0f, 3.0f);
                xDriver.Frames(30);
                Assert.InRange(xCar.Position.Y, fRestY - 0.05f, fRestY + 0.05f);

                for (int i = 0; i < 60; i++)
                {
                    // Full right trigger for player 0 is fed again before each of the 60 frames;
                    // the car must end past x = 3.
                    xDriver.m_xGame.m_xPlayerManager.Input(0, InputEvents.CONTROLLER_RT, 1.0f);
                    xDriver.Frames(1);
                }
                Assert.True(xCar.Position.X > 3, "x " + xCar.Position.X);
            });
        }

        [Fact]
        public void ChainJointsStayWithinTheirLimitsWhileTheMotorsRun()
        {
            // Begin trains the chain before the first frame; this takes a while.
            GameDriver.Play("AI_TestState", xDriver =>
            {
                State xState = xDriver.m_xGame.m_xStateManager.CurrentState;
                // The joints come from a private field of the current state, so a different state
                // type or field name fails here.
                RevoluteJoint[] axJoints = (RevoluteJoint[])xState.GetType().GetField("m_axJoints", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(xState);
                float fMaxAngle = 0;
                float fMaxSpeed = 0;
                for (int i = 0; i < 300; i++)
                {
                    xDriver.Frames(1);
                    foreach (RevoluteJoint xJoint in axJoints)
                    {
                        fMaxAngle = Math.Max(fMaxAngle, Math.Abs(xJoint.JointAngle));
                        fMaxSpeed = Math.Max(fMaxSpeed, Math.Abs(xJoint.MotorSpeed));
                    }
                }
                // The speed check proves the motors ran, so a chain at rest cannot pass the angle
                // check, whose bound is about 0.785 + 0.15 = 0.935 rad.
                Assert.True(fMaxSpeed > 1, "motor speed " + fMaxSpeed);
                // A motor pushing hard takes its joint past the limit by up to about 0.06 rad.
                Assert.InRange(fMaxAngle, 0.0f, MathHelper.PiOver4 + 0.15f);
            });
        }

        [Fact]
        public void BoxLandingOnTheGroundReachesTheContactListener()
        {
            GameThread.Play("CrabState", (xDriver, xOnGame) =>
            {
                EntityManager xEntities = xDriver.m_xGame.m_xEntityManager;
                AddListener xListener = new AddListener();
                PhysicalEntity xGround = null;
                PhysicalEntity xBox = null;
                xOnGame.Run(xDriver, () =>
                {
                    xGround = CreateGround(xEntities);
                    xBox = CreateBox(xEntities, 0, 3, 0.5f, 0.5f, 1.0f, 0);
                    xEntities.m_xB2World.SetContactListener(xListener);
                });
                // The box's bottom starts 2.5 above the ground, so no contact may be added within
                // 10 frames, yet one must be added by frame 60.
                xDriver.Frames(10);
                Assert.Empty(xListener.m_axAdded);
                xDriver.Frames(50);
                // The order of the two shapes in a contact is not fixed, so either order counts.
                Assert.Contains(xListener.m_axAdded, x => x.Shape1.GetBody() == xGround.Body && x.Shape2.GetBody() == xBox.Body
                                                       || x.Shape1.GetBody() == xBox.Body && x.Shape2.GetBody() == xGround.Body);
            });
        }

        [Fact]
        public void NegativeGroupIndexKeepsTwoBoxesFromColliding()
        {
            GameThread.Play("CrabState", (xDriver, xOnGame) =>
            {
                EntityManager xEntities = xDriver.m_xGame.m_xEntityManager;
                PhysicalEntity xUpperApart = null;
                PhysicalEntity xUpper = null;
                xOnGame.Run(xDriver, () =>
                {
                    CreateGround(xEntities);
                    // At x = -5 both boxes carry group -1, and at x = 5 both carry group 0. Each
                    // lower box rests with its centre at y = 0.5, and each upper one starts at y =
                    // 3.
                    CreateBox(xEntities, -5, 0.5f, 0.5f, 0.5f, 1.0f, -1);
                    xUpperApart = CreateBox(xEntities, -5, 3, 0.5f, 0.5f, 1.0f, -1);
                    CreateBox(xEntities, 5, 0.5f, 0.5f, 0.5f, 1.0f, 0);
                    xUpper = CreateBox(xEntities, 5, 3, 0.5f, 0.5f, 1.0f, 0);
                });
                xDriver.Frames(90);
                // Group -1 drops through its partner onto the ground; group 0 rests on top.
                Assert.InRange(xUpperApart.Body.GetWorldCenter().Y, 0.4f, 0.6f);
                // On a lower box whose top is at y = 1, the group-0 upper box's centre sits near
                // 1.5; both checks allow 0.1 either way.
                Assert.InRange(xUpper.Body.GetWorldCenter().Y, 1.4f, 1.6f);
            });
        }
    }
}
