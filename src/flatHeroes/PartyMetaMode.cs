/*
 * Runs a party session: a set number of rounds, each a match in a competitive mode, followed by at
 * most one sudden-death match when the top two leaderboard scores end within 2 points.
 * GameMetaMode.startMode decides in GetNextMatchInfo whether the round schedule is rebuilt,
 * advanced or replayed. SetupMatch then hands the chosen MatchInfo to LoadMatch, which sets mode,
 * modifier, arena size, goal score and level. m_currentMatch and m_suddenDeathStarted are shared
 * by the scheduling, IsThereMoreMatches and the sudden-death check, and per-player points kept
 * here are reported as numRounds minus points.
 */
using UnityEngine;
using System.Collections.Generic;

namespace flatHeroes{
	public class PartyMetaMode : GameMetaMode {
		/// <summary>
		/// Round schedule of numRounds entries, rebuilt on each session start; m_currentMatch
		/// indexes the next one to hand out.
		/// </summary>
		GameMetaMode.MatchInfo[] m_matchesArray = null;
		List<GameMetaMode.MatchInfo> m_suddenDeathMatches = null;
		/// <summary>
		/// Starts at -1 so the first sudden-death pick is never shifted.
		/// </summary>
		int m_previousSuddenMatchIndex;

		public GameMode selectedMode = null;

		public int numRounds = 5;
		public float probabilityOf3TeamsWhenThereAre4players = 0.5f;
		/// <summary>
		/// Chances that LoadMatch swaps the default arena for its small or big variant, per active
		/// player count; the 2-player big chance has no initializer and starts at 0.
		/// </summary>
		public float probabilityOfSmallScenarioWhenThereAre4Players = 0.05f;
		public float probabilityOfSmallScenarioWhenThereAre3Players = 0.1f;
		public float probabilityOfSmallScenarioWhenThereAre2Players = 0.2f;
		public float probabilityOfBigScenarioWhenThereAre4Players = 0.3f;
		public float probabilityOfBigScenarioWhenThereAre3Players = 0.1f;
		public float probabilityOfBigScenarioWhenThereAre2Players;

		public LevelSchedulerParty partyScheduler;
		int m_currentMatch;
		bool m_suddenDeathStarted;
		int[] m_playerScores;

		/// <summary>
		/// Scores are sized by numPlayers2 and indexed by player index. The sudden-death list is
		/// built once here, while the round schedule waits for the first session start.
		/// </summary>
		public PartyMetaMode() {
			m_playerScores = new int[PlayerManager.main.numPlayers2];
			GenerateSuddenDeathMatches ();
		}

		void GenerateMatchInfo () {
			List<Game.Mode> gameModes = GetCompetitiveUnlockedModes ();
			int numModes = gameModes.Count;
			m_matchesArray = new GameMetaMode.MatchInfo[numRounds];
			m_currentMatch = 0;
			int matchIndex = 0;
			m_suddenDeathStarted = false;
			Game.Mode lastSelectedMode = Game.Mode.Count;

			// Fills the schedule in batches: each batch shuffles all unlocked modes and adds them
			// in order until numRounds is reached. For example, 5 rounds with 3 modes gives a full
			// batch of 3, then the first 2 of a second shuffle.
			for (int round = 0; round < numRounds;) {
				// Shuffle gameModes array
				for (int modeIndex = 0; modeIndex < numModes; modeIndex++) {
					int newModeIndex = Random.Range (0, numModes);
					Game.Mode tmp = gameModes [modeIndex];
					gameModes [modeIndex] = gameModes [newModeIndex];
					gameModes [newModeIndex] = tmp;
				}

				// Make sure there aren't 2 modes in a row
				if (gameModes [0] == lastSelectedMode) {
					gameModes[0] = gameModes [numModes - 1];
					gameModes[numModes - 1] = lastSelectedMode;
				}
				lastSelectedMode = gameModes [0];

				for (int orderedModeIndex = 0; orderedModeIndex < numModes && round < numRounds; orderedModeIndex++) {
					round++;
					GameMetaMode.MatchInfo newMatch = new GameMetaMode.MatchInfo();
					newMatch.mode = gameModes [orderedModeIndex];
					m_matchesArray [matchIndex++] = newMatch;
				}
			}

			// Reset scores
			for (int i = 0; i < PlayerManager.main.numPlayers2; i++) {
				// This runs on every schedule rebuild, so a new session or a restart from the
				// score screen starts from zero points.
				m_playerScores [i] = 0;
			}
		}

