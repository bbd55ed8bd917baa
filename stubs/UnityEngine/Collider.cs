// Stand-in for Unity's Collider: the base of sphere, box and capsule colliders, kept in a registry that Physics steps and queries.
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		internal static readonly List<Collider> s_all = new List<Collider>();
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;

		internal override void OnAddedInternal() { s_all.Add(this); }
		internal override void OnDestroyedInternal() { s_all.Remove(this); }

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public Bounds bounds { get { return GetShape().GetBounds(); } }
		internal bool live { get { return this && enabled && gameObject.activeInHierarchy; } }
		internal abstract PhysicsShape GetShape();

		internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }
	}
}
