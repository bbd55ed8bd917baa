using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Death match: players do not respawn during a round, and the last team standing wins it.
	/// The dead come back for the next round, and the first team to win scoreGoal rounds wins the
	/// match. The score shown is the rounds still needed.
	/// </summary>
	public class VersusMultiplayer : VersusGameMode
	{
		public LevelSchedulerProgessiveArenas levelSchedulerProgessiveArenas;
		public float timeBetweenRounds = 1.5f;
		public float maxTimeToStartRound = 3.0f;

		int[] m_roundsWon;
		bool m_roundRunning;
		bool m_waitingForPlayers;
		float m_roundTimer;

		public VersusMultiplayer()
			: base(false, GameHUD.Mode.Points)
		{
			levelSchedulerProgessiveArenas = new LevelSchedulerProgessiveArenas(this, "battles");
			levelScheduler = levelSchedulerProgessiveArenas;
			m_roundsWon = new int[Mathf.Max(4, PlayerManager.numPlayers)];
		}

		protected override void OnStart()
		{
			for (int i = 0; i < m_roundsWon.Length; i++)
				m_roundsWon[i] = 0;
			m_roundRunning = false;
			m_waitingForPlayers = false;
			winningTeam = new GameMode.Team();

			base.OnStart();

			m_scoreGoal = 3;
			UpdateScoreGoal();
			if (TestSettings.Get().initialState == TestSettings.InitialState.GameBattle)
			{
				m_scoreGoal = TestSettings.Get().killGoal;
			}

			for (int i = 0; i < m_squareMarks.Length; ++i)
			{
				m_squareMarks[i].gameObject.SetActive(true);
				m_squareMarks[i].enabled = true;
			}

			MusicManager.Get().SetGameExperience(0f, 0.4f, Ease.InQuad);
		}

		/// <summary>
		/// The first round starts once every player stands.
		/// </summary>
		public override void OnCountDownFinish()
		{
			base.OnCountDownFinish();
			m_waitingForPlayers = true;
			m_roundTimer = maxTimeToStartRound;
		}

		protected override ActionStatus Step()
		{
			if (gameStarted && finishMode == FinishMode.None)
			{
				if (m_roundRunning)
				{
					int numTeamsStanding;
					int standingTeam = GetStandingTeam(out numTeamsStanding);
					if (numTeamsStanding <= 1)
					{
						EndRound(standingTeam);
					}
				}
				else
				{
					m_roundTimer -= Time.deltaTime;
					if (m_waitingForPlayers)
					{
						// Starts when all stand, or after a while even if somebody could not.
						if (AllPlayersAlive() || m_roundTimer <= 0)
						{
							m_waitingForPlayers = false;
							m_roundRunning = true;
						}
					}
					else if (m_roundTimer <= 0 && !CheckWinCondition())
					{
						RespawnDeadPlayers();
						m_waitingForPlayers = true;
						m_roundTimer = maxTimeToStartRound;
					}
				}
			}
			return base.Step();
		}

		/// <summary>
		/// The team index of the living players when they all belong to one team, else -1.
		/// </summary>
		int GetStandingTeam(out int numTeamsStanding)
		{
			numTeamsStanding = 0;
			int standingTeam = -1;
			for (int i = 0; i < teams.Length; i++)
			{
				for (int j = 0; j < teams[i].Count; j++)
				{
					if (teams[i][j].IsAlive())
					{
						numTeamsStanding++;
						standingTeam = i;
						break;
					}
				}
			}
			return numTeamsStanding == 1 ? standingTeam : -1;
		}

		bool AllPlayersAlive()
		{
			List<PlayerStats> players = PlayerManager.main.activePlayers;
			for (int i = 0; i < players.Count; i++)
			{
				if (!players[i].IsAlive())
					return false;
			}
			return true;
		}

		/// <summary>
		/// Every member of the standing team wins the round; with nobody standing it is a draw.
		/// </summary>
		void EndRound(int standingTeam)
		{
			m_roundRunning = false;
			m_roundTimer = timeBetweenRounds;
			if (standingTeam != -1)
			{
				for (int i = 0; i < teams[standingTeam].Count; i++)
				{
					m_roundsWon[teams[standingTeam][i].GetPlayerIndex()]++;
				}
				UpdateSquareMark(null);
			}
			CalculateMatchPercentage();
		}

		void RespawnDeadPlayers()
		{
			List<PlayerStats> players = PlayerManager.main.activePlayers;
			for (int i = 0; i < players.Count; i++)
			{
				if (!players[i].IsAlive())
				{
					players[i].c_dieAndRespawn.m_spawnAction.Execute();
				}
			}
		}

		int GetTeamRounds(GameMode.Team team)
		{
			int rounds = 0;
			for (int i = 0; i < team.Count; i++)
				rounds = Mathf.Max(rounds, m_roundsWon[team[i].GetPlayerIndex()]);
			return rounds;
		}

		/// <summary>
		/// The end of a versus match: block attacks, slow time down on the winners' pulse, then go
		/// to the next match or to the score screen.
		/// </summary>
		public static ActionList GenerateFinishActions(GameMode.Team winners, GameObject slowMoDummy)
		{
			ActionList finish = new ActionList();
			finish.Add(new BlockActivePlayersAtackAction());
			finish.Add(new Game.SetStateAction(Game.State.Results));
			finish.Add(new MultiplyTimeAction(slowMoDummy, 0.1f));
			for (int i = 0; i < winners.Count; ++i)
			{
				if (winners[i].c_playerPulseEffects.initialized)
				{
					finish.Add(winners[i].c_playerPulseEffects.WaveMatchEndExecuteAction());
				}
			}
			finish.Add(new WaitAction(0.3f));
			finish.Add(new FinishTimeMultiplierAction(slowMoDummy));
			if (GameMetaMode.current.quickTransitionBetweenMatches)
			{
				finish.Add(MatchToMatchTransition.Get());
			}
			else
			{
				finish.Add(ScoreScreen.Get());
			}
			return finish;
		}

		public override float GetTeamOfPlayerScore(PlayerStats player)
		{
			return m_scoreGoal - GetTeamRounds(teams[player.GetTeam()]);
		}

		public override float GetPlayerIndividualScore(PlayerStats player)
		{
			return m_scoreGoal - m_roundsWon[player.GetPlayerIndex()];
		}

		public override bool IsMatchPoint()
		{
			List<PlayerStats> players = PlayerManager.main.activePlayers;
			for (int i = 0; i < players.Count; i++)
			{
				if (m_scoreGoal - m_roundsWon[players[i].GetPlayerIndex()] == 1)
					return true;
			}
			return false;
		}

		public override float CalculateMatchPercentage()
		{
			int maxRounds = 0;
			for (int i = 0; i < teams.Length; i++)
				maxRounds = Mathf.Max(maxRounds, GetTeamRounds(teams[i]));
			UpdateCompletePercenage(maxRounds / m_scoreGoal);
			return m_currentMatchCompleted;
		}

		public override bool CheckWinCondition()
		{
			for (int i = 0; i < teams.Length; ++i)
			{
				if (teams[i].Count > 0 && GetTeamRounds(teams[i]) >= m_scoreGoal)
				{
					winningTeam = teams[i];
					return true;
				}
			}
			return false;
		}

		public override float GetWorstPlayerScore()
		{
			List<PlayerStats> players = PlayerManager.main.activePlayers;
			float worst = m_scoreGoal;
			for (int i = 0; i < players.Count; i++)
				worst = Mathf.Min(worst, m_roundsWon[players[i].GetPlayerIndex()]);
			return worst;
		}

		public override void SetPlayerScore(PlayerStats player, float score)
		{
			m_roundsWon[player.GetPlayerIndex()] = (int)score;
		}
	}
}
