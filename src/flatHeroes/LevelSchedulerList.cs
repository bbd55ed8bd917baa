/*
 * Concrete schedulers, one per way of choosing levels: a flat list in one folder; worlds of lists
 * addressed as world times 100 plus level; the same world scheme with switchable folders; a single
 * fixed level; a party rotation of game modes; and arenas sized by the scenario that mix authored
 * levels with procedural ones as a persisted stage grows. Each turns an index into a level path
 * and hands it to the base name-based LoadLevel or LoadExpectedLevel. Several read the level just
 * loaded back through LevelManager.current.
 */
using lemon;
using UnityEngine;
using System.Collections.Generic;

namespace flatHeroes
{
    /***********************************************************************************************/
    // Loads levels from a given list
    public class LevelSchedulerList : LevelScheduler
    {
        private LevelListSave m_levelList;
        private string m_folder;

        public LevelSchedulerList(GameMode gameMode, string folder)
            : base(gameMode)
        {
            m_folder = folder;
            // The level count is fixed at construction from the folder's levelList.
            m_levelList = SaveLoadLevelList.LoadLevelList(m_folder + "/levelList");
            m_numLevels = m_levelList.Count;

        }

        /***********************************************************************************************/
        public override void LoadNextLevel(GameManagersSet gameManagersSet)
        {
            // Stepping past the last entry wraps to entry 0 through GetLevelName's modulo.
            m_levelIndex++;
            LoadLevel(m_levelIndex, gameManagersSet);
        }

        #region ActionDelegates

        /// <summary>
        /// Preloads the entry after m_levelIndex. For the last entry of a five-level list this asks
        /// for index 5, which wraps to entry 0.
        /// </summary>
        public override void LoadExpectedLevel(GameManagersSet gameManagersSet)
        {
            // Preload the next one
            LoadExpectedLevel(m_folder + "/" + GetLevelName(m_levelIndex + 1), gameManagersSet);
        }

        public override void LoadLevel(int index, GameManagersSet gameManagerSet)
        {
            // Preload the next one
            base.LoadLevel(index, gameManagerSet);
            // The base call sets m_levelIndex and runs the preload, which moves m_levelIndex to
            // the next entry. This GetLevelName call then puts it back on index, so the order of
            // the two calls matters.
            LoadLevel(m_folder + "/" + GetLevelName(index), gameManagerSet);
        }

        public override void LoadExpectedLevel(int index, GameManagersSet gameManagerSet)
        {
            // Preload the given one
            LoadExpectedLevel(m_folder + "/" + GetLevelName(index), gameManagerSet);
        }

        #endregion ActionDelegates

        public string GetLevelName(int index)
        {
            // Clamps to 0..Count, then wraps with modulo, so Count maps to 0 and negatives map to
            // 0. The result is also written into m_levelIndex. An empty list makes the modulo
            // throw DivideByZeroException.
            index = Mathf.Clamp(index, 0, m_levelList.Count);
            m_levelIndex = index;

            m_levelIndex %= m_levelList.Count;

            return m_levelList[m_levelIndex];
        }
    }

    /***********************************************************************************************/
    public class LevelSchedulerListWorlds : LevelScheduler
    {
        public Action m_loadFirstLevelOfTheWorld;
        public Action m_loadFirstSpeedrunLevelOfTheWorld;
        public Action m_loadNextSpeedrunLevel;

        private List<string> m_subFolderNames;
        private List<LevelListSave> m_levelLists;
        private List<PaletteName> m_palletesList;
        /// <summary>
        /// Stays -1 until the first LoadLevel sets it from the combined index.
        /// </summary>
        private int m_worldIndex = -1;


        protected string m_folder;

        public int worldIndex
        {
            get { return m_worldIndex; }
        }

        public class LoadFirstLevelOfCurrentWorldAction : Action
        {
            public LevelSchedulerListWorlds levelScheduler;
            public GameManagersSet gameManagersSet;
            public LoadFirstLevelOfCurrentWorldAction(LevelSchedulerListWorlds levelScheduler, GameManagersSet gameManagersSet)
            {
                this.gameManagersSet = gameManagersSet;
                this.levelScheduler = levelScheduler;
            }

