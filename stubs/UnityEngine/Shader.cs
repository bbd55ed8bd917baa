// Stand-in for Unity's Shader: a named handle; property ids and global shader values kept in tables.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_byName = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
		static readonly Dictionary<int, object> s_globals = new Dictionary<int, object>();

		Shader(string shaderName) { name = shaderName; }

		public static Shader Find(string shaderName)
		{
			if (shaderName == null) return null;
			Shader s;
			// Any name, even an unknown one, gets a shader here, unlike Unity, where Find returns
			// null for a shader that does not exist.
			if (!s_byName.TryGetValue(shaderName, out s)) s_byName[shaderName] = s = new Shader(shaderName);
			return s;
		}

		public static int PropertyToID(string propertyName)
		{
			int id;
			if (!s_ids.TryGetValue(propertyName, out id)) s_ids[propertyName] = id = s_ids.Count + 1;
			return id;
		}

		static T Global<T>(int id) { object v; return s_globals.TryGetValue(id, out v) && v is T t ? t : default(T); }

		public static void SetGlobalColor(string n, Color c) { s_globals[PropertyToID(n)] = c; }
		public static void SetGlobalColor(int id, Color c) { s_globals[id] = c; }
		public static void SetGlobalFloat(string n, float f) { s_globals[PropertyToID(n)] = f; }
		public static void SetGlobalFloat(int id, float f) { s_globals[id] = f; }
		public static void SetGlobalVector(string n, Vector4 v) { s_globals[PropertyToID(n)] = v; }
		public static void SetGlobalVector(int id, Vector4 v) { s_globals[id] = v; }
		public static Color GetGlobalColor(string n) { return Global<Color>(PropertyToID(n)); }
		public static Color GetGlobalColor(int id) { return Global<Color>(id); }
		public static float GetGlobalFloat(string n) { return Global<float>(PropertyToID(n)); }
		public static float GetGlobalFloat(int id) { return Global<float>(id); }
		public static Vector4 GetGlobalVector(string n) { return Global<Vector4>(PropertyToID(n)); }
		public static Vector4 GetGlobalVector(int id) { return Global<Vector4>(id); }
	}
}
