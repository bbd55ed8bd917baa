/*
 * Runs an endless quick-match mode that deals match settings from a shuffled deck and sets up each
 * match's players, teams and arena size. GenerateMatchInfo builds four variants of every unlocked
 * competitive mode (plain, with AI, with teams, and with both) and shuffles them. GetNextMatchInfo
 * hands the entries out in order and rebuilds the deck once it is used up. SetupMatch draws the
 * next entry, switches the game mode, trims or adds AI players, may split players into colored
 * teams and picks a scenario size from per-player-count probabilities, then loads the level before
 * calling the base setup. Score queries pass through to the current game mode.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;
using flatHeroes;
using Steamworks;

namespace flatHeroes {
	public class WaitUntilGameUnPaused : Action {
		protected override ActionStatus Step() {
			if (PauseManager.Get().isPaused)
				return ActionStatus.Running;
			return ActionStatus.Stopped;
		}
	}

	public class QuickMatchMetaMode : GameMetaMode {
		MatchInfo[] m_matchesArray;
		int m_numGeneratedMatches;
		int m_currentMatch;

		//--------------------------------------------------------------------------------------------------
		public QuickMatchMetaMode() {			
			// Both counters start at zero, so the first GetNextMatchInfo call sees an exhausted
			// deck and generates one.
			m_currentMatch = m_numGeneratedMatches;
		}

		//--------------------------------------------------------------------------------------------------
		void GenerateMatchInfo() {
			List<Game.Mode> competitiveGameModes = GetCompetitiveUnlockedModes();

			// There are four variants per mode: for example, 3 unlocked modes give 12 entries,
			// filled in blocks of 3 by the loops below.
			m_numGeneratedMatches = competitiveGameModes.Count * 4;
			int numGameModes = competitiveGameModes.Count;
			m_matchesArray = new MatchInfo[m_numGeneratedMatches];
			m_currentMatch = 0;
			int insertionIndex = 0;

			// Normal
			for ( int i = 0; i < numGameModes; ++i ) {
				MatchInfo matchInfo = new MatchInfo();

				matchInfo.mode = competitiveGameModes[i];

				m_matchesArray[insertionIndex++] = matchInfo;
			}

			// Has AI
			for ( int i = 0; i < numGameModes; ++i ) {
				MatchInfo matchInfo = new MatchInfo();

				matchInfo.mode = competitiveGameModes[i];
				matchInfo.hasAI = true;

				m_matchesArray[insertionIndex++] = matchInfo;
			}

			// Has Teams
			for ( int i = 0; i < numGameModes; ++i ) {
				MatchInfo matchInfo = new MatchInfo();

				matchInfo.mode = competitiveGameModes[i];
				matchInfo.teams = true;

				m_matchesArray[insertionIndex++] = matchInfo;
			}

			// Has Teams and AI
			for ( int i = 0; i < numGameModes; ++i ) {
				MatchInfo matchInfo = new MatchInfo();

				matchInfo.mode = competitiveGameModes[i];
				matchInfo.hasAI = true;
				matchInfo.teams = true;

				m_matchesArray[insertionIndex++] = matchInfo;
			}

			// Mix
			for ( int i = 0, len = m_matchesArray.Length; i < len; ++i ) {
				int swappingIdx = Random.Range( i, m_matchesArray.Length );

				MatchInfo swap = m_matchesArray[i];
				m_matchesArray[i] = m_matchesArray[swappingIdx];
				m_matchesArray[swappingIdx] = swap;
			}
		}

		//--------------------------------------------------------------------------------------------------
		MatchInfo GetNextMatchInfo() {
			// When every entry has been dealt, the deck is rebuilt and reshuffled, which also
			// picks up any modes unlocked since the last build.
			if ( m_currentMatch == m_numGeneratedMatches )
				GenerateMatchInfo();
			return m_matchesArray[m_currentMatch++];
		}

		//--------------------------------------------------------------------------------------------------
		public GameMode selectedMode;
		public LevelSchedulerParty partyScheduler;
		public float probabilityOfBigScenarioWhenThereAre2Players;
		public float probabilityOf3TeamsWhenThereAre4players = 0.5f;
		public float probabilityOfSmallScenarioWhenThereAre4Players = 0.05f;
		public float probabilityOfSmallScenarioWhenThereAre3Players = 0.1f;
		public float probabilityOfSmallScenarioWhenThereAre2Players = 0.2f;
		public float probabilityOfBigScenarioWhenThereAre4Players = 0.3f;
		public float probabilityOfBigScenarioWhenThereAre3Players = 0.1f;

		public override void SetupMatch() {
			MatchInfo matchInfo = GetNextMatchInfo();

			Game.Get().SetMode( matchInfo.mode );

			GameMode.current.ResetTeams();

			List<PlayerStats> activePlayersComplete = GetActivePlayers();

			// Compute number of active human players
			int numActivePlayers = 0;
			for ( int i = 0; i < activePlayersComplete.Count; ++i )
				if ( !activePlayersComplete[i].c_playerController.IsAI() )
					++numActivePlayers;
			// Compute free players to add
			int availablePlayersToAdd = PlayerManager.main.numPlayers2 - numActivePlayers;
			// Set number of AI to add
			int numberOfAIIs = numActivePlayers == 1 ? 1 : 0;
			// A lone human starts with one AI opponent. More AI is added when the match is an AI
			// variant or when m_numTimesPlayed is 0. For example, with 4 slots and 1 human,
			// available is 3, the base is 1 and Random.Range(1, 3) adds 1 or 2, for 2 or 3 AI in
			// total. With 2 humans, the call is Random.Range(1, 3) again, giving 1 or 2 AI.
			if ( matchInfo.hasAI || m_numTimesPlayed == 0 ) {
				if ( availablePlayersToAdd > 0 )
					numberOfAIIs += Random.Range( 1, availablePlayersToAdd + 1 - numberOfAIIs ); // pseudo-arbitrary number
			}

			// Remove extra AI
			// In case of only one human player and no ai, they should play against one
			for ( int i = 0; i < activePlayersComplete.Count; ++i ) {
				// Existing AI players count toward numberOfAIIs and are kept while it lasts. Any
				// beyond it are removed, with i-- so the shifted next entry is not skipped.
				// Whatever remains of the count is filled from inactive players below.
				if ( activePlayersComplete[i].c_playerController.IsAI() ) {
					if ( numberOfAIIs > 0 )
						--numberOfAIIs;
					else
						activePlayersComplete.RemoveAt( i-- );
				}
			}

			// With overridden players, the inactive pool is every player not in the override list;
			// otherwise it is the manager's own inactive list.
			List<PlayerStats> inactivePlayers = useOverridedPlayers ? GenerateInactivePlayers( m_overrideActivePlayers, PlayerManager.main ) : PlayerManager.main.inactivePlayers;

			for ( int i = 0; i < numberOfAIIs; ++i ) {
				// AI slots take the pool's entries from the front, so the pool must hold at least
				// numberOfAIIs players.
				PlayerStats selectedPlayerStats = inactivePlayers[i];
				selectedPlayerStats.SetAI();
				selectedPlayerStats.allowPaletteRotate = true;
				activePlayersComplete.Add( selectedPlayerStats );
			}

			if ( matchInfo.teams && activePlayersComplete.Count > 2 ) {



				// Teams are only formed with three or more players; four or more may split into
				// three teams instead of two.
				int numDesiredTeams = 2;
				if ( activePlayersComplete.Count > 3 ) {
					numDesiredTeams = ChoseOption( probabilityOf3TeamsWhenThereAre4players ) ? 3 : 2;
				}
				RandomIndexArray randomIndexArray = new RandomIndexArray(
					activePlayersComplete.Count,
					numDesiredTeams
				);

				// The background color marks a player whose team color has not been chosen yet.
				Color[] teamColors = new Color[activePlayersComplete.Count];
				Color background = StyleManager.currentPalette.background;
				for ( int i = 0; i < activePlayersComplete.Count; ++i ) {
					teamColors[i] = background;
				}

				for ( int i = 0; i < activePlayersComplete.Count; i++ ) {
					if ( teamColors[i] != background )
						continue;

					// Counts this player plus any later players that share its team index. For
					// example, with indices [0,1,0,1], player 0 pairs with player 2 and they swap
					// palette colors, player 1 pairs with player 3, and players 2 and 3 are then
					// skipped as already colored. A player alone among later ones keeps its own
					// color. In a group of three or more, the first player gets the special color
					// and the rest are handled on their own turns.
					int teamIndex = randomIndexArray.array[i];
					// Search for coincidences
					int tries = 1;
					int playerIndex = activePlayersComplete[i].GetPlayerIndex();
					int otherPlayer = -1;
					for ( int j = i + 1 ; j < activePlayersComplete.Count; j++ ) {
						if ( randomIndexArray.array[j] == teamIndex ) {
							otherPlayer = j;
							++tries;
						}
					}
					if ( tries == 1 ) {
						teamColors[i] = StyleManager.currentPalette.players[playerIndex];
					} else if ( tries == 2 ) {
						int otherPlayerIndex = activePlayersComplete[otherPlayer].GetPlayerIndex();
						teamColors[i] = StyleManager.currentPalette.players[otherPlayerIndex];
						teamColors[otherPlayer] = StyleManager.currentPalette.players[playerIndex];
					} else {
						for ( int j = i + 1; j < activePlayersComplete.Count; j++ ) {
							if ( randomIndexArray.array[j] == teamIndex ) {
								teamColors[i] = StyleManager.currentPalette.special;
							}
						}
					}
				}
				// Each player gets its team from randomIndexArray.GetNext() together with the
				// color chosen above.
				for ( int i = 0; i < activePlayersComplete.Count; i++ ) {
					activePlayersComplete[i].SetTeam( randomIndexArray.GetNext(), teamColors[i] );
				}
			}

			// The center action receives the final player list once and is then cleared, so later
			// matches do not push it again.
			if ( centerAction != null ) {
				centerAction.PushUpdate( activePlayersComplete );
				centerAction = null;
			}

			// Death match shifts every size option down one step, so the same roll gives a smaller
			// arena. For example, the default becomes Small instead of Medium.
			bool isSurvival = matchInfo.mode == Game.Mode.DeathMatch;
			// bigBut is the fallback size, smallBut is the larger option that a roll can select,
			// and smaller is Small in both modes.
			var bigBut = isSurvival ? ScenarioArea.ScenarioSize.Small : ScenarioArea.ScenarioSize.Medium;
			var smallBut = isSurvival ? ScenarioArea.ScenarioSize.Medium : ScenarioArea.ScenarioSize.Big;
			var smaller = isSurvival ? ScenarioArea.ScenarioSize.Small : ScenarioArea.ScenarioSize.Small;
			// Each case rolls its first option, rolls the second only if the first fails, and
			// otherwise falls back to bigBut. With two players the larger size is rolled first;
			// with three or four players the smaller size is. Counts other than 2 to 4 always use
			// bigBut.
			switch ( activePlayersComplete.Count ) {
			case 2:
				if ( ChoseOption( probabilityOfBigScenarioWhenThereAre2Players ) ) {
					Game.Get().GetScenarioArea().DetermineNextSize( smallBut );
				} else if ( ChoseOption( probabilityOfSmallScenarioWhenThereAre2Players ) ) {
					Game.Get().GetScenarioArea().DetermineNextSize( smaller );
				} else {
					Game.Get().GetScenarioArea().DetermineNextSize( bigBut );
				}
				break;
			case 3:
				if ( ChoseOption( probabilityOfSmallScenarioWhenThereAre3Players ) ) {
					Game.Get().GetScenarioArea().DetermineNextSize( smaller );
				} else if ( ChoseOption( probabilityOfBigScenarioWhenThereAre3Players ) ) {
					Game.Get().GetScenarioArea().DetermineNextSize( smallBut );
				} else {
					Game.Get().GetScenarioArea().DetermineNextSize( bigBut );
				}
				break;
			case 4:
				if ( ChoseOption( probabilityOfSmallScenarioWhenThereAre4Players ) ) {
					Game.Get().GetScenarioArea().DetermineNextSize( smaller );
				} else if ( ChoseOption( probabilityOfBigScenarioWhenThereAre4Players ) ) {
					Game.Get().GetScenarioArea().DetermineNextSize( smallBut );
				} else {
					Game.Get().GetScenarioArea().DetermineNextSize( bigBut );
				}
				break;
			default:
				Game.Get().GetScenarioArea().DetermineNextSize( bigBut );
				break;
			}


			GameMode.current.levelScheduler.LoadNextLevel( GameManagersSet.main );

			base.SetupMatch();
		}

		//--------------------------------------------------------------------------------------------------
		public List<PlayerStats> GenerateInactivePlayers( List<PlayerStats> activePlayers, PlayerManager manager ) {
			// Returns every player in manager.allPlayers that does not appear in activePlayers,
			// keeping the allPlayers order; isNew becomes true when a match is found.
			List<PlayerStats> newInactiveList = new List<PlayerStats>( manager.numPlayers2 );
			PlayerStats[] allPlayers = manager.allPlayers;
			for ( int i = 0; i < allPlayers.Length; ++i ) {
				bool isNew = false;
				for ( int j = 0; j < activePlayers.Count; ++j )
					isNew |= allPlayers[i] == activePlayers[j];
				if ( !isNew ) {
					newInactiveList.Add( allPlayers[i] );
				}
			}
			return newInactiveList;
		}

		//--------------------------------------------------------------------------------------------------
		public override float GetMaxScore() {
			List<PlayerStats> playerStats = PlayerManager.main.activePlayers;
			float maxScore = 0;
			for ( int i = 0, len = playerStats.Count; i < len; ++i ) {
				// Tracks the largest gap between a player's initial score and its team's score;
				// starting from 0 keeps the result from going negative.
				maxScore = Mathf.Max( GameMode.current.GetInitialScore( playerStats[i] ) - GameMode.current.GetTeamOfPlayerScore( playerStats[i] ), maxScore );
			}
			// When no player has a positive gap, the result is 1, so it is never zero.
			if ( maxScore == 0 )
				maxScore = 1;
			return maxScore;
		}

		//--------------------------------------------------------------------------------------------------
		public override string GetRestartText() {
			return LocalizationManager.Get().GetTranslatedText( LocalizationManager.FlatHeroesText.Rematch ).stringText;
		}

		//--------------------------------------------------------------------------------------------------
		public override bool AllowsAI() {
			// Returns false even though SetupMatch adds AI and teams itself, based on the match
			// deck.
			return false;
		}

		//--------------------------------------------------------------------------------------------------
		public override bool AllowsTeams() {
			return false;
		}

		//--------------------------------------------------------------------------------------------------
		public override bool IsThereMoreMatches() {
			// The deck is rebuilt whenever it runs out, so this mode always reports another match.
			return true;
		}

		//--------------------------------------------------------------------------------------------------
		public override int GetMinNumberOfPlayers() {
			return 1;
		}

		//--------------------------------------------------------------------------------------------------
		public override float GetInitialScore( PlayerStats playerStats ) {
			// This getter and the two below pass straight through to the current game mode.
			return GameMode.current.GetInitialScore( playerStats );
		}

		//--------------------------------------------------------------------------------------------------
		public override float GetTeamOfPlayerScore( PlayerStats playerStats ) {
			return GameMode.current.GetTeamOfPlayerScore( playerStats );
		}

		//--------------------------------------------------------------------------------------------------
		public override float GetPlayerIndividualScore( PlayerStats playerStats ) {
			return GameMode.current.GetPlayerIndividualScore( playerStats );
		}

		//--------------------------------------------------------------------------------------------------
		public override bool IsCompetitive() {
			return true;
		}
	}
}
