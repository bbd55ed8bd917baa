/*
 * Unlocks during a survival run on one leaderboard when a time event reports a time that rounds to
 * m_time while at least one enemy of m_enemyType is active. The check runs on each
 * ChallengeMode.survivalTimePassed5Secs event and is skipped once unlocked.
 */
using UnityEngine;

namespace flatHeroes
{
	//===============================================================================================
	/// ---41.0 Survive until an enemy appears
	//===============================================================================================
	public class AchievementSurvivalIsEnemyTypeAlive : FHAchievement 
	{
		private int m_time;
		private Enemy.Type m_enemyType;
		private OnlineLeaderboards.LeaderboardId m_leaderboardId;

		public AchievementSurvivalIsEnemyTypeAlive(lemon.AchievementManager manager, OnlineLeaderboards.LeaderboardId leaderboardId, Enemy.Type enemyType, int time, lemon.Achievement.Value value, string apiName, string name, string details)
			:base(manager, lemon.Achievement.Value.Small, apiName, name, details)
		{
			m_time = time;
			m_enemyType = enemyType;
			m_leaderboardId = leaderboardId;
			ChallengeMode.survivalTimePassed5Secs.Subscribe(OnTimePass);
		}

		private void OnTimePass(lemon.Event lemonEvent)
		{
			if (unlocked)
				return;
			ChallengeMode.SurvivalTimeData data = (ChallengeMode.SurvivalTimeData)lemonEvent.data;
			// The time is rounded, so with m_time 30 a reported 29.6 matches but 27.4 does not.
			// Events from other leaderboards are ignored.
			if (data.leaderboardId == m_leaderboardId && Mathf.RoundToInt(data.time) == m_time)
			{
				// Counts the pool's active instances at this moment only. An enemy that appeared
				// and died earlier does not count.
				int numAlive = Enemy.GetEnemyPool(m_enemyType).GetNumActiveInstances();
				if (numAlive > 0)
				{
					Unlock();
				}
			}
		}
	}
}
