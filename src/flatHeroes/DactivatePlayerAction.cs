/*
 * One-shot action that deactivates a player by index. The manager is looked up through
 * Game.playerManager at step time.
 */
using UnityEngine;

namespace flatHeroes
{
	internal class DactivatePlayerAction : lemon.Action
	{
		public int playerIndex;
		public DactivatePlayerAction(int playerIndex)
        {
            this.playerIndex = playerIndex;
        }
		protected override lemon.ActionStatus Step()
		{
			flatHeroes.Game.playerManager.DeactivatePlayer(playerIndex);
			return lemon.ActionStatus.Stopped;
		}
	}
}
