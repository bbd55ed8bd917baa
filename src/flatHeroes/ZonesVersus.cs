/*
 * Runs the zones versus round. Every frame it credits time to each player standing in an
 * uncontested zone. Those per-player times, held in the shared m_playerTimes array and summed per
 * team by teams[i].GetTotalTime, drive the HUD score, the match bar, match point and the win
 * check. OnStart resets the times and sizes the zone and the goal to the arena. The end of the
 * count-down shows the zone, and the end of the game hides it.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Zones versus: a zone shows up around the arena and each player standing in it gathers time
	/// for their team while no other team is inside. The first team to gather scoreGoal seconds
	/// wins; the score shown is the seconds still needed.
	/// </summary>
	public class ZonesVersus : VersusGameMode
	{
		/// <summary>
		/// Seconds spent in the zone, indexed by player index. It has at least four slots even when
		/// fewer players are present.
		/// </summary>
		float[] m_playerTimes;

		public ZonesVersus()
			: base(true, GameHUD.Mode.Seconds)
		{
			levelScheduler = new LevelSchedulerProgessiveArenas(this, "zones");

			m_playerTimes = new float[Mathf.Max(4, PlayerManager.numPlayers)];

			// The zone is built once, parked hidden under the scenario area, reused by every round
			// and also used as the mode icon.
			zone = Zone.GenerateGameObject();
			zone.name = "versus zone";
			zone.transform.parent = Game.Get().GetScenarioArea().transform;
			zone.gameObject.SetActive(false);

			m_icon = zone;
			m_iconOffset = new Vector3(1.51f, 0.4f, 4.5f);
			m_deactivateIconOnUnshow = false;
		}

		public Zone zone { get; private set; }

		protected override void OnStart()
		{
			// Times from the last round are cleared, and winningTeam starts as an empty team until
			// someone leads.
			for (int i = 0; i < m_playerTimes.Length; i++)
				m_playerTimes[i] = 0;
			winningTeam = new GameMode.Team();

			zone.transform.parent = Game.Get().GetScenarioArea().transform;
			zone.mode = Zone.Mode.Icon;
			zone.iconPlayers = null;
			zone.SetState(Zone.State.Deactive);

			base.OnStart();

			// Bigger arenas get a wider zone and a longer goal of 15, 20 or 25 seconds. Every size
			// other than Small and Medium takes the large values.
			switch (Game.Get().GetScenarioArea().scenarioSize)
			{
				case ScenarioArea.ScenarioSize.Small:
					zone.minRadius = 0.6f;
					zone.maxRadius = 0.8f;
					m_scoreGoal = 15;
					break;
				case ScenarioArea.ScenarioSize.Medium:
					zone.minRadius = 0.7f;
					zone.maxRadius = 1.0f;
					m_scoreGoal = 20;
					break;
				default:
					zone.minRadius = 0.9f;
					zone.maxRadius = 1.3f;
					m_scoreGoal = 25;
					break;
			}
			zone.activeTime = 10.0f;
			zone.sleepTime = 1.0f;
			UpdateScoreGoal();

			for (int i = 0; i < m_squareMarks.Length; ++i)
			{
				m_squareMarks[i].gameObject.SetActive(true);
				m_squareMarks[i].enabled = true;
			}

			MusicManager.Get().SetGameExperience(0f, 0.4f, Ease.InQuad);
		}

		/// <summary>
		/// The zone starts where the count-down left it.
		/// </summary>
		public override void OnCountDownFinish()
		{
			// The zone is activated and shown only when play starts, since OnStart leaves it
			// deactivated.
			zone.gameObject.SetActive(true);
			zone.SetState(Zone.State.Showing);
			base.OnCountDownFinish();
		}

		protected override void OnGameFinished()
		{
			base.OnGameFinished();
			zone.SetState(Zone.State.Deactive);
		}

		protected override ActionStatus Step()
		{
			if (gameStarted && finishMode == FinishMode.None)
			{
				// teamInZone holds the team of the last player found inside. contested turns true
				// as soon as two players inside belong to different teams.
				int teamInZone = -1;
				bool contested = false;
				List<PlayerStats> players = PlayerManager.main.activePlayers;
				for (int i = 0; i < players.Count; i++)
				{
					if (!zone.playersInArea[players[i].GetPlayerIndex()])
						continue;
					if (teamInZone != -1 && teamInZone != players[i].GetTeam())
						contested = true;
					teamInZone = players[i].GetTeam();
				}
				// Time is credited only when exactly one team is inside. With nobody inside, or a
				// contested zone, no one gains time that frame, and each player inside gets the
				// frame's deltaTime for themselves.
				if (teamInZone != -1 && !contested)
				{
					for (int i = 0; i < players.Count; i++)
					{
						if (zone.playersInArea[players[i].GetPlayerIndex()])
							m_playerTimes[players[i].GetPlayerIndex()] += Time.deltaTime;
					}
					UpdateSquareMark(null);
					CalculateMatchPercentage();
				}
			}
			return base.Step();
		}

		/// <summary>
		/// winningTeam follows the squares: the team ahead in time, empty until somebody scores.
		/// </summary>
		protected override void OnLeaderMarked(PlayerStats leader)
		{
			winningTeam = teams[leader.GetTeam()];
		}

		public override float GetTeamOfPlayerScore(PlayerStats player)
		{
			// Returns the seconds the player's team still needs, never below 0. With a goal of 20
			// and a team total of 7.5 it returns 12.5.
			return Mathf.Max(0, m_scoreGoal - teams[player.GetTeam()].GetTotalTime(m_playerTimes));
		}

		public override float GetPlayerIndividualScore(PlayerStats player)
		{
			return Mathf.Max(0, m_scoreGoal - m_playerTimes[player.GetPlayerIndex()]);
		}

		/// <summary>
		/// True once some team is in the last fifth of its time.
		/// </summary>
		public override bool IsMatchPoint()
		{
			for (int i = 0; i < teams.Length; i++)
			{
				// This test is the same as total ≥ 80% of the goal, so with a goal of 20, match
				// point begins at 16 seconds. Empty teams are skipped.
				if (teams[i].Count > 0 && m_scoreGoal - teams[i].GetTotalTime(m_playerTimes) <= m_scoreGoal * 0.2f)
					return true;
			}
			return false;
		}

		public override float CalculateMatchPercentage()
		{
			float maxTime = 0;
			for (int i = 0; i < teams.Length; i++)
				maxTime = Mathf.Max(maxTime, teams[i].GetTotalTime(m_playerTimes));
			// Progress is the best team's share of the goal, capped at 1. A goal of 25 and a best
			// total of 10 give 0.4.
			UpdateCompletePercenage(Mathf.Min(1.0f, maxTime / m_scoreGoal));
			return m_currentMatchCompleted;
		}

		public override bool CheckWinCondition()
		{
			for (int i = 0; i < teams.Length; ++i)
			{
				// Teams are checked in array order, so when two reach the goal on the same frame
				// the lower index wins.
				if (teams[i].Count > 0 && teams[i].GetTotalTime(m_playerTimes) >= m_scoreGoal)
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
				worst = Mathf.Min(worst, m_playerTimes[players[i].GetPlayerIndex()]);
			return worst;
		}

		public override void SetPlayerScore(PlayerStats player, float score)
		{
			m_playerTimes[player.GetPlayerIndex()] = score;
		}
	}
}