            protected override ActionStatus Step()
            {
                // A null set given at construction is replaced by GameManagersSet.main when the
                // action steps.
                if(gameManagersSet == null)
                {
                    gameManagersSet = GameManagersSet.main;
                }
                levelScheduler.LoadFirstLevelOfCurrentWorld(gameManagersSet);
                return ActionStatus.Stopped;
            }
        }

        public class LoadFirstSpeedrunLevelOfCurrentWorldAction : Action
        {
            public LevelSchedulerListWorlds levelScheduler;
            public GameManagersSet gameManagersSet;
            public LoadFirstSpeedrunLevelOfCurrentWorldAction(LevelSchedulerListWorlds levelScheduler, GameManagersSet gameManagersSet)
            {
                this.gameManagersSet = gameManagersSet;
                this.levelScheduler = levelScheduler;
            }

            protected override ActionStatus Step()
            {
                if (gameManagersSet == null)
                {
                    gameManagersSet = GameManagersSet.main;
                }
                levelScheduler.LoadFirstSpeedrunLevelOfCurrentWorld(gameManagersSet);
                return ActionStatus.Stopped;
            }
        }

        public LevelSchedulerListWorlds(GameMode gameMode, string folder)
            : base(gameMode)
        {
            // Only an initial capacity; worlds are added one by one.
            int startingSize = 8;

            m_folder = folder;

            m_levelLists = new List<LevelListSave>(startingSize);
            m_palletesList = new List<PaletteName>(startingSize);
            m_subFolderNames = new List<string>(startingSize);

            // Starts with no worlds. AddWorld must run before any load, since every lookup indexes
            // the world lists.
            m_numLevels = 0;

            m_loadFirstLevelOfTheWorld = new LoadFirstLevelOfCurrentWorldAction(this, GameManagersSet.main);
            m_loadFirstSpeedrunLevelOfTheWorld = new LoadFirstSpeedrunLevelOfCurrentWorldAction(this, GameManagersSet.main);
            m_loadNextSpeedrunLevel = new DelegateAction(LoadNextLevelSpeedrun);
        }

        public void AddWorld(string subFolderName, PaletteName defaultPalette)
        {
            // Worlds get indices in the order they are added. Each list is read from the folder
            // set at the time of the call.
            LevelListSave levelList = SaveLoadLevelList.LoadLevelList(m_folder + "/" + subFolderName + "/levelList");

            m_levelLists.Add(levelList);
            m_palletesList.Add(defaultPalette);
            m_subFolderNames.Add(subFolderName);
            // numLevels is the total over all worlds.
            m_numLevels += levelList.Count;
        }

        public int GetNumLevelsInWorld(int worldIndex)
        {
            return m_levelLists[worldIndex].Count;
        }

        public PaletteName GetWorldPalette(int worldIndex)
        {
            return m_palletesList[worldIndex];
        }

        public int GetNumWorlds()
        {
            return m_levelLists.Count;
        }

        /***********************************************************************************************/
        public override void LoadNextLevel(GameManagersSet gameManagersSet)
        {
            int world = m_worldIndex;
            // After LoadLevel, m_levelIndex holds only the level within the world, so the modulo
            // leaves it unchanged.
            int level = m_levelIndex % 100;

            ++level;

            // switch to next world
            if (level == GetNumLevelsInWorld(m_worldIndex))
            {
                world = (world + 1) % GetNumWorlds();
                level = 1;
            }

            level = world * 100 + level;
            LoadLevel(level, gameManagersSet);
        }

        public void LoadNextLevelSpeedrun()
        {
            LoadNextLevelSpeedrun(GameManagersSet.main);
        }

