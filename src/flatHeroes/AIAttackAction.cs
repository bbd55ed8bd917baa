using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Presses attack once. Optionally the swing is dropped when the bot did not get close to the
	/// point it was aiming at.
	/// </summary>
	class AIAttackAction : AIAction
	{
		static private float s_closeDistance = 0.7f;

		private bool m_onlyIfClose;
		private Vector3 m_closeTo;

		public AIAttackAction(PlayerAIInterface aiInterface) : base(aiInterface)
		{
			name = "AIAttackAction";
		}

		public void AttackOnlyIfCloseTo(Vector3 position)
		{
			m_onlyIfClose = true;
			m_closeTo = position;
		}

		protected override ActionStatus Step()
		{
			if (m_onlyIfClose && (m_closeTo - m_aiInterface.transform.position).sqrMagnitude > s_closeDistance * s_closeDistance)
			{
				return ActionStatus.Stopped;
			}
			// The press is refused on the frame after a press, so it is retried the next frame.
			if (m_aiInterface.AttackThisFrame())
			{
				return ActionStatus.Stopped;
			}
			return ActionStatus.Started;
		}
	}
}
