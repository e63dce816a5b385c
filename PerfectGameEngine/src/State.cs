namespace PerfectGameEngine
{
    /// <summary>
    /// State is a Finite State Machine configured game state for the game engine.
    /// </summary>
    public abstract class State
    {
        //Change to this state
        private string m_changeToThisState = "";
        /// <summary>
        /// Get or set the state name to change to (empty = no change).
        /// </summary>
        public string ChangeToThisState
        {
            // Empty means stay in this state; any other value names the state to switch to.
            get
            {
                return m_changeToThisState;
            }
            set
            {
                m_changeToThisState = value;
            }
        }

        private string m_creationString = "";
        /// <summary>
        /// Get or set a string that is passed between states when changing state.
        /// </summary>
        public string CreationString
        {
            // Handed to the next state's enter as creationStringFromPreviousState.
            get
            {
                return m_creationString;
            }
            set
            {
                m_creationString = value;
            }
        }

        /// <summary>
        /// Called when the state is entered.
        /// </summary>
        /// <param name="creationStringFromPreviousState"></param>
        public abstract void enter(string creationStringFromPreviousState);

        /// <summary>
        /// Called when a state is exits.
        /// </summary>
        public abstract void exit();

        /// <summary>
        /// Called once every frame. Use this method to update the state.
        /// </summary>
        /// <param name="dt"></param>
        public abstract void update(float dt);

        /// <summary>
        /// Called once every frame. Use this method to render on the screen.
        /// </summary>
        /// <param name="dt"></param>
        public abstract void render(float dt);
    }
}