        public void LoadNextLevelSpeedrun(GameManagersSet gameManagersSet)
        {
            bool valid = false;
            // Bounds the loop by the levels left in the world. Example: 10 entries at level 3 give
            // level 4 and 6 tries, visiting 4 to 9. If none is valid, the scheduler stays on 9
            // without crossing into the next world.
            int level = m_levelIndex % 100 + 1;
            int numLevelsInWorld = GetNumLevelsInWorld(m_worldIndex) - level;

            for (int i = 0; (i < numLevelsInWorld && !valid); ++i)
            {
                // Each try loads the level fully, including its preload, before its speedrun flag
                // is read.
                LoadNextLevel(gameManagersSet);
                valid = LevelManager.current.isValidForSpeedrun;
            }
        }

        public void LoadFirstLevelOfCurrentWorld(GameManagersSet gameManagersSet)
        {
            // These paths start a world at level 1, so entry 0 of a world's list is not reached
            // through them.
            LoadWorldLevel(m_worldIndex, 1, gameManagersSet);
        }

        public void LoadFirstSpeedrunLevelOfCurrentWorld(GameManagersSet gameManagersSet)
        {
            LoadFirstSpeedrunLevelOfWorld(m_worldIndex, gameManagersSet);
        }

        public void LoadFirstSpeedrunLevelOfWorld(int worldIndex, GameManagersSet gameManagersSet)
        {
            LoadWorldLevel(worldIndex, 1, gameManagersSet);

            // If level 1 is not valid for speedruns, advances to the first valid level in the same
            // world.
            if(!LevelManager.current.isValidForSpeedrun)
                LoadNextLevelSpeedrun(gameManagersSet);
        }

        public void LoadWorldLevel(int worldIndex, int levelIndex, GameManagersSet gameManagersSet)
        {
            // Example: world 2, level 5 becomes index 205.
            LoadLevel(worldIndex * 100 + levelIndex, gameManagersSet);
        }

        #region ActionDelegates

        public override void LoadExpectedLevel(int index, GameManagersSet gameManagerSet)
        {
            // Preload the given one
            int worldIndex = index / 100;
            // The world is taken from the combined index before GetLevelName wraps the level part.
            LoadExpectedLevel(m_folder + "/" + m_subFolderNames[worldIndex] + "/" + GetLevelName(index), gameManagerSet);
        }

        // Manualy load the level
        public override void LoadLevel(int index, GameManagersSet gameManagerSet)
        {
            // Preload the next one
            base.LoadLevel(index, gameManagerSet);

            // The base call has already run the preload while m_levelIndex held the combined
            // index. From here m_worldIndex is set, and m_levelIndex is narrowed to the level
            // within the world, clamped to 0..Count; LoadNextLevel and the speedrun loop rely on
            // that narrowed value.
            m_worldIndex = index / 100;

            m_levelIndex = Mathf.Clamp(m_levelIndex % 100, 0, m_levelLists[m_worldIndex].Count);

            // GetLevelName still takes the combined index, so the list and subfolder come from
            // index, not from m_levelIndex.
            LoadLevel(m_folder + "/" + m_subFolderNames[m_worldIndex] + "/" + GetLevelName(index), gameManagerSet);
        }

        public override void LoadExpectedLevel(GameManagersSet gameManagersSet)
        {
            // Preload the next one
            int next = GetNextLevel();
            int worldIndex = next / 100;
            LoadExpectedLevel(m_folder + "/" + m_subFolderNames[worldIndex] + "/" + GetLevelName(next), gameManagersSet);
        }

        #endregion ActionDelegates

        private int GetNextLevel()
        {
            int worldIndex = m_levelIndex / 100;
            int levelIndex = m_levelIndex % 100 + 1;
            // Example: index 105 in a world of 6 entries gives 6, reaching the count. If another
            // world follows, the result is 201; in the last world it drops back to 105, so the
            // level preloads itself.
            if (levelIndex >= m_levelLists[worldIndex].Count)
            { // end of world
                if ((m_levelLists.Count - 1) > worldIndex)
                {
                    worldIndex++;
                    levelIndex = 1;
                }
                else
                {
                    levelIndex--;
                }
            }

            return worldIndex * 100 + levelIndex;
        }

