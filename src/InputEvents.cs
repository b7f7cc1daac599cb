/*
 * Turns XNA gamepad polling into per-player events for whatever state the StateManager currently
 * holds. Each Update reads all four pads and compares every button and D-pad direction with the
 * copy kept from the previous call. It reports only transitions (press, release, connect,
 * disconnect), while stick and trigger values are forwarded on every call in which a pad is
 * connected. Init must run before the first Update, because Update dereferences the state manager
 * taken from the game there. The InputEvents enum lists every event kind that Update can send.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ObsaRa
{
#region Data Members
	/// <summary>
	/// Keeps one snapshot per player slot so that each Update can detect edges; the class keeps no
	/// other input history.
	/// </summary>
	public class InputManager
	{
		/// <summary>
		/// Entries start as default GamePadState values, which report IsConnected as false, so a
		/// pad already plugged in when Update first runs raises ON_CONTROLLER_CONNECTED on that
		/// first call. The whole array is overwritten at the end of each Update, including entries
		/// for pads that are disconnected, so a pad that returns after a gap is seen as newly
		/// connected.
		/// </summary>
		GamePadState[] m_axPreviousGamePadStates = new GamePadState[Defines.MAX_NUMBER_OF_PLAYERS];//for storing each player's state
		public Game1 m_xGame;
		public StateManager m_xStateManager;
#endregion//Accessors and Data Members

		/* Method that initiates objects used in this class*/
		public void Init(Game1 xGame)
		{
			m_xGame = xGame;
			// The state manager reference is copied once here. Update reads CurrentState again for
			// each event, so if a handler switches states partway through a frame, the remaining
			// events of that frame go to the new state.
			m_xStateManager = m_xGame.m_xStateManager;
		}

		/* Updates the input according to what is being pressed*/
		public void Update()
		{
			//update states of controllers
			GamePadState[] axCurrentGamePadState = new GamePadState[Defines.MAX_NUMBER_OF_PLAYERS];
			// Slots 0 to 3 map to PlayerIndex One to Four, and the loop below passes the same
			// index i as the player number with each event.
			axCurrentGamePadState[0] = GamePad.GetState(PlayerIndex.One);
			axCurrentGamePadState[1] = GamePad.GetState(PlayerIndex.Two);
			axCurrentGamePadState[2] = GamePad.GetState(PlayerIndex.Three);
			axCurrentGamePadState[3] = GamePad.GetState(PlayerIndex.Four);

			//go through each possible controller
			for (int i = 0; i < Defines.MAX_NUMBER_OF_PLAYERS; i++)
			{
				//skip if controller isn't connected
				if (axCurrentGamePadState[i].IsConnected)
				{
					//check for connection
					if (!m_axPreviousGamePadStates[i].IsConnected)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_CONTROLLER_CONNECTED);

					//check stuff by stuff
					if (axCurrentGamePadState[i].Buttons.A == ButtonState.Pressed && m_axPreviousGamePadStates[i].Buttons.A == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_A_DOWN);
					else if (axCurrentGamePadState[i].Buttons.A == ButtonState.Released && m_axPreviousGamePadStates[i].Buttons.A == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_A_UP);
					// Each button follows the same pattern. DOWN is raised only when the button
					// went from Released to Pressed between calls, UP only for the reverse, and
					// nothing while it stays held or idle. For example, holding B for three frames
					// gives ON_BUTTON_B_DOWN on the first frame only, then ON_BUTTON_B_UP on the
					// frame it is let go.
					if (axCurrentGamePadState[i].Buttons.B == ButtonState.Pressed && m_axPreviousGamePadStates[i].Buttons.B == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_B_DOWN);
					else if (axCurrentGamePadState[i].Buttons.B == ButtonState.Released && m_axPreviousGamePadStates[i].Buttons.B == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_B_UP);
					if (axCurrentGamePadState[i].Buttons.X == ButtonState.Pressed && m_axPreviousGamePadStates[i].Buttons.X == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_X_DOWN);
					else if (axCurrentGamePadState[i].Buttons.X == ButtonState.Released && m_axPreviousGamePadStates[i].Buttons.X == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_X_UP);
					if (axCurrentGamePadState[i].Buttons.Y == ButtonState.Pressed && m_axPreviousGamePadStates[i].Buttons.Y == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_Y_DOWN);
					else if (axCurrentGamePadState[i].Buttons.Y == ButtonState.Released && m_axPreviousGamePadStates[i].Buttons.Y == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_Y_UP);
					if (axCurrentGamePadState[i].Buttons.LeftShoulder == ButtonState.Pressed && m_axPreviousGamePadStates[i].Buttons.LeftShoulder == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_LB_DOWN);
					else if (axCurrentGamePadState[i].Buttons.LeftShoulder == ButtonState.Released && m_axPreviousGamePadStates[i].Buttons.LeftShoulder == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_LB_UP);
					if (axCurrentGamePadState[i].Buttons.RightShoulder == ButtonState.Pressed && m_axPreviousGamePadStates[i].Buttons.RightShoulder == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_RB_DOWN);
					else if (axCurrentGamePadState[i].Buttons.RightShoulder == ButtonState.Released && m_axPreviousGamePadStates[i].Buttons.RightShoulder == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_RB_UP);
					// LeftStick and RightStick here are the sticks being clicked in, reported as L
					// and R events; their positions are sent separately below.
					if (axCurrentGamePadState[i].Buttons.LeftStick == ButtonState.Pressed && m_axPreviousGamePadStates[i].Buttons.LeftStick == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_L_DOWN);
					else if (axCurrentGamePadState[i].Buttons.LeftStick == ButtonState.Released && m_axPreviousGamePadStates[i].Buttons.LeftStick == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_L_UP);
					if (axCurrentGamePadState[i].Buttons.RightStick == ButtonState.Pressed && m_axPreviousGamePadStates[i].Buttons.RightStick == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_R_DOWN);
					else if (axCurrentGamePadState[i].Buttons.RightStick == ButtonState.Released && m_axPreviousGamePadStates[i].Buttons.RightStick == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_R_UP);
					if (axCurrentGamePadState[i].Buttons.Start == ButtonState.Pressed && m_axPreviousGamePadStates[i].Buttons.Start == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_START_DOWN);
					else if (axCurrentGamePadState[i].Buttons.Start == ButtonState.Released && m_axPreviousGamePadStates[i].Buttons.Start == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_START_UP);
					if (axCurrentGamePadState[i].Buttons.Back == ButtonState.Pressed && m_axPreviousGamePadStates[i].Buttons.Back == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_BACK_DOWN);

					else if (axCurrentGamePadState[i].Buttons.Back == ButtonState.Released && m_axPreviousGamePadStates[i].Buttons.Back == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_BUTTON_BACK_UP);
					// Stick and trigger values are sent on every call while the pad is connected,
					// even when unchanged. Handlers therefore receive a Vector2 for each stick and
					// a float for each trigger once per frame, rather than only on change.
					m_xStateManager.CurrentState.Input(i,InputEvents.CONTROLLER_LEFT_STICK, axCurrentGamePadState[i].ThumbSticks.Left);
					m_xStateManager.CurrentState.Input(i,InputEvents.CONTROLLER_RIGHT_STICK, axCurrentGamePadState[i].ThumbSticks.Right);
					m_xStateManager.CurrentState.Input(i,InputEvents.CONTROLLER_LT, axCurrentGamePadState[i].Triggers.Left);
					m_xStateManager.CurrentState.Input(i,InputEvents.CONTROLLER_RT, axCurrentGamePadState[i].Triggers.Right);
					// D-pad directions are edge-checked independently, so pressing a diagonal
					// raises two DOWN events in the same frame.
					if (axCurrentGamePadState[i].DPad.Up == ButtonState.Pressed && m_axPreviousGamePadStates[i].DPad.Up == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_DPAD_UP_DOWN);
					else if (axCurrentGamePadState[i].DPad.Up == ButtonState.Released && m_axPreviousGamePadStates[i].DPad.Up == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_DPAD_UP_UP);
					if (axCurrentGamePadState[i].DPad.Down == ButtonState.Pressed && m_axPreviousGamePadStates[i].DPad.Down == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_DPAD_DOWN_DOWN);
					else if (axCurrentGamePadState[i].DPad.Down == ButtonState.Released && m_axPreviousGamePadStates[i].DPad.Down == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_DPAD_DOWN_UP);
					if (axCurrentGamePadState[i].DPad.Left == ButtonState.Pressed && m_axPreviousGamePadStates[i].DPad.Left == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_DPAD_LEFT_DOWN);
					else if (axCurrentGamePadState[i].DPad.Left == ButtonState.Released && m_axPreviousGamePadStates[i].DPad.Left == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_DPAD_LEFT_UP);
					if (axCurrentGamePadState[i].DPad.Right == ButtonState.Pressed && m_axPreviousGamePadStates[i].DPad.Right == ButtonState.Released)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_DPAD_RIGHT_DOWN);
					else if (axCurrentGamePadState[i].DPad.Right == ButtonState.Released && m_axPreviousGamePadStates[i].DPad.Right == ButtonState.Pressed)
						m_xStateManager.CurrentState.Input(i, InputEvents.ON_DPAD_RIGHT_UP);
					
				}
				else if( m_axPreviousGamePadStates[i].IsConnected )
					m_xStateManager.CurrentState.Input(i, InputEvents.ON_CONTROLLER_DISCONNECTED);
			}
			/* We need to do this slow method because using the Equals() method fails
			 * for unknown reasons. It is inefficient and annoying, though.*/
			for (int i = 0; i < Defines.MAX_NUMBER_OF_PLAYERS; i++)
				m_axPreviousGamePadStates[i] = axCurrentGamePadState[i];
		}
	}

