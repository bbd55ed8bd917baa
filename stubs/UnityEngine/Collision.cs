// Stand-in for Unity's Collision: what OnCollisionEnter/Stay/Exit receive about the other collider.
namespace UnityEngine
{
	public class Collision
	{
		readonly ContactPoint[] m_contacts;
		public Collider collider { get; private set; }
		public Vector3 relativeVelocity { get; private set; }

		internal Collision(Collider other, Vector3 relativeVelocity, ContactPoint? contact)
		{
			collider = other;
			this.relativeVelocity = relativeVelocity;
			// Holds at most one contact point, unlike Unity's Collision, which can report many.
			m_contacts = contact.HasValue ? new[] { contact.Value } : new ContactPoint[0];
		}

		public Collider other { get { return collider; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : collider.transform; } }
		public ContactPoint[] contacts { get { return (ContactPoint[])m_contacts.Clone(); } }
	}
}
