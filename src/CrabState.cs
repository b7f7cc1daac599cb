/*
 * A state whose Begin, per-frame StateSpecific and End hooks do no work, each simply returning
 * true so the state can be entered, run and left without effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Box2DX.Collision;
using Box2DX.Common;
using Box2DX.Dynamics;

namespace ObsaRa
{
    public class CrabState : State
    {
        public override bool Begin()
        {
            return true;
        }
        public override bool StateSpecific()
        {
            return true;
        }
        public override bool End()
        {
            return true;
        }
    }
}