#region Input Event Definitions

	/* This enum defines all of the events that may occur*/
	public enum InputEvents
	{
		//The ON_*_*_*_UP/DOWN types trigger when we press or release a button.
		ON_BUTTON_A_UP, ON_BUTTON_A_DOWN,
		/// <summary>
		/// Each button contributes an UP/DOWN pair. Members take implicit integer values in
		/// declaration order, so inserting or reordering entries changes the numbers of every
		/// member after it.
		/// </summary>
		ON_BUTTON_B_UP,	ON_BUTTON_B_DOWN,
		ON_BUTTON_X_UP, ON_BUTTON_X_DOWN,
		ON_BUTTON_Y_UP, ON_BUTTON_Y_DOWN,
		ON_BUTTON_LB_UP, ON_BUTTON_LB_DOWN,
		ON_BUTTON_RB_UP, ON_BUTTON_RB_DOWN,
		ON_BUTTON_L_UP, ON_BUTTON_L_DOWN,
		ON_BUTTON_R_UP,	ON_BUTTON_R_DOWN,
		ON_BUTTON_START_UP,	ON_BUTTON_START_DOWN,
		ON_BUTTON_BACK_UP, ON_BUTTON_BACK_DOWN,
		// these events will always trigger when the controller is used
		CONTROLLER_LEFT_STICK, 
		/// <summary>
		/// Stick events carry a Vector2 and trigger events a float, passed through the
		/// three-argument Input calls made in Update.
		/// </summary>
		CONTROLLER_RIGHT_STICK,
		CONTROLLER_LT, 
		CONTROLLER_RT,
		/// <summary>
		/// The D-pad pairs come after the analog members, so they are not contiguous with the face
		/// and shoulder button pairs.
		/// </summary>
		ON_DPAD_UP_UP, ON_DPAD_UP_DOWN,
		ON_DPAD_DOWN_UP, ON_DPAD_DOWN_DOWN,
		ON_DPAD_LEFT_UP, ON_DPAD_LEFT_DOWN,
		ON_DPAD_RIGHT_UP, ON_DPAD_RIGHT_DOWN,
		//when we add a controller, or remove one permanently
		ON_CONTROLLER_CONNECTED,
		/// <summary>
		/// Sent once, on the first Update in which a previously connected pad no longer reports as
		/// connected. No button UP events are raised for buttons held at that moment, since the
		/// button checks run only for connected pads.
		/// </summary>
		ON_CONTROLLER_DISCONNECTED,
	}
#endregion//Input Events
}//namespace
