/*
 * Holds a pending match configuration and pushes it into the running game in one step. Each
 * property setter marks the setup as modified, so Apply does nothing unless some value was
 * assigned since the last Apply. Apply installs the meta mode, flags the start as a new session
 * and asks the current meta mode to set up its match. For Transparent and Survival it then also
 * sets the game mode, optionally sizes the arena through GetScenarioSize, and loads a level.
 */
using UnityEngine;

namespace flatHeroes{
public partial class MatchSetup {
	int m_numRounds;
	int m_levelIndex;
	int m_numPlayers;
	bool m_modified; // Are there pending changes?
	/// <summary>
	/// Count acts as the "not chosen" value for these three enums; Reset writes it and Apply tests
	/// against it.
	/// </summary>
	Game.MetaMode m_metaMode = Game.MetaMode.Count;
	Game.Mode m_mode = Game.Mode.Count;
	ArenaSize m_arenaSize = ArenaSize.Count;

	public MatchSetup() {}

	//Setters tracking modification
	public Game.MetaMode metaMode { get { return m_metaMode; } set { m_metaMode = value; m_modified = true; } }
	public Game.Mode mode { get { return m_mode; } set { m_mode = value; m_modified = true; } }
	public int numRounds { get { return  m_numRounds;} set { m_numRounds = value; m_modified = true; }}
	public int levelIndex { get { return  m_levelIndex;} set { m_levelIndex = value; m_modified = true; }}
	public int numPlayers { get { return  m_numPlayers;} set { m_numPlayers = value; m_modified = true; }}
	public ArenaSize arenaSize { get { return  m_arenaSize;} set { m_arenaSize = value; m_modified = true; }}

	/// <summary>
	/// Puts mode, meta mode, level and arena size back to their unset values. Because it goes
	/// through the setters, it also marks the setup modified, so a following Apply still runs.
	/// numRounds and numPlayers keep their values.
	/// </summary>
	public void Reset()
	{
		mode = Game.Mode.Count;
		metaMode = Game.MetaMode.Count;
		levelIndex = 0;
		arenaSize = ArenaSize.Count;
	}
	// Applies changes that would otherwise be made in character scene menu
	public void Apply() {
		if(!m_modified) return;
		if (metaMode == Game.MetaMode.Count) {
			// Written to the field directly, an unset meta mode falls back to Transparent, which
			// then takes the level-loading branch below.
			m_metaMode = Game.MetaMode.Transparent;
		}
		if (mode == Game.Mode.Count && metaMode == Game.MetaMode.Count) {
			Debug.LogError ("Mode not set correctly before math start");
		}
		Game.Get().SetMetaMode(metaMode);
		GameMetaMode.startMode = GameMetaMode.Startmode.StartSession;
		GameMetaMode.current.SetupMatch ();
		switch (m_metaMode) {
		case Game.MetaMode.Transparent:
		case Game.MetaMode.Survival:
			
			Game.Get ().SetMode (mode);
			if (mode == Game.Mode.Count) {
				Debug.LogError ("Mode not set correctly before math start");
			}
			if(arenaSize != ArenaSize.Count) {
				ScenarioArea.ScenarioSize size = GetScenarioSize (arenaSize, mode, numPlayers);
				Game.Get ().GetScenarioArea ().DetermineNextSize (size);
			}
			// The second condition is in case of random survival. The game would start twice because there would be two level loads next
			if(GameMode.current != Game.challengeMode || Game.challengeMode.CurrentLevelIsRandomSurvival() == ChallengeMode.SurvivalSeed.None) {
				// A non-zero index picks a specific level. Index 0 continues with the scheduler's
				// next level, except in the SurvivalDemo distribution, where level 0 is loaded
				// explicitly.
				if(levelIndex != 0 || Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo) {
					GameMode.current.levelScheduler.LoadLevel (levelIndex, GameManagersSet.main);
				} else {
					GameMode.current.levelScheduler.LoadNextLevel (GameManagersSet.main);
				}
			}

			break;
		default:
			//Nothing
			break;
		}
		m_modified = false; // forget the master config.
	}


	/// <summary>
	/// Maps the menu's arena size to a scenario size. DeathMatch maps one to one, while Zones,
	/// Runner and Catch shift one step larger, e.g. Zones with Big gives Huge. Dyanmic sizes by
	/// player count, and Challenges and Coop are always Small. Any unlisted mode or arena size ends
	/// at the Medium fallback.
	/// </summary>
	public static ScenarioArea.ScenarioSize GetScenarioSize(ArenaSize arenaSize, Game.Mode mode, int numPlayers) {
		switch (mode) {
		case Game.Mode.DeathMatch:
			switch(arenaSize) {
			case ArenaSize.Small: return ScenarioArea.ScenarioSize.Small;
			case ArenaSize.Medium: return ScenarioArea.ScenarioSize.Medium;
			case ArenaSize.Big: return ScenarioArea.ScenarioSize.Big;
			case ArenaSize.Dyanmic: return ScenarioArea.GetScenarioSizeByNumPlayers(numPlayers);
			}
			break;
		case Game.Mode.Zones:
		case Game.Mode.Runner:
		case Game.Mode.Catch:
			switch(arenaSize) {
			case ArenaSize.Small: return ScenarioArea.ScenarioSize.Medium;
			case ArenaSize.Medium: return ScenarioArea.ScenarioSize.Big;
			case ArenaSize.Big: return ScenarioArea.ScenarioSize.Huge;
			case ArenaSize.Dyanmic: return ScenarioArea.GetScenarioSizeByNumPlayers(numPlayers);
			}
			break;
		case Game.Mode.Challenges:
		case Game.Mode.Coop:
			return ScenarioArea.ScenarioSize.Small;
		default:
			Debug.LogError("Not contempled mode: " + mode.ToString() + " asking for scenario size ");
			break;
		}
		return ScenarioArea.ScenarioSize.Medium;

	}
}}
