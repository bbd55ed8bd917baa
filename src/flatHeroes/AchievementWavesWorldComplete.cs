/*
 * Unlocks when a level completes in the configured world and CoopWaves then reports that world
 * completed for the configured dark flag.
 */
using UnityEngine;

namespace flatHeroes
{
	//===============================================================================================
	/// ---36.0 World complete
	//===============================================================================================
	public class AchievementWavesWorldComplete : FHAchievement 
	{
		public int worldIndex;
		public bool darkWorld;
	
		public AchievementWavesWorldComplete(lemon.AchievementManager manager, int worldIndex, bool darkWorld, lemon.Achievement.Value value, string apiName, string name, string details)
			:base(manager, value, apiName, name, details)
		{
			this.worldIndex = worldIndex;
			this.darkWorld = darkWorld;
			Game.coopWaves.onLevelComplete.Subscribe(OnLevelComplete);
		}
		
		void OnLevelComplete(lemon.Event caller)
		{
			if (unlocked)
				return;
			CoopWaves.LevelData levelData = (CoopWaves.LevelData)caller.data;
			// Only the event's world index is compared. The dark flag of the event itself is not
			// checked; the dark flag is applied in the IsWorldCompleted query.
			if (worldIndex == levelData.worldIndex)
			{
				// Re-queries world completion rather than counting levels here.
				if (Game.coopWaves.IsWorldCompleted(worldIndex, darkWorld))
				{
					Unlock();
				}
			}
		}
	}
}
