/*
 * One-shot action that restarts its target player and finishes in one step.
 */
using UnityEngine;

namespace flatHeroes
{
	internal class RestartPlayerAction : lemon.Action
	{
		PlayerStats m_target;
		public RestartPlayerAction(PlayerStats target)
		{
			m_target = target;
		}
		protected override lemon.ActionStatus Step()
		{
			m_target.Restart();
			return lemon.ActionStatus.Stopped;
		}
	}
}
