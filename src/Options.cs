namespace ObsaRa
{
    /// <summary>
    /// Game settings. One player unless a caller asks for more, up to Defines.MAX_NUMBER_OF_PLAYERS.
    /// </summary>
    public class Options
    {
        private int m_iNumberOfPlayers = 1;

        public int NumberOfPlayers
        {
            get { return m_iNumberOfPlayers; }
            set { m_iNumberOfPlayers = value; }
        }
    }
}