        private string GetLevelName(int index)
        {
            // Example: index 308 in a world of 8 entries gives world 3 and 8, which is clamped to
            // 8 and wrapped to entry 0.
            int worldIndex = index / 100;
            index %= 100;

            // An empty world yields "-" before the modulo would divide by zero.
            if (m_levelLists[worldIndex].Count == 0)
            {
                return "-";
            }

            index = Mathf.Clamp(index, 0, m_levelLists[worldIndex].Count);

            index %= m_levelLists[worldIndex].Count;

            return m_levelLists[worldIndex][index];
        }

        public string GetLevelName(int worldIndex, int index)
        {
            // Indexes the list directly, with no clamp or wrap.
            return m_levelLists[worldIndex][index];
        }

        public Action GetLoadFirstLevelOfCurrentWorldAction()
        {
            return m_loadFirstLevelOfTheWorld;
        }

        public Action GetLoadFirstSpeedrunLevelOfCurrentWorldAction()
        {
            return m_loadFirstSpeedrunLevelOfTheWorld;
        }

        public Action LoadNextSpeedrunLevelAction()
        {
            return m_loadNextSpeedrunLevel;
        }
    }

    /***********************************************************************************************/
    public class LevelSchedulerListWorldsWithModes : LevelSchedulerListWorlds
    {
        private string[] m_folders;
        public int folderIndex { get; private set; }

        /// <summary>
        /// The base constructor receives the first folder, and SetFolder then sets the same one.
        /// </summary>
        public LevelSchedulerListWorldsWithModes(GameMode gameMode, string[] folders)
            : base(gameMode, folders[0])
        {
            folderIndex = 0;
            m_folders = folders;

            SetFolder(folderIndex);
        }

        public void SetFolder(int folderIndex)
        {
            // Changes the folder used for later level paths and for worlds added afterwards.
            // Worlds already added keep the lists read from their earlier folder.
            m_folder = m_folders[folderIndex];
        }
    }

    /***********************************************************************************************/
    public class LevelSchedulerOneLevel : LevelScheduler
    {
        private string m_oneLevelName;

        public LevelSchedulerOneLevel(GameMode gameMode, string levelName)
            : base(gameMode)
        {
            m_oneLevelName = levelName;
            m_numLevels = 1;
        }

        /***********************************************************************************************/
        public override void LoadNextLevel(GameManagersSet gameManagersSet)
        {
            // Every advance reloads the same level as current.
            LoadLevel(m_oneLevelName, gameManagersSet);
        }

        public override void LoadExpectedLevel(GameManagersSet gameManagersSet)
        {
            // The preload hook also loads the level as current, so expectedLevelName is not set by
            // it.
            LoadLevel(m_oneLevelName, gameManagersSet);
        }
    }

    /***********************************************************************************************/
    public class LevelSchedulerParty : LevelScheduler
    {
        private Game.Mode[] m_gameList;
        private string m_oneLevelName;

        private ArenaSize m_arenaSize;

        public LevelSchedulerParty(GameMode gameMode)
            : base(gameMode)
        {
            m_numLevels = 1;
        }

        /// <summary>
        /// Resets play to round 0 and rebuilds the round list.
        /// </summary>
        public void GenerateList(int numRounds, int numPlayers)
        {
            m_levelIndex = 0;
            m_numLevels = numRounds;
            List<Game.Mode> modes = new List<Game.Mode>();
            modes.Add(Game.Mode.DeathMatch);
            modes.Add(Game.Mode.Catch);
            modes.Add(Game.Mode.Zones);
            modes.Add(Game.Mode.Runner);

            m_gameList = new Game.Mode[numRounds];

            for (int i = 0; i < numRounds; i++)
            {
                // Cycles the four modes. For example, six rounds give DeathMatch, Catch, Zones,
                // Runner, DeathMatch, Catch.
                m_gameList[i] = modes[i % modes.Count];
            }

            m_arenaSize = ArenaSize.Small;
        }

