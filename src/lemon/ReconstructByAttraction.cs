using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Pulls the scattered pieces of a CirclePieced back together around offset (a world
	/// position): each piece is drawn to its place like a critically damped spring of stiffness
	/// attraction. When all have arrived (or after MAX_TIME) the circle is moved to offset and
	/// rebuilt there.
	/// </summary>
	public class ReconstructByAttraction : Action
	{
		public Vector3 offset;

		private const float MAX_TIME = 3f;
		private const float ARRIVED = 0.01f;

		private CirclePieced m_circlePieced;
		private float m_attraction;
		private Vector3[][] m_velocities;

		public ReconstructByAttraction(CirclePieced circlePieced, float attraction)
		{
			m_circlePieced = circlePieced;
			m_attraction = attraction;
		}

		protected override void OnStart()
		{
			m_velocities = new Vector3[m_circlePieced.numRings][];
			for (int r = 0; r < m_velocities.Length; ++r)
				m_velocities[r] = new Vector3[m_circlePieced.GetNumPieces(r)];
		}

		protected override ActionStatus Step()
		{
			float dt = m_deltaTime;
			float damping = 2f * Mathf.Sqrt(m_attraction);
			Vector3 center = m_circlePieced.transform.position;
			bool allArrived = true;
			for (int r = 0; r < m_velocities.Length; ++r)
			{
				for (int i = 0; i < m_velocities[r].Length && i < m_circlePieced.GetNumPieces(r); ++i)
				{
					Transform piece = m_circlePieced.GetPiece(r, i).transform;
					Vector3 target = offset + (piece.parent.TransformPoint(m_circlePieced.GetOriginalPosition(r, i)) - center);
					Vector3 toTarget = target - piece.position;
					Vector3 v = m_velocities[r][i] + (toTarget * m_attraction - m_velocities[r][i] * damping) * dt;
					m_velocities[r][i] = v;
					piece.position += v * dt;
					piece.rotation = Quaternion.Lerp(piece.rotation, piece.parent.rotation, Mathf.Clamp01(damping * dt));
					Rigidbody body = piece.GetComponent<Rigidbody>();
					if (body != null)
					{
						body.velocity = Vector3.zero;
						body.angularVelocity = Vector3.zero;
					}
					if ((target - piece.position).sqrMagnitude > ARRIVED * ARRIVED)
						allArrived = false;
				}
			}
			if (!allArrived && GetActiveTime() < MAX_TIME)
				return ActionStatus.Running;

			m_circlePieced.transform.position = offset;
			m_circlePieced.Reconstruct();
			return ActionStatus.Stopped;
		}
	}
}
