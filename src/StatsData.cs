/*
 * Collects gameplay statistics per game mode, per versus scenario size, and per co-op world, level
 * and player count, plus menu and session figures, and combines several such records into one.
 * BuildBlanc prepares a full tree of empty entries with zero merges. The getters GetMode,
 * GetVersusMode and GetLevel create missing entries on first request. Merge folds another record
 * in as a running average weighted by each side's merge count, and falls back to Copy while this
 * record holds no merges. Copy and Merge place each child entry by the index it stores, so the
 * target tree must already hold that entry.
 */
using UnityEngine;
using lemon;
using flatHeroes;

[System.Serializable]
public class StatsData
{
	/// <summary>
	/// Version written by Init; GetNumPalettes maps this value to 32 palette slots.
	/// </summary>
	const int currentDataVersion = 16;

	public int dataVersion;

	/// <summary>
	/// One slot per game mode, indexed by the mode's integer value; a slot stays null until GetMode
	/// fills it.
	/// </summary>
	public ModeStats[] modesStats;
	public VersusStats versusStats;
	public WaveStats wavesStats;

	public MenuStats menuStats;

	public System.DateTime dateTimeStarted;
	public int sesion;
	public float sessionTime;
	public float timePaused;
	public float scoreScreenTime;
	public float[] paletteTime;

	public float versionNumber;
	public long userId;
	public byte[] md5HashCode;

	/// <summary>
	/// Counts how many records have been folded into this one and sets the weight in Merge. A
	/// constructed instance counts as one. BuildBlanc sets it to 0, so the first Merge into that
	/// record copies rather than averages. A record whose count is 0 or less is ignored when merged
	/// into another.
	/// </summary>
	int m_numMerges = 1; // Number of merges performed, 0 means only blank constructor

	public StatsData()
	{
	}
		
	/// <summary>
	/// Allocates the top-level arrays with null entries; the child entries themselves come from
	/// BuildBlanc or the lazy getters.
	/// </summary>
	public void Init()
	{
		// Must match the 8 modes BuildBlanc walks; GetMode indexes this array by the mode value,
		// so mode values must be below 8.
		int numModes = 8;
        modesStats = new ModeStats[numModes];
		menuStats = new MenuStats();
		menuStats.numPaletteChanges = new float[2];

		// Set before GetNumPalettes, which reads dataVersion: with version 16 the palette array
		// gets 32 entries, regardless of the live palette list.
		dataVersion = currentDataVersion;
        int numPalettes = GetNumPalettes();
		paletteTime = new float[numPalettes];
	}

	/// <summary>
	/// Builds a complete empty record to merge into: every mode, three versus sizes, and every
	/// co-op level for one to four players, all zeroed. For example, 2 worlds of 10 levels give 2 ×
	/// 10 × 4 = 80 level entries.
	/// </summary>
	public void BuildBlanc()
	{
		// Init runs only when the arrays are missing, so existing arrays and their entries are
		// kept.
		if (modesStats == null)
		{
			Init();
		}
		// Zero merges marks the record as empty, so the next Merge into it takes the Copy path.
		m_numMerges = 0;
		for (int i = 0; i < 8; i++)
		{
			// Besides the mode entry, GetMode creates wavesStats for Coop and versusStats for
			// DeathMatch. GetVersusMode and GetLevel below return null without these, so this loop
			// must run first.
			GetMode((flatHeroes.Game.Mode)i);
		}

		// Only these three sizes get entries; the fourth slot that VersusStats.Init allocates
		// stays null.
		GetVersusMode(flatHeroes.ScenarioArea.ScenarioSize.Small);
		GetVersusMode(flatHeroes.ScenarioArea.ScenarioSize.Medium);
		GetVersusMode(flatHeroes.ScenarioArea.ScenarioSize.Big);

		int numWorlds = flatHeroes.Game.coopWaves.levelSchedulerListWorlds.GetNumWorlds();
		for (int worldIndex = 0; worldIndex < numWorlds; ++worldIndex)
		{
			int numLevels = flatHeroes.Game.coopWaves.levelSchedulerListWorlds.GetNumLevelsInWorld(worldIndex);
			for (int levelIndex = 0; levelIndex < numLevels; ++levelIndex)
			{
				for (int numPlayers = 1; numPlayers <= 4; ++numPlayers)
				{
					GetLevel(flatHeroes.Game.Mode.Coop, worldIndex, levelIndex, numPlayers);
				}
			}
		}
	}

