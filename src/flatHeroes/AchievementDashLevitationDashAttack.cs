/*
 * Defines a Small-valued achievement with its API name and display texts. Its constructor
 * subscribes to no event, so nothing in this class ever calls Unlock.
 */
using UnityEngine;

namespace flatHeroes
{
	//===============================================================================================
	/// ---30.0 Dash - levitate - dash - attack
	//===============================================================================================
	public class AchievementDashLevitationDashAttack : FHAchievement 
	{
		public AchievementDashLevitationDashAttack(lemon.AchievementManager manager)
			:base(manager, lemon.Achievement.Value.Small, "DashLevitationDashAttack", "The Path of the Ninja III", "Dash Dash Dash!")
		{
		}
	}
}