		/// <summary>
		/// m_currentMatch is post-incremented, so after a match is handed out it points one past
		/// it. RestartFromPause therefore replays index m_currentMatch - 1, clamped at 0. Null
		/// means the scheduled rounds are over.
		/// </summary>
		GameMetaMode.MatchInfo GetNextMatchInfo() {
			switch (GameMetaMode.startMode) {
			case GameMetaMode.Startmode.StartSession:
			case GameMetaMode.Startmode.RestartFromScoreScreen:
				// Rebuilding resets m_currentMatch to 0, so these starts hand out the first round
				// unless numRounds is 0 or less.
				GenerateMatchInfo ();
				if (m_currentMatch >= numRounds) {
					return null;
				}
				return m_matchesArray [m_currentMatch++];
			case GameMetaMode.Startmode.ContinueFromMatchToMatchScore:
				if (m_currentMatch >= numRounds) {
					return null;
				}
				return m_matchesArray [m_currentMatch++];
			case GameMetaMode.Startmode.RestartFromPause:
				return m_matchesArray [Mathf.Max (0, m_currentMatch - 1)];
			default:
				Debug.LogError ("Unknown MetaMode.StartMode");
				return m_matchesArray [0];
			}
		}

		GameMetaMode.MatchInfo GetRandomSuddenMatch() {
			int selectedMatch = Random.Range (0, m_suddenDeathMatches.Count);
			// Try to not repeat
			if (selectedMatch == m_previousSuddenMatchIndex) {
				// A repeat of the previous pick is bumped to the next entry, wrapping around; with
				// 8 entries, a repeated 7 becomes 0.
				selectedMatch = (selectedMatch + 1) % m_suddenDeathMatches.Count;
			}
			m_previousSuddenMatchIndex = selectedMatch;
			return m_suddenDeathMatches[selectedMatch];
		}

		/// <summary>
		/// base.SetupMatch runs in every branch, including after the error for an exhausted
		/// session.
		/// </summary>
		public override void SetupMatch() {
			GameMetaMode.MatchInfo nextMatch = GetNextMatchInfo ();
			if (nextMatch != null) {
				LoadMatch (nextMatch);
			} else if (IsItTimeForSuddenDeath()){
				m_suddenDeathStarted = true;
				LoadMatch(GetRandomSuddenMatch());
			} else {
				Debug.LogError ("Trying to continue a finished session");
			}
			base.SetupMatch ();
		}