	/// <summary>
	/// Folds another record into this one as a running average weighted by merge counts. Each
	/// numeric field becomes Lerp(mine, theirs, weight), which equals (mine × myCount + theirs ×
	/// theirCount) / total. With counts 3 and 1 and values 10 and 2, the result is 10 + (2 − 10) ×
	/// 0.25 = 8. Child entries in other are matched by their stored index, so this record's tree
	/// must already hold them, as BuildBlanc provides.
	/// </summary>
	public void Merge(StatsData other)
	{
		if (other == null || other.m_numMerges <= 0)
		{
			return;
		}
		// This record is empty, so other's values are taken unchanged and its merge count carries
		// over.
		if (m_numMerges <= 0)
		{
			Copy(other);
			return;
		}

		// Share of the other data: with 3 merges here and 1 in other, mergeWeight = 1 / 4 =
		// 0.25.
		float mergeWeight = (float)other.m_numMerges / (float)(m_numMerges + other.m_numMerges);
		// The count is added after the weight is taken, so a later merge weighs this accumulated
		// total against the next record.
		m_numMerges += other.m_numMerges;

		if (other.modesStats != null)
		{
			int size = Mathf.Min(modesStats.Length, other.modesStats.Length);
			for (int i = 0; i < size; i++)
			{
				if (other.modesStats[i] != null)
				{
                    // The target slot comes from the stored modeId, not from i, and that slot must
                    // already exist here.
                    modesStats[other.modesStats[i].modeId].Merge(other.modesStats[i], mergeWeight);
				}
			}
		}
		// versusStats, wavesStats and menuStats must be non-null here; BuildBlanc creates them
		// through Init and GetMode.
		versusStats.Merge(other.versusStats, mergeWeight);
		wavesStats.Merge(other.wavesStats, mergeWeight);
		menuStats.Merge(other.menuStats, mergeWeight);
		
		// The session counter keeps the larger value instead of being averaged.
		sesion = Mathf.Max(other.sesion, sesion);
		sessionTime = Mathf.Lerp(sessionTime, other.sessionTime, mergeWeight);
		timePaused = Mathf.Lerp(timePaused, other.timePaused, mergeWeight);
		scoreScreenTime = Mathf.Lerp(scoreScreenTime, other.scoreScreenTime, mergeWeight);

		// Records from different data versions leave 0 as the merged version.
		if (dataVersion != other.dataVersion)
		{
			dataVersion = 0;
		}
		
		// versionNumber takes the incoming record's value, while a differing userId collapses to
		// 1.
		versionNumber = other.versionNumber;
		if (userId != other.userId)
		{
			userId = 1;
		}

		// The warning does not stop the merge. Only the shared prefix of palette entries is
		// averaged, and any extra entries here keep their values.
		DebugTools.AssertWarning(paletteTime.Length == other.paletteTime.Length, "palette times size are different");
		int numPalette = Mathf.Min(paletteTime.Length, other.paletteTime.Length);
		for (int i = 0; i < numPalette; i++)
		{
			paletteTime[i] = Mathf.Lerp(paletteTime[i], other.paletteTime[i], mergeWeight);
		}
	}

	/// <summary>
	/// Overwrites this record with other's values, including its merge count. Like Merge, it needs
	/// the child arrays and entries here to exist already, and it fills them by the indices other
	/// stores. Entries here that other lacks keep their old values.
	/// </summary>
	public void Copy(StatsData other)
	{
		m_numMerges = other.m_numMerges;

		if (other.modesStats != null)
		{
			int size = Mathf.Min(modesStats.Length, other.modesStats.Length);
			for (int i = 0; i < size; i++)
			{
				if (other.modesStats[i] != null)
				{
                    modesStats[other.modesStats[i].modeId].Copy(other.modesStats[i]);
				}
			}
		}
		versusStats.Copy(other.versusStats);
		wavesStats.Copy(other.wavesStats);
		menuStats.Copy(other.menuStats);

		// dateTimeStarted changes only here; Merge leaves it as it is.
		dateTimeStarted = other.dateTimeStarted;
		sesion = other.sesion;
		sessionTime = other.sessionTime;
		timePaused = other.timePaused;
		scoreScreenTime = other.scoreScreenTime;

		dataVersion = other.dataVersion;
		versionNumber = other.versionNumber;
		userId = other.userId;

		DebugTools.AssertWarning(paletteTime.Length == other.paletteTime.Length, "palette times size are different");
		int numPalette = Mathf.Min(paletteTime.Length, other.paletteTime.Length);
		for (int i = 0; i < numPalette; i++)
		{
			paletteTime[i] = other.paletteTime[i];
		}
	}

