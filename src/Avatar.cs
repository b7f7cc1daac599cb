/*
 * An entity that adds itself to the game's player manager in Init and removes itself in Destroy,
 * so its presence in that manager follows its own lifetime. Its transform and motion overrides
 * return zero values and discard every write, leaving real bodies to subclasses. The three Input
 * overloads return false, and subclasses override them to consume input events.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Box2DX;
using Box2DX.Dynamics;
using Box2DX.Collision;
namespace ObsaRa
{
    public class Avatar : EntityBase
    {
        public Avatar()
        {
            // Constructed disabled, and nothing in this class enables it again.
            Enable = false;
        }
        public override void  Update(float fDeltaTime)
        {
            
        }
        public override void Init()
        {
            base.Init();
            // Registration comes after base.Init, and Destroy removes it before base.Destroy, so
            // the avatar sits in the manager between its own Init and Destroy.
            m_xGame.m_xPlayerManager.Add(this);
            
        }

        public override AABB BoxAABB
        {
            get
            {
                // Returns an empty AABB rather than computing bounds; Crab does not override it.
                return new AABB();
            }
        }

        public override Vector2 Acceleration
        {
            get
            {
                return new Vector2();
            }
            set
            {
            }
        }
        public override Vector2 Position
        {
            get
            {
                return new Vector2();
            }
            set
            {
            }
        }
        public override float Rotation
        {
            get
            {
                return 0.0f;
            }
            set
            {
            }
        }
        public override void Destroy()
        {
            m_xGame.m_xPlayerManager.Remove(this);
            base.Destroy();
        }
        public override float RotationVelocity
        {
            get
            {
                return 0.0f;
            }
            set
            {
            }
        }
        public override Vector2 Velocity
        {
            get
            {
                return new Vector2();
            }
            set
            {
            }
        }
        public override void Render()
        {
            
        }

        /// <summary>
        /// Each overload returns false by default; Crab overrides the Vector2 form and returns
        /// true.
        /// </summary>
        virtual public bool Input(InputEvents eInputEvent)
        {
            return false;
        }
        virtual public bool Input(InputEvents eInputEvent, float fValue)
        {
            return false;
        }
        virtual public bool Input(InputEvents eInputEvent, Vector2 vValue)
        {
            return false;
        }

        
    }
}
