/*
 * Base for the schedulers that decide which level a game mode plays next. It keeps the current
 * index and level names, and turns names into loads through LevelManager. Subclasses override the
 * index-based load and the preload hooks, and supply LoadNextLevel, which is also wrapped as an
 * Action for action sequences.
 */
using lemon;
using UnityEngine;

namespace flatHeroes
{
    /***********************************************************************************************/
    // keeps track of some basic data structures of the game categories
    public abstract class LevelScheduler : GameModeComponent
    {
        protected int m_numLevels;
        protected int m_levelIndex;

        /// <summary>
        /// Both stay -1 until SetLastLevelPlayed is called.
        /// </summary>
        private int m_lastStagePlayed = -1;
        private int m_lastLevelPlayed = -1;

        private string m_currentlevelName;
        private string m_expectedLevelName;

        public Action m_loadNextLevel;

        public LevelScheduler(GameMode gameMode)
            : base(gameMode)
        {
            // The action calls the parameterless overload, which always passes
            // GameManagersSet.main.
            m_loadNextLevel = new DelegateAction(LoadNextLevel);
        }

        public int numLevels { get { return m_numLevels; } }
        public int levelIndex { get { return m_levelIndex; } }

        public int lastStagePlayed { get { return m_lastStagePlayed; } }
        public int lastLevelPlayed { get { return m_lastLevelPlayed; } }

        // For the widget
        public string currentlevelName { get { return m_currentlevelName; } }
        public string expectedLevelName { get { return m_expectedLevelName; } }

        private void LoadNextLevel()
        {
            LoadNextLevel(GameManagersSet.main);
        }

        #region ActionDelegates

        public virtual void LoadExpectedLevel(GameManagersSet gameManagerSet)
        { }

        /// <summary>
        /// Stores the index before the preload hook runs, so overrides of LoadExpectedLevel can
        /// read the level about to be played from m_levelIndex.
        /// </summary>
        public virtual void LoadLevel(int index, GameManagersSet gameManagerSet)
        {
            m_levelIndex = index;
            LoadExpectedLevel(gameManagerSet);
        }

        public virtual void LoadExpectedLevel(int index, GameManagersSet gameManagerSet)
        { }

        #endregion ActionDelegates



        // Loads a level, with all the parameters predefined and the same script allways
        protected void LoadExpectedLevel(string name, GameManagersSet gameManagersSet)
        {
            // A failed load clears the name to empty, while LevelManager still holds a Level built
            // from the default save.
            m_expectedLevelName = name;
            bool loaded = LevelManager.Get().LoadExpected(m_expectedLevelName, gameManagersSet);

            if (!loaded)
            {
                m_expectedLevelName = string.Empty;
            }
        }

        /***********************************************************************************************/
        public void LoadLevel(string name, GameManagersSet gameManagersSet)
        {
            // As with the preload, a failed load leaves the name empty even though a default level
            // became current.
            m_currentlevelName = name;
            bool loaded = LevelManager.Get().LoadLevel(m_currentlevelName, gameManagersSet);

            if (!loaded)
            {
                m_currentlevelName = string.Empty;
            }
        }

        // Load the next level, based on the scheduling
        abstract public void LoadNextLevel(GameManagersSet gameManagersSet);

        public Action LoadNextLevelAction() { return m_loadNextLevel; }

        public void SetLastLevelPlayed(int stage, int level)
        {
            m_lastStagePlayed = stage;
            m_lastLevelPlayed = level;
        }
    }

}