	/// <summary>
	/// Returns the stats for a mode, creating and initialising the entry on first request. While
	/// the Coop or DeathMatch slot is still null, this call also creates a fresh, empty wavesStats
	/// or versusStats. Request those modes before filling their sub-entries.
	/// </summary>
	public ModeStats GetMode(flatHeroes.Game.Mode mode)
	{
		int modeIndex = (int)mode;
		if (modesStats[modeIndex] == null)
		{
			modesStats[modeIndex] = new ModeStats();
            modesStats[modeIndex].Init(modeIndex);
			switch (mode)
			{
				case flatHeroes.Game.Mode.Coop:
					wavesStats = new WaveStats();
					wavesStats.Init();
					break;
				case flatHeroes.Game.Mode.DeathMatch:
					versusStats = new VersusStats();
					versusStats.Init();
					break;
			}
		}

		return modesStats[modeIndex];
	}
	/// <summary>
	/// Returns the versus entry for a scenario size, indexed by the size's integer value, and
	/// creates it on first request. The entry's modeId holds that size index, which
	/// VersusStats.Copy and Merge use to place it. Returns null until the DeathMatch mode entry has
	/// created versusStats.
	/// </summary>
	public VersusModeStats GetVersusMode(flatHeroes.ScenarioArea.ScenarioSize mode)
	{
		if (versusStats == null)
			return null;

		int modeIndex = (int)mode;
		if (versusStats.modesStats[modeIndex] == null)
		{
			versusStats.modesStats[modeIndex] = new VersusModeStats();
			versusStats.modesStats[modeIndex].Init(modeIndex);
		}

		return versusStats.modesStats[modeIndex];
	}
	/// <summary>
	/// Returns the co-op stats for one level and player count, creating the world entry, the
	/// player-count array and the level entry as needed. Player counts outside 1 to 4, any mode
	/// other than Coop, and a missing wavesStats all give null.
	/// </summary>
	public LevelStats GetLevel(flatHeroes.Game.Mode mode, int worldIndex, int levelIndex, int numPlayers)
	{
		switch (mode)
		{
			case flatHeroes.Game.Mode.Coop:
				if (wavesStats == null)
					return null;

				// worldIndex must be below the world count WaveStats.Init used when sizing this
				// array.
				if (wavesStats.worldsStats[worldIndex] == null)
				{
					wavesStats.worldsStats[worldIndex] = new WorldStats();
					wavesStats.worldsStats[worldIndex].worldIndex = worldIndex;
					wavesStats.worldsStats[worldIndex].levelStats1P = null;
					wavesStats.worldsStats[worldIndex].levelStats2P = null;
					wavesStats.worldsStats[worldIndex].levelStats3P = null;
					wavesStats.worldsStats[worldIndex].levelStats4P = null;
				}
				
				switch (numPlayers)
				{
					case 1:
						if (wavesStats.worldsStats[worldIndex].levelStats1P == null)
						{
							// The array is sized to the world's level count only when first
							// created, so levelIndex must be below that count.
							int numSkins = flatHeroes.Game.coopWaves.levelSchedulerListWorlds.GetNumLevelsInWorld(worldIndex);
							wavesStats.worldsStats[worldIndex].levelStats1P = new LevelStats[numSkins];
							for (int i = 0; i < numSkins; i++)
							{
								wavesStats.worldsStats[worldIndex].levelStats1P[i] = null;
							}
						}
						if (wavesStats.worldsStats[worldIndex].levelStats1P[levelIndex] == null)
						{
							wavesStats.worldsStats[worldIndex].levelStats1P[levelIndex] = new LevelStats();
							wavesStats.worldsStats[worldIndex].levelStats1P[levelIndex].levelIndex = levelIndex;
						}

						return wavesStats.worldsStats[worldIndex].levelStats1P[levelIndex];
					case 2:
						if (wavesStats.worldsStats[worldIndex].levelStats2P == null)
						{
							int numSkins = flatHeroes.Game.coopWaves.levelSchedulerListWorlds.GetNumLevelsInWorld(worldIndex);
							wavesStats.worldsStats[worldIndex].levelStats2P = new LevelStats[numSkins];
							for (int i = 0; i < numSkins; i++)
							{
								wavesStats.worldsStats[worldIndex].levelStats2P[i] = null;
							}
						}
						if (wavesStats.worldsStats[worldIndex].levelStats2P[levelIndex] == null)
						{
							wavesStats.worldsStats[worldIndex].levelStats2P[levelIndex] = new LevelStats();
							wavesStats.worldsStats[worldIndex].levelStats2P[levelIndex].levelIndex = levelIndex;
						}

						return wavesStats.worldsStats[worldIndex].levelStats2P[levelIndex];
					case 3:
						if (wavesStats.worldsStats[worldIndex].levelStats3P == null)
						{
							int numSkins = flatHeroes.Game.coopWaves.levelSchedulerListWorlds.GetNumLevelsInWorld(worldIndex);
							wavesStats.worldsStats[worldIndex].levelStats3P = new LevelStats[numSkins];
							for (int i = 0; i < numSkins; i++)
							{
								wavesStats.worldsStats[worldIndex].levelStats3P[i] = null;
							}
						}
						if (wavesStats.worldsStats[worldIndex].levelStats3P[levelIndex] == null)
						{
							wavesStats.worldsStats[worldIndex].levelStats3P[levelIndex] = new LevelStats();
							wavesStats.worldsStats[worldIndex].levelStats3P[levelIndex].levelIndex = levelIndex;
						}

						return wavesStats.worldsStats[worldIndex].levelStats3P[levelIndex];
					case 4:
						if (wavesStats.worldsStats[worldIndex].levelStats4P == null)
						{
							int numSkins = flatHeroes.Game.coopWaves.levelSchedulerListWorlds.GetNumLevelsInWorld(worldIndex);
							wavesStats.worldsStats[worldIndex].levelStats4P = new LevelStats[numSkins];
							for (int i = 0; i < numSkins; i++)
							{
								wavesStats.worldsStats[worldIndex].levelStats4P[i] = null;
							}
						}
						if (wavesStats.worldsStats[worldIndex].levelStats4P[levelIndex] == null)
						{
							wavesStats.worldsStats[worldIndex].levelStats4P[levelIndex] = new LevelStats();
							wavesStats.worldsStats[worldIndex].levelStats4P[levelIndex].levelIndex = levelIndex;
						}
						
						return wavesStats.worldsStats[worldIndex].levelStats4P[levelIndex];
					default:
						return null;
				}					
			case flatHeroes.Game.Mode.TrialsSingle:
				return null;
			default:
				return null;
		}
	}