        public override void LoadNextLevel(GameManagersSet gameManagersSet)
        {
            // Requires GenerateList first. Each call consumes one round, and calling more than
            // numRounds times indexes past the end of the list.
            Game.Mode mode = m_gameList[m_levelIndex++];
            // The arena size is chosen from the round's mode and the active player count before
            // the mode switch.
            Game.Get().GetScenarioArea().DetermineNextSize(MatchSetup.GetScenarioSize(m_arenaSize, mode, PlayerManager.main.numActivePlayers));
            Game.Get().SetMode(mode);
        }
    }

    /***********************************************************************************************/
    // Loads levels from a given list
    public class LevelSchedulerProgessiveArenas : LevelScheduler
    {
        /// <summary>
        /// Negated, these values are the markers in the stage arrays for procedural arenas: -1 X
        /// symmetry, -2 Y symmetry, -3 both, -4 free. Non-negative entries are authored level
        /// indices.
        /// </summary>
        private enum ArenaMode
        {
            Level = 0, SimetryX, SimetryY, SimetryXY, Free, Count
        }

        public float minPlatfomDensitity = 0.6f;
        public float maxPlatfomDensitity = 0.8f;

        private LevelListSave[] m_levelLists;
        private int[] m_lastIndex;
        private List<int>[] m_indexArray;
        private int[] m_currentStage;
        private string m_folderName;
        /// <summary>
        /// Each size's level list is split into this many stages of growth.
        /// </summary>
        private int m_stageSplit = 4;

        public LevelSchedulerProgessiveArenas(GameMode gameMode, string folderName) : base(gameMode)
        {
            m_folderName = folderName;
            string[] sizes = System.Enum.GetNames(typeof(ScenarioArea.ScenarioSize));

            // Slots 0 to 3 hold one list per scenario size, named by the first four ScenarioSize
            // names. The trailer setting adds a fifth slot.
            int numLevelLists = 4;
            if (TestSettings.Get().trailerStage)
            {
                ++numLevelLists;  // add another level list
            }

            m_levelLists = new LevelListSave[numLevelLists];
            m_lastIndex = new int[numLevelLists];
            m_currentStage = new int[numLevelLists];
            m_indexArray = new List<int>[numLevelLists];

            for (int i = 0; i < 4; ++i)
            {
                m_levelLists[i] = SaveLoadLevelList.LoadLevelList(m_folderName + "/" + sizes[i] + "/levelList");
                // Stage and read position for each size are restored from PlayerPrefs, defaulting
                // to 0. Their keys are the folder name plus the size name plus a suffix.
                m_currentStage[i] = PlayerPrefs.GetInt(folderName + (ScenarioArea.ScenarioSize)i + "Stage");
                m_indexArray[i] = GenerateStageArray(m_currentStage[i], (ScenarioArea.ScenarioSize)i);
                m_lastIndex[i] = PlayerPrefs.GetInt(folderName + (ScenarioArea.ScenarioSize)i + "LastIndex");
            }

            if (TestSettings.Get().trailerStage)
            {
                m_levelLists[numLevelLists - 1] = SaveLoadLevelList.LoadLevelList(m_folderName + "/trailer/levelList");
                //override current stage annd global shuffling
                m_currentStage[numLevelLists - 1] = 0;
                m_indexArray[numLevelLists - 1] = new List<int>();
                m_lastIndex[numLevelLists - 1] = 0;
            }
            else if(TestSettings.Get().initialState == TestSettings.InitialState.LogoStageFriends)
            {
                m_levelLists[numLevelLists - 1] = SaveLoadLevelList.LoadLevelList(m_folderName + "/logo/levelList");
                m_currentStage[numLevelLists - 1] = 0;
                m_indexArray[numLevelLists - 1] = new List<int>();
                m_lastIndex[numLevelLists - 1] = 0;
            }
        }

