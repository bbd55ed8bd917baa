// Stand-in for Unity's GameObject: component list, activation, layer/tag, messages, Find and CreatePrimitive.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_all = new List<GameObject>();
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_asset;
		readonly Transform m_transform;

		/// <summary>
		/// Any int is kept here, unlike Unity, which takes a layer only in the range 0 to 31 and
		/// reports an error otherwise.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, where setting a tag that is
		/// not defined in the tag manager is an error.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool active)
		{
			this.name = name;
			m_activeSelf = active;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			s_all.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (GameObject go = this; go != null; go = go.m_transform.m_parent?.m_gameObject)
					if (!go.m_activeSelf || go.m_asset || go.m_destroyed) return false;
				return true;
			}
		}
		public bool CompareTag(string t) { return tag == t; }

		// Stand-in only: marks a host-built object as a prefab asset (kept out of the scene, its clones are live).
		public void MarkAsAsset() { m_asset = true; PropagateActive(); }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			m_activeSelf = value;
			PropagateActive();
		}

		// Activation reaches an object's components, then its children's. A clone wakes as a whole before Instantiate returns, in
		// an order Unity leaves open; the game's owners read the parts on their children in their own Awake (a Quadrilateral's mesh,
		// a TrailTail's trail), so a clone wakes its children first.
		internal void PropagateActive(bool childrenFirst = false)
		{
			if (m_destroyed) return;
			if (childrenFirst) foreach (Transform child in m_transform.m_children.ToArray()) child.m_gameObject.PropagateActive(true);
			foreach (Component c in m_components.ToArray()) c.RefreshActive();
			if (!childrenFirst) foreach (Transform child in m_transform.m_children.ToArray()) child.m_gameObject.PropagateActive();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = AddComponentRaw(type);
			c.RefreshActive();
			return c;
		}

		internal Component AddComponentRaw(Type type, bool addRequired = true)
		{
			if (addRequired)
				foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
					foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
						if (req != null && GetComponent(req) == null) AddComponent(req);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb) EngineLoop.Register(mb);
			c.OnAddedInternal();
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			c.DestroyComponent();
			RemoveRef(m_components, c);
		}

		internal void DestroyTree()
		{
			if (m_destroyed) return;
			foreach (Component c in m_components.ToArray()) if (!(c is Transform)) c.DestroyComponent();
			foreach (Transform child in m_transform.m_children.ToArray()) child.m_gameObject.DestroyTree();
			m_transform.m_destroyed = true;
			m_destroyed = true;
			RemoveRef(s_all, this);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() { return Collect<T>(this, false, true); }
		public Component[] GetComponents(Type type) { return (Component[])CollectArray(type, this, false, true); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { T[] all = Collect<T>(this, true, includeInactive); return all.Length > 0 ? all[0] : default(T); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { Array all = CollectArray(type, this, true, includeInactive); return all.Length > 0 ? (Component)all.GetValue(0) : null; }
		public T[] GetComponentsInChildren<T>() { return Collect<T>(this, true, false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(this, true, includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return (Component[])CollectArray(type, this, true, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return (Component[])CollectArray(type, this, true, includeInactive); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
				if (t.m_gameObject.activeInHierarchy) { object c = t.m_gameObject.GetComponent(typeof(T)); if (c != null) return (T)c; }
			return default(T);
		}

		static T[] Collect<T>(GameObject go, bool children, bool includeInactive)
		{
			var list = new List<T>();
			Walk(go, typeof(T), children, includeInactive, c => list.Add((T)(object)c));
			return list.ToArray();
		}
		static Array CollectArray(Type type, GameObject go, bool children, bool includeInactive)
		{
			var list = new List<Component>();
			Walk(go, type, children, includeInactive, list.Add);
			Array arr = Array.CreateInstance(typeof(Component).IsAssignableFrom(type) ? type : typeof(Component), list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return arr;
		}
		static void Walk(GameObject go, Type type, bool children, bool includeInactive, Action<Component> add)
		{
			if (children && !includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) add(c);
			if (children)
				foreach (Transform child in go.m_transform.m_children) Walk(child.m_gameObject, type, true, includeInactive, add);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed) received |= Messages.Send(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = Mesh.Primitive(type);
			go.AddComponent<MeshRenderer>();
			switch (type)
			{
				case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
				case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
				// Cylinder, Plane and Quad also get a BoxCollider in this stub, unlike Unity,
				// which gives a Cylinder a CapsuleCollider and a Plane or Quad a MeshCollider.
				default: go.AddComponent<BoxCollider>(); break;
			}
			return go;
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