    /// <summary>
    /// Number of palette slots for the stored data version. Versions without a case use the current
    /// count of StyleManager.palettesList.
    /// </summary>
    private int GetNumPalettes()
    {
        switch (dataVersion)
        {
            case 4:
                return 11;
            case 5:
                return 12;
            case 6:
                return 14;
            case 7:
                return 15;
            case 8:
                return currentDataVersion;
            case 9:
                return 19;
            case 10:
                return 20;
            case 11:
                return 21;
            case 12:
                return 23;
            case 13:
                return 24;
            case 14:
                return 26;
            case 15:
                return 27;
            case 16:
                return 32;
            default:
                return flatHeroes.StyleManager.palettesList.Count;
        }
    }

    #region Classes
	/// <summary>
	/// Per-mode counters and times, all stored as floats that Merge averages by weight, so counts
	/// can become fractional: merging 3 and 4 games with weight 0.5 gives 3.5.
	/// </summary>
	[System.Serializable]
	public class ModeStats
	{
		public int modeId;
		public float numGamesStarted;
		public float numGamesFinished;
		public float numRestarts;
		public float numAborts;
		public float totalTimePlayed;
		public float matchAverageTime;
		public float abortAverageTime;
		public float restartAverageTime;
		/// <summary>
		/// Infinity marks that no restart time has been recorded yet; Merge checks for it.
		/// </summary>
		public float restartMinTime = float.PositiveInfinity; // Initialized empty
		public float restartMaxTime;
		public float[] numPlayerDeads;
		public float[] numPlayerKills;

		public ModeStats()
		{
		}

        public virtual void Init(int modeId)
        {
            this.modeId = modeId;
            // Copy and Merge loop up to maxPlayers on both sides, so both arrays must be at least
            // that long.
            numPlayerDeads = new float[PlayerManager.maxPlayers];
            numPlayerKills = new float[PlayerManager.maxPlayers];
        }

