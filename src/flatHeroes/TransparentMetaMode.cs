/*
 * Meta mode that adds no behaviour of its own: match setup does nothing, and every rules and score
 * query is answered by the current game mode.
 */
using UnityEngine;
using System.Collections.Generic;
namespace flatHeroes
{
	public class TransparentMetaMode : GameMetaMode
	{
		public TransparentMetaMode()
		{
		}
		
		public override void SetupMatch() {
		}

		public override string GetRestartText()
		{
			return GameMode.current.GetRestartText();
			
		}

		public override bool AllowsAI()
		{
			return GameMode.current.allowsAI;
		}

		public override bool AllowsTeams()
		{
			return GameMode.current.allowsTeams;
		}

		public override bool IsThereMoreMatches()
		{
			return true;
		}

		public override int GetMinNumberOfPlayers()
		{
			return GameMode.current.GetMinNumPlayers();
		}

		public override bool QuickTransitionBetweenMatches()
		{
			return false;
		}

		/// <summary>
		/// Largest initial-minus-team-score gap among active players. Negative gaps are ignored,
		/// and the result falls back to 1 when no gap is positive.
		/// </summary>
		public override float GetMaxScore() {
			List<PlayerStats> players = PlayerManager.main.activePlayers;
			float maxValue = 0;
			for (int i = 0; i < players.Count; ++i)
			{
				maxValue = Mathf.Max(GameMode.current.GetInitialScore(players[i]) - GameMode.current.GetTeamOfPlayerScore(players[i]), maxValue);
			}
			if (maxValue == 0)
			{
				maxValue = 1f;
			}
			return maxValue;
		}
		public override float GetInitialScore(PlayerStats playerStats) {
			return GameMode.current.GetInitialScore(playerStats);
		}
		public override float GetTeamOfPlayerScore(PlayerStats playerStats) {
			return GameMode.current.GetTeamOfPlayerScore(playerStats);
		}
		public override float GetPlayerIndividualScore(PlayerStats playerStats) {
			return GameMode.current.GetPlayerIndividualScore(playerStats);
		}
		public override bool IsCompetitive() {
			return GameMode.current.isCompetitive;
		}
	}
}
