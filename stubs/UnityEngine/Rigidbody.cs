// Stand-in for Unity's Rigidbody: velocity state and forces that Physics.Simulate integrates each fixed step.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		internal static readonly List<Rigidbody> s_all = new List<Rigidbody>();

		Vector3 m_velocity, m_angularVelocity;
		internal Vector3 m_dv, m_acc, m_dw, m_start;
		internal bool m_sleeping;
		float m_stillTime;
		Vector3 m_sleepPosition;
		float m_mass = 1f;
		bool m_kinematic;
		public float drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;

		internal override void OnAddedInternal() { s_all.Add(this); }
		internal override void OnDestroyedInternal() { s_all.Remove(this); }

		// Like Unity, a kinematic body is moved only by its script: switching it to kinematic drops its velocity, so a body
		// switched kinematic and back (a player dead and respawned) starts from rest.
		public bool isKinematic { get { return m_kinematic; } set { m_kinematic = value; if (value) m_velocity = m_angularVelocity = Vector3.zero; } }
		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; m_sleeping = false; } }
		public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; m_sleeping = false; } }
		public float mass { get { return m_mass; } set { m_mass = Mathf.Max(value, 1E-07f); } }
		internal float inverseMass { get { return isKinematic ? 0f : 1f / m_mass; } }

		public void WakeUp() { m_sleeping = false; m_stillTime = 0f; }
		// Like Unity, a body that stays nearly still for a while falls asleep: no gravity or springs act on it until
		// it is woken by a force, a new velocity, WakeUp, a hit, a lost contact or being moved.
		internal bool CheckAwake()
		{
			if (m_sleeping && transform.position != m_sleepPosition) WakeUp();
			return !m_sleeping;
		}
		internal void UpdateSleep(float dt)
		{
			m_stillTime = m_velocity.sqrMagnitude < 0.01f && m_angularVelocity.sqrMagnitude < 0.01f ? m_stillTime + dt : 0f;
			if (m_stillTime < 0.5f) return;
			m_sleeping = true;
			m_velocity = m_angularVelocity = Vector3.zero;
			m_sleepPosition = transform.position;
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			WakeUp();
			switch (mode)
			{
				case ForceMode.Force: m_acc += force / m_mass; break;
				case ForceMode.Acceleration: m_acc += force; break;
				case ForceMode.Impulse: m_dv += force / m_mass; break;
				default: m_dv += force; break;
			}
		}
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			if (isKinematic) return;
			AddForce(force, mode);
			// The angular part: impulse about the body's origin, inertia taken as mass * (collider size)^2.
			float dt = Time.fixedDeltaTime;
			Vector3 j = force * (mode == ForceMode.Force ? dt : mode == ForceMode.Acceleration ? m_mass * dt : mode == ForceMode.Impulse ? 1f : m_mass);
			Collider c = GetComponentInChildren<Collider>();
			float r = c != null ? Mathf.Max(0.1f, c.bounds.extents.magnitude) : 0.5f;
			m_dw += Vector3.Cross(position - transform.position, j) / (m_mass * r * r);
		}
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 p = transform.position, d = p - explosionPosition;
			float dist = d.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float f = explosionRadius > 0f ? explosionForce * (1f - dist / explosionRadius) : explosionForce;
			AddForce((d.sqrMagnitude > 1E-10f ? d.normalized : Vector3.up) * f, ForceMode.Force);
		}

		internal Vector3 Mask(Vector3 v, int shift)
		{
			int c = (int)constraints >> shift;
			if ((c & 2) != 0) v.x = 0f;
			if ((c & 4) != 0) v.y = 0f;
			if ((c & 8) != 0) v.z = 0f;
			return v;
		}
		internal void Integrate(float dt)
		{
			m_velocity += m_dv + m_acc * dt;
			m_angularVelocity += m_dw;
			m_dv = m_acc = m_dw = Vector3.zero;
			if (useGravity) m_velocity += Physics.gravity * dt;
			m_velocity *= Mathf.Clamp01(1f - drag * dt);
			m_angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			if (m_angularVelocity.magnitude > maxAngularVelocity) m_angularVelocity = m_angularVelocity.normalized * maxAngularVelocity;
			m_velocity = Mask(m_velocity, 0);
			m_angularVelocity = Mask(m_angularVelocity, 3);
		}
		internal void Move(float dt)
		{
			Transform t = transform;
			if (m_velocity != Vector3.zero) t.position += m_velocity * dt;
			float w = m_angularVelocity.magnitude;
			if (w > 1E-06f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_angularVelocity) * t.rotation;
		}
	}
}