		public void Copy(ModeStats other)
		{
			if (other == null)
			{
				return;
			}

            modeId = other.modeId;
			numGamesStarted = other.numGamesStarted;
			numGamesFinished = other.numGamesFinished;
			numRestarts = other.numRestarts;numAborts = other.numAborts;
			totalTimePlayed = other.totalTimePlayed;
			matchAverageTime = other.matchAverageTime;
			abortAverageTime = other.abortAverageTime;
			restartAverageTime = other.restartAverageTime;
			restartMinTime = other.restartMinTime;
			restartMaxTime = other.restartMaxTime;

			for (int i = 0; i < PlayerManager.maxPlayers; ++i)
			{
				numPlayerDeads[i] = other.numPlayerDeads[i];
				numPlayerKills[i] = other.numPlayerKills[i];
			}
		}

		public void Merge(ModeStats other, float mergeWeight)
		{
			if (other == null)
			{
				return;
			}

			// On a mismatch the assertion only warns, and the return leaves this entry unchanged.
			DebugTools.AssertWarning(modeId == other.modeId, "error mismatch modeId on merge");
			if (modeId != other.modeId)
			{
				return;
			}
            
			numGamesStarted = Mathf.Lerp(numGamesStarted, other.numGamesStarted, mergeWeight);
			numGamesFinished = Mathf.Lerp(numGamesFinished, other.numGamesFinished, mergeWeight);
			numRestarts = Mathf.Lerp(numRestarts, other.numRestarts, mergeWeight);
			numAborts = Mathf.Lerp(numAborts, other.numAborts, mergeWeight);
			totalTimePlayed = Mathf.Lerp(totalTimePlayed, other.totalTimePlayed, mergeWeight);
			matchAverageTime = Mathf.Lerp(matchAverageTime, other.matchAverageTime, mergeWeight);
			abortAverageTime = Mathf.Lerp(abortAverageTime, other.abortAverageTime, mergeWeight);
			restartAverageTime = Mathf.Lerp(restartAverageTime, other.restartAverageTime, mergeWeight);
			// If this side has no minimum yet, other's value is taken as it stands, even if it is
			// also infinite. If only other has none, this value is kept. Otherwise the two are
			// averaged.
			if (float.IsInfinity(restartMinTime))
			{
				restartMinTime = other.restartMinTime;
			}
			else if (!float.IsInfinity(other.restartMinTime))
			{
				restartMinTime = Mathf.Lerp(restartMinTime, other.restartMinTime, mergeWeight);
			}

			for (int i = 0; i < PlayerManager.maxPlayers; ++i)
			{
				numPlayerDeads[i] = Mathf.Lerp(numPlayerDeads[i], other.numPlayerDeads[i], mergeWeight);
				numPlayerKills[i] = Mathf.Lerp(numPlayerKills[i], other.numPlayerKills[i], mergeWeight);
			}
		}
	}

    /// <summary>
    /// Versus entry for one scenario size; its modeId holds the size index.
    /// </summary>
    [System.Serializable]
    public class VersusModeStats : ModeStats
    {
        public float[] averageTimeAwesome;
        public float[] averageTimeCharging;
        public float averageNumPickUpsUsed; // we only need a single value here, could be average for all players
        public VersusModeStats()
        {
        }

        /// <summary>
        /// The base call runs first so that all four per-player arrays end up maxPlayers long.
        /// </summary>
        public override void Init(int modeIndex)
        {
            base.Init(modeIndex);
            int maxPlayers = PlayerManager.maxPlayers;
            averageTimeAwesome = new float[maxPlayers];
            averageTimeCharging = new float[maxPlayers];
            averageNumPickUpsUsed = 0;
        }

        public void Copy(VersusModeStats other)
        {
            if (other == null)
            {
                return;
            }
            // These Copy and Merge methods are separate overloads, not overrides. Callers holding
            // a VersusModeStats reach them because the argument type matches more closely, and the
            // base call handles the shared fields.
            base.Copy(other);
            averageNumPickUpsUsed = other.averageNumPickUpsUsed;
            for (int i = 0; i < PlayerManager.maxPlayers; ++i)
            {
                averageTimeAwesome[i] = other.averageTimeAwesome[i];
                averageTimeCharging[i] = other.averageTimeCharging[i];
            }
        }

