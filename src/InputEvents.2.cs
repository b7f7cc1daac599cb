using Microsoft.Xna.Framework.Input;

namespace ObsaRa
{
    /// <summary>
    /// Down and Up events alternate, so for each button the Up value is the Down value + 1. Adding
    /// or reordering members shifts every later value.
    /// </summary>
    public enum InputEvents      //This information is subject to change
    {
        ON_BUTTON_A_DOWN = 0, //Wh3n a button is pressed.
        ON_BUTTON_A_UP,

        ON_BUTTON_B_DOWN,
        ON_BUTTON_B_UP,

        ON_BUTTON_X_DOWN,
        ON_BUTTON_X_UP,

        ON_BUTTON_Y_DOWN,
        ON_BUTTON_Y_UP,

        ON_BUTTON_LB_DOWN,
        ON_BUTTON_LB_UP,

        ON_BUTTON_RB_DOWN,
        ON_BUTTON_RB_UP,

        ON_BUTTON_L_DOWN,
        ON_BUTTON_L_UP,

        ON_BUTTON_R_DOWN,
        ON_BUTTON_R_UP,

        ON_BUTTON_START_DOWN,
        ON_BUTTON_START_UP,

        ON_BUTTON_BACK_DOWN,
        ON_BUTTON_BACK_UP,

        ON_CONTROLLER_CONNECTED,
        ON_CONTROLLER_DISCONNECTED,

        /// <summary>
        /// Analog inputs have no Down or Up pair.
        /// </summary>
        CONTROLLER_LEFT_STICK, //When the player is messing around with sticks and triggers
        CONTROLLER_RIGHT_STICK,
        CONTROLLER_LT,
        CONTROLLER_RT,

        //DPad
        ON_DPAD_UP_DOWN,
        ON_DPAD_UP_UP,
        ON_DPAD_DOWN_DOWN,
        ON_DPAD_DOWN_UP,
        ON_DPAD_LEFT_DOWN,
        ON_DPAD_LEFT_UP,
        ON_DPAD_RIGHT_DOWN,
        ON_DPAD_RIGHT_UP,
    }
}
