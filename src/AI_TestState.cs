/*
 * Builds a chain of six boxes joined by five motorised revolute joints above a long static ground,
 * and drives the joint motors from a small feed-forward neural network. The network reads each
 * joint angle plus the position of the body on its left. Begin first trains by random search:
 * Train builds a chain, draws random weights, runs Simulate for a fixed number of physics steps,
 * and keeps the weights from whichever of eleven runs leaves the last body farthest right. The
 * chain is then rebuilt, and StateSpecific runs the same read, feedForward, set-motors loop once
 * per frame. The inputs, hidden and actual arrays and both weight matrices are shared by all these
 * methods.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Box2DX.Common;
using Box2DX.Dynamics;
using Box2DX.Collision;

namespace ObsaRa
{
    class AI_TestState : State
    {
        const int NUM_OF_BODIES = 6;
        /// <summary>
        /// Three inputs per joint (angle, then X and Y of the body on its left) for five joints.
        /// </summary>
        const int INPUT_NEURONS = 5*3;
        const int HIDDEN_NEURONS = 120;
        /// <summary>
        /// One output per joint motor.
        /// </summary>
        const int OUTPUT_NEURONS = 5;

        PhysicalEntity[] m_axEntities = new PhysicalEntity[NUM_OF_BODIES];
        /// <summary>
        /// Joint n links body n to body n + 1, so there is one fewer joint than bodies.
        /// </summary>
        RevoluteJoint[] m_axJoints = new RevoluteJoint[NUM_OF_BODIES - 1];
        /// <summary>
        /// Half-extents passed to SetAsBox, so each box is 3 by 1 units.
        /// </summary>
        Box2DX.Common.Vector2 m_vBodySize = new Box2DX.Common.Vector2(1.5f, 0.5f);

        EntityManager m_xEntityManager;
        Random m_xRandom;
        /// <summary>
        /// Counts frames since the last chain reset in StateSpecific.
        /// </summary>
        int m_iFrames;

        /// <summary>
        /// The extra row at index INPUT_NEURONS holds each hidden neuron's bias, which feedForward
        /// adds without an input factor.
        /// </summary>
        float[,] wih = new float[INPUT_NEURONS + 1, HIDDEN_NEURONS];
        /// <summary>
        /// The extra row at index HIDDEN_NEURONS holds each output's bias.
        /// </summary>
        float[,] who = new float[HIDDEN_NEURONS + 1, OUTPUT_NEURONS];

        float[] inputs = new float[INPUT_NEURONS];
        float[] hidden = new float[HIDDEN_NEURONS];
        float[] actual = new float[OUTPUT_NEURONS];

        public override bool Begin()
        {
            m_xRandom = new Random();

            m_xEntityManager = m_xGame.m_xEntityManager;
            // The ground is made once and is not touched by DestroyBodies, so it stays through
            // every training run and the live run.
            CreateGround();
            Train();
            // Train leaves its last run's chain in the world, so those six entities are removed
            // before the chain used for the live run is built.
            DestroyBodies();
            SetUpBodies();
            SetUpJoints();
            return true;
        }
        private void Simulate()
        {
            // 5 * 500 = 2500 steps per trial. Each step reads the chain, runs the network and
            // applies motor speeds before advancing the world.
            for (int i = 0; i < 5 * 500; i++)
            {
                for (int n = 0; n < NUM_OF_BODIES - 1; n++)
                {
                    inputs[n * 3] = m_axJoints[n].JointAngle;
                    inputs[n * 3 + 1] = m_axEntities[n].Position.X;
                    inputs[n * 3 + 2] = m_axEntities[n].Position.Y;
                }
                feedForward();
                for (int n = 0; n < NUM_OF_BODIES - 1; n++)
                {
                    // Maps each sigmoid output from (0, 1) onto motor speeds in (-15, 15): 0.5
                    // gives 0, 0.9 gives 12 and 0.1 gives -12.
                    m_axJoints[n].MotorSpeed = (actual[n] - 0.5f) * 30;
                }
                m_xEntityManager.Update(16.0f);
            }
        }
        public override bool StateSpecific()
        {
            // The chain resets once the counter passes 2000, so on frame 2001 after the last
            // reset.
            if (m_iFrames > 2000)
            {
                DestroyBodies();
                SetUpBodies();
                SetUpJoints();
                // One world update runs on the fresh chain before its joint angles and positions
                // are read below.
                m_xEntityManager.Update(16.0f);
                m_iFrames = 0;
            }
            for (int n = 0; n < NUM_OF_BODIES - 1; n++)
            {
                inputs[n * 3] = m_axJoints[n].JointAngle;
                inputs[n * 3 + 1] = m_axEntities[n].Position.X;
                inputs[n * 3 + 2] = m_axEntities[n].Position.Y;
            }
            feedForward();
            for (int n = 0; n < NUM_OF_BODIES - 1; n++)
            {
                m_axJoints[n].MotorSpeed = (actual[n] - 0.5f) * 30;
            }
            m_iFrames++;
            // The camera centres on body 3 and sits 15 units out on Z.
            m_xGame.m_xRenderManager.m_xCamera.LookAt = new Microsoft.Xna.Framework.Vector3(m_axEntities[3].Position,0);
            m_xGame.m_xRenderManager.m_xCamera.Position = new Microsoft.Xna.Framework.Vector3(m_axEntities[3].Position, 15);

            return true;
        }
        void Train()
        {
            // These first-run bodies are removed by the DestroyBodies call that opens the first
            // loop pass.
            SetUpBodies();
            SetUpJoints();
            AssignRandomWeights();
            Simulate();
            // Clone of a float[,] copies every element, so the later AssignRandomWeights calls
            // cannot change the saved best.
            float[,] bestwih = (float[,])wih.Clone();
            float[,] bestwho = (float[,])who.Clone();
            // Every run is scored on the last body's X, the end of the chain.
            float lastScore = m_axEntities[NUM_OF_BODIES - 1].Position.X;
            for (int n = 0; n < 10; n++)
            {
                DestroyBodies();
                SetUpBodies();
                SetUpJoints();
                AssignRandomWeights();
                Simulate();
                // The comparison is strict, so on a tie the earlier weights are kept.
                if (lastScore < m_axEntities[NUM_OF_BODIES - 1].Position.X)
                {
                    lastScore = m_axEntities[NUM_OF_BODIES - 1].Position.X;
                    bestwih = (float[,])wih.Clone();
                    bestwho = (float[,])who.Clone();
                }
            }
              
            // Puts the best weights back into the arrays that StateSpecific's feedForward reads.
            wih = (float[,])bestwih.Clone();
            who = (float[,])bestwho.Clone();
        }
        public override bool End()
        {
            return true;
        }

        /// <summary>
        /// Needs SetUpBodies to have filled m_axEntities first. The motors start at speed 0 and are
        /// set again on every step.
        /// </summary>
        public void SetUpJoints()
        {
            for (int n = 0; n < NUM_OF_BODIES - 1; n++)
            {
                RevoluteJointDef a_JointDef = new RevoluteJointDef();
                Box2DX.Common.Vector2 middle = m_axEntities[n].Body.GetWorldCenter();
                // Body centre plus the half-width gives the right edge of body n. Bodies are
                // spaced one full width apart, so this is also the left edge of body n + 1.
                middle.X += m_vBodySize.X;
                a_JointDef.Initialize(m_axEntities[n].Body, m_axEntities[n + 1].Body, middle);
                // The limits are about ±0.785 radians (±45 degrees).
                a_JointDef.LowerAngle = -0.5f * 3.14159f / 2.0f;
                a_JointDef.UpperAngle = 0.5f * 3.14159f / 2.0f;
                a_JointDef.EnableLimit = true;
                a_JointDef.MaxMotorTorque = 1000.0f;
                a_JointDef.MotorSpeed = 0.0f;
                a_JointDef.EnableMotor = true;
                m_axJoints[n] = (RevoluteJoint)m_xEntityManager.m_xB2World.CreateJoint(a_JointDef);
            }
        }
        void SetUpBodies()
        {
            for (int n = 0; n < NUM_OF_BODIES; n++)
            {
                BodyDef a_BodyDef = new BodyDef();
                // Centres fall at X = 0, 3, 6, 9, 12 and 15, so neighbours touch end to end.
                a_BodyDef.Position.X = n * m_vBodySize.X * 2;
                // The ground top is at -1.0 (centre -1.5, half-height 0.5) and each box bottom
                // starts at -0.5, so the chain begins 0.5 units up and drops onto the ground.
                a_BodyDef.Position.Y = 0.0f;

                PolygonDef a_ShapeDef = new PolygonDef();
                a_ShapeDef.SetAsBox(m_vBodySize.X, m_vBodySize.Y);
                a_ShapeDef.Friction = 1.0f;
                a_ShapeDef.Density = 1.0f;
                
                Box2DX.Dynamics.Body a_Body = m_xEntityManager.CreateBox2DBody(a_BodyDef);
                a_Body.CreateShape(a_ShapeDef);
                // Called after CreateShape so the mass comes from the shape: density 1 times area
                // 3 gives a mass of 3.
                a_Body.SetMassFromShapes();

                m_axEntities[n] = m_xEntityManager.CreateEntity<PhysicalEntity>();
                m_axEntities[n].Body = a_Body;
            }
        }
        void CreateGround()
        {
            PhysicalEntity a_Body = m_xEntityManager.CreateEntity<PhysicalEntity>();
            BodyDef a_BodyDef = new BodyDef();
            a_BodyDef.Position.X = 0;
            a_BodyDef.Position.Y = -1.5f;
            Box2DX.Dynamics.Body a_Box2DBody = m_xEntityManager.CreateBox2DBody(a_BodyDef);

            PolygonDef a_Shape = new PolygonDef();
            // A box from X = -2000 to 2000. No density is set and SetMassFromShapes is not called,
            // so the body keeps zero mass and does not move.
            a_Shape.SetAsBox(2000.0f, 0.5f);
            a_Shape.Friction = 1.0f;
            a_Box2DBody.CreateShape(a_Shape);

            a_Body.Body = a_Box2DBody;
            a_Body.TextureSize = new Microsoft.Xna.Framework.Vector2(1, 1);
        }
        public float GetRandomWeight()
        {
            // Uniform in [-0.5, 0.5).
            return (float)(m_xRandom.NextDouble() - 0.5);
        }
        private float sigmoid(double val)
        {
            // Squashes any value into (0, 1); an input of 0 gives 0.5.
            return (float)(1.0 / (1.0 + System.Math.Exp(-val)));
        }
        /// <summary>
        /// Sums run in double. Each hidden neuron is sigmoid(sum of inputs[i] * wih[i, j] plus
        /// bias), and each output is the same over hidden with who.
        /// </summary>
        void feedForward()
        {
            int i, j;
            for (j = 0; j < HIDDEN_NEURONS; j++)
            {
                double a = 0.0;
                for (i = 0; i < INPUT_NEURONS; i++)
                {
                    a += inputs[i] * wih[i,j];
                }
                a += wih[INPUT_NEURONS,j]; // add in bias
                hidden[j] = sigmoid(a);
            }
            for (i = 0; i < OUTPUT_NEURONS; i++)
            {
                double a = 0.0;
                for (j = 0; j < HIDDEN_NEURONS; j++)
                {
                    a += hidden[j] * who[j,i];
                }
                a += who[HIDDEN_NEURONS,i]; // add in bias
                actual[i] = sigmoid(a);
            }
        }
        void AssignRandomWeights()
        {
            int i, j;
            // The +1 bounds include the bias rows, giving 16 * 120 + 121 * 5 = 2525 weights.
            for (i = 0; i < INPUT_NEURONS + 1; i++)
            {
                for (j = 0; j < HIDDEN_NEURONS; j++)
                {
                    wih[i,j] = GetRandomWeight();
                }
            }
            for (i = 0; i < HIDDEN_NEURONS + 1; i++)
            {
                for (j = 0; j < OUTPUT_NEURONS; j++)
                {
                    who[i,j] = GetRandomWeight();
                }
            }
        }
        /// <summary>
        /// Removes only the six chain entities by ID. The array slots keep the removed entities
        /// until SetUpBodies overwrites them.
        /// </summary>
        void DestroyBodies()
        {
            for (int n = 0; n < NUM_OF_BODIES; n++)
            {
                m_xEntityManager.Remove(m_axEntities[n].ID);
            }
        }
    }
}
