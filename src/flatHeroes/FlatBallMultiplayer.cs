/*
 * Runs the flat ball mode. OnStart builds the goals and ball once, places a goal on each side wall
 * of the current arena, and parks the ball until the count-down ends. Step recomputes match
 * progress whenever the goal total changes. CheckWinCondition picks the side that reached
 * scoreGoal and stores its players in winningTeam, which OnFinish uses for the finish actions.
 * Goals count the balls they receive, so a side's score is the count of the opposite goal.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Flat ball: a volley ball and a goal on each side wall. Players play on two sides (team
	/// index even or odd); each side defends the goal on its own wall, and the first side to put
	/// the ball scoreGoal times in the other goal wins. The score shown is the goals still needed.
	/// </summary>
	public class FlatBallMultiplayer : GameMode
	{
		public float scoreGoal = 5;

		FlatBallGoal[] m_goals;
		VolleyBall m_ball;
		int m_lastTotalGoals;

		public FlatBallMultiplayer()
		{
			levelScheduler = new LevelSchedulerProgessiveArenas(this, "flatball");

			automaticRespawn = true;
			isCompetitive = false;
			playersKillPlayers = false;
			allowsCharge = false;
			allowsGhosts = false;
			randomScenario = true;
			allowsTeams = true;
			allowsAI = false;
			numRankLevels = 0;
			quickRestart = false;
			shieldMode = Shield.Mode.NoShield;
			HUDMode = GameHUD.Mode.Points;
			winningTeam = new GameMode.Team();
		}

		public GameMode.Team winningTeam { get; private set; }

		public override int GetMinNumPlayers()
		{
			return 2;
		}

		protected override void OnStart()
		{
			if (m_goals == null)
			{
				CreateObjects();
			}
			// winningTeam is reset on each start so an earlier match's winners are not reused.
			winningTeam = new GameMode.Team();

			base.OnStart();

			ScenarioArea scenarioArea = Game.Get().GetScenarioArea();
			for (int i = 0; i < m_goals.Length; i++)
			{
				Transform goal = m_goals[i].transform;
				goal.gameObject.SetActive(true);
				goal.parent = scenarioArea.transform;
				// Each goal is 0.15 wide and 35% of the arena height tall.
				goal.localScale = new Vector3(0.15f, scenarioArea.GetHeight() * 0.35f, 0.1f);
				float side = (i == 0) ? -1.0f : 1.0f;
				// Goal 0 goes on the left wall and goal 1 on the right, each 0.1 inside the wall.
				goal.localPosition = new Vector3(side * (scenarioArea.GetWidth() * 0.5f - 0.1f), 0, 0);
				m_goals[i].Restart();
			}
			m_lastTotalGoals = 0;
			m_ball.gameObject.SetActive(true);
			// The ball stays Off until OnCountDownFinish sets it to Normal.
			m_ball.SetState(VolleyBall.State.Off);

			for (int i = 0; i < m_squareMarks.Length; ++i)
			{
				m_squareMarks[i].gameObject.SetActive(false);
				m_squareMarks[i].enabled = false;
			}

			MusicManager.Get().SetGameExperience(0f, 0.4f, Ease.InQuad);
		}

		/// <summary>
		/// Builds the two goals and the ball in code, the ball with its trail set before it wakes.
		/// </summary>
		void CreateObjects()
		{
			int goalsLayer = LayerMask.NameToLayer("Goals");
			m_goals = new FlatBallGoal[2];
			for (int i = 0; i < m_goals.Length; i++)
			{
				GameObject goal = GameObject.CreatePrimitive(PrimitiveType.Cube);
				goal.name = "flatball goal " + i;
				goal.tag = "Goal";
				// NameToLayer gives -1 when no Goals layer exists, and the goal then keeps the
				// default layer.
				if (goalsLayer >= 0)
					goal.layer = goalsLayer;
				goal.GetComponent<Collider>().isTrigger = true;
				goal.GetComponent<Renderer>().material = new Material(ShaderUtils.diffuse);
				m_goals[i] = goal.AddComponent<FlatBallGoal>();
				goal.SetActive(false);
			}

			GameObject ball = new GameObject("volley ball");
			// Unity delays Awake for components added to an inactive object, so VolleyBall wakes
			// at SetActive(true), after c_trailTail is set.
			ball.SetActive(false);
			ball.tag = "VolleyBall";
			ball.AddComponent<MeshFilter>();
			ball.AddComponent<MeshRenderer>();
			ball.AddComponent<SphereCollider>().radius = 0.5f;
			ball.AddComponent<Rigidbody>();
			GameObject trail = new GameObject("volley ball trail");
			trail.transform.SetParent(ball.transform, false);
			m_ball = ball.AddComponent<VolleyBall>();
			m_ball.c_trailTail = trail.AddComponent<TrailTail>();
			ball.SetActive(true);
		}

		public override void OnRestart()
		{
			base.OnRestart();
			levelScheduler.LoadNextLevel(GameManagersSet.main);
		}

		public override void OnCountDownFinish()
		{
			m_ball.SetState(VolleyBall.State.Normal);
			base.OnCountDownFinish();
		}

		protected override void OnGameFinished()
		{
			base.OnGameFinished();
			if (m_ball != null)
			{
				m_ball.SetState(VolleyBall.State.Off);
			}
		}

		protected override void OnStop()
		{
			base.OnStop();
			for (int i = 0; m_goals != null && i < m_goals.Length; i++)
			{
				m_goals[i].gameObject.SetActive(false);
			}
		}

		protected override ActionStatus Step()
		{
			// Checking the total catches a goal on either side.
			int totalGoals = m_goals[0].pointsScored + m_goals[1].pointsScored;
			if (totalGoals != m_lastTotalGoals)
			{
				m_lastTotalGoals = totalGoals;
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

		static int GetSide(PlayerStats player)
		{
			// Teams 0 and 2 share side 0; teams 1 and 3 share side 1.
			return player.GetTeam() % 2;
		}

		/// <summary>
		/// A side scores with the ball in the goal of the other side.
		/// </summary>
		int GetSideScore(int side)
		{
			// Side 0 defends goal 0 on the left wall, so it scores through goal 1.
			return m_goals[1 - side].pointsScored;
		}

		public override float GetTeamOfPlayerScore(PlayerStats player)
		{
			return GetPlayerIndividualScore(player);
		}

		public override float GetPlayerIndividualScore(PlayerStats player)
		{
			// With scoreGoal 5 and three goals scored, the side's players show 2; the value never
			// goes below 0.
			return Mathf.Max(0, scoreGoal - GetSideScore(GetSide(player)));
		}

		public override float GetInitialScore(PlayerStats player)
		{
			return scoreGoal;
		}

		public override bool IsMatchPoint()
		{
			// True when either side is one goal short.
			return scoreGoal - GetSideScore(0) == 1 || scoreGoal - GetSideScore(1) == 1;
		}

		public override float CalculateMatchPercentage()
		{
			// Progress follows the leading side: 3 goals of 5 gives 0.6, capped at 1.
			UpdateCompletePercenage(Mathf.Min(1.0f, Mathf.Max(GetSideScore(0), GetSideScore(1)) / scoreGoal));
			return m_currentMatchCompleted;
		}

		public override bool CheckWinCondition()
		{
			for (int side = 0; side < 2; side++)
			{
				// Side 0 is checked first, so it wins if both sides have reached the goal.
				if (GetSideScore(side) >= scoreGoal)
				{
					GameMode.Team winners = new GameMode.Team();
					List<PlayerStats> players = PlayerManager.main.activePlayers;
					for (int i = 0; i < players.Count; i++)
					{
						if (GetSide(players[i]) == side)
							winners.Add(players[i]);
					}
					winningTeam = winners;
					return true;
				}
			}
			return false;
		}

		public override bool CheckFailCondition()
		{
			// This mode has no fail condition.
			return false;
		}
	}
}
