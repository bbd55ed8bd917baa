/*
 * One-shot action that marks a player as the awesome player through Game.playerManager.
 */
using UnityEngine;

namespace flatHeroes
{
	internal class SetAwesomePlayerActionByController : lemon.Action
	{
		int m_playerIndexByController;
		public SetAwesomePlayerActionByController(int playerIndex)
		{
			Set(playerIndex);
		}
		/// <summary>
		/// Lets an existing instance be given a new player index before it is run again.
		/// </summary>
		public void Set(int playerIndex)
		{
			m_playerIndexByController = playerIndex;
		}
		protected override lemon.ActionStatus Step()
		{
			
			flatHeroes.Game.playerManager.SetAwesomePlayer(m_playerIndexByController);
			return lemon.ActionStatus.Stopped;
		}
	}
}
