// Stand-in for Unity's Physics: gravity, the fixed-step simulation (integration, contacts, push-out, collision and trigger messages) and ray/sphere casts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static float bounceThreshold = 2f;
		const float c_contactOffset = 0.01f;

		static Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();

		class Contact { public Collider a, b; public bool trigger; public Vector3 normal, point, relativeVelocity; public float depth; }
		struct Entry { public Collider c; public Rigidbody rb; public Bounds bounds; }

		static long Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}
		static bool Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }
		static Vector3 VelocityOf(Rigidbody rb) { return rb != null ? rb.velocity : Vector3.zero; }
		// A collider without a material has Unity's default one.
		static readonly PhysicMaterial s_defaultMaterial = new PhysicMaterial();
		static PhysicMaterial MaterialOf(Collider c) { return c.sharedMaterial != null ? c.sharedMaterial : s_defaultMaterial; }
		// How far a body has come since the step began, pushes by others included: the axis a pair came to overlap on.
		static Vector3 MovedOf(Rigidbody rb) { return rb != null ? rb.transform.position - rb.m_start : Vector3.zero; }

		public static void Simulate(float dt)
		{
			var bodies = new List<Rigidbody>();
			foreach (Rigidbody rb in Rigidbody.s_all.ToArray())
			{
				if (!rb || !rb.gameObject.activeInHierarchy) continue;
				rb.m_start = rb.transform.position;
				if (rb.isKinematic) { rb.m_dv = rb.m_acc = rb.m_dw = Vector3.zero; continue; }
				if (!rb.CheckAwake()) continue;
				rb.Integrate(dt);
				bodies.Add(rb);
			}
			foreach (Joint j in Joint.s_all.ToArray()) if (j && j.gameObject.activeInHierarchy) j.Apply(dt);
			foreach (Rigidbody rb in bodies) if (rb) rb.Move(dt);

			var current = new Dictionary<long, Contact>();
			// Three push-out passes, each from where the last left the bodies: a player pushed out of one body into another (squeezed
			// into an arena corner by others) is pushed back out before the step ends, not left in a wall to leave by its far side.
			for (int pass = 0; pass < 3; pass++) Collide(current, pass == 0, false);
			// Then, as kinematic bodies take no push, the pairs with one only: a body that others pressed into a wall (a player
			// under a dead one's chunks) leaves the step out of it, not pushed on through the wall's far side or the corner's seam.
			Collide(current, false, true);

			foreach (Rigidbody rb in bodies) if (rb) rb.UpdateSleep(dt);
			Dictionary<long, Contact> previous = s_contacts;
			s_contacts = current;
			foreach (var pair in current)
			{
				Contact old;
				bool stay = previous.TryGetValue(pair.Key, out old) && old.trigger == pair.Value.trigger;
				if (old != null && !stay) Dispatch(old, "Exit");
				Dispatch(pair.Value, stay ? "Stay" : "Enter");
			}
			foreach (var pair in previous)
				if (!current.ContainsKey(pair.Key))
				{
					foreach (Collider c in new[] { pair.Value.a, pair.Value.b }) { Rigidbody rb = c ? c.attachedRigidbody : null; if (rb != null) rb.WakeUp(); }
					Dispatch(pair.Value, "Exit");
				}
		}

		// The contacts of the colliders as they stand, solid pairs pushed apart; the first pass also finds the triggers and gives each
		// pair's contact, a later one only a pair it brought into contact; a kinematic pass only the pairs with a kinematic body.
		static void Collide(Dictionary<long, Contact> current, bool first, bool kinematic)
		{
			var entries = new List<Entry>();
			foreach (Collider c in Collider.s_all.ToArray())
				if (c.live) entries.Add(new Entry { c = c, rb = c.attachedRigidbody, bounds = c.GetShape().GetBounds() });
			entries.Sort((p, q) => p.bounds.min.x.CompareTo(q.bounds.min.x));

			for (int i = 0; i < entries.Count; i++)
			{
				Entry A = entries[i];
				for (int k = i + 1; k < entries.Count && entries[k].bounds.min.x <= A.bounds.max.x + c_contactOffset; k++)
				{
					Entry B = entries[k];
					if (A.rb == null && B.rb == null || A.rb == B.rb) continue;
					bool trigger = A.c.isTrigger || B.c.isTrigger;
					if (!trigger && !Dynamic(A.rb) && !Dynamic(B.rb) || trigger && !first || kinematic && Dynamic(A.rb) && Dynamic(B.rb)) continue;
					Bounds ab = A.bounds;
					ab.Expand(c_contactOffset * 2f);
					if (!ab.Intersects(B.bounds)) continue;
					Vector3 n, point;
					float depth;
					// The shapes as the pairs before left them: a body that many others overlap (a player in a dead one's chunks) is
					// pushed out of each from where the last push left it, not by the sum of all their overlaps at once.
					if (!A.c.GetShape().Overlap(B.c.GetShape(), trigger ? 0f : c_contactOffset, MovedOf(A.rb) - MovedOf(B.rb), out n, out depth, out point)) continue;
					var ct = new Contact { a = A.c, b = B.c, trigger = trigger, normal = n, point = point, depth = depth, relativeVelocity = VelocityOf(B.rb) - VelocityOf(A.rb) };
					if (first || !current.ContainsKey(Key(A.c, B.c))) current[Key(A.c, B.c)] = ct;
					if (!trigger) Resolve(A, B, n, depth);
				}
			}
		}

		static void Resolve(Entry A, Entry B, Vector3 n, float depth)
		{
			float ia = A.rb != null ? A.rb.inverseMass : 0f, ib = B.rb != null ? B.rb.inverseMass : 0f, sum = ia + ib;
			if (sum <= 0f) return;
			if (depth > 0f)
			{
				Vector3 push = n * (depth / sum);
				if (ia > 0f) A.rb.transform.position += A.rb.Mask(push * ia, 0);
				if (ib > 0f) B.rb.transform.position -= B.rb.Mask(push * ib, 0);
			}
			Vector3 va = VelocityOf(A.rb), vb = VelocityOf(B.rb);
			float vn = Vector3.Dot(va - vb, n);
			if (vn >= 0f) return;
			PhysicMaterial ma = MaterialOf(A.c), mb = MaterialOf(B.c);
			float e = -vn > bounceThreshold ? Combine(ma.bounciness, mb.bounciness, ma.bounceCombine, mb.bounceCombine) : 0f;
			float j = -(1f + e) * vn / sum;
			// Friction: the sliding along the contact is slowed by at most the friction times the push, as Unity's default material
			// (0.6) holds a player who presses into a wall; a slide within that is stopped whole, however slow (a body resting on a
			// rotated wall, whose normal leans by a rounding, is not left creeping along it).
			Vector3 vt = va - vb - n * vn;
			float mu = Combine(ma.dynamicFriction, mb.dynamicFriction, ma.frictionCombine, mb.frictionCombine);
			float vtm = vt.magnitude;
			Vector3 jt = vtm > 0f ? -vt * Math.Min(1f / sum, mu * j / vtm) : Vector3.zero;
			if (ia > 0f) A.rb.velocity = A.rb.Mask(va + (n * j + jt) * ia, 0);
			if (ib > 0f) B.rb.velocity = B.rb.Mask(vb - (n * j + jt) * ib, 0);
		}

		static readonly int[] s_combineRank = { 0, 2, 1, 3 };
		static float Combine(float x, float y, PhysicMaterialCombine ca, PhysicMaterialCombine cb)
		{
			switch (s_combineRank[(int)ca] >= s_combineRank[(int)cb] ? ca : cb)
			{
				case PhysicMaterialCombine.Minimum: return Math.Min(x, y);
				case PhysicMaterialCombine.Maximum: return Math.Max(x, y);
				case PhysicMaterialCombine.Multiply: return x * y;
				default: return (x + y) * 0.5f;
			}
		}

		static void Dispatch(Contact ct, string phase)
		{
			if (ct.trigger)
			{
				Send(ct.a, "OnTrigger" + phase, ct.b);
				Send(ct.b, "OnTrigger" + phase, ct.a);
				return;
			}
			bool exit = phase == "Exit";
			Send(ct.a, "OnCollision" + phase, new Collision(ct.b, ct.relativeVelocity, exit ? null : new ContactPoint(ct.point, ct.normal, ct.a, ct.b, -ct.depth)));
			Send(ct.b, "OnCollision" + phase, new Collision(ct.a, -ct.relativeVelocity, exit ? null : new ContactPoint(ct.point, -ct.normal, ct.b, ct.a, -ct.depth)));
		}

		static void Send(Collider self, string message, object arg)
		{
			if (!self) return;
			self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool all)
		{
			var hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return hits;
			foreach (Collider c in Collider.s_all.ToArray())
			{
				if (!c.live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				PhysicsShape s = c.GetShape();
				Bounds bb = s.GetBounds();
				bb.Expand(radius * 2f + 0.002f);
				float t0 = 0f, t1 = maxDistance;
				bool inside = true;
				for (int i = 0; i < 3 && inside; i++)
				{
					float o = origin[i], d = dir[i], lo = bb.min[i], hi = bb.max[i];
					if (Math.Abs(d) < 1E-09f) { inside = o >= lo && o <= hi; continue; }
					float ta = (lo - o) / d, tb = (hi - o) / d;
					if (ta > tb) { float tmp = ta; ta = tb; tb = tmp; }
					t0 = Math.Max(t0, ta);
					t1 = Math.Min(t1, tb);
					inside = t0 <= t1;
				}
				if (!inside) continue;
				Vector3 surf, n;
				if (s.Distance(origin, out surf, out n) - radius <= 0f) continue;
				for (int it = 0; it < 96 && t0 <= t1; it++)
				{
					Vector3 p = origin + dir * t0;
					float d = s.Distance(p, out surf, out n) - radius;
					if (d < 1E-04f)
					{
						hits.Add(new RaycastHit { point = surf, normal = n, distance = t0, collider = c });
						break;
					}
					t0 += d;
				}
			}
			if (!all && hits.Count > 1)
			{
				RaycastHit best = hits[0];
				foreach (RaycastHit h in hits) if (h.distance < best.distance) best = h;
				hits.Clear();
				hits.Add(best);
			}
			return hits;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, 0f, maxDistance, layerMask, false).Count > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, 0f, maxDistance, layerMask, true).ToArray();
		}
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(origin, direction, radius, maxDistance, layerMask, false);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, radius, maxDistance, layerMask, true).ToArray();
		}
	}
}
