using Microsoft.Xna.Framework;

namespace ObsaRa
{
    /// <summary>
    /// Base of every state. The StateManager sets m_xGame before Begin. A state that ignores an
    /// input form leaves it to this base, which reports it as not handled.
    /// </summary>
    public abstract class State
    {
        public Game1 m_xGame;

        public abstract bool Begin();
        public abstract bool StateSpecific();
        public abstract bool End();

        public virtual bool Input(int iControllerID, InputEvents eInputEvent)
        {
            return false;
        }
        public virtual bool Input(int iControllerID, InputEvents eInputEvent, float fValue)
        {
            return false;
        }
        public virtual bool Input(int iControllerID, InputEvents eInputEvent, Vector2 vValue)
        {
            return false;
        }
    }
}