		void LoadMatch(GameMetaMode.MatchInfo match) {
			Game.Get().SetMode(match.mode);
			if(match.modifier != ModifierType.Count) {
				GameMode.current.pinModifier = match.modifier;
			}
			// Count in the match's arena size means none was fixed. DeathMatch then defaults to
			// Small with Medium as its big variant, other modes default to Medium with Big, and
			// the small variant is Small for both.
			ScenarioArea.ScenarioSize matchSize = match.arenaSize;
			if(matchSize == ScenarioArea.ScenarioSize.Count) {
				// NOT random, pick random size
				bool isDeathMatch = match.mode == Game.Mode.DeathMatch;
				matchSize = isDeathMatch? ScenarioArea.ScenarioSize.Small: ScenarioArea.ScenarioSize.Medium;
				ScenarioArea.ScenarioSize bigScenarioSize = isDeathMatch? ScenarioArea.ScenarioSize.Medium: ScenarioArea.ScenarioSize.Big;
				ScenarioArea.ScenarioSize smallScenarioSize = isDeathMatch? ScenarioArea.ScenarioSize.Small: ScenarioArea.ScenarioSize.Small;
				// The two rolls are chained, so the second is only tried when the first fails. Two
				// players roll big first, three and four roll small first, and any other count
				// keeps the default.
				switch (PlayerManager.main.numActivePlayers) {
				case 2:
					if (ChoseOption(probabilityOfBigScenarioWhenThereAre2Players)) {
						matchSize = bigScenarioSize;
					} else if (ChoseOption(probabilityOfSmallScenarioWhenThereAre2Players)) {
						matchSize = smallScenarioSize;
					}
					break;
				case 3:
					if (ChoseOption(probabilityOfSmallScenarioWhenThereAre3Players)) {
						matchSize = smallScenarioSize;
					} else if (ChoseOption(probabilityOfBigScenarioWhenThereAre3Players)) {
						matchSize = bigScenarioSize;
					}
					break;
				case 4:
					if (ChoseOption(probabilityOfSmallScenarioWhenThereAre4Players)) {
						matchSize = smallScenarioSize;
					} else if (ChoseOption(probabilityOfBigScenarioWhenThereAre4Players)) {
						matchSize = bigScenarioSize;
					}
					break;
				}
			}
			Game.Get().GetScenarioArea().DetermineNextSize(matchSize);
			GameMode.current.levelScheduler.LoadNextLevel(GameManagersSet.main);

			// Only competitive modes take the goal override; a value of 0 or less keeps the mode's
			// own goal.
			if (match.overrideGoalScore > 0.0f) {
				CompetitiveGameMode cgm = GameMode.current as CompetitiveGameMode;
				if (cgm != null) {
					cgm.OverrideScoreGoal (match.overrideGoalScore);
				}
			}

			// A positive levelIndex wins over levelName; with neither, the scheduler's next level
			// is loaded.
			if (match.levelIndex > 0 ) {
				GameMode.current.levelScheduler.LoadLevel(match.levelIndex, GameManagersSet.main);
			} else if (match.levelName != null) {
				GameMode.current.levelScheduler.LoadLevel(match.levelName, GameManagersSet.main);
			}else {
				GameMode.current.levelScheduler.LoadNextLevel(GameManagersSet.main);
			}
		}

		/// <summary>
		/// Eight fixed sudden-death matches, each pairing a mode with a modifier, a named level and
		/// a goal score.
		/// </summary>
		void GenerateSuddenDeathMatches() {
			m_suddenDeathMatches = new List<GameMetaMode.MatchInfo>(16);
			m_previousSuddenMatchIndex = -1;

			MatchInfo match = new MatchInfo();
			match.mode = Game.Mode.DeathMatch;
			match.modifier = ModifierType.IncreaseSpeed;
			match.levelName = "battles/medium/steps";
			match.overrideGoalScore = 3.0f;
			m_suddenDeathMatches.Add(match);
			
			match = new MatchInfo();
			match.mode = Game.Mode.DeathMatch;
			match.modifier = ModifierType.IncreaseSpeed;
			match.levelName = "battles/medium/archillec";
			match.overrideGoalScore = 3.0f;
			m_suddenDeathMatches.Add(match);

			match = new MatchInfo();
			match.mode = Game.Mode.DeathMatch;
			match.modifier = ModifierType.SlowMo;
			match.levelName = "battles/medium/sideJumpsSmalls";
			match.overrideGoalScore = 1.0f;
			m_suddenDeathMatches.Add(match);

			match = new MatchInfo();
			match.mode = Game.Mode.DeathMatch;
			match.modifier = ModifierType.SlowMo;
			match.levelName = "battles/medium/interference";
			match.overrideGoalScore = 1.0f;
			m_suddenDeathMatches.Add(match);

			match = new MatchInfo();
			match.mode = Game.Mode.DeathMatch;
			match.modifier = ModifierType.ExtremeBouncing;
			match.levelName = "battles/big/Stairs";
			match.overrideGoalScore = 2.0f;
			m_suddenDeathMatches.Add(match);

			match = new MatchInfo();
			match.mode = Game.Mode.Zones;
			match.modifier = ModifierType.Peace;
			match.levelName = "zones/medium/fourBasic";
			match.overrideGoalScore = 5.0f;
			m_suddenDeathMatches.Add(match);

			match = new MatchInfo();
			match.mode = Game.Mode.Zones;
			match.modifier = ModifierType.Peace;
			match.levelName = "zones/medium/ASimple";
			match.overrideGoalScore = 5.0f;
			m_suddenDeathMatches.Add(match);

			match = new MatchInfo();
			match.mode = Game.Mode.Zones;
			match.modifier = ModifierType.SlowMo;
			match.levelName = "battles/big/Super";
			match.overrideGoalScore = 1.0f;
			m_suddenDeathMatches.Add(match);
		}

