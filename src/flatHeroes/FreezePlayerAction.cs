/*
 * One-shot action that freezes its target player and finishes in one step.
 */
using UnityEngine;


namespace flatHeroes
{
	internal class FreezePlayerAction : lemon.Action
	{
		public PlayerStats target;
		public FreezePlayerAction(PlayerStats target)
		{
			this.target = target;
		}
		protected override lemon.ActionStatus Step()
        {
            target.Freeze();
			return lemon.ActionStatus.Stopped;
		}
	}
}
