using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Makes its object trail behind reference, moved after everything else each frame. Spring
	/// pulls it like a damped spring of stiffness followFactor², keeping intertiaFactor of its
	/// speed from damping; Lerp moves it followFactor·dt of the way each frame plus
	/// intertiaFactor of its last speed. A rigidbody on the object is kept still so physics does
	/// not move it twice.
	/// </summary>
	public class ElasticContraint : MonoBehaviour
	{
		public enum Mode
		{
			Spring,
			Lerp
		}

		public Transform reference;
		public Mode mode = Mode.Spring;
		public float followFactor = 10f;
		public float intertiaFactor = 0.5f;

		private Vector3 m_velocity;

		/// <summary>
		/// Snaps onto the reference, at rest.
		/// </summary>
		public void Reset()
		{
			m_velocity = Vector3.zero;
			if (reference != null)
				transform.position = reference.position;
		}

		void LateUpdate()
		{
			float dt = Time.deltaTime;
			if (reference == null || dt <= 0f)
				return;

			Vector3 position = transform.position;
			Vector3 target = reference.position;
			Vector3 next;
			if (mode == Mode.Lerp)
			{
				next = Vector3.Lerp(position, target, Mathf.Clamp01(followFactor * dt)) + m_velocity * (intertiaFactor * dt);
			}
			else
			{
				float damping = 2f * followFactor * (1f - Mathf.Clamp01(intertiaFactor));
				m_velocity += ((target - position) * (followFactor * followFactor) - m_velocity * damping) * dt;
				next = position + m_velocity * dt;
			}
			m_velocity = (next - position) / dt;
			transform.position = next;

			Rigidbody body = GetComponent<Rigidbody>();
			if (body != null)
				body.velocity = Vector3.zero;
		}
	}
}