		// Scoreboard conventions

		public int GetPlayerScore(int playerIndex) {
			// Raw points, counting up from 0. The score getters below turn them into a countdown.
			return m_playerScores[playerIndex];
		}

		public void AddPointToPlayerScore(int playerIndex) {
			m_playerScores[playerIndex]++;
		}

		public override string GetRestartText() {
			return GameMode.current.GetRestartText();
		}

		public override bool AllowsAI() {
			return true;
		}

		public override bool AllowsTeams() {
			return true;
		}

		public override bool IsThereMoreMatches() {
			// True while scheduled rounds remain, or when sudden death is due and not yet played.
			return m_currentMatch < numRounds || (!m_suddenDeathStarted && IsItTimeForSuddenDeath());
		}

		public override bool QuickTransitionBetweenMatches() {
			return IsThereMoreMatches ();
		}

		public override int GetMinNumberOfPlayers() {
			return 2;
		}

		public override float GetMaxScore() {
			List<PlayerStats> playerStatsList = PlayerManager.main.activePlayers;
			float maxScore = 0.0f;
			for (int i = 0; i < playerStatsList.Count; i++) {
				// Takes the highest point count among active players; it becomes 1 when nobody has
				// scored yet.
				maxScore = Mathf.Max (m_playerScores [playerStatsList [i].GetPlayerIndex ()], maxScore);
			}
			if (maxScore == 0.0f) {
				maxScore = 1.0f;
			}
			return maxScore;
		}

		/// <summary>
		/// Can only be true after every scheduled round and only once per session, and it reads the
		/// game leaderboard, not m_playerScores. Leader and runner-up start from leaderboard slots
		/// 0 and 1 and are then updated from active players; a score equal to the current leader
		/// changes neither. For example, active scores 5, 2, 4 at indices 0, 1, 2 start at 5 and 2,
		/// index 2 raises the runner-up to 4, the gap is 1, so sudden death is due.
		/// </summary>
		bool IsItTimeForSuddenDeath() {
			if (m_suddenDeathStarted || m_currentMatch < numRounds) {
				return false;
			}
			List<PlayerStats> playerStatsList;
			// useOverridedPlayers selects the inherited override list instead of a freshly
			// generated active-player list.
			playerStatsList = useOverridedPlayers? m_overrideActivePlayers: PlayerManager.main.GenerateActivePlayersList ();
			
			Leaderboard leaderboard = Game.Get().GetLeaderboard ();
			int maxIndividualScore = leaderboard.GetPlayerScore(0);
			int maxRivalScore = leaderboard.GetPlayerScore(1);
			for (int i = 0; i < playerStatsList.Count; i++) {
				int playerIndex = playerStatsList[i].GetPlayerIndex ();
				int integerScore = leaderboard.GetPlayerScore(playerIndex);
				if(integerScore > maxIndividualScore) {
					maxRivalScore = maxIndividualScore;
					maxIndividualScore = integerScore;
				} else if (integerScore > maxRivalScore && integerScore < maxIndividualScore) {
					maxRivalScore = integerScore;
				}
			}
			return maxIndividualScore - maxRivalScore <= 2;
		}

		public override float GetInitialScore(PlayerStats playerStats) {
			return numRounds;
		}

		public override float GetTeamOfPlayerScore(PlayerStats playerStats) {
			// Scores count down from numRounds: with 5 rounds, a player with 2 points reports 3.
			// The team getter also uses the player's own points.
			return (float) (numRounds - m_playerScores [playerStats.GetPlayerIndex()]);
		}

		public override float GetPlayerIndividualScore(PlayerStats playerStats) {
			return (float) (numRounds - m_playerScores [playerStats.GetPlayerIndex()]);
		}

		public override bool IsCompetitive() {
			return true;
		}
	}
}
