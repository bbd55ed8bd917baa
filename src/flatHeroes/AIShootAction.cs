using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Aims the ranged attack at a point, led by the target's speed and optionally shaken a little,
	/// and keeps aiming until the shot is accepted or the ranged attack is gone.
	/// </summary>
	class AIShootAction : AIAction
	{
		private Vector3 m_target;
		private Vector3 m_speed;
		private bool m_addSomeRandom;

		public AIShootAction(PlayerAIInterface aiInterface, Vector3 target) : base(aiInterface)
		{
			name = "AIShootAction";
			m_target = target;
		}

		public void SetAddSomeRandom(bool newValue)
		{
			m_addSomeRandom = newValue;
		}

		public void SetSpeed(Vector3 speed)
		{
			m_speed = speed;
		}

		protected override ActionStatus Step()
		{
			RangeAttack rangeAttack = m_aiInterface.player.c_rangeAttack;
			if (!rangeAttack.isActive)
			{
				return ActionStatus.Stopped;
			}

			Vector3 target = m_target;
			float distance = (target - m_aiInterface.transform.position).magnitude;
			// Bullets fly at about 20 units/s, so the lead is the target speed over the flight time.
			target += m_speed * (distance / 20.0f);
			if (m_addSomeRandom)
			{
				target += new Vector3(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f), 0);
			}
			Vector3 direction = (target - m_aiInterface.transform.position).normalized;
			if (m_aiInterface.ShootThisFrame(new Vector2(direction.x, direction.y)))
			{
				return ActionStatus.Stopped;
			}
			return ActionStatus.Started;
		}
	}
}
