// Stand-in for Unity's MonoBehaviour and ScriptableObject: messages found by reflection (public or private), coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_onEnabled;
		internal Action m_update, m_lateUpdate, m_fixedUpdate;
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

		internal void BindLoopMessages()
		{
			m_update = Messages.Bind(this, "Update");
			m_lateUpdate = Messages.Bind(this, "LateUpdate");
			m_fixedUpdate = Messages.Bind(this, "FixedUpdate");
		}

		internal override void RefreshActive()
		{
			if (m_destroyed) return;
			bool active = m_gameObject.activeInHierarchy;
			if (active && !m_awoken)
			{
				m_awoken = true;
				Messages.Call(this, "Awake");
				if (m_destroyed) return;
			}
			bool should = active && m_enabled;
			if (should && !m_onEnabled)
			{
				m_onEnabled = true;
				Messages.Call(this, "OnEnable");
			}
			else if (!should && m_onEnabled)
			{
				m_onEnabled = false;
				Messages.Call(this, "OnDisable");
			}
			if (!active) StopAllCoroutines();
		}

		internal override void DestroyComponent()
		{
			if (m_destroyed) return;
			if (m_onEnabled) { m_onEnabled = false; Messages.Call(this, "OnDisable"); }
			StopAllCoroutines();
			if (m_awoken) Messages.Call(this, "OnDestroy");
			base.DestroyComponent();
		}

		internal void CallStart()
		{
			m_started = true;
			Messages.Call(this, "Start");
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new ArgumentNullException(nameof(routine));
			if (!m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			m_coroutines.Add(co);
			co.Resume();
			return co;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_coroutines.ToArray()) co.Stop();
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
			return so;
		}

		internal void OnDestroyedSO()
		{
			Messages.Call(this, "OnDisable");
			Messages.Call(this, "OnDestroy");
		}
	}

	// Message lookup and dispatch: public or private methods of the script's own classes.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, bool), MethodInfo> s_cache = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, bool withArg)
		{
			var key = (type, name, withArg);
			if (s_cache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == (withArg ? 1 : 0)) { found = m; break; }
			return s_cache[key] = found;
		}

		internal static Action Bind(object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, false);
			if (m == null) return null;
			if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), target, m);
			return () => Invoke(target, m, null);
		}

		internal static void Run(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Call(object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, false);
			if (m != null) Invoke(target, m, null);
		}

		// SendMessage: a method taking one argument, or none.
		internal static bool Send(object target, string name, object arg)
		{
			MethodInfo m = Find(target.GetType(), name, true);
			if (m != null && (arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
			{
				Invoke(target, m, new[] { arg });
				return true;
			}
			m = Find(target.GetType(), name, false);
			if (m == null) return false;
			Invoke(target, m, null);
			return true;
		}

		static void Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(target, args);
				// Any message that returns an IEnumerator is started here as a coroutine on its
				// MonoBehaviour, Awake and Update included, whereas Unity runs only some messages,
				// such as Start and the collision ones, as coroutines.
				if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}
	}
}
