/*
 * Maps up to four controllers to avatars and sends each controller's input to the avatar it
 * controls. m_aiAvatarIndex holds, for each controller, an index into the avatar list, or -1 when
 * that controller has not joined. Joining, leaving and cycling avatars only rewrite that array.
 * Init must run first to clear the array and seat controller one on avatar 0. Avatars are supplied
 * separately through Add.
 */
namespace ObsaRa
{
    using System.Collections.Generic;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    
    using Box2DX.Collision;
    using Box2DX.Dynamics;


    public class PlayerManager
    {
        private const int MAX_NUMBER_OF_PLAYERS = 4;
        private const int NULL_AVATAR_ID = -1;

        private List<Avatar> m_axAvatars = new List<Avatar>(MAX_NUMBER_OF_PLAYERS);
        /// <summary>
        /// Indexed by controller number. RequestJoinGame and the cycling methods only pick indices
        /// that no controller holds, while JoinGame assigns without that check.
        /// </summary>
        private int[] m_aiAvatarIndex = new int[MAX_NUMBER_OF_PLAYERS];
        private Game1 m_xGame;
        private EntityManager m_xEntityManager;

        public void Init(Game1 xGame)
        {
            m_xGame = xGame;
            m_xEntityManager = m_xGame.m_xEntityManager;

            for(int a = 0; a < MAX_NUMBER_OF_PLAYERS; ++a)
            {
                m_aiAvatarIndex[a] = NULL_AVATAR_ID;
            }

            // Player one always joins by default
            m_aiAvatarIndex[(int)PlayerIndex.One] = 0;
        }

        public void JoinGame(int iControllerID, int iAvatar)
        {
            m_aiAvatarIndex[iControllerID] = iAvatar;
        }

        /// <summary>
        /// Gives the controller the lowest avatar index that no controller holds. For example, with
        /// three avatars and controllers on 0 and 2, it gets 1. When every avatar is held, it
        /// returns false and leaves the entry unchanged.
        /// </summary>
        public bool RequestJoinGame(int iControllerID)
        {
 	        for(int a = 0; a < m_axAvatars.Count; ++a)
	        {
                if(IsSpotVacant(a))
                {
                    m_aiAvatarIndex[iControllerID] = a;
                    return true;
                }
	        }
            
            return false;
        }

        public void LeaveGame(int iControllerID)
        {
            m_aiAvatarIndex[iControllerID] = NULL_AVATAR_ID;
        }

        /// <summary>
        /// An index is vacant when none of the four controller entries equals it. Unjoined entries
        /// hold -1, so they never block a real index.
        /// </summary>
        private bool IsSpotVacant(int iAvatarIndex)
        {
            for(int a = 0; a < MAX_NUMBER_OF_PLAYERS; ++a)
	        {
                if(m_aiAvatarIndex[a] == iAvatarIndex)
                {
                    return false;   
                }
	        }

            return true;
        }

        /// <summary>
        /// Moves a joined controller to the next free avatar above its current one, wrapping to the
        /// bottom. With four avatars, current index 2, and index 3 held by another controller, it
        /// checks 3, then 0, and takes 0. Its own index is never rechecked, so a false result means
        /// it keeps its avatar.
        /// </summary>
        private bool ChangeAvatarUp(int iControllerID)
        {
            if(m_aiAvatarIndex[iControllerID] != NULL_AVATAR_ID)
            {
 	            for(int a = m_aiAvatarIndex[iControllerID] + 1; a < m_axAvatars.Count; ++a)
	            {
                    if(IsSpotVacant(a))
                    {
                        m_aiAvatarIndex[iControllerID] = a;
                        return true;
                    }
	            }
            
                for(int a = 0; a < m_aiAvatarIndex[iControllerID]; ++a)
	            {
                    if(IsSpotVacant(a))
                    {
                        m_aiAvatarIndex[iControllerID] = a;
                        return true;
                    }
	            }
            }

            return false;
        }

