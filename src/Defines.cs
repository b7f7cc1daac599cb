using System.Collections.Generic;

namespace ObsaRa
{
    public static class Defines
    {
        public const int NUMBER_OF_LAYERS = 11; //List of layers and how many should appear for sorting.
        //0 is the most back
        //10 is the most front.
        //Also defines how many lists are created for rendering.

        public const bool FULL_SCREEN = false;

        /// <summary>
        /// Sizes the controller slots in InputManager and the camera slots in RenderManager.
        /// </summary>
        public const int MAX_NUMBER_OF_PLAYERS = 4;

        public const string GAME_NAME = "CarGame01";

        //Transformer Defines
        public const float TRANSFORM_BOARDER_SIZE = 1.3f;
        public const float TRANSFORM_CORNER_RADIUS = 0.5f;

        //MAX Number of Viewports. We might want to have two choices for max number of players.
        //2 for space part and 4 for Top down carnage.
        public const int MAX_NUMBER_OF_VIEWPORTS = 4;
    }
}
