namespace ObsaRa
{
    /// <summary>
    /// Knows every state by its class name. A change asked for during a frame takes effect at the
    /// next Update, since states ask for it from inside input and entity updates.
    /// </summary>
    public class StateManager
    {
        private Game1 m_xGame;
        private Factory<State> m_xStateFactory = new Factory<State>();
        private State m_xCurrentState;
        private string m_sNextState;

        public void Init(Game1 xGame)
        {
            m_xGame = xGame;
            RegCreators();
        }
        private void RegCreators()
        {
            m_xStateFactory.RegCreator("MainMenuState", new Creator<MainMenuState, State>());
            m_xStateFactory.RegCreator("InstructionsState", new Creator<InstructionsState, State>());
            m_xStateFactory.RegCreator("ChooseLevelState", new Creator<ChooseLevelState, State>());
            m_xStateFactory.RegCreator("LoadLevelState", new Creator<LoadLevelState, State>());
            m_xStateFactory.RegCreator("PlayLevelState", new Creator<PlayLevelState, State>());
            m_xStateFactory.RegCreator("TestState", new Creator<TestState, State>());
            m_xStateFactory.RegCreator("AI_TestState", new Creator<AI_TestState, State>());
            m_xStateFactory.RegCreator("CrabState", new Creator<CrabState, State>());
        }

        public State CurrentState
        {
            get { return m_xCurrentState; }
        }

        /// <summary>
        /// The first state starts at once, so input always has a state to go to.
        /// </summary>
        public void ChangeState(string sState)
        {
            m_sNextState = sState;
            if (m_xCurrentState == null)
            {
                SwitchState();
            }
        }

        private void SwitchState()
        {
            State xNewState = m_xStateFactory.Create(m_sNextState);
            m_sNextState = null;
            if (m_xCurrentState != null)
            {
                m_xCurrentState.End();
            }
            xNewState.m_xGame = m_xGame;
            m_xCurrentState = xNewState;
            m_xCurrentState.Begin();
        }

        public void Update()
        {
            if (m_sNextState != null)
            {
                SwitchState();
            }
            m_xCurrentState.StateSpecific();
        }
    }
}