        public override void LoadLevel(int index, GameManagersSet gameManagerSet)
        {
            ScenarioArea arena = Game.Get().GetScenarioArea();
            int size = (int)arena.scenarioSize;
            // These test flags force the last slot, where the trailer or logo list sits.
            if (TestSettings.Get().trailerStage || TestSettings.Get().logoStageSmash || TestSettings.Get().logoStageFriends)
            {
                size = m_levelLists.Length - 1;
            }

            // A missing list makes the load do nothing.
            if (m_levelLists[size] == null)
            {
                return;
            }

            // The index is clamped to the list's valid range. For example, 12 against a 10-entry
            // list loads entry 9.
            index = Mathf.Clamp(index, 0, m_levelLists[size].Count - 1);
            m_levelIndex = index;

            string levelName = m_levelLists[size][m_levelIndex];

            m_levelIndex %= m_levelLists[size].Count;
            // The size name in the path matches the subfolder the constructor read the list from.
            string folder = m_folderName + "/" + (ScenarioArea.ScenarioSize)size + "/" + levelName;
            if (TestSettings.Get().trailerStage)
            {
                folder = m_folderName + "/trailer/" + levelName;
            }

            if (TestSettings.Get().logoStage)
            {
                folder = m_folderName + "/logo/" + levelName;
            }

            LoadLevel(folder, gameManagerSet);
        }

        /***********************************************************************************************/
        public override void LoadNextLevel(GameManagersSet gameManagersSet)
        {
            ScenarioArea arena = Game.Get().GetScenarioArea();
            ScenarioArea.ScenarioSize size = arena.scenarioSize;

            int s = (int)size;

            // Cleared first so an authored level does not keep the symmetry of a previous
            // procedural arena.
            arena.c_scenarioPlatforms.symmetricalOnX = false;
            arena.c_scenarioPlatforms.symmetricalOnY = false;

            int index;
            // Each size keeps a shuffled stage array and a read position, both persisted so a
            // later session resumes where it stopped.
            if (m_indexArray[s] != null)
            {
                // Once every entry has been read, the stage advances, is saved, and a new, larger
                // array replaces the old one.
                if (m_lastIndex[s] == m_indexArray[s].Count)
                {
                    m_currentStage[s] += 1;
                    PlayerPrefs.SetInt(m_folderName + size + "Stage", m_currentStage[s]);
                    m_lastIndex[s] = 0;
                    m_indexArray[s] = GenerateStageArray(m_currentStage[s], size);
                }
                // Reads the next entry and saves the advanced position right away.
                index = m_indexArray[s][m_lastIndex[s]++];

                PlayerPrefs.SetInt(m_folderName + (ScenarioArea.ScenarioSize)s + "LastIndex", m_lastIndex[s]);
            }
            else
            {
                // With no array for this size, a random value from the range between the negated
                // SimetryX and Free codes picks a procedural arena.
                index = UnityEngine.Random.Range((int)ArenaMode.SimetryX * -1, (int)ArenaMode.Free * -1);
            }

            switch (index)
            {
                case -1: // X simetry
                    SetupProcedurallArena(true, false);
                    break;

                case -2: // Y simetry
                    SetupProcedurallArena(false, true);
                    break;

                case -3: // XY simetry
                    SetupProcedurallArena(true, true);
                    break;

                case -4: // Free
                    SetupProcedurallArena(false, false);
                    break;

                default:
                    // Non-negative entries load the authored level at that index in the current
                    // size's list.
                    LoadLevel(index, gameManagersSet);
                    break;
            }
        }

