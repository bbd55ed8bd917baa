/*
 * Unlocks when a completed co-op level matches the configured world index, level index and
 * dark-world flag.
 */
using UnityEngine;

namespace flatHeroes
{
	//===============================================================================================
	/// ---37.0 Level complete
	//===============================================================================================
	public class AchievementWavesLevelComplete : FHAchievement 
	{
		public int worldIndex;
		/// <summary>
		/// Public so that a subclass can replace it after construction.
		/// </summary>
		public int levelIndex;
		public bool darkWorld;

		public AchievementWavesLevelComplete(lemon.AchievementManager manager, int worldIndex, bool darkWorld, int levelIndex, lemon.Achievement.Value value, string apiName, string name, string details)
			:base(manager, value, apiName, name, details)
		{
			this.worldIndex = worldIndex;
			this.levelIndex = levelIndex;
			this.darkWorld = darkWorld;
			Game.coopWaves.onLevelComplete.Subscribe(OnLevelComplete);
		}

		void OnLevelComplete(lemon.Event caller)
		{
			// The cast throws if the payload is not CoopWaves.LevelData.
			CoopWaves.LevelData levelData = (CoopWaves.LevelData)caller.data;
			// All three values must match, so the same level in the normal and dark versions
			// counts as different.
			if (!unlocked && worldIndex == levelData.worldIndex && levelIndex == levelData.levelIndex && darkWorld == levelData.darkWorld)
			{
				Unlock();
            }
		}
	}
}
