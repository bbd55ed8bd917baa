/*
 * One-shot lemon action that activates a player by index. Step makes a single call and returns
 * Stopped, so the action ends on its first step.
 */
using UnityEngine;

namespace flatHeroes
{
	//===============================================================================================
	/// ---121.0 ActivatePlayerAction
	//===============================================================================================
	public class ActivatePlayerAction : lemon.Action
	{
		public int playerIndex;
		public PlayerManager playerManager;
		
		public ActivatePlayerAction(int playerIndex)
			:base()
		{
			this.playerIndex = playerIndex;
			// Captures PlayerManager.main when the action is built, not when it steps. The action
			// keeps that manager even if main changes later.
			playerManager = PlayerManager.main;
		}
		
		public ActivatePlayerAction(int playerIndex, PlayerManager playerManager)
			:base()
		{
			this.playerIndex = playerIndex;
			this.playerManager = playerManager;
		}
		protected override lemon.ActionStatus Step()
		{
			playerManager.ActivatePlayer(playerIndex);
			return lemon.ActionStatus.Stopped;
		}
	}
}
