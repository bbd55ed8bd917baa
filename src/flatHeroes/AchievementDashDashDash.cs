/*
 * Unlocks a Small-valued achievement when PlayerMovement raises its onTripleDash event.
 */
using UnityEngine;

namespace flatHeroes
{
	//===============================================================================================
	/// ---29.0 3 Dashes
	//===============================================================================================
	public class AchievementDashDashDash : FHAchievement 
	{
		public AchievementDashDashDash(lemon.AchievementManager manager)
			:base(manager, lemon.Achievement.Value.Small, "DashDashDash", "The Path of the Ninja II", "Dash Dash Dash!")
		{
			// Unlock is subscribed directly, with no unlocked check here, so every later triple
			// dash calls it again.
			PlayerMovement.onTripleDash.Subscribe(Unlock);
		}
	}
}
