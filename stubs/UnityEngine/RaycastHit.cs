// Stand-in for Unity's RaycastHit: where a ray or sphere cast hit a collider.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : collider != null ? collider.transform : null; } }
	}
}
