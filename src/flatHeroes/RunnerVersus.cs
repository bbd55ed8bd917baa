/*
 * Runner versus mode built on RunnerMode. The constructor sets the mode flags. OnStart zeroes the
 * per-player times, picks a goal from the arena size and sets the music. Step adds frame time to
 * each living member of the runner team and refreshes the match progress. CheckWinCondition ends
 * the match as soon as any team's summed time reaches the goal. Scores are shown as seconds still
 * needed, clamped at zero.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Runner versus: the runner team gathers time while its members are alive, and the first team
	/// to have been the runner for scoreGoal seconds wins. The score shown is the seconds still
	/// needed.
	/// </summary>
	public class RunnerVersus : RunnerMode
	{
		/// <summary>
		/// Seconds gathered as a runner, indexed by player index; team totals come from
		/// GetTotalTime over this array.
		/// </summary>
		float[] m_playerTimes;

		public RunnerVersus()
		{
			levelScheduler = new LevelSchedulerProgessiveArenas(this, "runner");

			automaticRespawn = true;
			isCompetitive = true;
			playersKillPlayers = true;
			allowsCharge = false;
			allowsGhosts = false;
			randomScenario = true;
			allowsTeams = true;
			allowsAI = true;
			numRankLevels = 0;
			quickRestart = false;
			HUDMode = GameHUD.Mode.Seconds;

			// At least 4 slots, so player indices 0 to 3 stay valid even with fewer players.
			m_playerTimes = new float[Mathf.Max(4, PlayerManager.numPlayers)];
			winningTeam = new GameMode.Team();

			m_icon = Game.Get().GetPickUp();
			m_iconOffset = new Vector3(1.51f, 0.4f, 4.5f);
			m_deactivateIconOnUnshow = false;
		}

		public GameMode.Team winningTeam { get; private set; }

		public override int GetMinNumPlayers()
		{
			return 2;
		}

		protected override void OnStart()
		{
			for (int i = 0; i < m_playerTimes.Length; i++)
				m_playerTimes[i] = 0;
			// Replaced before base.OnStart so that no winner from the last round is kept.
			winningTeam = new GameMode.Team();

			base.OnStart();

			// The goal is 25 s for Big arenas, 30 s for Huge and 20 s for any other size.
			switch (Game.Get().GetScenarioArea().scenarioSize)
			{
				case ScenarioArea.ScenarioSize.Big:
					m_scoreGoal = 25;
					break;
				case ScenarioArea.ScenarioSize.Huge:
					m_scoreGoal = 30;
					break;
				default:
					m_scoreGoal = 20;
					break;
			}
			UpdateScoreGoal();

			MusicManager.Get().SetGameExperience(0f, 0.4f, Ease.InQuad);
		}

		public override void OnRestart()
		{
			base.OnRestart();
			levelScheduler.LoadNextLevel(GameManagersSet.main);
		}

		protected override ActionStatus Step()
		{
			// Time only counts after the game has started and before it has finished.
			if (gameStarted && finishMode == FinishMode.None && runnerTeam != null)
			{
				for (int i = 0; i < runnerTeam.Count; i++)
				{
					if (runnerTeam[i].IsAlive())
						m_playerTimes[runnerTeam[i].GetPlayerIndex()] += Time.deltaTime;
				}
				CalculateMatchPercentage();
			}
			return base.Step();
		}

		protected override void OnFinish()
		{
			if (finishMode == FinishMode.Won)
			{
				VersusMultiplayer.GenerateFinishActions(winningTeam, m_slowMoDummy).Execute();
			}
			base.OnFinish();
		}

		public override float GetTeamOfPlayerScore(PlayerStats player)
		{
			// For example, with a goal of 20 and a team total of 14.5, this returns 5.5.
			return Mathf.Max(0, m_scoreGoal - teams[player.GetTeam()].GetTotalTime(m_playerTimes));
		}

		public override float GetPlayerIndividualScore(PlayerStats player)
		{
			return Mathf.Max(0, m_scoreGoal - m_playerTimes[player.GetPlayerIndex()]);
		}

		public override float GetInitialScore(PlayerStats player)
		{
			return m_scoreGoal;
		}

		/// <summary>
		/// True while the runners are in the last fifth of their time.
		/// </summary>
		public override bool IsMatchPoint()
		{
			// Uses the first runner's team; with a goal of 20 it is match point once 4 s or fewer
			// are left.
			return runnerTeam != null && runnerTeam.Count > 0 && GetTeamOfPlayerScore(runnerTeam[0]) <= m_scoreGoal * 0.2f;
		}

		public override float CalculateMatchPercentage()
		{
			float maxTime = 0;
			for (int i = 0; i < teams.Length; i++)
				maxTime = Mathf.Max(maxTime, teams[i].GetTotalTime(m_playerTimes));
			// Progress follows the leading team: 15 of 20 s gives 0.75, capped at 1.
			UpdateCompletePercenage(Mathf.Min(1.0f, maxTime / m_scoreGoal));
			return m_currentMatchCompleted;
		}

		public override bool CheckWinCondition()
		{
			for (int i = 0; i < teams.Length; ++i)
			{
				// Empty teams are skipped; if several teams reach the goal at once, the first in
				// array order wins.
				if (teams[i].Count > 0 && teams[i].GetTotalTime(m_playerTimes) >= m_scoreGoal)
				{
					winningTeam = teams[i];
					return true;
				}
			}
			return false;
		}

		public override bool CheckFailCondition()
		{
			// This mode has no fail state.
			return false;
		}

		public override float GetWorstPlayerScore()
		{
			List<PlayerStats> players = PlayerManager.main.activePlayers;
			float worst = m_scoreGoal;
			// Returns the smallest gathered time among active players, never more than the goal.
			for (int i = 0; i < players.Count; i++)
				worst = Mathf.Min(worst, m_playerTimes[players[i].GetPlayerIndex()]);
			return worst;
		}

		public override void SetPlayerScore(PlayerStats player, float score)
		{
			// Writes a raw gathered time, not the seconds left that the getters report.
			m_playerTimes[player.GetPlayerIndex()] = score;
		}
	}
}
