// Stand-in helper for Unity's physics: a collider in world space (a capsule segment with radius, or an oriented box) with distance and overlap tests.
using System;

namespace UnityEngine
{
	internal struct PhysicsShape
	{
		public bool box;
		public Vector3 a, b, c, he;
		public float r;
		public Quaternion rot;

		public static PhysicsShape Capsule(Vector3 a, Vector3 b, float r) { return new PhysicsShape { a = a, b = b, r = r, c = (a + b) * 0.5f, rot = Quaternion.identity }; }
		public static PhysicsShape Box(Vector3 c, Quaternion rot, Vector3 he) { return new PhysicsShape { box = true, c = c, rot = rot, he = he }; }

		// A box's axis, its rounding (a wall turned by 90 or 180 degrees leans by ~1e-8) dropped: a contact normal of it does not
		// push a body resting on it sideways each step.
		Vector3 Axis(int i) { Vector3 v = Vector3.zero; v[i] = 1f; v = rot * v; for (int k = 0; k < 3; k++) if (Math.Abs(v[k]) < 1E-06f) v[k] = 0f; return v; }

		public Bounds GetBounds()
		{
			if (!box) return MinMax(Min(a, b) - Vector3.one * r, Max(a, b) + Vector3.one * r);
			Vector3 e = Vector3.zero;
			for (int i = 0; i < 3; i++) { Vector3 u = Axis(i); e += new Vector3(Math.Abs(u.x), Math.Abs(u.y), Math.Abs(u.z)) * he[i]; }
			return new Bounds(c, e * 2f);
		}
		static Bounds MinMax(Vector3 min, Vector3 max) { Bounds bb = new Bounds(); bb.SetMinMax(min, max); return bb; }
		static Vector3 Min(Vector3 p, Vector3 q) { return new Vector3(Math.Min(p.x, q.x), Math.Min(p.y, q.y), Math.Min(p.z, q.z)); }
		static Vector3 Max(Vector3 p, Vector3 q) { return new Vector3(Math.Max(p.x, q.x), Math.Max(p.y, q.y), Math.Max(p.z, q.z)); }

		static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len = Vector3.Dot(ab, ab);
			return len < 1E-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
		}

		// Signed distance from p to the surface, with the nearest surface point and the outward normal there.
		public float Distance(Vector3 p, out Vector3 surface, out Vector3 normal)
		{
			if (!box)
			{
				Vector3 q = OnSegment(a, b, p), d = p - q;
				float m = d.magnitude;
				normal = m > 1E-07f ? d / m : Vector3.up;
				surface = q + normal * r;
				return m - r;
			}
			Quaternion inv = Quaternion.Inverse(rot);
			Vector3 l = inv * (p - c), cl = new Vector3(Mathf.Clamp(l.x, -he.x, he.x), Mathf.Clamp(l.y, -he.y, he.y), Mathf.Clamp(l.z, -he.z, he.z));
			Vector3 dl = l - cl;
			float dist = dl.magnitude;
			if (dist > 1E-07f) { normal = rot * (dl / dist); surface = c + rot * cl; return dist; }
			int k = 0;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++) { float f = he[i] - Math.Abs(l[i]); if (f < best) { best = f; k = i; } }
			float s = l[k] >= 0f ? 1f : -1f;
			Vector3 n = Vector3.zero;
			n[k] = s;
			cl[k] = s * he[k];
			normal = rot * n;
			surface = c + rot * cl;
			return -best;
		}

		// Overlap of this (A) and o (B) with a margin: normal points from B to A, depth > 0 when they interpenetrate.
		// moved is how far A moved against B this step: two boxes part along the axis on which they last came to overlap, a pair that
		// only touched on an axis (a body resting on the floor, against a side) coming to overlap on it as it presses further in.
		public bool Overlap(PhysicsShape o, float margin, Vector3 moved, out Vector3 normal, out float depth, out Vector3 point)
		{
			if (box && o.box) return BoxBox(o, margin, moved, out normal, out depth, out point);
			if (box)
			{
				bool hit = o.Overlap(this, margin, -moved, out normal, out depth, out point);
				normal = -normal;
				return hit;
			}
			if (!o.box)
			{
				Vector3 p, q;
				SegmentSegment(a, b, o.a, o.b, out p, out q);
				Vector3 d = p - q;
				float m = d.magnitude;
				normal = m > 1E-07f ? d / m : (c - o.c).sqrMagnitude > 1E-12f ? (c - o.c).normalized : Vector3.up;
				depth = r + o.r - m;
				point = q + normal * o.r;
				return depth > -margin;
			}
			Vector3 s = OnSegment(a, b, o.c), surf;
			for (int i = 0; i < 6 && (b - a).sqrMagnitude > 1E-12f; i++) { o.Distance(s, out surf, out normal); s = OnSegment(a, b, surf); }
			float dist = o.Distance(s, out point, out normal);
			depth = r - dist;
			return depth > -margin;
		}

		bool BoxBox(PhysicsShape o, float margin, Vector3 moved, out Vector3 normal, out float depth, out Vector3 point)
		{
			Vector3[] ua = { Axis(0), Axis(1), Axis(2) }, ub = { o.Axis(0), o.Axis(1), o.Axis(2) };
			Vector3 t = c - o.c;
			normal = Vector3.up;
			depth = float.MaxValue;
			point = Vector3.zero;
			float entered = -1f;
			for (int k = 0; k < 15; k++)
			{
				Vector3 l = k < 3 ? ua[k] : k < 6 ? ub[k - 3] : Vector3.Cross(ua[(k - 6) / 3], ub[(k - 6) % 3]);
				if (l.sqrMagnitude < 1E-06f) continue;
				l = l.normalized;
				float ra = 0f, rb = 0f;
				for (int i = 0; i < 3; i++) { ra += he[i] * Math.Abs(Vector3.Dot(ua[i], l)); rb += o.he[i] * Math.Abs(Vector3.Dot(ub[i], l)); }
				float dist = Vector3.Dot(t, l), ov = ra + rb - Math.Abs(dist);
				if (ov <= -margin) return false;
				float before = ra + rb - Math.Abs(dist - Vector3.Dot(moved, l)), f = ov <= 0f ? 2f : before < margin && ov > before ? Math.Max(0f, -before) / (ov - before) : -1f;
				if (f > entered || f == entered && ov < depth) { entered = f; depth = ov; normal = dist >= 0f ? l : -l; }
			}
			Vector3 pa, pb, n;
			o.Distance(c, out pb, out n);
			Distance(o.c, out pa, out n);
			point = (pa + pb) * 0.5f;
			return true;
		}

		static void SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, rr = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, rr), s, t;
			if (a <= 1E-12f && e <= 1E-12f) { s = t = 0f; }
			else if (a <= 1E-12f) { s = 0f; t = Mathf.Clamp01(f / e); }
			else
			{
				float cc = Vector3.Dot(d1, rr);
				if (e <= 1E-12f) { t = 0f; s = Mathf.Clamp01(-cc / a); }
				else
				{
					float bb = Vector3.Dot(d1, d2), den = a * e - bb * bb;
					s = den > 1E-12f ? Mathf.Clamp01((bb * f - cc * e) / den) : 0f;
					t = (bb * s + f) / e;
					if (t < 0f) { t = 0f; s = Mathf.Clamp01(-cc / a); }
					else if (t > 1f) { t = 1f; s = Mathf.Clamp01((bb - cc) / a); }
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}
	}
}