        /// <summary>
        /// Mirrors ChangeAvatarUp: it searches down from the current index to 0, then wraps from
        /// the last avatar down to just above the current one.
        /// </summary>
        private bool ChangeAvatarDown(int iControllerID)
        {
            if(m_aiAvatarIndex[iControllerID] != NULL_AVATAR_ID)
            {
 	            for(int a = m_aiAvatarIndex[iControllerID] - 1; a > NULL_AVATAR_ID; --a)
	            {
                    if(IsSpotVacant(a))
                    {
                        m_aiAvatarIndex[iControllerID] = a;
                        return true;
                    }
	            }
            
                for(int a = m_axAvatars.Count - 1; a > m_aiAvatarIndex[iControllerID]; --a)
	            {
                    if(IsSpotVacant(a))
                    {
                        m_aiAvatarIndex[iControllerID] = a;
                        return true;
                    }
	            }
            }

            return false;
        }

        /// <summary>
        /// Start toggles seating. An unjoined controller asks for a free avatar. A joined one
        /// leaves only if some other controller is still joined, so the last player can never drop
        /// out.
        /// </summary>
        private void PlayerJoinOrLeave(int iControllerID)
        {
            if(m_aiAvatarIndex[iControllerID] == NULL_AVATAR_ID)
            {
                RequestJoinGame(iControllerID);
            }
            else
            {
                for(int a = 0; a < MAX_NUMBER_OF_PLAYERS; ++a)
	            {
                    if(a != iControllerID && m_aiAvatarIndex[a] != NULL_AVATAR_ID)
                    {
                        LeaveGame(iControllerID);
                        break;
                    }
	            }
            }
        }

        public void Add(Avatar xAvatar)
        {
            m_axAvatars.Add(xAvatar);
        }

        public void Remove(Avatar xAvatar)
        {
            m_axAvatars.Remove(xAvatar);
        }
		
        /// <summary>
        /// The avatar gets every event, Start and D-pad presses included, before seating changes. A
        /// D-pad press therefore reaches the current avatar and then moves the controller to
        /// another. Returns true only for the three seating events, and only when the controller
        /// number is below four.
        /// </summary>
        public bool Input(int iControllerID, InputEvents eInputEvent)
        {
            if((iControllerID) < MAX_NUMBER_OF_PLAYERS)
            {
                if(m_aiAvatarIndex[iControllerID] != NULL_AVATAR_ID)
                {
                    m_axAvatars[m_aiAvatarIndex[iControllerID]].Input(eInputEvent);
                }
                
                switch(eInputEvent)
                {
                    case(InputEvents.ON_BUTTON_START_DOWN):
                    {                        
                        PlayerJoinOrLeave(iControllerID);
                        return true;
                    }
                    case(InputEvents.ON_DPAD_RIGHT_DOWN):
                    { 
                        ChangeAvatarUp(iControllerID);
                        return true;
                    }
                    case(InputEvents.ON_DPAD_LEFT_DOWN):
                    { 
                        ChangeAvatarDown(iControllerID);
                        return true;
                    }
                    default:
                    {
                        break;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Forwards analog values to the controller's avatar and returns false whether or not an
        /// avatar received them.
        /// </summary>
        public bool Input(int iControllerID, InputEvents eInputEvent, float fValue)
        {
            if((iControllerID) < MAX_NUMBER_OF_PLAYERS)
            {
                if(m_aiAvatarIndex[iControllerID] != NULL_AVATAR_ID)
                {
                    m_axAvatars[m_aiAvatarIndex[iControllerID]].Input(eInputEvent, fValue);
                }
            }
            
            return false;
        }

        /// <summary>
        /// Same routing for two-axis values, also always returning false.
        /// </summary>
        public bool Input(int iControllerID, InputEvents eInputEvent, Vector2 vValue)
        {
            if((iControllerID) < MAX_NUMBER_OF_PLAYERS)
            {
                if(m_aiAvatarIndex[iControllerID] != NULL_AVATAR_ID)
                {
                    m_axAvatars[m_aiAvatarIndex[iControllerID]].Input(eInputEvent, vValue);
                }
            }
            
            return false;
        }
    }
}
