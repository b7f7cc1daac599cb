/*
 * Builds a three-body Box2D rig in the entity manager's world: a circular body with a box arm on
 * each side, each held by a PhysicalEntity. Each arm is pinned to the body with a free revolute
 * joint. Init runs after base.Init, which registers the avatar, and then creates all the bodies
 * and joints. Stick input turns the stick direction into an angle and writes it to the matching
 * arm's Rotation.
 */
using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Box2DX;
using Box2DX.Dynamics;
using Box2DX.Collision;
namespace ObsaRa
{
    public class Crab : Avatar
    {

        PhysicalEntity m_xLeftArm;
        PhysicalEntity m_xRightArm;
        PhysicalEntity m_xBody;
        RevoluteJoint m_xLeftJoint;
        RevoluteJoint m_xRightJoint;

        public override void Init()
        {
            base.Init();

            m_xLeftArm = m_xGame.m_xEntityManager.CreateEntity<PhysicalEntity>();
            m_xRightArm = m_xGame.m_xEntityManager.CreateEntity<PhysicalEntity>();
            m_xBody = m_xGame.m_xEntityManager.CreateEntity<PhysicalEntity>();

            // The body is a circle of radius 1 at the origin with zero restitution, so it doesn't
            // bounce.
            CircleDef circ = new CircleDef();
            circ.Radius = 1.0f;
            circ.Density = 1.0f;
            circ.Friction = 1.0f;
            circ.Restitution = 0.0f;
            BodyDef bd1 = new BodyDef();
            bd1.Position = new Box2DX.Common.Vector2(0, 0);
            Body body1 = m_xGame.m_xEntityManager.m_xB2World.CreateBody(bd1);
            body1.CreateShape(circ);
            body1.SetMassFromShapes();
            m_xBody.Body = body1;

            PolygonDef poly1 = new PolygonDef();
            // SetAsBox takes half-extents, so each arm is 4 wide and 1 tall.
            poly1.SetAsBox(2.0f, 0.5f);
            poly1.Density = 1.0f;
            poly1.Friction = 1.0f;
            poly1.Restitution = 0.0f;
            BodyDef bd2 = new BodyDef();
            // Arm centre at -2.75: its anchor at +2.25 local lands at -0.5, on the body anchor.
            bd2.Position = new Box2DX.Common.Vector2(-2.75f, 0);
            Body body2 = m_xGame.m_xEntityManager.CreateBox2DBody(bd2);
            body2.CreateShape(poly1);
            body2.SetMassFromShapes();
            m_xLeftArm.Body = body2;

            // bd2 and poly1 are reused for the right arm, mirrored to +2.75, whose anchor at -2.25
            // local lands at +0.5 on the body's right anchor.
            bd2.Position = new Box2DX.Common.Vector2(2.75f, 0);
            body2 = m_xGame.m_xEntityManager.CreateBox2DBody(bd2);
            body2.CreateShape(poly1);
            body2.SetMassFromShapes();
            m_xRightArm.Body = body2;

            RevoluteJointDef revoluteDef = new RevoluteJointDef();
            // With CollideConnected false, Box2D skips contacts between each arm and the body it
            // overlaps at the joint; with no limit and no motor, the arms swing freely.
            revoluteDef.CollideConnected = false;
            revoluteDef.EnableLimit = false;
            revoluteDef.EnableMotor = false;

            revoluteDef.Body1 = m_xLeftArm.Body;
            revoluteDef.Body2 = m_xBody.Body;
            revoluteDef.LocalAnchor1 = new Box2DX.Common.Vector2(2.25f, 0.0f);
            revoluteDef.LocalAnchor2 = new Box2DX.Common.Vector2(-0.5f, 0.0f);
            m_xLeftJoint = (RevoluteJoint)m_xGame.m_xEntityManager.m_xB2World.CreateJoint(revoluteDef);

            // The same def is reused, so only the bodies and anchors change; the joint settings
            // above carry over.
            revoluteDef.Body1 = m_xRightArm.Body;
            revoluteDef.Body2 = m_xBody.Body;
            revoluteDef.LocalAnchor1 = new Box2DX.Common.Vector2(-2.25f, 0.0f);
            revoluteDef.LocalAnchor2 = new Box2DX.Common.Vector2(0.5f, 0.0f);
            m_xRightJoint = (RevoluteJoint)m_xGame.m_xEntityManager.m_xB2World.CreateJoint(revoluteDef);
        }

        override public bool Input(InputEvents eInputEvent, Vector2 vValue)
        {

            switch (eInputEvent)
            {
                case InputEvents.CONTROLLER_LEFT_STICK:
                    {
                        // Atan2 takes X first, so the angle is measured from +Y: stick (0,1) gives
                        // 0 and (1,0) gives about 1.571.
                        float fAngle = (float)Math.Atan2(vValue.X, vValue.Y);
                        m_xLeftArm.Rotation = fAngle;
                    }
                    break;
                case InputEvents.CONTROLLER_RIGHT_STICK:
                    {
                        float fAngle = (float)Math.Atan2(vValue.X, vValue.Y);
                        m_xRightArm.Rotation = fAngle;
                    }
                    break;
            }
            // Returns true for every event, including events that neither case handles.
            return true;
        }

        public override void  Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);
        }
    }
    
}
