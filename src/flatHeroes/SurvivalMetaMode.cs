/*
 * Sets up survival matches in challenge mode by building a random platform layout that repeats for
 * a given seed. Every other rules and score query passes straight to the current game mode.
 */
using UnityEngine;
using System.Collections.Generic;

namespace flatHeroes
{
	public class SurvivalMetaMode : GameMetaMode {
        public SurvivalMetaMode() {
			
        }
		
		public override void SetupMatch(){
			// Runs only while the challenge mode is current and its current level is a random
			// survival level; otherwise the existing layout stays.
			if (GameMode.current == Game.challengeMode && Game.challengeMode.CurrentLevelIsRandomSurvival() != ChallengeMode.SurvivalSeed.None) {
				int seed = Game.challengeMode.GetCurrentSurvivalSeed();
				// Seeding with the level's seed makes every draw below repeat for that seed.
				// Adding, removing or reordering a draw changes the layout for all seeds.
				UnityEngine.Random.InitState(seed);
				
				float scenarioWidth = 9;
				// One time in five the width is drawn from 6 to 11, otherwise from 8 to 10.
				if (UnityEngine.Random.value < 0.2f) {
					scenarioWidth = UnityEngine.Random.Range(6f,11f);
				} else {
					scenarioWidth = UnityEngine.Random.Range(8f,10f);
				}
				float platformCoverage = UnityEngine.Random.Range(0.3f,0.55f);
				ScenarioArea scenarioArea = Game.Get().GetScenarioArea ();
				ScenarioPlatforms platforms = scenarioArea.c_scenarioPlatforms;
				
				scenarioArea.DetermineNextSize(scenarioWidth);
				Vector3 botLeftCorner = scenarioArea.GetCornerPosForWidth(scenarioWidth, lemon.Vertical.Top, lemon.Horizontal.Left);
				
				// Height bounds follow the width: at width 9 the range is 2.7 to 4, and at width 6
				// it is 2 to 3.6 after clamping.
				float minHeight = Mathf.Clamp(scenarioWidth * 0.3f, 2f, 3f);
				float maxHeight = Mathf.Clamp(scenarioWidth * 0.6f, 2.5f, 4f);
				float platformHeight = UnityEngine.Random.Range(minHeight,maxHeight);
				float firstPlatformMinHeight = 1;
				bool forceTopPlatform = UnityEngine.Random.value < 0.15f;
				bool enforceSameSizePlatforms = UnityEngine.Random.value < 0.9f;
				
				
				PlatformSave[] randomPlatforms = ScenarioPlatforms.GenerateRandomPlatforms(platformCoverage, Vector3.one*scenarioWidth,
				                                                                           botLeftCorner, firstPlatformMinHeight,
				                                                                           platformHeight, forceTopPlatform, enforceSameSizePlatforms);
				platforms.SetPlatformList(randomPlatforms);
				// Reseeds from real time in milliseconds, so random draws later in the match do
				// not repeat for each seed.
				UnityEngine.Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup*1000));

			} 
		}
		
		public override string GetRestartText() {
			return GameMode.current.GetRestartText();

		}
		public override bool AllowsAI() {
			return GameMode.current.allowsAI;
		}
		public override bool AllowsTeams() {
			return GameMode.current.allowsTeams;
		}
		
		public override bool IsThereMoreMatches() {
			return true;
		}
		
		public override int GetMinNumberOfPlayers() {
			return GameMode.current.GetMinNumPlayers();
		}
		
		public override bool QuickTransitionBetweenMatches() {
			return false;
		}
		
		/// <summary>
		/// Largest gap between a player's initial score and their team's score. Negative gaps count
		/// as 0, and 1 is returned when no gap is positive or no player is active. For example,
		/// initial 5 with team scores 2 and 5 gives 3.
		/// </summary>
		public override float GetMaxScore() {
			List<PlayerStats> players = PlayerManager.main.activePlayers;
			float maxValue = 0;
			for (int i=0; i < players.Count; ++i) {
				maxValue = Mathf.Max(GameMode.current.GetInitialScore(players[i]) - GameMode.current.GetTeamOfPlayerScore(players[i]), maxValue);
			}
			if (maxValue == 0) {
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
