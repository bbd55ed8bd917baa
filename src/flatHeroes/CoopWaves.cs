/*
 * Runs the cooperative waves mode: it builds the list of worlds for the current content edition,
 * tracks which worlds and levels the player has opened in the normal and dark universes, and
 * drives each level's start, timing, win, fail and end. The constructor rebuilds the cached
 * progress from the save data. Completing a level writes the save, fires onLevelComplete, then
 * widens the current world's playable range, recomputes that world's state and may open the next
 * world. Each world's state depends on the previous world's, so the cached state arrays must be
 * filled and updated in world order. Speed-run timing runs through OnStart, Step and the fail
 * check.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
    public class CoopWaves : GameMode
	{
		/// <summary>
		/// The numeric value of each mode is passed to SetFolder as an index into the two-entry
		/// folder array built in the constructor, so Normal selects "waves" and Dark selects
		/// "wavesDark"; keep the order of members and of that array in step.
		/// </summary>
		public enum Mode
		{
			Normal,
			Dark
		}
		
		public Mode mode { get; private set; }

		public LevelSchedulerListWorldsWithModes levelSchedulerListWorlds { get; private set; }
		/// <summary>
		/// Fired by SetLevelComplete after the save is written; its data is always the single
		/// m_eventLevelData instance.
		/// </summary>
		public lemon.Event onLevelComplete = new lemon.Event();
		public class LevelData : EventData
		{
			public int worldIndex;
			public int levelIndex;
			public bool darkWorld;
		}
		/// <summary>
		/// One instance reused for every dispatch, so its fields are overwritten on each completion
		/// and listeners must copy any values they keep.
		/// </summary>
		LevelData m_eventLevelData = new LevelData();

		/// <summary>
		/// Reads through the global Game.coopWaves instance rather than this object, so it reflects
		/// whichever scheduler that instance holds.
		/// </summary>
		public static int numLevels {
			get
			{
				return Game.coopWaves.levelScheduler.numLevels;
			}
		}

		// ****************************************************************
		// Imports
		// ****************************************************************

		EnemyManager.StartSpawn m_startSpawn;
		EnemyManager.StopSpawn m_stopSpawn;
		public TextObject m_modeIcon;
		public bool speedRunMode;
		public bool speedRunModeCheater;
		float speedRunStartTime;
		float m_speedRunTime;
		float m_speedRunTimeWhenLevelStarted;
		AddOnIconLevel m_levelIcon;
		AddonIconBoss m_bossIcon;
		MenuStoreLock m_worldLock;
		/// <summary>
		/// Per world, how many levels are playable counting from index 0: a value of 3 opens levels
		/// 0, 1 and 2. The two Dark arrays below mirror these fields for the dark universe.
		/// </summary>
		int[] m_unlockedLevelsPerWorld;
		WorldState[] m_worldsState;
		/// <summary>
		/// Despite the name this holds a world index, the highest one whose state isn't Locked, not
		/// a count.
		/// </summary>
		int m_numWorldsUnlocked;
		int[] m_unlockedLevelsPerWorldDark;
		WorldState[] m_worldsStateDark;
		int m_numWorldsUnlockedDark;

        // ****************************************************************
        // Public Methods and Functions
        // ****************************************************************
        string modeSubFolder = "waves";
        string modeDarkSubFolder = "wavesDark";
		public CoopWaves() : base()
		{
			automaticRespawn = false;
			allowsCharge = false;
			allowsGhosts = false;
			isCompetitive = false;
			lateMoveInPlayers = true;
			playersKillPlayers = false;
			hasLevels = true;
			randomScenario = false;
			numRankLevels = 3;
			needsEnemyManager = true;
			awesomeTimeMode = RangeAttack.TimeMode.Infinite;
			allowsTeams = false;
			allowsAI = false;
            // The order of these folders must match the numeric values of Mode.
            string[] modes = new string[2] { modeSubFolder, modeDarkSubFolder };
            levelSchedulerListWorlds = new LevelSchedulerListWorldsWithModes(this, modes);
            levelSchedulerListWorlds.AddWorld("world1", PaletteName.Minimal);
            levelSchedulerListWorlds.AddWorld("world2", PaletteName.FastFlow);

            // Demo keeps only the two worlds added above, while the other editions add eight more
            // worlds, each with its own palette list.
            switch (Publishing.Get().content)
			{
			case Publishing.Content.Demo:
				break;
			case Publishing.Content.TestEvent:
                    levelSchedulerListWorlds.AddWorld("world3", PaletteName.Yumi);
                    levelSchedulerListWorlds.AddWorld("world4", PaletteName.Tropical);
                    levelSchedulerListWorlds.AddWorld("world5", PaletteName.Neat);
                    levelSchedulerListWorlds.AddWorld("world6", PaletteName.The90s);
                    levelSchedulerListWorlds.AddWorld("world7", PaletteName.Vintage);
                    levelSchedulerListWorlds.AddWorld("world8", PaletteName.The80s);
                    levelSchedulerListWorlds.AddWorld("world9", PaletteName.NeonPunk);
                    levelSchedulerListWorlds.AddWorld("world10", PaletteName.NeonPunk);
				break;
			case Publishing.Content.Complete:
                    levelSchedulerListWorlds.AddWorld("world3", PaletteName.PlayTime);
                    levelSchedulerListWorlds.AddWorld("world4", PaletteName.Tropical);
                    levelSchedulerListWorlds.AddWorld("world5", PaletteName.Yumi);
                    levelSchedulerListWorlds.AddWorld("world6", PaletteName.Vintage);
                    levelSchedulerListWorlds.AddWorld("world7", PaletteName.Neat);
                    levelSchedulerListWorlds.AddWorld("world8", PaletteName.The80s);
                    levelSchedulerListWorlds.AddWorld("world9", PaletteName.Chik);
                    levelSchedulerListWorlds.AddWorld("world10", PaletteName.NeonPunk);
				break;

			case Publishing.Content.DaDemo:
					levelSchedulerListWorlds.AddWorld("world3", PaletteName.PlayTime);
                    levelSchedulerListWorlds.AddWorld("world4", PaletteName.Tropical);
                    levelSchedulerListWorlds.AddWorld("world5", PaletteName.Yumi);
                    levelSchedulerListWorlds.AddWorld("world6", PaletteName.Vintage);
                    levelSchedulerListWorlds.AddWorld("world7", PaletteName.Neat);
                    levelSchedulerListWorlds.AddWorld("world8", PaletteName.The80s);
                    levelSchedulerListWorlds.AddWorld("world9", PaletteName.Chik);
                    levelSchedulerListWorlds.AddWorld("world10", PaletteName.NeonPunk);
				break; 
			}

			// The extra trailer world is appended last, so when present it has the highest world
			// index.
			if(Publishing.Get().content != Publishing.Content.DaDemo)
			{
				if(TestSettings.Get().trailerStage || TestSettings.Get().initialState == TestSettings.InitialState.None || EditorInfo.editorMode)
				{
                    levelSchedulerListWorlds.AddWorld("trailer", PaletteName.The80s);
				}
			}

			levelScheduler = levelSchedulerListWorlds;

			// Starts in the normal universe, folder index 0.
			SetUniverse(Mode.Normal);
			
			HUDMode = GameHUD.Mode.NoScore;
			quickRestart = true;

			m_startSpawn = new EnemyManager.StartSpawn(EnemyManager.main);
			m_stopSpawn = new EnemyManager.StopSpawn(EnemyManager.main);

			m_modeIcon = TextObject.GenerateObject(FontType.CorbertRegular);
			m_modeIcon.name = "waves icon";
			m_modeIcon.SetOpaqueColor(StyleManager.currentPalette.special);
			m_modeIcon.textMesh.text = string.Empty;
			m_icon = m_modeIcon;
			m_icon.gameObject.SetActive(false);
			m_iconOffset = new Vector3(0.125f, 0.283f, 0f);

			// Load unlocked worlds
			int numWorlds = levelSchedulerListWorlds.GetNumWorlds();
			m_unlockedLevelsPerWorld = new int[numWorlds];
			m_worldsState = new WorldState[numWorlds];
			for (int i = 0; i < numWorlds; i++)
			{
				int numLevelsInWorld = levelSchedulerListWorlds.GetNumLevelsInWorld(i);
				if(i == 0)
				{
					// Always have the first level of the first world available to player	
					m_unlockedLevelsPerWorld[i] = Mathf.Min(1, numLevelsInWorld);
				}
				else
				{
					// Always unblock the first two levels of all the worlds
					m_unlockedLevelsPerWorld[i] = Mathf.Min(2, numLevelsInWorld);
				}

				// Level 0 is never checked, so only levels 1 to n-1 decide completion; a world
				// with one level counts as Completed.
				bool allLevelsCompleted = true;
				for(int levelIndex = 1; levelIndex < numLevelsInWorld; levelIndex++)
				{
					string levelName = levelSchedulerListWorlds.GetLevelName(i, levelIndex);
					SaveGameManager.WavesLevelsState wavesLevelState = SaveGameManager.Get().GetWavesLevelState(levelName, false);
					if(wavesLevelState == SaveGameManager.WavesLevelsState.CompletedSquare)
					{
						// The levels are visited in rising order, so the last completed one wins:
						// with 5 levels and levels 1 and 3 completed, the count goes 3 then min(5,
						// 5) = 5.
						m_unlockedLevelsPerWorld[i] = Mathf.Min(levelIndex + 2, numLevelsInWorld);
					}
					else
					{
						allLevelsCompleted = false;
					}
				}

				// Check to see if the last one is completed (to set the next world as unlocked)
				string lastLevelNameOfWorld = levelSchedulerListWorlds.GetLevelName(i, numLevelsInWorld - 1);
				SaveGameManager.WavesLevelsState lastLevelState = SaveGameManager.Get().GetWavesLevelState(lastLevelNameOfWorld, false);
				// Any saved state other than NotCompleted on the last level is enough.
				bool almostCompleted = lastLevelState != SaveGameManager.WavesLevelsState.NotCompleted;

				// Set the current flag state
				WorldState worldState = WorldState.Locked;
				if (allLevelsCompleted)
				{
					worldState = WorldState.Completed;
				}
				else if (almostCompleted)
				{
					worldState = WorldState.AlmostCompleted;
				}
				else if(CanUnlockWorld(i, false))
				{
					worldState = WorldState.Unlocked;
				}
				if(worldState != WorldState.Locked)
				{
					// Plain assignment in rising order, so the field ends at the highest
					// non-locked index; world 0 is never Locked because CanUnlockWorld returns
					// true for it.
					m_numWorldsUnlocked = i;
				}
				m_worldsState[i] = worldState;
			}

			// Load unlocked worlds dark
			int numWorldsDark = levelSchedulerListWorlds.GetNumWorlds();
			m_unlockedLevelsPerWorldDark = new int[numWorlds];
			m_worldsStateDark = new WorldState[numWorlds];
			for (int i = 0; i < numWorldsDark; i++)
			{
				int numLevelsInWorld = levelSchedulerListWorlds.GetNumLevelsInWorld(i);
				// Always unblock the first two levels of all the worlds
				m_unlockedLevelsPerWorldDark[i] = Mathf.Min(2, numLevelsInWorld);
				
				bool allLevelsCompleted = true;
				for(int levelIndex = 1; levelIndex < numLevelsInWorld; levelIndex++)
				{
					string levelName = levelSchedulerListWorlds.GetLevelName(i, levelIndex);
					SaveGameManager.WavesLevelsState wavesLevelState = SaveGameManager.Get().GetWavesLevelState(levelName, true);
					if(wavesLevelState == SaveGameManager.WavesLevelsState.CompletedSquare)
					{
						m_unlockedLevelsPerWorldDark[i] = Mathf.Min(levelIndex + 2, numLevelsInWorld);
					}
					else
					{
						allLevelsCompleted = false;
					}
				}

				// Check to see if the last one is completed (to set the next world as unlocked)
				string lastLevelNameOfWorld = levelSchedulerListWorlds.GetLevelName(i, numLevelsInWorld - 1);
				SaveGameManager.WavesLevelsState lastLevelState = SaveGameManager.Get().GetWavesLevelState(lastLevelNameOfWorld, true);
				bool almostCompleted = lastLevelState != SaveGameManager.WavesLevelsState.NotCompleted;

				// Set the current flag state
				WorldState worldState = WorldState.Locked;
				if (allLevelsCompleted)
				{
					worldState = WorldState.Completed;
				}
				else if (almostCompleted)
				{
					worldState = WorldState.AlmostCompleted;
				}
				else if(CanUnlockWorld(i, true))
				{
					worldState = WorldState.Unlocked;
				}
				if(worldState != WorldState.Locked)
				{
					m_numWorldsUnlockedDark = i;
				}
				m_worldsStateDark[i] = worldState;
			}

			m_levelIcon = AddOnIconLevel.GenerateObject("0");
			m_bossIcon = AddonIconBoss.GenerateObject();

			// Every enemy death or damage triggers a recomputation of the match percentage.
			Enemy.onEnemyDie.Subscribe(OnRecalculateMatchPercentage);
			Enemy.onEnemyDamaged.Subscribe(OnRecalculateMatchPercentage);

			m_worldLock = (new GameObject("worldLock")).AddComponent<MenuStoreLock>();
			m_worldLock.Init(false);
			// These values are set before a parent exists and Transform.parent keeps the current
			// world placement, so they take effect as world-space values at this moment, not as
			// offsets from the camera.
			m_worldLock.transform.localPosition = new Vector3(0, 0.053f, -14.117f);
			m_worldLock.transform.localScale = Vector3.one * 0.0313f;
			m_worldLock.transform.parent = CameraUtils.main.transform;

			// Take account of the number of times the player has started the game
			string sessionKey = "num sessions";
			// Each construction of this mode counts as one session and is written back right away;
			// the first run stores 1.
			numSessions = PlayerPrefs.GetInt(sessionKey, 0) + 1;
			PlayerPrefs.SetInt(sessionKey, numSessions);
		}

		public int numSessions { get; private set; }

		public float currentLevelTime { get; private set; }

		/// <summary>
		/// Changes which folder the scheduler loads levels from; it doesn't reload the current
		/// level.
		/// </summary>
		public void SetUniverse(Mode mode)
		{
			this.mode = mode;
            levelSchedulerListWorlds.SetFolder((int) mode);
		}

		public Mode GetUniverse()
		{
			return mode;
		}

		/// <summary>
		/// The TestEvent edition always reports the dark worlds as locked, whatever the unlock data
		/// says.
		/// </summary>
		public bool IsDarkWorldUnlocked()
		{
			if(Publishing.Get().content == Publishing.Content.TestEvent)
			{
				return false;
			}
			return UnlockableManager.Get().IsAnyDarkWorldUnlocked();
		}

		/// <summary>
		/// The returned value is a count of open levels from index 0 and indexes the cached array
		/// without a range check.
		/// </summary>
		public int GetUnlockedLevelsInWorld(int i, bool darkWorld)
		{
			if(darkWorld)
			{
				return m_unlockedLevelsPerWorldDark[i];
			}
			else
			{
				return m_unlockedLevelsPerWorld[i];
			}
		}

		public WorldState GetWorldState(int worldIndex, bool darkWorld)
		{
			if(darkWorld)
			{
				return m_worldsStateDark[worldIndex];
			}
			return m_worldsState[worldIndex];
		}

		public int GetNumWorldsUnlocked(bool darkWorld)
		{
			if(darkWorld)
			{
				return m_numWorldsUnlockedDark;
			}
			
			return m_numWorldsUnlocked;
		}

		/// <summary>
		/// The darkWorld flag is ignored here and in the next two methods because both universes
		/// use the same world list.
		/// </summary>
		public int GetNumWorlds(bool darkWorld)
		{
			LevelSchedulerListWorlds scheduler = levelScheduler as LevelSchedulerListWorlds;
			return scheduler.GetNumWorlds ();
		}

		public PaletteName GetWorldPalette(int worldIndex, bool darkWorld)
		{
			LevelSchedulerListWorlds scheduler = levelScheduler as LevelSchedulerListWorlds;
			return scheduler.GetWorldPalette(worldIndex);
		}

		public int GetNumLevelsInWorld(int worldIndex, bool darkWorld)
		{
			LevelSchedulerListWorlds scheduler = levelScheduler as LevelSchedulerListWorlds;
			return scheduler.GetNumLevelsInWorld(worldIndex);
		}
		
		/// <summary>
		/// Marks the current level as skipped before loading the next one, so finishing logic
		/// doesn't treat it as won or failed.
		/// </summary>
		public void SkipLevel()
		{
			SetFinishMode(FinishMode.Skiped);
			levelScheduler.LoadNextLevel(GameManagersSet.main);
		}

		public void RestartWorld()
		{
			SetFinishMode(FinishMode.Skiped);
			levelSchedulerListWorlds.LoadFirstLevelOfCurrentWorld(GameManagersSet.main);
		}

		public void RestartSpeedrunWorld()
		{
			SetFinishMode(FinishMode.Skiped);
			levelSchedulerListWorlds.LoadFirstSpeedrunLevelOfCurrentWorld(GameManagersSet.main);
		}
		
		/// <summary>
		/// Writes CompletedSquare and saves at once, then dispatches the event, then unlocks.
		/// UnlockNext uses the scheduler's current world and level, not the worldIndex and index
		/// passed in, so calling this for a level other than the one being played opens levels
		/// relative to the current one.
		/// </summary>
		public void SetLevelComplete(int worldIndex, int index, bool darkWorld)
		{	
			LevelSchedulerListWorlds scheduler = levelScheduler as LevelSchedulerListWorlds;
			string levelName = scheduler.GetLevelName(worldIndex,index);
			SaveGameManager.Get().SetWavesLevelState(levelName, darkWorld, SaveGameManager.WavesLevelsState.CompletedSquare);
			SaveGameManager.Get().SaveData();

			// The data reference is set before the fields, which works only because it is the same
			// object that is filled next.
			onLevelComplete.data = m_eventLevelData;
			m_eventLevelData.worldIndex = worldIndex;
			m_eventLevelData.levelIndex = index;
			m_eventLevelData.darkWorld = darkWorld;
			onLevelComplete.Dispatch();
		
			UnlockNext(darkWorld);
		}

		/// <summary>
		/// False whenever no level is loaded; otherwise compares the current level index with the
		/// open count of the current world in the active universe.
		/// </summary>
		public bool IsNextLevelUnlocked()
		{
			int worldIndex = levelSchedulerListWorlds.worldIndex;
			if(mode == Mode.Dark)
			{
				return (LevelManager.current != null) && levelScheduler.levelIndex < m_unlockedLevelsPerWorldDark[worldIndex];
			}
			return (LevelManager.current != null) && levelScheduler.levelIndex < m_unlockedLevelsPerWorld[worldIndex];
		}

		public bool IsLevelCompleted(int worldIndex, int index, bool darkWorld = false)
		{
			string levelName = levelSchedulerListWorlds.GetLevelName(worldIndex,index);
			SaveGameManager.WavesLevelsState state = SaveGameManager.Get().GetWavesLevelState(levelName, darkWorld);
			return state == SaveGameManager.WavesLevelsState.CompletedSquare;
		}

		/// <summary>
		/// Changes only the saved state: it neither calls SaveData nor touches the cached unlock
		/// counts or world states.
		/// </summary>
		public void SetLevelNotCompleted(int worldIndex, int index, bool darkWorld)
		{
			string levelName = levelSchedulerListWorlds.GetLevelName(worldIndex,index);
			SaveGameManager.Get().SetWavesLevelState(levelName, darkWorld, SaveGameManager.WavesLevelsState.NotCompleted);
		}
		
		public void SetWorldNotCompleted(int worldIndex, bool darkWorld)
		{
			// Only the upper bound is checked; a negative index isn't caught here.
			if(levelSchedulerListWorlds.GetNumWorlds() <= worldIndex)
			{
				Debug.LogError("Trying to set lock on a world out of index");
				return;
			}
			
			int numLevelsInWorld = levelSchedulerListWorlds.GetNumLevelsInWorld(worldIndex);
			// Clears every level including level 0.
			for(int i = 0; i < numLevelsInWorld; ++i)
			{
				SetLevelNotCompleted(worldIndex, i, darkWorld);
			}
		}
		

		public bool IsWorldCompleted(int worldIndex, bool darkWorld)
		{
			bool completed = true;

			int numLevelsInWorld = levelSchedulerListWorlds.GetNumLevelsInWorld(worldIndex);
			// Walks from the last level down to level 1 and stops at the first one not completed;
			// level 0 is skipped, so a one-level world always reports true.
			for(int i = numLevelsInWorld - 1; i > 0 && completed; --i)
			{
				completed &= IsLevelCompleted(worldIndex, i, darkWorld);
			}

			return completed;
		}

		/// <summary>
		/// Raises the open count to at least index and caps it at the world's level count: a count
		/// of 2 with index 4 in a 5-level world becomes 4, opening levels 0 to 3. It never lowers
		/// the count.
		/// </summary>
		public void UnlockLevel(int worldIndex, int index, bool darkWorld)
		{
			LevelSchedulerListWorlds scheduler = levelScheduler as LevelSchedulerListWorlds;
			if(darkWorld)
			{
				m_unlockedLevelsPerWorldDark[worldIndex] = Mathf.Max(m_unlockedLevelsPerWorldDark[worldIndex], index);
				m_unlockedLevelsPerWorldDark[worldIndex] = Mathf.Min(m_unlockedLevelsPerWorldDark[worldIndex], scheduler.GetNumLevelsInWorld(worldIndex));
			}
			else
			{
				m_unlockedLevelsPerWorld[worldIndex] = Mathf.Max(m_unlockedLevelsPerWorld[worldIndex], index);
				m_unlockedLevelsPerWorld[worldIndex] = Mathf.Min(m_unlockedLevelsPerWorld[worldIndex], scheduler.GetNumLevelsInWorld(worldIndex));
			}
		}

		/// <summary>
		/// Lowers the open count to at most index - 1: a count of 5 with index 3 becomes 2. It
		/// never raises it, and no floor is applied, so index 0 gives -1.
		/// </summary>
		public void LockLevel(int worldIndex, int index, bool darkWorld)
		{
			LevelSchedulerListWorlds scheduler = levelScheduler as LevelSchedulerListWorlds;
			if(darkWorld)
			{
				m_unlockedLevelsPerWorldDark[worldIndex] = Mathf.Min(m_unlockedLevelsPerWorldDark[worldIndex], index - 1);

			}
			else
			{
				m_unlockedLevelsPerWorld[worldIndex] = Mathf.Min(m_unlockedLevelsPerWorld[worldIndex], index - 1);
			}
		}

		/// <summary>
		/// Only moves a world from Locked to Unlocked; AlmostCompleted or Completed worlds are left
		/// as they are. The highest unlocked index only grows.
		/// </summary>
		public void UnlockWorld(int worldIndex, bool darkWorld)
		{
			if(darkWorld)
			{
				if(m_worldsStateDark[worldIndex] == WorldState.Locked)
				{
					m_worldsStateDark[worldIndex] = WorldState.Unlocked;
					m_numWorldsUnlockedDark = Mathf.Max(worldIndex, m_numWorldsUnlockedDark);
				}				
			}
			else
			{
				if(m_worldsState[worldIndex] == WorldState.Locked)
				{
					m_worldsState[worldIndex] = WorldState.Unlocked;
					m_numWorldsUnlocked = Mathf.Max(worldIndex, m_numWorldsUnlocked);
				}
			}
		}

		/// <summary>
		/// Opens the level after the current one: at level 2 in a 5-level world the count becomes
		/// at least 4, capped at 5. The world state must be recomputed before the next world is
		/// checked, because CanUnlockWorld reads it.
		/// </summary>
		public void UnlockNext(bool darkWorld)
		{
			LevelSchedulerListWorlds scheduler = levelScheduler as LevelSchedulerListWorlds;
			int worldIndex = scheduler.worldIndex;
			if(darkWorld)
			{
				m_unlockedLevelsPerWorldDark[worldIndex] = Mathf.Max(m_unlockedLevelsPerWorldDark[worldIndex], scheduler.levelIndex + 2);
				m_unlockedLevelsPerWorldDark[worldIndex] = Mathf.Min(m_unlockedLevelsPerWorldDark[worldIndex], scheduler.GetNumLevelsInWorld(worldIndex));
				UpdateWorld(worldIndex, darkWorld);
				
				if (worldIndex + 1 < GetNumWorlds(darkWorld) && CanUnlockWorld(worldIndex + 1, darkWorld))
				{
					UnlockWorld(worldIndex + 1, darkWorld);
				}
			}
			else
			{
				m_unlockedLevelsPerWorld[worldIndex] = Mathf.Max(m_unlockedLevelsPerWorld[worldIndex], scheduler.levelIndex + 2);
				m_unlockedLevelsPerWorld[worldIndex] = Mathf.Min(m_unlockedLevelsPerWorld[worldIndex], scheduler.GetNumLevelsInWorld(worldIndex));
				UpdateWorld(worldIndex, darkWorld);
				
				if(worldIndex + 1 < GetNumWorlds(darkWorld) && CanUnlockWorld(worldIndex + 1, darkWorld))
				{
					UnlockWorld(worldIndex + 1, darkWorld);
				}
			}
		}

		/// <summary>
		/// When the edition has all levels open it returns without touching any state, so
		/// CanUnlockWorld in UnlockNext then reads the states cached earlier.
		/// </summary>
		void UpdateWorld(int worldIndex, bool darkWorld)
		{
			if(Publishing.Get().levelsUnlocked)
			{
				return;
			}

			int numLevelsInWorld = levelSchedulerListWorlds.GetNumLevelsInWorld(worldIndex);

			if(darkWorld)
			{
				bool allLevelsCompleted = true;
				// Here a level counts as done when its state is anything other than NotCompleted,
				// while the constructor requires CompletedSquare; both skip level 0.
				for(int levelIndex = 1; levelIndex < numLevelsInWorld; levelIndex++)
				{
					string levelName = levelSchedulerListWorlds.GetLevelName(worldIndex, levelIndex);
					SaveGameManager.WavesLevelsState wavesLevelState = SaveGameManager.Get().GetWavesLevelState(levelName, true);
					if(wavesLevelState == SaveGameManager.WavesLevelsState.NotCompleted)
					{
						allLevelsCompleted = false;
						break;
					}
				}

				// Check to see if the last one is completed (to set the next world as unlocked)
				string lastLevelNameOfWorld = levelSchedulerListWorlds.GetLevelName(worldIndex, numLevelsInWorld - 1);
				SaveGameManager.WavesLevelsState lastLevelState = SaveGameManager.Get().GetWavesLevelState(lastLevelNameOfWorld, true);
				bool almostCompleted = lastLevelState != SaveGameManager.WavesLevelsState.NotCompleted;
				
				// Set the current flag state
				WorldState worldState = WorldState.Locked;
				if (allLevelsCompleted)
				{
					worldState = WorldState.Completed;
				}
				else if (almostCompleted)
				{
					worldState = WorldState.AlmostCompleted;
				}
				else if(CanUnlockWorld(worldIndex, darkWorld))
				{
					worldState = WorldState.Unlocked;
				}
				if(worldState != WorldState.Locked)
				{
					// Uses Max instead of plain assignment so that updating one world never lowers
					// the highest unlocked index.
					m_numWorldsUnlockedDark = Mathf.Max(worldIndex, m_numWorldsUnlockedDark);
				}
				m_worldsStateDark[worldIndex] = worldState;
			}
			else
			{
				bool allLevelsCompleted = true;
				for(int levelIndex = 1; levelIndex < numLevelsInWorld; levelIndex++)
				{
					string levelName = levelSchedulerListWorlds.GetLevelName(worldIndex, levelIndex);
					SaveGameManager.WavesLevelsState wavesLevelState = SaveGameManager.Get().GetWavesLevelState(levelName, false);
					if(wavesLevelState == SaveGameManager.WavesLevelsState.NotCompleted)
					{
						allLevelsCompleted = false;
						break;
					}
				}

				// Check to see if the last one is completed (to set the next world as unlocked)
				string lastLevelNameOfWorld = levelSchedulerListWorlds.GetLevelName(worldIndex, numLevelsInWorld - 1);
				SaveGameManager.WavesLevelsState lastLevelState = SaveGameManager.Get().GetWavesLevelState(lastLevelNameOfWorld, false);
				bool almostCompleted = lastLevelState != SaveGameManager.WavesLevelsState.NotCompleted;
				
				// Set the current flag state
				WorldState worldState = WorldState.Locked;
				if (allLevelsCompleted)
				{
					worldState = WorldState.Completed;
				}
				else if (almostCompleted)
				{
					worldState = WorldState.AlmostCompleted;
				}
				else if(CanUnlockWorld(worldIndex, darkWorld))
				{
					worldState = WorldState.Unlocked;
				}
				if(worldState != WorldState.Locked)
				{
					m_numWorldsUnlocked = Mathf.Max(worldIndex, m_numWorldsUnlocked);
				}
				m_worldsState[worldIndex] = worldState;
			}

		}
		
		/// <summary>
		/// The first world is always open; any other world opens once the previous world in the
		/// same universe is AlmostCompleted or Completed.
		/// </summary>
		bool CanUnlockWorld(int worldIndex, bool darkWorld)
		{
			if(worldIndex == 0)
			{
				return true;
			}
			else if(darkWorld)
			{
				if(m_worldsStateDark[worldIndex - 1] == WorldState.AlmostCompleted ||
				   m_worldsStateDark[worldIndex - 1] == WorldState.Completed)
				{
					return true;
				}
			}
			else if(m_worldsState[worldIndex - 1] == WorldState.AlmostCompleted ||
				    m_worldsState[worldIndex - 1] == WorldState.Completed)
			{
				return true;
			}

			return false;
		}

		protected override void OnStart()
		{
			// In speed-run mode the score carries across restarts and the timer is remembered at
			// each level start so the cheater fail rule can rewind to it.
			if (speedRunMode)
			{
				HUDMode = GameHUD.Mode.Seconds;
				resetScoreOnRestart = false;

				m_speedRunTimeWhenLevelStarted = m_speedRunTime;

				// Level index 1 is treated as the start of a run: the timer and the start time are
				// reset and a restart resets the score.
				if (levelScheduler.levelIndex == 1)
				{
					resetScoreOnRestart = true;
					speedRunStartTime = Time.timeSinceLevelLoad;
					m_speedRunTime = 0f;
				}
			}
			else
			{
				resetScoreOnRestart = true;
				HUDMode = GameHUD.Mode.NoScore;
			}

			// The base start runs after HUDMode and resetScoreOnRestart are chosen here, before
			// the icons are set.
			base.OnStart();

			m_levelIcon.SetLetter(levelScheduler.levelIndex.ToString());

			AddOnIcon icon;
			// Boss levels show the boss icon and no number; other levels show their index.
			if(LevelManager.current.isBoss)
			{
				m_modeIcon.text = string.Empty;
				icon = m_bossIcon;
			}
			else
			{
				m_modeIcon.text = levelScheduler.levelIndex.ToString();
				icon = m_levelIcon;
			}
			
			AddOnManager.Get().Add(icon);
			// On a quick start the icon is shown at once.
			if(Game.Get().quickStart)
			{
				icon.gameObject.SetActive(true);
			}

			bool darkWorld = mode == Mode.Dark;
			// The square marks are shown and enabled only in the dark universe.
			for (int i = 0; i < m_squareMarks.Length; i++)
			{
				m_squareMarks[i].gameObject.SetActive(darkWorld);
				m_squareMarks[i].enabled = darkWorld;
			}

			EnemyManager.main.ResetCount();

			LevelSchedulerListWorlds scheduler = levelScheduler as LevelSchedulerListWorlds;
			if(speedRunMode)
			{
				// A speed run always records level 0 of the world, so the run resumes from the
				// world start.
				GameMenu.SetLastPlayedWavesLevel(scheduler.worldIndex, 0, mode);
			}
			else
			{
				GameMenu.SetLastPlayedWavesLevel(scheduler.worldIndex, scheduler.levelIndex, mode);
			}

            if (!CoopClearScreen.Get().isActive)
            {
                MusicManager.Get().SetGameExperience(0f, 0.4f, Ease.InQuad);
            }
            
            MusicManager.Get().SetDarkAudioEnabled(mode == CoopWaves.Mode.Dark);
            // A level that forces its default song switches to it only when a different song is
            // playing, starting at full volume and paused on boss levels; otherwise the game
            // volume fades to 1 over 0.4 seconds.
            if (LevelManager.current.hasDefaultSong && LevelManager.current.forceSong)
            {
                Song song = SongsLibrary.Get().GetSong(LevelManager.current.songDefault);
                if (MusicManager.currentSong != song)
                {
                    MusicManager.Get().PlaySong(LevelManager.current.songDefault);
                    MusicManager.Get().gameVolume = 1f;
                    if (LevelManager.current.isBoss)
                    {
                        MusicManager.Get().Pause();
                    }
                }
                else
                {
                    MusicManager.Get().SetGameVolume(1f, 0.4f, Ease.InQuad);
                }
                MusicManager.Get().loop = true;
            }
            else
            {
                MusicManager.Get().SetGameVolume(1f, 0.4f, Ease.InQuad);
            }
		}

		/// <summary>
		/// A restart sets the quick start flag, which OnStart reads to show the level icon at once,
		/// and reuses the existing platforms.
		/// </summary>
		public override void OnRestart()
		{
			Game.Get().quickStart = true;
			ScenarioArea scenarioArea = Game.Get().GetScenarioArea();
			scenarioArea.c_scenarioPlatforms.reusePlatforms = true;
		}

		protected override ActionStatus Step()
		{
			// The level time runs every step, while the speed-run timer starts counting only after
			// players begin spawning.
			currentLevelTime += Time.deltaTime;

			if (speedRunMode)
			{
				if (playersStartSpawning)
				{
					m_speedRunTime += Time.deltaTime;
				}
			}
			return base.Step();
		}

		/// <summary>
		/// During the stamp animation the speed-run timer keeps counting, with no spawning check.
		/// </summary>
		public override void OnStampAnimationStep()
		{
			if (speedRunMode)
			{
				m_speedRunTime += Time.deltaTime;
			}
		}

		/// <summary>
		/// Returns the goal in seconds for the first palette in this fixed order that is still
		/// locked, or -1 when all six are unlocked; with Yumi unlocked and FastFlow locked the
		/// result is 45.
		/// </summary>
		float GetNextGoalTime()
		{
			float next_goal_time = -1f;
			if (!UnlockableManager.Get().IsPalletteUnlocked(PaletteName.Yumi))
			{
				next_goal_time = 30f;
			}
			else if (!UnlockableManager.Get().IsPalletteUnlocked(PaletteName.FastFlow))
			{
				next_goal_time = 45f;
			}
			else if (!UnlockableManager.Get().IsPalletteUnlocked(PaletteName.Neat))
			{
				next_goal_time = 60f;
			}
			else if (!UnlockableManager.Get().IsPalletteUnlocked(PaletteName.Steampunk))
			{
				next_goal_time = 90f;
			}
			else if (!UnlockableManager.Get().IsPalletteUnlocked(PaletteName.Minimal))
			{
				next_goal_time = 120f;
			}
			else if (!UnlockableManager.Get().IsPalletteUnlocked(PaletteName.NeonPunk))
			{
				next_goal_time = 180f;
			}
			return next_goal_time;
		}

		protected override void OnPlayersStartSpawning(lemon.Event eventCaller)
		{
			// The event can reach modes that aren't running, so only the current mode reacts.
			if (GameMode.current != this)
			{
				return;
			}
			currentLevelTime = 0f;
			base.OnPlayersStartSpawning(eventCaller);
			m_startSpawn.Execute();

			if(mode == Mode.Dark)
			{
				List<PlayerStats> players = PlayerManager.main.activePlayers;
				for (int i = 0; i < players.Count; i++)
				{
					// Each active player is matched with the square mark at the same index.
					m_squareMarks[i].SetTarget(players[i].transform);
				}
			}
		}

		protected override void OnFinish()
		{
			// The list first switches the game to the Results state and then shows the clear
			// screen on a win, or the fail screen on a loss unless the how-to trailer stage is
			// active; other finish modes add no screen.
			ActionList endGameActions = new ActionList();
			endGameActions.name="Coop-endGame";
			endGameActions.Add (new Game.SetStateAction(Game.State.Results));
			switch (finishMode)
			{
			case FinishMode.Won:
				MusicManager.Get().loop = false;
				endGameActions.Add(CoopClearScreen.Get());
				break;
			case FinishMode.Failed:
				if (!TestSettings.Get().trailerStageHowTo)
				{
					endGameActions.Add(CoopFailScreen.Get());
				}
				break;
			}
			// Spawning stops before the end-game list runs.
			m_stopSpawn.Execute();

			endGameActions.Execute();

			base.OnFinish();
		}

		/// <summary>
		/// Stopping hides all enemies and stops spawning, on top of clearing the music loop, the
		/// clear screen and the icons.
		/// </summary>
		protected override void OnStop()
		{
			MusicManager.Get().loop = false;
			CoopClearScreen.Get().Stop();
			AddOnManager.Get().Clear();

			new EnemyManager.HideAllAction(EnemyManager.main).Execute();
			m_stopSpawn.Execute();
			base.OnStop();
		}

		protected override void SetScenarioParams(ScenarioArea scenarioArea)
		{
			// Picks the lowest of the four color slots not taken by an active player: with players
			// 0 and 1 active the offset is 2. If all four are taken it stays at 1.
			int colorOffset = 1;
			bool[] colorsAvailable = new bool[4];
			
			for(int i = 0; i < colorsAvailable.Length; i++)
			{
				colorsAvailable[i] = true;
			}
			
			for(int p = 0; p < PlayerManager.main.numActivePlayers; p++)
			{
				colorsAvailable[PlayerManager.main.activePlayers[p].GetPlayerIndex()] = false;
			}
			
			for(int i = 0; i < colorsAvailable.Length; i++)
			{
				if(colorsAvailable[i])
				{
					colorOffset = i;
					break;
				}
			}

			// A test setting other than -1 overrides the chosen offset.
			if(TestSettings.Get().colorOffset != -1)
			{
				colorOffset = TestSettings.Get().colorOffset;
			}

			scenarioArea.colorOffset = colorOffset;	
			scenarioArea.mainSide = 0;
		}

		/// <summary>
		/// Teams aren't used here, so a team's score is the player's own score.
		/// </summary>
		public override float GetTeamOfPlayerScore(PlayerStats player)
		{
			return GetPlayerIndividualScore(player);
		}

		public override float GetPlayerIndividualScore(PlayerStats player)
		{
			// In a speed run the score is the run's elapsed time; otherwise every player scores 1.
			if(speedRunMode)
			{
				return m_speedRunTime;
			}

			return 1.0f;
		}

		public override string GetStageText()
		{
			if (LevelManager.current.isBoss)
			{
				return string.Empty;
			}
			return levelScheduler.levelIndex.ToString();
		}

		/// <summary>
		/// Feeds the level's completion percentage into the base class and returns the stored
		/// value.
		/// </summary>
		public override float CalculateMatchPercentage()
		{
			UpdateCompletePercenage(LevelManager.current.percentageComplete);

			return m_currentMatchCompleted;
		}

		public override bool CheckWinCondition()
		{
			// The how-to trailer stage never ends in a win.
			if (TestSettings.Get().trailerStageHowTo)
			{
				return false;
			}
			bool win = EnemyManager.main.KilledAll();

			// A kill-all during a retry isn't counted as a win. On a win resetScoreOnRestart is
			// cleared, so a restart keeps the score.
			if(win && !PauseManager.Get().retrying)
			{
				resetScoreOnRestart = false;
				return true;
			}

			return false;
		}
		
		public override bool CheckFailCondition()
		{	
			// Count dead players
			int numDeadPlayers = 0;
			List<PlayerStats> players = PlayerManager.main.activePlayers;
			int numPlayers = players.Count;
			for(int i = 0; i < numPlayers; ++i)
			{
				if(!players[i].IsAlive())
				{
					numDeadPlayers++;
				}
			}
			
			// True when every active player is dead; with no active players 0 equals 0, so this
			// also reports a fail.
			bool fail = (numDeadPlayers == numPlayers);
			if (fail && speedRunModeCheater)
			{
				// In cheater speed-run mode a failed level rewinds the timer to its value when the
				// level started, so the time spent on the failed attempt is dropped.
				m_speedRunTime = m_speedRunTimeWhenLevelStarted;
			}

			return fail;
		}
		
		public override string GetRestartText()
		{	
			return LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Retry).stringText;
		}

		/// <summary>
		/// Ordered by progress; CanUnlockWorld and the progress checks compare against
		/// AlmostCompleted and Completed by name, not by ordering.
		/// </summary>
		public enum WorldState
		{
			Locked,
			Unlocked,
			AlmostCompleted,
			Completed
		}

		/// <summary>
		/// Set by HoldBuyThisFrame and cleared only when a lock shakes, so it stays set until a
		/// locked world is shown.
		/// </summary>
		bool m_holdBuyThisFrame;
		/// <summary>
		/// Returns true only when showing a world that is locked; a negative index or show set to
		/// false hides the lock and returns false.
		/// </summary>
		public bool UpdateLockedWorlds(bool show, int worldIndex, bool darkWorld)
		{
			if (show)
			{
				if (worldIndex < 0)
				{
					m_worldLock.HideLock();
				}
				else
				{
					bool worldUnlocked = GetWorldState(worldIndex, darkWorld) != WorldState.Locked;
					if (darkWorld && !worldUnlocked)
					{
						// A dark world that is still Locked by progress can also be opened through
						// the unlock data, whose item is found by adding the world index to
						// DarkWorld1.
						UnlockableManager.UnlockItem item = (UnlockableManager.UnlockItem)(worldIndex + (int)UnlockableManager.UnlockItem.DarkWorld1);
						worldUnlocked = UnlockableManager.Get().GetUnlockStatus(item) != UnlockableManager.UnlockStatus.Locked;
					}
					if (worldUnlocked)
					{
						m_worldLock.HideLock();
					}
					else
					{
						m_worldLock.UpdateLock(worldIndex, -1, -1, -1, false, string.Empty);
						// A pending buy press shakes the lock once and is then consumed.
						if (m_holdBuyThisFrame)
						{
							m_worldLock.ShakeIt();
							m_holdBuyThisFrame = false;
						}
						return true;
					}
				}
			}
			else
			{
				m_worldLock.HideLock();
			}

			return false;
		}

		/// <summary>
		/// Sets the flag that makes the next shown locked world shake its lock.
		/// </summary>
		public void HoldBuyThisFrame()
		{
			m_holdBuyThisFrame = true;
		}
	}
}
