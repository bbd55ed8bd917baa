/*
 * One-shot lemon action that deactivates a player by index and ends on its first step. The manager
 * is either the one passed in or PlayerManager.main.
 */
using UnityEngine;

namespace flatHeroes
{
	//===============================================================================================
	/// ---121.0 DeactivatePlayerAction
	//===============================================================================================
	public class DeactivatePlayerAction : lemon.Action
	{
		public int playerIndex;
		public PlayerManager playerManager;
		
		public DeactivatePlayerAction(int playerIndex)
			:base()
		{
			this.playerIndex = playerIndex;
			// Captures PlayerManager.main at construction, not when the action steps.
			playerManager = PlayerManager.main;
		}
		
		public DeactivatePlayerAction(int playerIndex, PlayerManager playerManager)
			:base()
		{
			this.playerIndex = playerIndex;
			this.playerManager = playerManager;
		}
		protected override lemon.ActionStatus Step()
		{
			playerManager.DeactivatePlayer(playerIndex);
			return lemon.ActionStatus.Stopped;
		}
	}
}
