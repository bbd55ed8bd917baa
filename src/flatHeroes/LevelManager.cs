/*
 * Owns the level being played and an optional preloaded level, as a scene singleton reached
 * through Get. Loading reads a LevelSave by name, applies its enemy stage, size, platforms and
 * spawn points to the game managers and scenario area, and wraps it in a Level. A failed read
 * falls back to an empty default save. Init must run after Awake has registered the instance;
 * under test settings it switches game mode and starts a level through that mode's scheduler.
 */
using lemon;
using UnityEngine;
using System.Collections.Generic;

namespace flatHeroes
{
    public class LevelManager : MonoBehaviour
    {
        private Level m_current;
        private Level m_expected;

        /// <summary>
        /// Set only by the first Awake and null until then, so Get and the static current and
        /// expected properties fail before any LevelManager has woken.
        /// </summary>
        private static LevelManager ms_instance = null;

        /// <summary>
        /// When stepped, runs a single load of levelName and reports itself stopped at once.
        /// </summary>
        public class LoadLevelAction : Action
        {
            public string levelName;

            GameManagersSet m_gameManagersSet;

            private LoadLevelAction(string levelName, GameManagersSet gameManagersSet)
            {
                this.levelName = levelName;
                m_gameManagersSet = gameManagersSet;
            }

            protected override ActionStatus Step()
            {
                LevelManager.Get().LoadLevel(levelName, m_gameManagersSet);
                return ActionStatus.Stopped;
            }
        }

        private LevelSave m_defaultLevel;

        public static Level current
        {
            get { return Get().m_current; }
            set { Get().m_current = value; }
        }

        public static Level expected
        {
            get { return Get().m_expected; }
            set { Get().m_expected = value; }
        }

        public static LevelManager Get()
        {
            return ms_instance;
        }

        /// <summary>
        /// A later instance leaves the existing one registered.
        /// </summary>
        void Awake()
        {
            if (ms_instance == null)
            {
                ms_instance = this;
            }
        }

        public void Init()
        {
            ScenarioArea arena = Game.Get().GetScenarioArea();

            // The default save has no waves and no spawn points. It is used whenever a named level
            // fails to load, and it is what UnloadLevel applies.
            m_defaultLevel = new LevelSave();
            m_defaultLevel.enemyStage.waves = new EnemyStage.EnemyWave[0];
            m_defaultLevel.playerSpawnPositions = new List<Vector3>();

            // The first current level is built directly here, so the arena's platform and spawn
            // settings are not applied, unlike with LoadLevel.
            m_current = new Level(m_defaultLevel, GameManagersSet.main);

            // A levelIndex of -1 means no test level. Otherwise the initial state picks a mode,
            // and that mode's scheduler loads the level.
            if (TestSettings.Get() != null && TestSettings.Get().levelIndex != -1)
            {
                if (TestSettings.Get().initialState == TestSettings.InitialState.GameTrials)
                {
                    Game.Get().SetMode(Game.Mode.TrialsSingle);
                    GameMode.current.levelScheduler.LoadLevel(TestSettings.Get().levelIndex, GameManagersSet.main);
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.GameSurvival)
                {
                    Game.Get().SetMode(Game.Mode.Challenges);
                    GameMode.current.levelScheduler.LoadLevel(TestSettings.Get().levelIndex, GameManagersSet.main);
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.GameWaves)
                {
                    Game.Get().SetMode(Game.Mode.Coop);
                    // Waves mode addresses levels by world, so its scheduler is cast to the
                    // world-based type; the cast yields null if the mode uses another scheduler.
                    LevelSchedulerListWorlds levelScheduler = GameMode.current.levelScheduler as LevelSchedulerListWorlds;
                    levelScheduler.LoadWorldLevel(TestSettings.Get().worldIndex, TestSettings.Get().levelIndex, GameManagersSet.main);
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.GameCatch)
                {
                    Game.Get().SetMode(Game.Mode.Catch);
                    // These modes set the arena size from the test settings before the scheduler
                    // loads.
                    arena.DetermineNextSize(TestSettings.Get().defaultScenarioSize);
                    GameMode.current.levelScheduler.LoadLevel(TestSettings.Get().levelIndex, GameManagersSet.main);
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.GameZones)
                {
                    Game.Get().SetMode(Game.Mode.Zones);
                    arena.DetermineNextSize(TestSettings.Get().defaultScenarioSize);
                    GameMode.current.levelScheduler.LoadLevel(TestSettings.Get().levelIndex, GameManagersSet.main);
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.GameRunner)
                {
                    Game.Get().SetMode(Game.Mode.Runner);
                    arena.DetermineNextSize(TestSettings.Get().defaultScenarioSize);
                    GameMode.current.levelScheduler.LoadLevel(TestSettings.Get().levelIndex, GameManagersSet.main);
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.GameBattle)
                {
                    Game.Get().SetMode(Game.Mode.DeathMatch);
                    arena.DetermineNextSize(TestSettings.Get().defaultScenarioSize);
                    GameMode.current.levelScheduler.LoadLevel(TestSettings.Get().levelIndex, GameManagersSet.main);
                }
            }
        }