        public void Merge(VersusModeStats other, float mergeWeight)
        {
            if (other == null)
            {
                return;
            }

            base.Merge(other, mergeWeight);
            averageNumPickUpsUsed = Mathf.Lerp(averageNumPickUpsUsed, other.averageNumPickUpsUsed, mergeWeight);
            for (int i = 0; i < PlayerManager.maxPlayers; ++i)
            {
                averageTimeAwesome[i] = Mathf.Lerp(averageTimeAwesome[i], other.averageTimeAwesome[i], mergeWeight);
                averageTimeCharging[i] = Mathf.Lerp(averageTimeCharging[i], other.averageTimeCharging[i], mergeWeight);
            }
        }
    }

    [System.Serializable]
    public class VersusStats
	{
        public VersusModeStats[] modesStats;
		
		public VersusStats()
		{
		}

		public void Init()
		{
            // Four slots, one per scenario size value; GetVersusMode fills three of them.
            int numModes = 4;
            modesStats = new VersusModeStats[numModes];
            for (int i = 0; i < numModes; ++i)
            {
                modesStats[i] = null;
            }
        }

		public void Copy(VersusStats other)
		{
			if (other != null)
			{
                if (other.modesStats != null)
                {
                    for (int i = 0; i < other.modesStats.Length; i++)
                    {
                        if (other.modesStats[i] != null)
                        {
                            // Each entry is placed by its stored modeId, and the target entry must
                            // already exist.
                            modesStats[other.modesStats[i].modeId].Copy(other.modesStats[i]);
                        }
                    }
                }
            }
		}

		public void Merge(VersusStats other, float mergeWeight)
		{
			if (other != null)
			{
                if (other.modesStats != null)
                {
                    for (int i = 0; i < other.modesStats.Length; i++)
                    {
                        if (other.modesStats[i] != null)
                        {
                            modesStats[other.modesStats[i].modeId].Merge(other.modesStats[i], mergeWeight);
                        }
                    }
                }
            }
		}
	}

	/// <summary>
	/// Co-op stats held as one WorldStats per world, indexed by world number.
	/// </summary>
	[System.Serializable]
	public class WaveStats
	{
		public WorldStats[] worldsStats;

		public WaveStats()
		{
		}

		public void Init()
		{
			// Sized from the level scheduler when Init runs. Copy and Merge index this array by
			// each incoming worldIndex, which must be below this size.
			int numWorldStats = flatHeroes.Game.coopWaves.levelSchedulerListWorlds.GetNumWorlds();
			worldsStats = new WorldStats[numWorldStats];
			for (int i = 0; i < numWorldStats; ++i)
			{
				worldsStats[i] = null;
			}
		}

		public void Copy(WaveStats other)
		{
			if (other == null)
			{
				return;
			}
		
			if (other.worldsStats != null)
			{
				for (int i = 0; i < other.worldsStats.Length; i++)
				{
					if (other.worldsStats[i] != null)
					{
						// The target world must already exist; BuildBlanc creates every world.
						worldsStats[other.worldsStats[i].worldIndex].Copy(other.worldsStats[i]);
					}
				}
			}
		}

		public void Merge(WaveStats other, float mergeWeight)
		{
			if (other == null)
			{
				return;
			}

			if (other.worldsStats != null)
			{
				for (int i = 0; i < other.worldsStats.Length; i++)
				{
					if (other.worldsStats[i] != null)
					{
						worldsStats[other.worldsStats[i].worldIndex].Merge(other.worldsStats[i], mergeWeight);
					}
				}
			}
		}
	}

	/// <summary>
	/// Stats for one level at one player count; levelIndex ties the entry to its slot in the
	/// world's array.
	/// </summary>
	[System.Serializable]
	public class LevelStats
	{
		public int levelIndex;
		public float numTimesCompleted;
		public float totalLevelTime;
		public float numTriesBeforeCompletion;
		public float numAbortsBeforeCompletion;
		public float timeBeforeFirstAbort;
		public float timeBeforeCompletion;
		public float numInGameRetries;
		public float numInGameAborts;
		public float averageTriesAbort;
		public float averageNumTries;
		public float averageNumEnemiesKilled;
		public float averageNumEnemiesSelfDestroyed;
		public float numEndLevelRetries;
		public float numEndLevelAborts;
		public float averageCompleteTime;
		public float averageTimeOnFinishScreen;