        /// <summary>
        /// Builds one stage's play order from authored indices and procedural markers, shuffled
        /// together by random insertion. Example with 20 levels, which gives 5 per stage: stage 0
        /// yields entries 1 to 5 in order and nothing else. Stage 1 yields 6 to 10, five values
        /// from the OrderedIndexArray, and 2 markers from the numXSymmetry loop, since (5+5)*0.1+1
        /// is 2.
        /// </summary>
        private List<int> GenerateStageArray(int stage, ScenarioArea.ScenarioSize size)
        {
            int s = (int)size;

            // Returns null for a missing list, which makes LoadNextLevel fall back to random
            // procedural arenas.
            if (m_levelLists[s] == null) return null;

            int numLevels = m_levelLists[s].Count;
            int numLevelsPerStage = numLevels / m_stageSplit;

            int numLevelsThisStage = stage * numLevelsPerStage;

            // start at 1 extra level each stage, increasing 10% of the numLevelsThisStage
            int numXSymmetry = 0;
            if (stage >= 1)
            {
                numXSymmetry = (int)((numLevelsThisStage + numLevelsPerStage) * 0.10f) + 1;
            }
            int numYSymmetry = 0;
            if (stage >= 2)
            {
                numYSymmetry = (int)((numLevelsThisStage + numLevelsPerStage) * 0.10f) + 1;
            }
            int numFree = 0;
            if (stage >= 3)
            {
                numFree = (int)((numLevelsThisStage + numLevelsPerStage) * 0.10f) + 1;
            }

            // From stage 4 the per-stage block is dropped, and all levels come from the
            // OrderedIndexArray. With 20 levels each marker count is then (20+5)*0.1+1, which is
            // 3.
            if (stage >= m_stageSplit)
            {
                numLevelsPerStage = 0;
                numLevelsThisStage = m_levelLists[s].Count;
            }

            // The capacity equals the total number of entries added below.
            int totalArraySize = numLevelsPerStage + numLevelsThisStage + numXSymmetry + numYSymmetry + numFree;

            List<int> indexArray = new List<int>(totalArraySize);

            for (int i = 0; i < numLevelsPerStage; ++i)
            {
                // Appended in order; the later random insertions scatter other entries among them.
                indexArray.Add(stage * numLevelsPerStage + i + 1);
            }

            OrderedIndexArray newLevels = new OrderedIndexArray(numLevelsThisStage, 1, numLevelsThisStage + 1);

            for (int i = 0; i < numLevelsThisStage; ++i)
            {
                // Each value goes in at a random position before the current end.
                indexArray.Insert(UnityEngine.Random.Range(0, indexArray.Count), newLevels.GetNext());
            }

            for (int i = 0; i < numYSymmetry; ++i)
            {
                // The loop counted by numYSymmetry inserts -1 or -2, as the int Range excludes its
                // upper bound. The next loop inserts -3 and the last one inserts -4.
                indexArray.Insert(UnityEngine.Random.Range(0, indexArray.Count), UnityEngine.Random.Range((int)ArenaMode.SimetryX * -1, (int)ArenaMode.SimetryXY * -1));
            }

            for (int i = 0; i < numXSymmetry; ++i)
            {
                indexArray.Insert(UnityEngine.Random.Range(0, indexArray.Count), (int)ArenaMode.SimetryXY * -1);
            }

            for (int i = 0; i < numFree; ++i)
            {
                indexArray.Insert(UnityEngine.Random.Range(0, indexArray.Count), (int)ArenaMode.Free * -1);
            }

            return indexArray;
        }

        public void SetupProcedurallArena(bool simetryX, bool simetryY)
        {
            ScenarioArea arena = Game.Get().GetScenarioArea();
            ScenarioArea.ScenarioSize size = arena.scenarioSize;
            
            // Unloading applies the empty default save, which also resizes the arena. That is why
            // the current size is read beforehand and set again afterwards.
            LevelManager.Get().UnloadLevel(GameManagersSet.main);
            arena.DetermineNextSize(size);
            // Density is a random float between the two public bounds, both included.
            arena.c_scenarioPlatforms.density = UnityEngine.Random.Range(minPlatfomDensitity, maxPlatfomDensitity);
            arena.c_scenarioPlatforms.symmetricalOnX = simetryX;
            arena.c_scenarioPlatforms.symmetricalOnY = simetryY;
        }
    }
}
