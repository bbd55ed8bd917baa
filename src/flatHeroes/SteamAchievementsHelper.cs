/*
 * Wraps SteamUserStats achievement and float-stat calls, and each call does nothing unless
 * SteamManager reports Steam initialized.
 */
using UnityEngine;
using Steamworks;

namespace flatHeroes
{
	public class SteamAchievementsHelper
	{
		public SteamAchievementsHelper()
		{}

		public void UnlockAchievement( string name )
		{
			if (SteamManager.Initialized)
			{
				bool res1 = SteamUserStats.SetAchievement(name);
				// Each change is committed with StoreStats right after it is set.
				bool res2 = SteamUserStats.StoreStats();
				Debug.Log("SetAchievement "+res1+"/ StoreStats "+res2);
			}
		}

		public void SetStats( string statName, float value )
		{
			if (SteamManager.Initialized)
			{
				SteamUserStats.SetStat( statName, value );
				SteamUserStats.StoreStats();
			}
		}

		public static float GetStats( string statName )
		{
			if (SteamManager.Initialized)
			{
				float value;
				SteamUserStats.GetStat( statName, out value );
				return value;
			}
			// -1 is what callers get when Steam is not initialized.
			return -1;
		}

		void Reset()
		{
			if (SteamManager.Initialized)
			{
				SteamUserStats.ResetAllStats( true );
			}
		}
	}
}