		public LevelStats()
		{
		}
		
		public void Copy(LevelStats other)
		{
			if (other == null)
			{
				return;
			}

			levelIndex = other.levelIndex;
			numTimesCompleted = other.numTimesCompleted;
			totalLevelTime = other.totalLevelTime;
			numTriesBeforeCompletion = other.numTriesBeforeCompletion;
			numAbortsBeforeCompletion = other.numAbortsBeforeCompletion;
			timeBeforeFirstAbort = other.timeBeforeFirstAbort;
			timeBeforeCompletion = other.timeBeforeCompletion;
			numInGameRetries = other.numInGameRetries;
			numInGameAborts = other.numInGameAborts;
			averageTriesAbort = other.averageTriesAbort;
			averageNumTries = other.averageNumTries;
			averageNumEnemiesKilled = other.averageNumEnemiesKilled;
			averageNumEnemiesSelfDestroyed = other.averageNumEnemiesSelfDestroyed;
			numEndLevelRetries = other.numEndLevelRetries;
			numEndLevelAborts = other.numEndLevelAborts;
			averageCompleteTime = other.averageCompleteTime;
			averageTimeOnFinishScreen = other.averageTimeOnFinishScreen;
		}

		public void Merge(LevelStats other, float mergeWeight)
		{
			if (other == null)
			{
				return;
			}

			// A mismatched index only warns, then the return leaves this entry unchanged.
			DebugTools.AssertWarning(levelIndex == other.levelIndex, "error mismatch level index on merge");
			if (levelIndex != other.levelIndex)
			{
				return;
			}

			numTimesCompleted = Mathf.Lerp(numTimesCompleted, other.numTimesCompleted, mergeWeight);
			totalLevelTime = Mathf.Lerp(totalLevelTime, other.totalLevelTime, mergeWeight);
			numTriesBeforeCompletion = Mathf.Lerp(numTriesBeforeCompletion, other.numTriesBeforeCompletion, mergeWeight);
			numAbortsBeforeCompletion = Mathf.Lerp(numAbortsBeforeCompletion, other.numAbortsBeforeCompletion, mergeWeight);
			timeBeforeFirstAbort = Mathf.Lerp(timeBeforeFirstAbort, other.timeBeforeFirstAbort, mergeWeight);
			timeBeforeCompletion = Mathf.Lerp(timeBeforeCompletion, other.timeBeforeCompletion, mergeWeight);
			numInGameRetries = Mathf.Lerp(numInGameRetries, other.numInGameRetries, mergeWeight);
			numInGameAborts = Mathf.Lerp(numInGameAborts, other.numInGameAborts, mergeWeight);
			averageTriesAbort = Mathf.Lerp(averageTriesAbort, other.averageTriesAbort, mergeWeight);
			averageNumTries = Mathf.Lerp(averageNumTries, other.averageNumTries, mergeWeight);
			averageNumEnemiesKilled = Mathf.Lerp(averageNumEnemiesKilled, other.averageNumEnemiesKilled, mergeWeight);
			averageNumEnemiesSelfDestroyed = Mathf.Lerp(averageNumEnemiesSelfDestroyed, other.averageNumEnemiesSelfDestroyed, mergeWeight);
			numEndLevelRetries = Mathf.Lerp(numEndLevelRetries, other.numEndLevelRetries, mergeWeight);
			numEndLevelAborts = Mathf.Lerp(numEndLevelAborts, other.numEndLevelAborts, mergeWeight);
			averageCompleteTime = Mathf.Lerp(averageCompleteTime, other.averageCompleteTime, mergeWeight);
			averageTimeOnFinishScreen = Mathf.Lerp(averageTimeOnFinishScreen, other.averageTimeOnFinishScreen, mergeWeight);
		}
	}

	/// <summary>
	/// Co-op stats for one world, with a separate level array for each player count from one to
	/// four.
	/// </summary>
	[System.Serializable]
	public class WorldStats
	{
		public int worldIndex;
		public LevelStats[] levelStats1P;
		public LevelStats[] levelStats2P;
		public LevelStats[] levelStats3P;
		public LevelStats[] levelStats4P;

		public WorldStats()
		{
		}

