/*
 * Shows the score text of every active player in parallel. The child list is rebuilt from the
 * players active at the time the action starts.
 */
using lemon;
using System.Collections.Generic;

namespace flatHeroes
{
	//===============================================================================================
	/// ---11.1 ShowScoresActivePlayers
	//===============================================================================================
	public class ShowScoresActivePlayers : lemon.ActionParallelList
	{
		public ShowScoresActivePlayers()
			:base()
		{

		}
		protected override void OnStart()
		{
			// Clears first so that running the action again does not accumulate show actions from
			// earlier runs.
			Clear();
			List<PlayerStats> activePlayers = PlayerManager.main.activePlayers;
			for (int i = 0; i < activePlayers.Count; ++i)
			{
				Add(activePlayers[i].c_playerScoreText.Show());
            }
			base.OnStart();
		}
	}
}
