/*
 * Defines a Small-valued achievement with its API name and display texts. Its constructor
 * subscribes to no event, so nothing in this class ever calls Unlock.
 */
using UnityEngine;

namespace flatHeroes
{
	//===============================================================================================
	/// ---28.0 Atack On Dash
	//===============================================================================================
	public class AchievementDashAtack : FHAchievement 
	{
		public AchievementDashAtack(lemon.AchievementManager manager)
			:base(manager, lemon.Achievement.Value.Small, "DashAtack", "The Path of the Ninja", "Dash Atack!")
		{

		}
	}
}