        /// <summary>
        /// Returns false when no save exists under that name. The default save is then applied and
        /// becomes current anyway, so current is never left on the old level.
        /// </summary>
        public bool LoadLevel(string levelName, GameManagersSet gameManagersSet)
        {
            LevelSave levelSave = SaveLoadLevel.LoadLevel(levelName);
            bool loaded = true;
            if (levelSave == null)
            {
                levelSave = m_defaultLevel;
                loaded = false;
            }

            m_current = LoadLevel(levelSave, gameManagersSet);

            return loaded;
        }

        /// <summary>
        /// Applies the save to the enemy manager and the arena, then builds the Level. The Level
        /// constructor sets the enemy stage and arena size a second time with the same values.
        /// </summary>
        private Level LoadLevel(LevelSave levelSave, GameManagersSet gameManagersSet)
        {
            gameManagersSet.enemyManager.enemyStage = levelSave.enemyStage;
            gameManagersSet.enemyManager.debugName = levelSave.name;

            ScenarioArea arena = Game.Get().GetScenarioArea();

            arena.DetermineNextSize(levelSave.squareSize);
            arena.c_scenarioPlatforms.density = levelSave.platformDensity;
            arena.c_scenarioPlatforms.SetPlatformList(levelSave.platformList);
            arena.c_scenarioPlatforms.SetPlayersSpawnPositions(levelSave.playerSpawnPositions.ToArray());

            return new Level(levelSave, gameManagersSet);
        }


        /// <summary>
        /// Builds the preloaded level without touching platforms or spawn points. The Level
        /// constructor still replaces the enemy manager's stage and resizes the arena.
        /// </summary>
        public bool LoadExpected(string levelName, GameManagersSet gameManagersSet)
        {
            LevelSave levelSave = SaveLoadLevel.LoadLevel(levelName);
            bool loaded = true;
            if (levelSave == null)
            {
                levelSave = m_defaultLevel;
                loaded = false;
            }
            m_expected = new Level(levelSave, gameManagersSet);

            return loaded;
        }

        public void ClearExpectedLevel()
        {
            m_expected = null;
        }

        /// <summary>
        /// Applies the default save to the arena and enemy manager. The Level built from it is
        /// discarded, so current keeps pointing at the previous level.
        /// </summary>
        public void UnloadLevel(GameManagersSet gameManagersSet)
        {
            LoadLevel(m_defaultLevel, gameManagersSet);
        }

        /// <summary>
        /// Deletes every PlayerPrefs key, not only level progress, including the stage and position
        /// keys the progressive arena scheduler stores.
        /// </summary>
        public void ClearLevelProgressData()
        {
            PlayerPrefs.DeleteAll();
        }
    }

}
