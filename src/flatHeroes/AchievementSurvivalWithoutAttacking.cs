/*
 * Tracks a flag that marks a run as still clean. A time event on the matching leaderboard below 6
 * seconds arms the flag, and any AttackCircle trigger clears it. A later time event at or beyond
 * m_time unlocks the achievement if the flag is still set.
 */
using UnityEngine;

namespace flatHeroes
{
	//===============================================================================================
	/// ---40.0 Survive without attacking
	//===============================================================================================
	public class AchievementSurvivalWithoutAttacking : FHAchievement 
	{
		private int m_time;
		/// <summary>
		/// Starts false, so a run whose early tick was missed can never unlock.
		/// </summary>
		private bool m_canStillDoIt;
		private OnlineLeaderboards.LeaderboardId m_leaderboardId;

		public AchievementSurvivalWithoutAttacking(lemon.AchievementManager manager, OnlineLeaderboards.LeaderboardId leaderboardId, int time, lemon.Achievement.Value value, string apiName, string name, string details)
			:base(manager, lemon.Achievement.Value.Small, apiName, name, details)
		{
			m_time = time;
			m_leaderboardId = leaderboardId;
			ChallengeMode.survivalTimePassed5Secs.Subscribe(OnTimePass);
			AttackCircle.onTrigger.Subscribe(OnAttack);
		}

		private void OnTimePass(lemon.Event lemonEvent)
		{
			if (unlocked)
				return;
			ChallengeMode.SurvivalTimeData data = (ChallengeMode.SurvivalTimeData)lemonEvent.data;
			if (data.leaderboardId == m_leaderboardId)
			{
				// The first ticks of a run, such as 5 s, re-arm the flag, which resets it for each
				// new run.
				if (data.time < 6)
				{
					m_canStillDoIt = true;
				}
				else if (data.time >= m_time )
				{
					if (m_canStillDoIt)
						Unlock();
				}
			}
		}

		/// <summary>
		/// Clears the flag for any trigger, whatever the leaderboard, mode or player.
		/// </summary>
		private void OnAttack(lemon.Event lemonEvent)
		{
			m_canStillDoIt = false;
		}
	}
}
