// Stand-in for Unity's Component and Behaviour: the owner GameObject, GetComponent forwards, enabled state.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		/// <summary>
		/// Compares strings only, unlike Unity, where comparing against a tag that is not defined
		/// in the tag manager is reported as an error.
		/// </summary>
		public bool CompareTag(string tag) { return m_gameObject.tag == tag; }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return m_gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return m_gameObject.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_gameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

		// Hooks for other stand-in parts (render, physics): added to a GameObject, enabled state changed, destroyed.
		internal virtual void OnAddedInternal() { }
		internal virtual void RefreshActive() { }
		internal virtual void OnDestroyedInternal() { }

		internal virtual void DestroyComponent()
		{
			if (m_destroyed) return;
			OnDestroyedInternal();
			m_destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				RefreshActive();
			}
		}
		public bool isActiveAndEnabled { get { return m_enabled && !m_destroyed && m_gameObject.activeInHierarchy; } }
	}
}