		public void Copy(WorldStats other)
		{
			if (other == null)
			{
				return;
			}

			worldIndex = other.worldIndex;

			if (other.levelStats1P != null)
			{
				// The loop bound comes from this array, but entries are read from other's. So
				// other's array must be at least as long, and this array must exist whenever
				// other's does. Each entry goes to the slot named by its own levelIndex.
				for (int i = 0; i < levelStats1P.Length; i++)
				{
					if (other.levelStats1P[i] != null)
					{
						levelStats1P[other.levelStats1P[i].levelIndex].Copy(other.levelStats1P[i]);
					}
				}
			}
			if (other.levelStats2P != null)
			{
				for (int i = 0; i < levelStats2P.Length; i++)
				{
					if (other.levelStats2P[i] != null)
					{
						levelStats2P[other.levelStats2P[i].levelIndex].Copy(other.levelStats2P[i]);
					}
				}
			}
			if (other.levelStats3P != null)
			{
				for (int i = 0; i < levelStats3P.Length; i++)
				{
					if (other.levelStats3P[i] != null)
					{
						levelStats3P[other.levelStats3P[i].levelIndex].Copy(other.levelStats3P[i]);
					}
				}
			}
			if (other.levelStats4P != null)
			{
				for (int i = 0; i < levelStats4P.Length; i++)
				{
					if (other.levelStats4P[i] != null)
					{
						levelStats4P[other.levelStats4P[i].levelIndex].Copy(other.levelStats4P[i]);
					}
				}
			}
		}

		public void Merge(WorldStats other, float mergeWeight)
		{
			if (other == null)
			{
				return;
			}

			DebugTools.AssertWarning(worldIndex == other.worldIndex, "error mismatch world index on merge");
			if (worldIndex != other.worldIndex)
			{
				return;
			}

			if (other.levelStats1P != null)
			{
				for (int i = 0; i < levelStats1P.Length; i++)
				{
					if (other.levelStats1P[i] != null)
					{
						// Same bounds rule as in Copy. LevelStats.Merge skips an entry whose
						// target holds a different levelIndex.
						levelStats1P[other.levelStats1P[i].levelIndex].Merge(other.levelStats1P[i], mergeWeight);
					}
				}
			}
			if (other.levelStats2P != null)
			{
				for (int i = 0; i < levelStats2P.Length; i++)
				{
					if (other.levelStats2P[i] != null)
					{
						levelStats2P[other.levelStats2P[i].levelIndex].Merge(other.levelStats2P[i], mergeWeight);
					}
				}
			}
			if (other.levelStats3P != null)
			{
				for (int i = 0; i < levelStats3P.Length; i++)
				{
					if (other.levelStats3P[i] != null)
					{
						levelStats3P[other.levelStats3P[i].levelIndex].Merge(other.levelStats3P[i], mergeWeight);
					}
				}
			}
			if (other.levelStats4P != null)
			{
				for (int i = 0; i < levelStats4P.Length; i++)
				{
					if (other.levelStats4P[i] != null)
					{
						levelStats4P[other.levelStats4P[i].levelIndex].Merge(other.levelStats4P[i], mergeWeight);
					}
				}
			}
		}
	}

	/// <summary>
	/// Menu figures. numPaletteChanges gets 2 entries from StatsData.Init, and Copy and Merge use
	/// the shorter array length when the two sides differ.
	/// </summary>
	public class MenuStats
	{
        public float time = 0;
        public float[] numPaletteChanges; 

		public MenuStats()
		{
		}

		public void Copy(MenuStats other)
		{
			if (other == null)
			{
				return;
			}

			time = other.time;
			DebugTools.AssertWarning(numPaletteChanges.Length == other.numPaletteChanges.Length, "error copying not same palette array size");
			int size = Mathf.Min(numPaletteChanges.Length, other.numPaletteChanges.Length);
			for (int i = 0; i < size; ++i)
			{
				numPaletteChanges[i] = other.numPaletteChanges[i];
			}
		}

		public void Merge(MenuStats other, float mergeWeight)
		{
			if (other == null)
			{
				return;
			}

			// time takes other's value instead of an average.
			time = other.time;
			DebugTools.AssertWarning(numPaletteChanges.Length == other.numPaletteChanges.Length, "error copying not same palette array size");
			int size = Mathf.Min(numPaletteChanges.Length, other.numPaletteChanges.Length);
			for (int i = 0; i < size; ++i)
			{
				numPaletteChanges[i] = Mathf.Lerp(numPaletteChanges[i], other.numPaletteChanges[i], mergeWeight);
			}
		}
	}
#endregion
}
