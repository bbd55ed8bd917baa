using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Which way the scenario stands: North is the unrotated arena with wall 0 as the floor, and
	/// each rotate action turns it a quarter turn counterclockwise, to the next Direction.
	/// </summary>
	public class ScenarioBehaviour : MonoBehaviour
	{
		public float rotateTime = 0.6f;
		public Ease rotateEase = Ease.InOutCubic;

		private Direction m_direction = Direction.North;
		private ActionList m_rotate;
		private RotationInterpolationEuler m_rotation;

		public void Init(ScenarioArea owner)
		{
			m_direction = Direction.North;
			m_rotation = new RotationInterpolationEuler(owner.transform, Vector3.zero, rotateTime, rotateEase);
			m_rotation.useCurrentValueAsStart = true;
			m_rotate = new ActionList();
			m_rotate.name = "rotate scenario";
			m_rotate.Add(new DelegateAction(AimNextQuarter));
			m_rotate.Add(m_rotation);
			m_rotate.Add(new DelegateAction(AdvanceDirection));
		}

		void AimNextQuarter()
		{
			m_rotation.end = Vector3.forward * 90.0f * ((int)m_direction + 1);
		}

		void AdvanceDirection()
		{
			m_direction = (Direction)(((int)m_direction + 1) % (int)Direction.Count);
		}

		public Direction GetCurrentDirection()
		{
			return m_direction;
		}

		/// <summary>
		/// Sides count counterclockwise from the current floor, so side 0 is the current direction.
		/// </summary>
		public Direction GetDirectionBySide(int side)
		{
			return (Direction)((((int)m_direction + side) % (int)Direction.Count + (int)Direction.Count) % (int)Direction.Count);
		}

		public Action GetRotateAction()
		{
			return m_rotate;
		}
	}
}
