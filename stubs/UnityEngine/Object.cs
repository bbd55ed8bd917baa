// Stand-in for Unity's Object: names, ids, null-on-destroy, Instantiate (tree clone), Destroy and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		readonly int m_id = ++s_nextId;
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }
		public int GetInstanceID() { return m_id; }
		public override int GetHashCode() { return m_id; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool Alive(Object o) { return (object)o != null && !o.m_destroyed; }
		// Internal lists drop the exact instance (Equals treats all destroyed objects as null, like Unity).
		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0) list.RemoveAt(i);
		}
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			if (!la || !lb) return la == lb;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// Destroy
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			EngineLoop.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored and the object is always destroyed, unlike Unity, which
		/// refuses to destroy an asset unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyNow(obj); }
		// Scenes are never unloaded here, so every object already survives.
		public static void DontDestroyOnLoad(Object target) { }

		internal static void DestroyNow(Object obj)
		{
			if (!Alive(obj)) return;
			if (obj is GameObject go)
			{
				go.transform.SetParentRaw(null);
				go.DestroyTree();
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the Transform component is not allowed; destroy its GameObject instead.");
			else if (obj is Component c)
				c.gameObject.RemoveComponent(c);
			else
			{
				if (obj is ScriptableObject so) so.OnDestroyedSO();
				obj.m_destroyed = true;
			}
		}

		// Find
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in GameObject.s_all)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_components)
					if (type.IsInstanceOfType(c) && !c.m_destroyed) found.Add(c);
			}
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}

		// Instantiate
		public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null)
			{
				Object copy = CloneLoose(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(srcRoot, map);
			root.name = srcRoot.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
			Transform t = root.transform, st = srcRoot.transform;
			bool keepLocal = parent != null && !worldStays;
			if (!keepLocal && st.parent != null) { t.position = st.position; t.rotation = st.rotation; t.localScale = st.lossyScale; }
			if (parent != null) t.SetParentRaw(parent, !keepLocal);
			if (position != null) { t.position = position.Value; t.rotation = rotation.Value; }
			root.PropagateActive(true);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, src.m_activeSelf);
			map[src] = go;
			map[src.transform] = go.transform;
			go.layer = src.layer;
			go.tag = src.tag;
			go.transform.CopyLocal(src.transform);
			foreach (Component c in src.m_components)
				if (!(c is Transform)) map[c] = go.AddComponentRaw(c.GetType(), false);
			foreach (Transform child in src.transform.m_children)
				CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform, false);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] CopiedFields(Type type)
		{
			if (s_fields.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			bool script = typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type);
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
				&& t != typeof(ScriptableObject) && t != typeof(Object) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!script || Serialized(f)) list.Add(f);
			return s_fields[type] = list.ToArray();
		}

		// Scripts get Unity's serialization rule: public or [SerializeField], not [NonSerialized]; engine components copy all.
		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			if (t.IsArray) return SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
			return !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract && !t.IsGenericType && t.IsSerializable;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			bool script = src is MonoBehaviour;
			foreach (FieldInfo f in CopiedFields(src.GetType()))
			{
				object v = f.GetValue(src);
				// Only null top-level script fields get serialized defaults; nulls inside nested
				// classes, arrays or lists stay null. Unity's serializer fills those as well, for
				// example a null string element becomes an empty string.
				f.SetValue(dst, v == null && script ? SerializedDefault(f.FieldType) : CopyValue(v, map, 0));
			}
			if (src is Behaviour b) ((Behaviour)dst).m_enabled = b.m_enabled;
		}

		// Unity's serializer never yields a null string, array, list or serializable class.
		static object SerializedDefault(Type t)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return null;
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return o != null && map != null && map.TryGetValue(o, out Object mapped) ? mapped : v;
			if (v is Array a)
			{
				var copy = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsPrimitive)
					for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) list.Add(CopyValue(e, map, depth + 1));
				return list;
			}
			// Nested serializable objects copy every field, private and [NonSerialized] ones
			// included. Below depth 8 the original instance is shared instead of copied. Unity's
			// serializer copies only serialized fields, and its depth limit is 10.
			if (!t.IsValueType && !t.IsGenericType && t.IsSerializable && depth < 8 && !typeof(Delegate).IsAssignableFrom(t) && !(v is IDictionary))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}

		// A new asset through its simplest constructor (defaults for any parameters).
		internal static Object CreateBlank(Type type)
		{
			ConstructorInfo best = null;
			foreach (ConstructorInfo c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (best == null || c.GetParameters().Length < best.GetParameters().Length) best = c;
			if (best == null) return (Object)RuntimeHelpers.GetUninitializedObject(type);
			ParameterInfo[] ps = best.GetParameters();
			var args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
			return (Object)best.Invoke(args);
		}

		// Assets (ScriptableObject, Material, Mesh...): a member-wise copy with its own collections.
		static Object CloneLoose(Object original)
		{
			Type type = original.GetType();
			Object copy = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : CreateBlank(type);
			// Every field is copied, private and non-serialized ones included, and dictionaries
			// are copied only shallowly. Unity instead instantiates a ScriptableObject through
			// serialization, so non-serialized fields and dictionaries are not carried over.
			for (Type t = type; t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(original);
					if (v is IDictionary d) { var nd = (IDictionary)Activator.CreateInstance(v.GetType()); foreach (DictionaryEntry e in d) nd[e.Key] = e.Value; v = nd; }
					else if (v is Array || v is IList) v = CopyValue(v, null, 0);
					f.SetValue(copy, v);
				}
			return copy;
		}
	}
}
