/*
 * Runs the Party-mode change from one match to the next as a set of parallel action branches. One
 * branch waits 5 seconds, deactivates the stay scenario, sets up the next party match, slides the
 * scenario left by three widths over 0.8s and starts the game. Meanwhile PlacePlayersOnCenter
 * animates the active players, and after 7 seconds their scores are hidden. Create builds the
 * single instance; OnStart sets the Results state, sorts the players by party score and configures
 * the centering step before the base class starts the branches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using lemon;


namespace flatHeroes
{
	/// <summary>
	/// Transitions betweet a match to another in Party mode. Displays the scores of the
	/// players from previous match and then goes integrates new players to the positions
	/// on the scenario
	/// </summary>
	public class MatchToMatchTransition : ActionParallelList
	{
		/// <summary>
		/// Set once by Create and returned by Get; Create never replaces an existing instance.
		/// </summary>
		private static MatchToMatchTransition ms_instance = null;

		private ActionList m_actionList;
		private int m_numActivePlayers;
		private PlacePlayersOnCenter m_centerPlayer;

		public MatchToMatchTransition () : base()
		{
			// How many players are active
			int numActivePlayers = PlayerManager.numPlayers;
			
			// Center players
			m_centerPlayer = new PlacePlayersOnCenter();
			
			// Transition
			ScenarioArea scenario = Game.Get().GetScenarioArea();

			ActionList transitionActionList = new ActionList();			
			transitionActionList.Add( new WaitAction( 5.0f ) );
			transitionActionList.Add(Game.Get().DeactivateStayScenario());
			transitionActionList.Add(new DelegateAction(Game.partyMetaMode.SetupMatch));            
            transitionActionList.Add( new PositionInterpolation( scenario.transform, Vector3.left * scenario.m_width * 3, 0.8f, Ease.OutQuad ) );
			transitionActionList.Add(Game.Get().StartGame() );
			
			// Animate active players to center
			ActionList startModeAlone = new ActionList();
			startModeAlone.Add(m_centerPlayer);
			
			Add(transitionActionList);
			Add (startModeAlone);
			
			AddWithDelay(new ExecuteAction((lemon.Action)(new HideScoresActivePlayers())), 7.0f);
		}

		public static void Create()
		{
			if(ms_instance == null)
			{
				ms_instance = new MatchToMatchTransition();
			}
		}
		
		public static MatchToMatchTransition Get()
		{
			return ms_instance;
		}
		
		protected override void OnStart ()
		{
			Game.Get().SetState(Game.State.Results);
			Game.Get().DeactivateStayScenario();
			
			// Create a list of active players
            List<PlayerStats> players = PlayerManager.main.GenerateActivePlayersList();
            // Sorts best first: with party scores 10 and 5, ComparePartyScores returns -1, so the
            // player with 10 comes first.
            players.Sort( ComparePartyScores );
            m_centerPlayer.OverrideActivePlayers( players );

			
			// When finished, update scores
			m_centerPlayer.postAnimation = PlacePlayersOnCenter.PostAnimation.UpdateScores;
			GameMetaMode.startMode = GameMetaMode.Startmode.ContinueFromMatchToMatchScore;
			
			base.OnStart();
		}
		
        /// <summary>
        /// Orders players by descending party score; equal scores return 0 and keep no defined
        /// order.
        /// </summary>
        private int ComparePartyScores(PlayerStats a, PlayerStats b)
        {
            float aScore = Game.partyMetaMode.GetPlayerScore(a.GetPlayerIndex());
            float bScore = Game.partyMetaMode.GetPlayerScore(b.GetPlayerIndex());
            if (aScore < bScore)
                return 1;
            else if (aScore > bScore)
                return -1;
            return 0;
        }

		private int CompareScores(PlayerStats a, PlayerStats b)
		{
			float aScore = Game.Get().GetLeaderboard().GetPlayerScore(a.GetPlayerIndex());
			float bScore = Game.Get().GetLeaderboard().GetPlayerScore(b.GetPlayerIndex());
			if (aScore < bScore)
				return 1;
			else if (aScore > bScore)
				return -1;
			return 0;
		}
		
		/// <summary>
		/// Compares teams by their first player's initial score minus the team's score, larger
		/// values first; an empty team compares equal to any team.
		/// </summary>
		private int CompareTeamScores(GameMode.Team a, GameMode.Team b)
		{
			if (a.Count == 0 || b.Count == 0)
				return 0;
			
			float aScore = GameMode.current.GetInitialScore(a[0]) - GameMode.current.GetTeamOfPlayerScore(a[0]);
			float bScore = GameMode.current.GetInitialScore(b[0]) - GameMode.current.GetTeamOfPlayerScore(b[0]);
			if (aScore < bScore)
				return 1;
			else if (aScore > bScore)
				return -1;
			return 0;
		}
	}
}
