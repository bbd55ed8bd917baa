using System.Collections.Generic;

namespace flatHeroes
{
	/// <summary>
	/// Base of the team versus modes: the rules they share, the squares following the leading team and
	/// the versus finish for winningTeam.
	/// </summary>
	public abstract class VersusGameMode : CompetitiveGameMode
	{
		protected VersusGameMode(bool respawn, GameHUD.Mode hudMode)
		{
			automaticRespawn = respawn;
			isCompetitive = true;
			playersKillPlayers = true;
			allowsCharge = false;
			allowsGhosts = false;
			randomScenario = true;
			allowsTeams = true;
			allowsAI = true;
			numRankLevels = 0;
			quickRestart = false;
			HUDMode = hudMode;
			winningTeam = new GameMode.Team();
		}

		public GameMode.Team winningTeam { get; protected set; }

		public override int GetMinNumPlayers()
		{
			return 2;
		}

		public override void OnRestart()
		{
			base.OnRestart();
			levelScheduler.LoadNextLevel(GameManagersSet.main);
		}

		/// <summary>
		/// The squares go to the team of the player with the lowest team score, once it is below scoreGoal.
		/// </summary>
		public override void UpdateSquareMark(PlayerStats killer)
		{
			List<PlayerStats> players = PlayerManager.main.activePlayers;
			if (!m_squareMarks[0].enabled || players.Count == 0)
				return;

			PlayerStats leader = (m_markedPlayer == null) ? players[0] : m_markedPlayer;
			for (int i = 0; i < players.Count; ++i)
			{
				if (GetTeamOfPlayerScore(players[i]) < GetTeamOfPlayerScore(leader))
					leader = players[i];
			}
			if (GetTeamOfPlayerScore(leader) >= m_scoreGoal)
				return;

			if (m_markedPlayer == null || m_markedPlayer.GetTeam() != leader.GetTeam())
			{
				SoundLibrary.Get().PlaySound(SoundLibrary.EffectList.GainWinnerSquare, leader.gameObject);
				FindWinningSquaresAndGiveToTeam(leader.GetTeam());
			}
			m_markedPlayer = leader;
			OnLeaderMarked(leader);
			UpdateSquareMarkOffset();
		}

		protected virtual void OnLeaderMarked(PlayerStats leader)
		{
		}

		protected override void OnFinish()
		{
			if (finishMode == FinishMode.Won)
			{
				VersusMultiplayer.GenerateFinishActions(winningTeam, m_slowMoDummy).Execute();
			}
			base.OnFinish();
		}

		public override float GetInitialScore(PlayerStats player)
		{
			return m_scoreGoal;
		}

		public override bool CheckFailCondition()
		{
			return false;
		}
	}
}
