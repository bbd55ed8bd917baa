/*
 * Unfreezes a player in one of two ways, depending on whether the player's spawn action is still
 * active.
 */
using UnityEngine;


namespace flatHeroes
{
	internal class UnFreezePlayerAction : lemon.Action
    {
        public PlayerStats target;
        /// <summary>
        /// Not set by the constructor, so it stays false unless set after construction.
        /// </summary>
        public bool unfreezeIfSpawning;
		public UnFreezePlayerAction(PlayerStats target)
		{
			this.target = target;
		}
		protected override lemon.ActionStatus Step()
        {
            // While spawning, only the respawn and shield parts are unfrozen. The action then
            // returns Started instead of Stopped and does the full unfreeze on a later step.
            if (!unfreezeIfSpawning && target.c_dieAndRespawn.Spawn().isActive)
            {
                target.c_dieAndRespawn.UnFreeze();
                target.c_shield.UnFreeze();
                return lemon.ActionStatus.Started;
            }
			target.UnFreeze();
			return lemon.ActionStatus.Stopped;
		}
	}
}
