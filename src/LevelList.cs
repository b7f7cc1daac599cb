using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ObsaRa
{
    /// <summary>
    /// Binary-serializable container for all levels. LevelData must also be serializable for this
    /// to work.
    /// </summary>
    [Serializable()]
    public struct LevelList
    {
        //This is the list holding the list holding of all of the levels.
        public List<LevelData> m_axLevelData; //We could remove specification for level's.  Because we create the list during game.
    }
}
