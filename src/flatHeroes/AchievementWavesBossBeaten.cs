/*
 * Reuses the level-complete achievement with its target level set to the last level of the given
 * world.
 */
using UnityEngine;

namespace flatHeroes
{
	//===============================================================================================
	/// ---35.0 Boss beated in a world
	//===============================================================================================
	public class AchievementWavesBossBeaten : AchievementWavesLevelComplete 
	{
		public AchievementWavesBossBeaten(lemon.AchievementManager manager, int worldIndex, bool darkWorld, lemon.Achievement.Value value, string apiName, string name, string details)
			:base(manager, worldIndex, darkWorld, -1, value, apiName, name, details)
		{
			// A world with 10 levels gives index 9. The count is looked up by worldIndex alone.
			levelIndex = Game.coopWaves.levelSchedulerListWorlds.GetNumLevelsInWorld(worldIndex) - 1;
		}
	}
}
