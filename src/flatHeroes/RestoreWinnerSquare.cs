/*
 * One-shot action that re-shows every hidden winning square whose target is this player's
 * transform.
 */
using UnityEngine;

namespace flatHeroes
{
	internal class RestoreWinnerSquare : lemon.Action
	{
		PlayerStats m_player;
		public RestoreWinnerSquare(PlayerStats player)
		{
			m_player = player;
		}
		protected override lemon.ActionStatus Step()
		{
			var game = Game.Get();
			foreach (var wsquare in game.GetWinningSquares())
			{
				if (wsquare.m_target != null && wsquare.m_target.transform == m_player.transform && wsquare.IsHidden())
				{
					// The show action is executed at once here, rather than being stepped as part
					// of this action.
					wsquare.Show().Execute();
				}
			}
			return lemon.ActionStatus.Stopped;
		}
	}
}
