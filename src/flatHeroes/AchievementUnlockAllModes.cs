/*
 * Two unlock events both feed one shared check, OnSomethingUnlocked, which re-tests the whole
 * requirement from scratch on every call. It requires three things: the dark world unlocked, the
 * four versus game modes not Locked, and seven challenge levels unlocked by leaderboard id. The
 * checks return at the first failure, so the achievement unlocks on whichever event arrives after
 * the last requirement is met.
 */
using UnityEngine;

namespace flatHeroes
{
	//===============================================================================================
	/// ---25.0 Unlock ALL The Modes
	//===============================================================================================
	public class AchievementUnlockAllModes : FHAchievement
	{
		public AchievementUnlockAllModes(lemon.AchievementManager manager, lemon.Achievement.Value value, string apiName, string name, string details)
			: base(manager, value, apiName, name, details)
		{
			UnlockableManager.onSomethingUnlocked.Subscribe(OnUnlockableManagerUnlocks);
			MenuStoreLock.onUnlocked.Subscribe(OnSurvivalModeUnlocked);
		}

		/// <summary>
		/// Ignores the event payload and only triggers the full re-check.
		/// </summary>
		void OnUnlockableManagerUnlocks(lemon.Event caller)
		{
			OnSomethingUnlocked();
		}

		/// <summary>
		/// Does the same as the other handler, so an unlock from either source re-runs the check.
		/// </summary>
		void OnSurvivalModeUnlocked(lemon.Event caller)
		{
			OnSomethingUnlocked();
		}

		void OnSomethingUnlocked()
		{
			if (unlocked)
				return;
			// The cheapest gate comes first. Nothing else is queried until the dark world is
			// unlocked.
			CoopWaves coopWaves = Game.coopWaves;
			if (!coopWaves.IsDarkWorldUnlocked())
				return;
			UnlockableManager unlockManager = UnlockableManager.Get();
			// Only the Locked status fails, so any other UnlockStatus value counts as unlocked.
			if (unlockManager.GetUnlockStatus(UnlockableManager.UnlockItem.GameModeDeathMatch) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockManager.GetUnlockStatus(UnlockableManager.UnlockItem.GameModeZones) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockManager.GetUnlockStatus(UnlockableManager.UnlockItem.GameModeCatch) == UnlockableManager.UnlockStatus.Locked)
				return;
			if (unlockManager.GetUnlockStatus(UnlockableManager.UnlockItem.GameModeRunner) == UnlockableManager.UnlockStatus.Locked)
				return;
			ChallengeMode challengeMode = Game.challengeMode;
			// Each challenge level is looked up through its leaderboard id. Adding a new challenge
			// to the requirement means adding another check here.
			if (challengeMode.IsLevelUsingLeaderboardIdLocked(OnlineLeaderboards.LeaderboardId.Easy))
				return;
			if (challengeMode.IsLevelUsingLeaderboardIdLocked(OnlineLeaderboards.LeaderboardId.Vertical))
				return;
			if (challengeMode.IsLevelUsingLeaderboardIdLocked(OnlineLeaderboards.LeaderboardId.Phases))
				return;
			if (challengeMode.IsLevelUsingLeaderboardIdLocked(OnlineLeaderboards.LeaderboardId.MiniVertical))
				return;
			if (challengeMode.IsLevelUsingLeaderboardIdLocked(OnlineLeaderboards.LeaderboardId.Arrows))
				return;
			if (challengeMode.IsLevelUsingLeaderboardIdLocked(OnlineLeaderboards.LeaderboardId.Multiplayer))
				return;
            if (challengeMode.IsLevelUsingLeaderboardIdLocked(OnlineLeaderboards.LeaderboardId.Ultimate))
				return;
			Unlock();
		}
	}
}
