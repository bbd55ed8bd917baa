/*
 * Computes one spawn position and writes it into every registered SetPositionAction, then stops.
 * Before it runs, callers register SetPositionActions with Add and may call SetInputToListen to
 * steer placement by controller input. The placement rule depends on the game mode. A test setting
 * can override the result with a fixed row layout.
 */
using UnityEngine;
using System.Collections.Generic;

namespace flatHeroes
{
	//===============================================================================================
	/// ---126.0 GeneratePositionOverPlatformAction
	//===============================================================================================
	class GeneratePositionOverPlatformAction : lemon.Action
	{
		List<lemon.SetPositionAction> m_actions;
		/// <summary>
		/// A static cache shared by all instances, with -1 meaning not yet computed. Once filled,
		/// it keeps its value for as long as the class stays loaded.
		/// </summary>
		static float ms_platformHeight = -1;

		/// <summary>
		/// When false, the input vector stays zero and the platform queries get no steering.
		/// </summary>
		bool m_listeningToInput = false;
		PlayerController m_playerController;

		public GeneratePositionOverPlatformAction()
		{
			m_actions = new List<lemon.SetPositionAction>();
        }
		
		public void SetInputToListen(PlayerController playerController)
		{
			m_listeningToInput = true;
			m_playerController = playerController;
		}
	
		public void Add(lemon.SetPositionAction action)
		{
			m_actions.Add(action);
		}

		protected override lemon.ActionStatus Step()
		{
			ScenarioPlatforms scenarioPlatforms = ScenarioArea.main.c_scenarioPlatforms;
			// The height value passed to every platform query below.
			float platformHeight = 0.4f; 
			Vector3 platformPosition = Vector3.zero;
			switch (Game.Get().GetMode())
			{
			// For an unknown mode the error is logged and the position stays Vector3.zero.
			default:
				Debug.LogError("Undefined Game Mode");
				break;
			case Game.Mode.DeathMatch:
			case Game.Mode.FlatBall:
			case Game.Mode.Challenges:
			case Game.Mode.TrialsSingle:
			case Game.Mode.Coop:
				Vector3 input = Vector3.zero;
				if (m_listeningToInput)
				{
					// AI-driven controllers give zero input even when listening is on.
					if (m_playerController.type != lemon.MenuInput.ControllerType.AIBrain)
						input = new Vector3(m_playerController.GetHorizontalInput(), m_playerController.GetVerticalInput());
				}
                // A valid spawn-preview position takes precedence over a fresh platform query.
                if (m_playerController != null && m_playerController.m_owner.c_spawnPreview.validPos)
                {
                    platformPosition = m_playerController.m_owner.c_spawnPreview.spawnPosition;
                }
                else
                {
                    platformPosition = scenarioPlatforms.GetPositionInLevel(platformHeight, input);
                }
				break;
			case Game.Mode.Zones:
				Vector3 zInput = Vector3.zero;
				if (m_listeningToInput)
				{
					zInput = new Vector3(m_playerController.GetHorizontalInput(), m_playerController.GetVerticalInput());
				}
				ZonesVersus zonesVersus = Game.zonesVersusMode;
				Zone activeZone = zonesVersus.zone; 
				if (activeZone != null)
				{
					// Without an active zone, falls back to the plain query.
					platformPosition = scenarioPlatforms.GetPositionInLevelAvoidingZone(platformHeight, zInput, activeZone.transform.position, activeZone.radius);
				}
				else
				{
					platformPosition = scenarioPlatforms.GetPositionInLevel(platformHeight, zInput);
				}
				break;
			case Game.Mode.Runner:
				Vector3 rInput = Vector3.zero;
				if (m_listeningToInput)
				{
					rInput = new Vector3(m_playerController.GetHorizontalInput(), m_playerController.GetVerticalInput());
				}
                platformPosition = scenarioPlatforms.GetPositionInLevel(platformHeight, rInput);
				// Each winning square with a target recomputes the position avoiding it, with a
				// radius of half the scenario width. Each pass starts from the same input, so only
				// the last such square decides the result.
				foreach (var winningSquare in Game.Get().GetWinningSquares())
				{
					if (winningSquare.m_target != null)
					{
						float inflateForWSquareRadius = Game.Get().GetScenarioArea().GetWidth();
                        platformPosition = scenarioPlatforms.GetPositionInLevelAvoidingZone(platformHeight, rInput, winningSquare.m_target.position, inflateForWSquareRadius * 0.5f);
					}
				}
				break;
			case Game.Mode.Catch:
				float platformHalfWidth = 0.5f;
				ScenarioArea scenario = Game.Get().GetScenarioArea();
				// This random X is overwritten below, so Catch always uses the row layout.
				float randomX = Random.Range(-scenario.GetWidth()*0.5f + platformHalfWidth, scenario.GetWidth()*0.5f - platformHalfWidth);
				float randomY = -scenario.GetHeight()*0.5f + 0.4f;
				PlayerStats player = m_playerController.m_owner;
				float spaceBetweenPositions = 0.2f;
				float numPlayers = (float)PlayerManager.main.activePlayers.Count;
				// Lays active players in a centred row spaced 0.2 apart. With two players and a
				// scale of 1, the row starts at -1.1, so index 0 sits at -0.6 and index 1 at 0.6.
				randomX = -(PlayerStats.defaultScale * numPlayers + spaceBetweenPositions * (numPlayers - 1.0f)) * 0.5f + (float)player.GetPlayerIndex() * (PlayerStats.defaultScale + spaceBetweenPositions) + 0.5f * PlayerStats.defaultScale;
				randomY = -scenario.GetHeight() * 0.5f + 0.3f;
				platformPosition = new Vector3(randomX, randomY, 0);
				break;
			}
			// This override runs after the mode switch and replaces whatever it chose.
			if (TestSettings.Get().initialState == TestSettings.InitialState.LogoStageFriends)
			{
				if (ms_platformHeight == -1)
				{
					ms_platformHeight = scenarioPlatforms.GetPositionInLevel(0, Vector3.zero).y;
				}
				PlayerStats player = m_playerController.m_owner;
				float spaceBetweenPositions = 0.09f;
				ScenarioArea scenario = Game.Get().GetScenarioArea();
				// Centres four slots with 0.09 gaps and places this player in the slot of its
				// index.
				float randomX = (PlayerStats.defaultScale * 4.0f + spaceBetweenPositions * 3.0f) * -0.5f + player.GetPlayerIndex() * (PlayerStats.defaultScale + spaceBetweenPositions) + 0.5f * PlayerStats.defaultScale;
				float randomY = -scenario.GetHeight() * 0.5f + 0.3f;


				// Replaces the scenario-bottom Y from the line above with the cached platform
				// height.
				randomY = ms_platformHeight;
				platformPosition = new Vector3(randomX, randomY, 0);
			}
			for (int i = 0; i < m_actions.Count; ++i)
			{
				// All registered actions receive the same position.
				m_actions[i].Set(platformPosition, false);
			}
			return lemon.ActionStatus.Stopped;
		}
	}
}
