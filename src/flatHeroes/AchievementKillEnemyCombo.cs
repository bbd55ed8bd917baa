/*
 * Two kill achievements that listen to Enemy events. Each handler casts the event payload to
 * Enemy.ComboData. It then passes the killer to FHAchievementManager.CheckCondidtion with
 * playerCondition, and returns early if that fails. The combo variant unlocks only when both the
 * enemy type and the exact combo count match. The kill variant unlocks on any kill of its enemy
 * type that passes the condition.
 */
using UnityEngine;

namespace flatHeroes
{
	//===============================================================================================
	/// ---1.0 This will be my new move
	//===============================================================================================
	public class AchievementKillEnemyCombo : FHAchievement
	{
		public Enemy.Type enemyType;
		/// <summary>
		/// Compared for exact equality. A value of 10 unlocks when the event reports exactly 10,
		/// not 15.
		/// </summary>
		public int comboCount;
		/// <summary>
		/// Not assigned in the constructor, so it keeps the enum's default value unless it is set
		/// after construction.
		/// </summary>
		public FHAchievementManager.PlayerCondition playerCondition;

		public AchievementKillEnemyCombo(lemon.AchievementManager manager, int comboCount, Enemy.Type enemyType, lemon.Achievement.Value value, string apiName, string name, string details)
			: base(manager, value, apiName, name, details)
		{
			this.enemyType = enemyType;
			this.comboCount = comboCount;
			Enemy.onComboMultipleOf5.Subscribe(OnComboIncreased);
		}

		void OnComboIncreased(lemon.Event caller)
		{
			Enemy.ComboData comboData = (Enemy.ComboData)caller.data;
			if (!FHAchievementManager.CheckCondidtion(playerCondition, comboData.killer))
				return;

			// The unlocked check stops repeat Unlock calls once the achievement is earned.
			if (!unlocked && enemyType == comboData.enemyType && comboCount == comboData.comboCount)
			{
				Unlock();
			}
		}
	}

	//===============================================================================================
	/// ---3.0 Triple Kill
	//===============================================================================================
	public class AchievementKillEnemyKill : FHAchievement
	{
		public Enemy.Type enemyType;
		public FHAchievementManager.PlayerCondition playerCondition;

		public AchievementKillEnemyKill(lemon.AchievementManager manager, Enemy.Type enemyType, lemon.Achievement.Value value, string apiName, string name, string details)
			: base(manager, value, apiName, name, details)
		{
			this.enemyType = enemyType;
			// Subscribes to onEnemyKilled, but the handler still expects an Enemy.ComboData
			// payload.
			Enemy.onEnemyKilled.Subscribe(OnComboIncreased);
		}

		void OnComboIncreased(lemon.Event caller)
		{
			// The cast throws InvalidCastException if the payload is of another type.
			Enemy.ComboData comboData = (Enemy.ComboData)caller.data;
			if (!FHAchievementManager.CheckCondidtion(playerCondition, comboData.killer))
				return;

			if (!unlocked && enemyType == comboData.enemyType)
			{
				Unlock();
			}
		}
	}
}
