// Stand-in for Unity's Joint: anchors on this body and a connected body (or the world), with the connected anchor configured automatically.
using System.Collections.Generic;

namespace UnityEngine
{
	[RequireComponent(typeof(Rigidbody))]
	public abstract class Joint : Component
	{
		internal static readonly List<Joint> s_all = new List<Joint>();
		Vector3 m_anchor, m_connectedAnchor;
		Rigidbody m_connectedBody;
		bool m_autoConfigure = true;
		public Vector3 axis = Vector3.right;

		internal override void OnAddedInternal() { s_all.Add(this); AutoConfigure(); }
		internal override void OnDestroyedInternal() { s_all.Remove(this); }

		public Vector3 anchor { get { return m_anchor; } set { m_anchor = value; AutoConfigure(); } }
		public Vector3 connectedAnchor { get { return m_connectedAnchor; } set { m_connectedAnchor = value; } }
		public Rigidbody connectedBody { get { return m_connectedBody; } set { m_connectedBody = value; AutoConfigure(); } }
		public bool autoConfigureConnectedAnchor { get { return m_autoConfigure; } set { m_autoConfigure = value; AutoConfigure(); } }

		void AutoConfigure()
		{
			if (!m_autoConfigure) return;
			Vector3 p = transform.TransformPoint(m_anchor);
			m_connectedAnchor = m_connectedBody ? m_connectedBody.transform.InverseTransformPoint(p) : p;
		}
		internal Vector3 worldAnchor { get { return transform.TransformPoint(m_anchor); } }
		internal Vector3 worldConnectedAnchor { get { return m_connectedBody ? m_connectedBody.transform.TransformPoint(m_connectedAnchor) : m_connectedAnchor; } }
		internal abstract void Apply(float dt);
	}
}
