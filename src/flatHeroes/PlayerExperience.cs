/*
 * Per-player component that holds a player owner and an ability array. Init must run before
 * m_abilities is used, because only Init allocates it.
 */
using UnityEngine;

namespace flatHeroes
{
	public class PlayerExperience : MonoBehaviour 
	{
		public enum Abilities
		{
			DashAndAttack,
			Platforming,
			WallRide,
			Attack,
			Shoot,
			ChangePaletteColor,
			Count
		};

		protected PlayerStats m_owner;
		protected Abilities[] m_abilities;

		public PlayerExperience()
		{
		}

		public void Init(PlayerStats owner)
		{
			m_owner = owner;
			// Count is the trailing sentinel, giving one slot for each of the six abilities listed
			// before it.
			m_abilities = new Abilities[(int)Abilities.Count];
		}

		public void AddDashAndAttack()
		{

		}

		public void AddCatchTime(float distance, float time)
		{

		}
	}
}
