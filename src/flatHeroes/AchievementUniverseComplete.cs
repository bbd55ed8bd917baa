/*
 * Unlocks when, after any co-op level completes, every normal world reports completed. If
 * darkWorld is set, every dark world must also report completed.
 */
using UnityEngine;

namespace flatHeroes
{
	//===============================================================================================
	/// ---31.0 Universe complete
	//===============================================================================================
	public class AchievementUniverseComplete : FHAchievement 
	{
		public bool darkWorld;
	
		public AchievementUniverseComplete(lemon.AchievementManager manager, bool darkWorld, lemon.Achievement.Value value, string apiName, string name, string details)
			:base(manager, value, apiName, name, details)
		{
			this.darkWorld = darkWorld;
			Game.coopWaves.onLevelComplete.Subscribe(OnLevelComplete);
		}
		
		void OnLevelComplete(lemon.Event caller)
		{
			if (unlocked)
				return;
			CoopWaves coopWaves = Game.coopWaves;
			int numWorlds = coopWaves.GetNumWorlds(false);
			// Returns at the first incomplete world. With three worlds where world 2 is
			// unfinished, worlds 0 and 1 pass and index 2 returns without unlocking.
			for (int i = 0; i < numWorlds; i++)
			{
				if (!Game.coopWaves.IsWorldCompleted(i, false))
					return;
			}

			// When false, dark worlds are never checked, so normal worlds alone are enough.
			if (darkWorld)
			{
				numWorlds = coopWaves.GetNumWorlds(true);
				for (int i = 0; i < numWorlds; i++)
				{
					if (!Game.coopWaves.IsWorldCompleted(i, true))
						return;
				}
			}
			Unlock();
		}
	}
}
