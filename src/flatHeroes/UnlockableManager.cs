/*
 * Keeps one unlock status (Locked, Unlocked or Shown) per UnlockItem and works out from game
 * progress which items become available. Awake publishes the instance, and Init must run before
 * anything else: it allocates the status array and loads it from SaveGameManager. Loading then
 * applies the items that Publishing grants by default. CheckForNewUnlocks runs each rule group,
 * gathers the items that qualify, marks them Unlocked, saves and raises onSomethingUnlocked. The
 * nested action runs that check and queues the unlock message, plus a palette change in the
 * survival demo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using lemon;

namespace flatHeroes{
public class UnlockableManager : MonoBehaviour
{
	//---------------------------------------------------
	// Public types
	//---------------------------------------------------
	public enum UnlockItem
	{
		/// <summary>
		/// Members are numbered in order from 0, so each group is a run of consecutive values:
		/// modes 0–6, speed runs 7–20, dark worlds 21–34, palettes 35–65 and Count 66. The Is*
		/// range checks and the index arithmetic depend on this order. There is no World12 member,
		/// so offsets past 11 do not match the number in the member name.
		/// </summary>
		GameModeZones=0,
		GameModeDeathMatch,
		GameModeRunner,
		GameModeCatch,
		GameModeFlatBall,
		GameModeChallenges,
		GameModeTrials,
		
		SpeedRunWorld1,
		SpeedRunWorld2,
		SpeedRunWorld3,
		SpeedRunWorld4,
		SpeedRunWorld5,
		SpeedRunWorld6,
		SpeedRunWorld7,
		SpeedRunWorld8,
		SpeedRunWorld9,
		SpeedRunWorld10,
		SpeedRunWorld11,
		SpeedRunWorld13,
		SpeedRunWorld14,
		SpeedRunWorld15,

		DarkWorld1,
		DarkWorld2,
		DarkWorld3,
		DarkWorld4,
		DarkWorld5,
		DarkWorld6,
		DarkWorld7,
		DarkWorld8,
		DarkWorld9,
		DarkWorld10,
		DarkWorld11,
		DarkWorld13,
		DarkWorld14,
		DarkWorld15,

		PalettePrototype5,
		PaletteNeonPunk,
		PaletteChik,
		PaletteThe80s,
		PaletteNeat,
		PaletteSoftCold,
		PaletteVintage,
		PalettePlayTime,
		PaletteFastFlow,
		PaletteTropical,
		PaletteYumi,
		PaletteEmoKid,
		PaletteEmoPlay,
		PaletteVanilla,
		Palette1stAprils,
		PaletteImperial,
		PaletteWinter,
		PaletteIceCream,
		PaletteFall,
		PaletteEmo,
		PaletteMinimal,
		PaletteThe90s,
		PaletteExcitement,

		PaletteBlackAndWhite,
		PaletteFlat,
		PaletteHotLine,
		PaletteThisBoy,
		PaletteHappyPixels,
		PaletteSuperHot,
		PaletteSoloKatana,

		PaletteSteampunk,
		Count
	}

	/// <summary>
	/// Every Is*Unlocked query treats Unlocked and Shown alike, as "not Locked". CheckForNewUnlocks
	/// sets newly earned items to Unlocked, while defaults and SetShownStatus write Shown.
	/// </summary>
	public enum UnlockStatus
	{
		Locked,
		Unlocked,
		Shown
	}

	//---------------------------------------------------
	// Consts
	//---------------------------------------------------
	static UnlockableManager ms_instance;

	const UnlockItem m_firsSpeedrunToUnlock = UnlockItem.SpeedRunWorld1;
	const UnlockItem m_lastSpeedrunToUnlock = UnlockItem.SpeedRunWorld15;

	const UnlockItem m_firstMode = UnlockItem.GameModeZones;
	const UnlockItem m_lastMode  = UnlockItem.GameModeCatch;	// Last unlocked item

	const UnlockItem m_firstDarkWorld = UnlockItem.DarkWorld1;
	const UnlockItem m_lastDarkWorld  = UnlockItem.DarkWorld15;

	const UnlockItem m_firstPalette = UnlockItem.PalettePrototype5;
	const UnlockItem m_lastPalette  = UnlockItem.PaletteSteampunk;

	/// <summary>
	/// The special palettes are a consecutive run, values 58–64, inside the wider palette range.
	/// </summary>
	const UnlockItem m_firstSpecialPalette = UnlockItem.PaletteBlackAndWhite;	// Special palettes are wether they can be unlockable or not
	const UnlockItem m_lastSpecialPalette  = UnlockItem.PaletteSoloKatana;		// (and consecutive)

	//---------------------------------------------------
	// Members
	//---------------------------------------------------
	UnlockStatus[] m_unlocks;

	/// <summary>
	/// Reused on every CheckForNewUnlocks call. It is cleared at the start of each pass and
	/// returned by reference, so a caller that keeps the list sees it emptied on the next check.
	/// </summary>
	List<UnlockItem> m_newUnlockedItems;

	/// <summary>
	/// UnlockItem.Count means no item has been chosen yet. Otherwise it holds the first mode or
	/// dark world added in the current pass, whose cutscene was prewarmed.
	/// </summary>
	UnlockItem m_cutsceneLockedItem;

	/// <summary>
	/// Competitive playtime read from the save. CheckNewVersusUnlocks adds it to GameStats' total
	/// to get the overall time.
	/// </summary>
	float m_previousTimeInCompetitiveModes;

	// Actions
	CheckUnlocksAndShowMessageAction m_checkUnlocksAndShowMessageAction;
	/// <summary>
	/// Returns null members until Init has run on the instance.
	/// </summary>
	public static Action checkUnlocksAndShowMessageAction { get { return Get().m_checkUnlocksAndShowMessageAction; } }

	//---------------------------------------------------
	// Events
	//---------------------------------------------------
	public static lemon.Event onSomethingUnlocked = new lemon.Event();

	//---------------------------------------------------
	// Public methods
	//---------------------------------------------------
	void Awake()
	{
		// Get() returns whatever Awake stored here, so calls made before this component wakes get
		// null.
		ms_instance = this;
	}

	public void Init()
	{
		// The array must exist before LoadData, which writes into it. Its length is Count, so
		// every enum value except Count is a valid index.
		m_unlocks = new UnlockStatus[(int)UnlockItem.Count];
		m_newUnlockedItems = new List<UnlockItem>();
		m_cutsceneLockedItem = UnlockItem.Count;

		m_checkUnlocksAndShowMessageAction = new CheckUnlocksAndShowMessageAction();
		
		LoadData();
	}

	/// <summary>
	/// Writes Shown for each item the current Publishing setup grants. Per-change saving is turned
	/// off during the run so dozens of SetShownStatus calls do not each write the save, and it is
	/// turned back on at the end. Repeated items are harmless because the write is the same. This
	/// runs after the saved statuses are loaded, so it overrides them, including turning an
	/// Unlocked item into Shown.
	/// </summary>
	public void UnlockDefaultItems()
	{
		m_saveEveryChange = false;
		// The different unlocks defined by each publishing type
		if (Publishing.Get().content ==Publishing.Content.DaDemo)
		{
			SetShownStatus(UnlockItem.GameModeDeathMatch);
			SetShownStatus(UnlockItem.PaletteMinimal);
			SetShownStatus(UnlockItem.PaletteThe80s);
			SetShownStatus(UnlockItem.PaletteFastFlow);
		}
		else if (Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo)
		{
			SetShownStatus(UnlockItem.GameModeZones);
			SetShownStatus(UnlockItem.PaletteNeat);
			SetShownStatus(UnlockItem.PaletteMinimal);
			SetShownStatus(UnlockItem.PaletteThe80s);
		}

		// Link to publishing varibles
		if (Publishing.Get().modesUnlocked || Publishing.Get().content == Publishing.Content.TestEvent)
		{
			SetShownStatus(UnlockItem.GameModeChallenges);
			SetShownStatus(UnlockItem.GameModeDeathMatch);
			SetShownStatus(UnlockItem.GameModeRunner);
			SetShownStatus(UnlockItem.GameModeCatch);
			SetShownStatus(UnlockItem.GameModeTrials);
			SetShownStatus(UnlockItem.GameModeChallenges);
		}
		if (Publishing.Get().darkWorldsUnlocked)
		{
			SetShownStatus(UnlockItem.DarkWorld1);
			SetShownStatus(UnlockItem.DarkWorld2);
			SetShownStatus(UnlockItem.DarkWorld3);
			SetShownStatus(UnlockItem.DarkWorld4);
			SetShownStatus(UnlockItem.DarkWorld5);
			SetShownStatus(UnlockItem.DarkWorld6);
			SetShownStatus(UnlockItem.DarkWorld7);
			SetShownStatus(UnlockItem.DarkWorld8);
			SetShownStatus(UnlockItem.DarkWorld9);
			SetShownStatus(UnlockItem.DarkWorld10);
		}
		if (Publishing.Get().palletesUnlocked)
		{
			SetShownStatus(UnlockItem.PalettePrototype5);
			SetShownStatus(UnlockItem.PaletteThe80s);
			SetShownStatus(UnlockItem.PaletteChik);
			SetShownStatus(UnlockItem.PaletteNeonPunk);
			SetShownStatus(UnlockItem.PaletteVintage);
			SetShownStatus(UnlockItem.PalettePlayTime);
			SetShownStatus(UnlockItem.PaletteFastFlow);
			SetShownStatus(UnlockItem.PaletteYumi);
			SetShownStatus(UnlockItem.PaletteNeat);
			SetShownStatus(UnlockItem.PaletteSoftCold);
			SetShownStatus(UnlockItem.PaletteSteampunk);
			SetShownStatus(UnlockItem.PaletteTropical);
			SetShownStatus(UnlockItem.PaletteImperial);
			SetShownStatus(UnlockItem.PaletteMinimal);
			SetShownStatus(UnlockItem.PaletteThe90s);
			SetShownStatus(UnlockItem.PaletteBlackAndWhite);
		}
		if (Publishing.Get().crazyPalettesUnlocked)
		{
			SetShownStatus(UnlockItem.PaletteThisBoy);
			SetShownStatus(UnlockItem.PaletteHotLine);
			SetShownStatus(UnlockItem.PaletteHappyPixels);
			SetShownStatus(UnlockItem.PaletteSuperHot);
			SetShownStatus(UnlockItem.PaletteSoloKatana);
		}
		if (Publishing.Get().allPalettesUnlocked)
		{
			SetShownStatus(UnlockItem.PalettePrototype5);
			SetShownStatus(UnlockItem.PaletteThe80s);
			SetShownStatus(UnlockItem.PaletteChik);
			SetShownStatus(UnlockItem.PaletteNeonPunk);
			SetShownStatus(UnlockItem.PaletteVintage);
			SetShownStatus(UnlockItem.PalettePlayTime);
			SetShownStatus(UnlockItem.PaletteFastFlow);
			SetShownStatus(UnlockItem.PaletteYumi);
			SetShownStatus(UnlockItem.PaletteNeat);
			SetShownStatus(UnlockItem.PaletteSoftCold);
			SetShownStatus(UnlockItem.PaletteSteampunk);
			SetShownStatus(UnlockItem.PaletteTropical);
			SetShownStatus(UnlockItem.PaletteImperial);
			SetShownStatus(UnlockItem.PaletteMinimal);
			SetShownStatus(UnlockItem.PaletteThe90s);
			SetShownStatus(UnlockItem.PaletteBlackAndWhite);
			SetShownStatus(UnlockItem.PaletteThisBoy);
			SetShownStatus(UnlockItem.PaletteHotLine);
			SetShownStatus(UnlockItem.PaletteSuperHot);
			SetShownStatus(UnlockItem.PaletteEmoKid);
			SetShownStatus(UnlockItem.PaletteFall);
			SetShownStatus(UnlockItem.PaletteEmoPlay);
			SetShownStatus(UnlockItem.PaletteVanilla);
			SetShownStatus(UnlockItem.PaletteWinter);
			SetShownStatus(UnlockItem.PaletteIceCream);
			SetShownStatus(UnlockItem.PaletteEmo);
			SetShownStatus(UnlockItem.Palette1stAprils);
		}
		if (Publishing.Get().levelsUnlocked)
		{
			// If all levels unlocked then mark all levels as completed
			MarkLevelsAsCompleted(null);
		}
		m_saveEveryChange = true;
	}

	/// <summary>
	/// For both the normal worlds (false) and the dark worlds (true), unlocks every world and its
	/// last level, found as level count minus 1. The data argument is not read, and the only call
	/// here passes null.
	/// </summary>
	void MarkLevelsAsCompleted(lemon.Event data)
	{
		for (int f = 0; f < Game.coopWaves.GetNumWorlds(false); f++)
		{
			Game.coopWaves.UnlockWorld(f, false);
			Game.coopWaves.UnlockLevel(f, Game.coopWaves.GetNumLevelsInWorld(f, false) - 1, false);
		}
		for (int i = 0; i < Game.coopWaves.GetNumWorlds(true); i++)
		{
			Game.coopWaves.UnlockWorld(i, true);
			Game.coopWaves.UnlockLevel(i, Game.coopWaves.GetNumLevelsInWorld(i, true) - 1, true);
		}
	}

	public static UnlockableManager Get()
	{
		return ms_instance;
	}

	public static bool IsPalette(UnlockItem unlockItem)
	{
		// The bounds equal m_firstPalette and m_lastPalette, values 35–65.
		return unlockItem >= UnlockItem.PalettePrototype5 && unlockItem <= UnlockItem.PaletteSteampunk;
	}

	public static bool IsSpecialPalette(UnlockItem unlockItem)
	{
		return unlockItem >= UnlockItem.PaletteBlackAndWhite && unlockItem <= m_lastSpecialPalette;
	}

	public static bool IsDarkWorld(UnlockItem unlockItem)
	{
		return unlockItem >= UnlockItem.DarkWorld1 && unlockItem <= UnlockItem.DarkWorld15;
	}

	public static bool IsMode(UnlockItem unlockItem)
	{
		// The range stops at GameModeCatch (value 3), so FlatBall, Challenges and Trials do not
		// count as modes here. That affects the cutscene choice in AddItemToUnlock and the
		// per-pass limit on modes in CheckNewVersusUnlocks.
		return unlockItem >= UnlockItem.GameModeZones && unlockItem <= UnlockItem.GameModeCatch;
	}

	public static bool IsSpeedRun(UnlockItem unlockItem)
	{
		return unlockItem >= UnlockItem.SpeedRunWorld1 && unlockItem <= UnlockItem.SpeedRunWorld15;
	}

	/// <summary>
	/// The offset from the first palette is the list index. For example, PaletteNeat gives 39 − 35
	/// = 4 and PaletteSteampunk gives 30. Callers must pass a palette, since any other item gives a
	/// negative or out-of-range index.
	/// </summary>
	public static Palette GetPalette(UnlockItem unlockItem)
	{
		int paletteIndex = (int)unlockItem - (int)UnlockItem.PalettePrototype5;
		return StyleManager.palettesList[paletteIndex];
	}

	public static int GetSpeedrunWorldIndex(UnlockItem unlockItem)
	{
		// Gives a 0-based index: SpeedRunWorld1 gives 0 and SpeedRunWorld3 gives 2. Items before
		// the speed-run range are clamped to −1, for example GameModeZones gives 0 − 7 = −7, which
		// becomes −1.
		int index = (int)unlockItem-(int)UnlockItem.SpeedRunWorld1;
		return Mathf.Max(index, -1);
	}

	public static int GetDarkWorldIndex(UnlockItem unlockItem)
	{
		// Gives a 1-based index, unlike the speed-run version: DarkWorld1 gives 1 and DarkWorld3
		// gives 3. Earlier items clamp to −1, for example GameModeZones gives −20, which becomes
		// −1.
		int index = (int)unlockItem-(int)UnlockItem.DarkWorld1+1;
		return Mathf.Max(index, -1);
	}

	public UnlockStatus GetUnlockStatus(UnlockItem unlockItem)
	{
		return m_unlocks[(int)unlockItem];
	}

	public bool IsPalletteUnlocked(PaletteName palette)
	{
		// Assumes PaletteName values line up in order with the palette members starting at
		// PalettePrototype5, so PaletteName value 4 maps to item 39.
		UnlockItem unlockItem = (UnlockItem)((int)palette + (int)UnlockItem.PalettePrototype5);
		return GetUnlockStatus(unlockItem) != UnlockStatus.Locked;
	}

	public bool IsModeUnlocked(Game.Mode mode)
	{
		// Assumes Game.Mode values are identical to the mode members, which start at 0.
		UnlockItem unlockItem = (UnlockItem)mode;
		return GetUnlockStatus(unlockItem) != UnlockStatus.Locked;
	}

	public bool IsSpeedRunUnlocked(int worldIndex)
	{
		// worldIndex is 1-based: 1 maps to SpeedRunWorld1 (7) and 3 maps to item 9.
		UnlockItem unlockItem = (UnlockItem)((int)(UnlockItem.SpeedRunWorld1) + worldIndex-1);
		return GetUnlockStatus(unlockItem) != UnlockStatus.Locked;
	}

	public bool IsDarkWorldUnlocked(int worldIndex)
	{
		UnlockItem unlockItem = (UnlockItem)((int)(UnlockItem.DarkWorld1) + worldIndex-1);
		return GetUnlockStatus(unlockItem) != UnlockStatus.Locked;
	}

	/// <summary>
	/// available stays true only while every status checked so far is Locked. The loop condition
	/// stops at the first item that is not Locked, and the negated result means at least one was
	/// found.
	/// </summary>
	public bool IsAnyDarkWorldUnlocked()
	{
		bool available = true;
		for (int i =(int) UnlockItem.DarkWorld1; i < (int)UnlockItem.DarkWorld15 && available; i++)
		{
			available &= GetUnlockStatus((UnlockItem) i) == UnlockStatus.Locked;
		}
		return !available;
	}

	public void SetShownStatus(UnlockItem unlockItem)
	{
		// Writes Shown whatever the current status, even if the item was Unlocked. It saves at
		// once unless UnlockDefaultItems has paused saving.
		m_unlocks[(int)unlockItem] = UnlockStatus.Shown;
		if (m_saveEveryChange)
		{
			SaveData();
		}
	}

	/// <summary>
	/// Runs the rule groups in a fixed order and collects the items that qualify. Statuses are only
	/// written after all groups have run. Until then every AddItemToUnlock check sees the status
	/// from before this pass, so an item reached by two rules in one pass, such as DarkWorld2 from
	/// series 5 and from dark world 1, is added to the list twice.
	/// </summary>
	public List<UnlockItem> CheckForNewUnlocks()
	{
		// Reset new unlocked item array
		m_newUnlockedItems.Clear();
		
		// Resetting the sentinel lets this pass prewarm a new cutscene.
		m_cutsceneLockedItem = UnlockItem.Count;
		
		// Runs first while the list is still empty, so its count of modes already picked in this
		// pass starts at 0.
		CheckNewVersusUnlocks();
		
		CheckNewWavesUnlocks();
		
		CheckNewDarkWavesUnlocks();

		CheckNewSurvivalUnlocks();

		if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
		{
			CheckNewSurvivalDemoUnlocks();
		}

		for (int i = 0; i < m_newUnlockedItems.Count; i++)
		{
			m_unlocks[(int) m_newUnlockedItems[i]] = UnlockStatus.Unlocked;
		}

		// Saves only when something changed, while the event is dispatched on every call,
		// including when nothing was unlocked.
		if (m_newUnlockedItems.Count > 0)
		{
			SaveData();
		}
		
		onSomethingUnlocked.Dispatch();
		
		return m_newUnlockedItems;
	}

	//---------------------------------------------------
	// Private methods
	//---------------------------------------------------
	void CheckNewWavesUnlocks()
	{
		// Palettes
		if (CheckWorldIsCompleted(0, false))
		{	// Complete Series1 -> Fast flow
			// CheckWorldIsCompleted requires every level of the world except level 0, while the
			// mode and dark-world rules below only look at the last level.
			AddItemToUnlock(UnlockItem.PaletteFastFlow);
		}
		if (CheckWorldIsCompleted(1, false))
		{	// Complete Series2 -> Play time
			AddItemToUnlock(UnlockItem.PalettePlayTime);
		}
		if (CheckWorldIsCompleted(2, false))
		{	// Complete Series3 -> Tropical
			AddItemToUnlock(UnlockItem.PaletteTropical);
		}
		if (CheckWorldIsCompleted(3, false))
		{	// Complete Series4 -> Yummy
			AddItemToUnlock(UnlockItem.PaletteYumi);
		}
		if (CheckWorldIsCompleted(4, false))
		{	// Complete Series5 -> Vintage
			AddItemToUnlock(UnlockItem.PaletteVintage);
		}
		if (CheckWorldIsCompleted(5, false))
		{	// Complete Series6 -> Imperial
			AddItemToUnlock(UnlockItem.PaletteImperial);
		}
		if (CheckWorldIsCompleted(6, false))
		{	// Complete Series7 -> 90's
			AddItemToUnlock(UnlockItem.PaletteThe90s);
		}
		if (CheckWorldIsCompleted(7, false))
		{	// Complete Series8 -> Chik
			AddItemToUnlock(UnlockItem.PaletteChik);
		}
		if (CheckWorldIsCompleted(8, false))
		{	// Complete Series9 -> Neon punk
			AddItemToUnlock(UnlockItem.PaletteNeonPunk);
		}
		if (CheckWorldIsCompleted(9, false))
		{	// Complete Series10 -> Super Hot
			AddItemToUnlock(UnlockItem.PaletteSuperHot);
		}


		// Modes
		if (CheckLastLevelCompleted(2, false))
		{	// Complete Series3 -> Challenges mode
			AddItemToUnlock(UnlockItem.GameModeChallenges);
		}

		// Dark worlds
		if (CheckLastLevelCompleted(3, false))
		{	// Complete Series4 -> Run Dark world 1
			AddItemToUnlock(UnlockItem.DarkWorld1);
		}
		if (CheckLastLevelCompleted(4, false))
		{	// Complete Series5 -> Run Dark world 2
			AddItemToUnlock(UnlockItem.DarkWorld2);
		}
		if (CheckLastLevelCompleted(5, false))
		{	// Complete Series6 -> Run Dark world 3
			AddItemToUnlock(UnlockItem.DarkWorld3);
		}
		if (CheckLastLevelCompleted(6, false))
		{	// Complete Series7 -> Run Dark world 4
			AddItemToUnlock(UnlockItem.DarkWorld4);
		}
		if (CheckLastLevelCompleted(7, false))
		{	// Complete Series8 -> Run Dark world 5
			AddItemToUnlock(UnlockItem.DarkWorld5);
		}
		if (CheckLastLevelCompleted(8, false))
		{	// Complete Series9 -> Run Dark world 6
			AddItemToUnlock(UnlockItem.DarkWorld6);
		}
		if (CheckLastLevelCompleted(9, false))
		{	// Complete Series10 -> Run Dark world 7
			AddItemToUnlock(UnlockItem.DarkWorld7);
		}
	}
	
	void CheckNewDarkWavesUnlocks()
	{
		// Dark worlds
		if (CheckLastLevelCompleted(0, true))
		{	// Complete Dark world 1 -> Run Dark world 2
			AddItemToUnlock(UnlockItem.DarkWorld2);
		}
		if (CheckLastLevelCompleted(1, true))
		{	// Complete Dark world 2 -> Run Dark world 3
			AddItemToUnlock(UnlockItem.DarkWorld3);
		}
		if (CheckLastLevelCompleted(2, true))
		{	// Complete Dark world 3 -> Run Dark world 4
			AddItemToUnlock(UnlockItem.DarkWorld4);
		}
		if (CheckLastLevelCompleted(3, true))
		{	// Complete Dark world 4 -> Run Dark world 5
			AddItemToUnlock(UnlockItem.DarkWorld5);
		}
		if (CheckLastLevelCompleted(4, true))
		{	// Complete Dark world 5 -> Run Dark world 6
			AddItemToUnlock(UnlockItem.DarkWorld6);
		}
		if (CheckLastLevelCompleted(5, true))
		{	// Complete Dark world 6 -> Run Dark world 7
			AddItemToUnlock(UnlockItem.DarkWorld7);
		}
		if (CheckLastLevelCompleted(6, true))
		{	// Complete Dark world 7 -> Run Dark world 8
			AddItemToUnlock(UnlockItem.DarkWorld8);
		}
		if (CheckLastLevelCompleted(7, true))
		{	// Complete Dark world 8 -> Run Dark world 9
			AddItemToUnlock(UnlockItem.DarkWorld9);
		}
		if (CheckLastLevelCompleted(8, true))
		{	// Complete Dark world 9 -> Run Dark world 10
			AddItemToUnlock(UnlockItem.DarkWorld10);
		}
		if (CheckLastLevelCompleted(9, true))
		{	// Complete Dark world 10 -> This boy palette
			AddItemToUnlock(UnlockItem.PaletteThisBoy);
		}
	}

	void CheckNewSurvivalUnlocks()
	{
		if (CheckSurvivalPoints(10000))
			AddItemToUnlock(UnlockItem.PaletteBlackAndWhite);
	}

	/// <summary>
	/// Recomputes total competitive time and writes it to the save on every check. Modes unlock in
	/// a fixed order and at most one per pass, because each later mode requires unlockedModesCount
	/// to still be 0. For example, at time 800 with all four modes locked, only Zones is added now,
	/// and DeathMatch is added on the next pass.
	/// </summary>
	void CheckNewVersusUnlocks()
	{
		float totaltime = GameStats.GetTotalTimeInCompetitiveModes() + m_previousTimeInCompetitiveModes;
		SaveGameManager.Get().SetTimeInCompetitiveMode(totaltime);
		SaveGameManager.Get().SaveData();

		// Modes
		int unlockedModesCount = 0;
		for (int i = 0; i < m_newUnlockedItems.Count; i++)
		{
			unlockedModesCount += Utils.BoolToInt(IsMode(m_newUnlockedItems[i]));
		}
		if (unlockedModesCount == 0 && GetUnlockStatus(UnlockItem.GameModeZones) == UnlockStatus.Locked && totaltime > 30f)
		{
			AddItemToUnlock(UnlockItem.GameModeZones);
			unlockedModesCount++;
		}
		if (unlockedModesCount == 0 && GetUnlockStatus(UnlockItem.GameModeDeathMatch) == UnlockStatus.Locked && totaltime > 120f)
		{
			AddItemToUnlock(UnlockItem.GameModeDeathMatch);
			unlockedModesCount++;
		}
		if (unlockedModesCount == 0 && GetUnlockStatus(UnlockItem.GameModeRunner) == UnlockStatus.Locked && totaltime > 400)
		{
			AddItemToUnlock(UnlockItem.GameModeRunner);
			unlockedModesCount++;
		}
		if (unlockedModesCount == 0 && GetUnlockStatus(UnlockItem.GameModeCatch) == UnlockStatus.Locked && totaltime > 700)
		{
			AddItemToUnlock(UnlockItem.GameModeCatch);
			unlockedModesCount++;
		}

		// Palettes
		if (GetUnlockStatus(UnlockItem.PalettePrototype5) == UnlockStatus.Locked && totaltime>1000)
		{
			AddItemToUnlock(UnlockItem.PalettePrototype5);
		}
	}

	/// <summary>
	/// Same time bookkeeping as the versus rules, with the demo's palette rewards.
	/// </summary>
	void CheckNewDaDemoUnlocks()
	{
		float totaltime = GameStats.GetTotalTimeInCompetitiveModes() + m_previousTimeInCompetitiveModes;
		SaveGameManager.Get().SetTimeInCompetitiveMode(totaltime);
		SaveGameManager.Get().SaveData();

		// Series 1&2 completed
		if (CheckLastLevelCompleted(0, false))
		{	
			AddItemToUnlock(UnlockItem.PaletteNeat);
		}
		if (CheckLastLevelCompleted(1, false))
		{	
			AddItemToUnlock(UnlockItem.PaletteYumi);
		}

		// Palettes
		if (GetUnlockStatus(UnlockItem.PaletteThe90s) == UnlockStatus.Locked && totaltime>120f)
		{
			AddItemToUnlock(UnlockItem.PaletteThe90s);
		}
	}

	/// <summary>
	/// Thresholds add up: a highscore of 50 qualifies for Yumi and Neat. The analytics event is
	/// sent each time a threshold is met, even if AddItemToUnlock then skips the item because it is
	/// already unlocked. The session count in the event name is capped at 9, and the first event
	/// does not carry the sessions attribute.
	/// </summary>
	void CheckNewSurvivalDemoUnlocks()
	{
		int sessions = Mathf.Min(Game.challengeMode.numSessions, 9);
		float highscore = Game.challengeMode.highScoreTimer;
		if (highscore > 30)
		{
			AddItemToUnlock(UnlockItem.PaletteYumi);
			string unlockName = "Unlocked Palette Yummi " + sessions;
			Dictionary<string, object> customAttributes = new Dictionary<string, object>();
			customAttributes.Add("score", highscore);
			customAttributes.Add("retries", Game.challengeMode.numMissileDemoAttemps);
			UnityAnalyticsIntegration.CustomEvent(unlockName, customAttributes);
		}
		if (highscore > 45)
		{
			AddItemToUnlock(UnlockItem.PaletteNeat);
			string unlockName = "Unlocked Palette Neat " + sessions;
			Dictionary<string, object> customAttributes = new Dictionary<string, object>();
			customAttributes.Add("score", highscore);
			customAttributes.Add("retries", Game.challengeMode.numMissileDemoAttemps);
			customAttributes.Add("sessions", Game.challengeMode.numSessions);
			UnityAnalyticsIntegration.CustomEvent(unlockName, customAttributes);
		}
		if (highscore > 60)
		{
			AddItemToUnlock(UnlockItem.PaletteSteampunk);
			string unlockName = "Unlocked Palette Steampunk " + sessions;
			Dictionary<string, object> customAttributes = new Dictionary<string, object>();
			customAttributes.Add("score", highscore);
			customAttributes.Add("retries", Game.challengeMode.numMissileDemoAttemps);
			customAttributes.Add("sessions", Game.challengeMode.numSessions);
			UnityAnalyticsIntegration.CustomEvent(unlockName, customAttributes);
		}
		if (highscore > 85)
		{
			AddItemToUnlock(UnlockItem.PaletteNeonPunk);
			string unlockName = "Unlocked Palette NeonPunk " + sessions;
			Dictionary<string, object> customAttributes = new Dictionary<string, object>();
			customAttributes.Add("score", highscore);
			customAttributes.Add("retries", Game.challengeMode.numMissileDemoAttemps);
			customAttributes.Add("sessions", Game.challengeMode.numSessions);
			UnityAnalyticsIntegration.CustomEvent(unlockName, customAttributes);
		}
	}

	/// <summary>
	/// Items that are already Unlocked or Shown are skipped, so defaults and earlier unlocks are
	/// never reported again.
	/// </summary>
	void AddItemToUnlock(UnlockItem item)
	{
		// Check that it is readly locked
		if (GetUnlockStatus(item) != UnlockStatus.Locked)
		{
			return;
		}
		if (IsDarkWorld(item) || IsMode(item))
		{
			// Only the first mode or dark world in a pass gets its cutscene prewarmed and
			// recorded; later ones are still unlocked but leave the sentinel alone.
			if (m_cutsceneLockedItem == UnlockItem.Count)
			{
				UnlockModeCutscenes.PrewarmCutscene(item);
				m_cutsceneLockedItem = item;
			}
		}
		m_newUnlockedItems.Add(item);
	}

	//---------------------------------------------------
	// Helper methods
	//---------------------------------------------------
	public void LockItem(UnlockItem item)
	{
		// Changes memory only and does not save; the change is persisted by the next SaveData.
		m_unlocks[(int) item] = UnlockStatus.Locked;
	}

	public bool CheckWorldIsCompleted(int worldIndex, bool darkWorld)
	{
		// Returns false only when worldIndex is larger than the world count. The level count comes
		// from levelSchedulerListWorlds whatever the darkWorld flag says.
		if (Game.coopWaves.levelSchedulerListWorlds.GetNumWorlds() < worldIndex)
		{
			return false;
		}
		bool completed = true;
		// Checks levels 1 to count − 1 and skips level 0. A world with one level or fewer returns
		// true.
		for (int i = 1, num = Game.coopWaves.levelSchedulerListWorlds.GetNumLevelsInWorld(worldIndex); i < num; i++)
		{
			completed &= Game.coopWaves.IsLevelCompleted(worldIndex, i, darkWorld);
		}
		return completed;
	}
	public bool CheckLastLevelCompleted(int worldIndex, bool darkWorld)
	{
		// The last level is count − 1; a world of 10 levels checks index 9.
		int index = Game.coopWaves.levelSchedulerListWorlds.GetNumLevelsInWorld(worldIndex)-1;
		return Game.coopWaves.IsLevelCompleted(worldIndex, index, darkWorld);
	}
	public bool CheckSurvivalPoints(int goalScore)
	{
		// The result is whatever challengeMode.CanIBuyThis reports for this score.
		return Game.challengeMode.CanIBuyThis(goalScore);
	}
	
	//---------------------------------------------------
	// Save & load
	//---------------------------------------------------
	bool m_saveEveryChange = true;
	/// <summary>
	/// Nothing is written for the survival demo or for any demo content. Unlocks there last
	/// only for the session.
	/// </summary>
	public void SaveData()
	{
		// Temporal de mientras no se querde quedar en disco bien, no queremos que hayan nuevos desbloqueos
		if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo ||
			(Publishing.Get().content == Publishing.Content.DaDemo && DaDemoSettings.Get().content <= DaDemoSettings.Content.Store))
		{
			return;
		}
		// Writes every item's status by enum value, from 0 up to but not including Count.
		for (int i = 0; i < (int)UnlockItem.Count; i++)
		{
			SaveGameManager.Get().SetUnlockState((UnlockItem)i, m_unlocks[i]);
		}
		// Hack: forcing 1stAprils item to be locked
		SaveGameManager.Get().SetUnlockState(UnlockItem.Palette1stAprils, UnlockStatus.Locked);
		SaveGameManager.Get().SaveData();
	}

	public void LoadData()
	{
		for (int i = 0; i < (int)UnlockItem.Count; i++)
		{
			m_unlocks[i] = SaveGameManager.Get().GetUnlockState((UnlockItem)i);
		}

		m_previousTimeInCompetitiveModes = SaveGameManager.Get().GetTimeInCompetitiveMode();
		// Applied after the loaded statuses so defaults override them. With levelsUnlocked set
		// this calls into Game.coopWaves, which must already exist here.
		UnlockDefaultItems();

		// Create message that is shown after a palette is unlocked
		UnlockItemMessage.Create();

		// Signals ParallelLoadManager that this manager is done; this is the last step of loading.
		ParallelLoadManager.Get().SetLoaded(ParallelLoadManager.ItemsToLoad.UnlockManger);
	}

	/// <summary>
	/// Same work as LoadData, spread over frames: one status per frame, then the time, then waiting
	/// for Game.coopWaves before defaults are applied, since the level data is needed.
	/// </summary>
	IEnumerator LoadDataParallel()
	{
		SaveGameManager saveGameManager = SaveGameManager.Get();
		int numItems = (int)UnlockItem.Count;
		for (int i = 0; i < numItems; i++)
		{
			m_unlocks[i] = saveGameManager.GetUnlockState((UnlockItem)i);
			yield return null;
		}

		m_previousTimeInCompetitiveModes = saveGameManager.GetTimeInCompetitiveMode();
		yield return null;

		while (Game.coopWaves == null)	// Need to wait until levels are loaded to know how many worlds are unlocked
		{
			yield return null;
		}
		UnlockDefaultItems();
		// Create message that is shown after a palette is unlocked
		UnlockItemMessage.Create();
		ParallelLoadManager.Get().SetLoaded(ParallelLoadManager.ItemsToLoad.UnlockManger);
		yield return null;
	}

	//---------------------------------------------------
	// Actions
	//---------------------------------------------------
	class CheckUnlocksAndShowMessageAction : WrapAction
	{
		/// <summary>
		/// Reused across runs and cleared each time the action starts.
		/// </summary>
		ActionList m_unlockActions;
		public CheckUnlocksAndShowMessageAction() : base()
		{
			m_unlockActions = new ActionList();
			m_unlockActions.name = "unlock action";
		}

		/// <summary>
		/// Chooses the wrapped action when the action starts. The check runs here, and if nothing
		/// was unlocked the wrapped action is dummy. Otherwise the message receives the list, the
		/// scan runs backward so the last palette in the list is used, and the survival demo also
		/// queues a switch to that palette after the message.
		/// </summary>
		protected override void OnStart()
		{
			List<UnlockItem> newUnlocked = UnlockableManager.Get().CheckForNewUnlocks();
			action = Action.dummy;
			if (newUnlocked.Count == 0)
			{
				action = Action.dummy;
			}
			else
			{
				UnlockItemMessage.Get().unlockedItems = newUnlocked;
				Palette unlockedPalette = null;
				int paletteIndex = -1;
				for (int i = newUnlocked.Count - 1; i >= 0; i--)
				{
					if (IsPalette(newUnlocked[i]))
					{
						unlockedPalette = GetPalette(newUnlocked[i]);
						// Same offset as GetPalette, so this index matches the position in
						// StyleManager.palettesList.
						paletteIndex = (int)newUnlocked[i] - (int)UnlockItem.PalettePrototype5;
						break;
					}
				}
				m_unlockActions.Clear();
				m_unlockActions.Add(UnlockItemMessage.Get().Show());
				if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo && unlockedPalette != null)
				{
					ChangeColorPaletteAction.Get().specificPalette = paletteIndex;
					ChangeColorPaletteAction.Get().changeMode = ChangeColorPaletteAction.ChangeMode.SpecificPalette;
					m_unlockActions.Add(ChangeColorPaletteAction.Get());
				}
				action = m_unlockActions;
			}
			// action is assigned before base.OnStart runs.
			base.OnStart();
		}
	}
}
}
