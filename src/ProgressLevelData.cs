using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

//Because serialization wont for c#
using System.Xml.Serialization;

namespace ObsaRa
{
    /// <summary>
    /// Per-level progress for a player, keyed by level name.
    /// </summary>
    public struct ProgressLevelData
    {
        public string sLevelName;      //a copy, there is no need for pointers.

        //If the player has cleared this level
        public bool bHasClearedLevel;
        //If the player has found the special level
        public bool bHasFoundSecret;

        /// <summary>
        /// Best time as a raw float. Formatting it to H:MM:SS is left to the caller.
        /// </summary>
        public float fBestTime;        //Needs conversion to format.
                                            //Convert to H:MM:SS 
        
    }
}
