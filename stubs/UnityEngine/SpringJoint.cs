// Stand-in for Unity's SpringJoint: a damped spring pulling the two anchors together once their distance leaves [minDistance, maxDistance].
namespace UnityEngine
{
	public class SpringJoint : Joint
	{
		public float spring = 2f, damper = 0.2f, minDistance, maxDistance;

		internal override void Apply(float dt)
		{
			Rigidbody a = GetComponent<Rigidbody>(), b = connectedBody ? connectedBody : null;
			Vector3 d = worldAnchor - worldConnectedAnchor;
			float dist = d.magnitude;
			if (dist < 1E-06f) return;
			float x = dist > maxDistance ? dist - maxDistance : dist < minDistance ? dist - minDistance : 0f;
			if (x == 0f) return;
			// Stretched past the joint tolerance, the spring wakes both bodies.
			if (Mathf.Abs(x) > 0.025f) { if (a != null) a.WakeUp(); if (b != null) b.WakeUp(); }
			float ia = a != null && !a.m_sleeping ? a.inverseMass : 0f, ib = b != null && !b.m_sleeping ? b.inverseMass : 0f, inv = ia + ib;
			if (inv <= 0f) return;
			Vector3 n = d / dist, vr = (ia > 0f ? a.velocity : Vector3.zero) - (ib > 0f ? b.velocity : Vector3.zero);
			// A zero-length spring damps the whole relative velocity, a longer one only its part along the spring.
			if (maxDistance > 0f || minDistance > 0f) vr = n * Vector3.Dot(vr, n);
			// Implicit step of the damped spring, stable for stiff springs.
			Vector3 vNew = (vr - n * (dt * spring * x * inv)) / (1f + dt * dt * spring * inv + dt * damper * inv);
			Vector3 j = (vNew - vr) / inv;
			if (ia > 0f) a.velocity = a.Mask(a.velocity + j * ia, 0);
			if (ib > 0f) b.velocity = b.Mask(b.velocity - j * ib, 0);
		}
	}
}
