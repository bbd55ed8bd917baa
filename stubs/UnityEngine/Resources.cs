// Stand-in for Unity's Resources and TextAsset: files of the game's data folder; missing art comes back as a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }
		public string text { get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static string s_dataFolder;
		static readonly Dictionary<string, List<Object>> s_assets = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);
		static readonly string[] s_textExtensions = { ".txt", ".bytes", ".xml", ".json", ".csv", ".html", ".htm", ".yaml" };
		static readonly Dictionary<string, string> s_artTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ ".png", "Texture2D" }, { ".jpg", "Texture2D" }, { ".jpeg", "Texture2D" }, { ".tga", "Texture2D" }, { ".psd", "Texture2D" },
			{ ".wav", "AudioClip" }, { ".ogg", "AudioClip" }, { ".mp3", "AudioClip" }, { ".ttf", "Font" }, { ".otf", "Font" }, { ".mat", "Material" },
		};

		// The game's data folder (src/Resources); the host may set it, else it is searched upward from the program's folder.
		public static string dataFolder
		{
			get
			{
				for (string dir = AppContext.BaseDirectory; s_dataFolder == null && dir != null; dir = Path.GetDirectoryName(dir))
					if (Directory.Exists(Path.Combine(dir, "src")))
						s_dataFolder = Path.Combine(dir, "src", "Resources");
				return s_dataFolder ?? Path.Combine(AppContext.BaseDirectory, "Resources");
			}
			set { s_dataFolder = value; }
		}

		// Stand-in only: the host hands in an asset (a prefab built in code) under a resource path.
		public static void Register(string path, Object asset) { Assets(path).Add(asset); }

		static List<Object> Assets(string path)
		{
			if (!s_assets.TryGetValue(path, out List<Object> list)) s_assets[path] = list = new List<Object>();
			return list;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			List<Object> list = Assets(path);
			if (list.Count == 0)
			{
				string file = FindFile(path);
				if (file != null) list.Add(FromFile(file, Path.GetFileName(path)));
			}
			foreach (Object o in list)
			{
				Object r = Resolve(o, systemTypeInstance);
				if (r) return r;
			}
			Object placeholder = Placeholder(systemTypeInstance, Path.GetFileName(path));
			if (placeholder != null) list.Add(placeholder is Component c ? c.gameObject : placeholder);
			return placeholder;
		}

		// The editor's asset folder under the working directory, where editor-side code writes (replays, nets), then the data folder.
		static string FindFile(string path)
		{
			return FindFile(Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources"), path) ?? FindFile(dataFolder, path);
		}

		static string FindFile(string dir, string path)
		{
			// Folder names match in any case, as on Unity's platforms.
			string name = Path.GetFileName(path);
			foreach (string part in (Path.GetDirectoryName(path) ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				if (!Directory.Exists(dir)) return null;
				dir = Array.Find(Directory.GetDirectories(dir), d => Path.GetFileName(d).Equals(part, StringComparison.OrdinalIgnoreCase));
				if (dir == null) return null;
			}
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, name + ".*"))
				if (Path.GetFileNameWithoutExtension(file).Equals(name, StringComparison.OrdinalIgnoreCase) && !file.EndsWith(".meta")) return file;
			return null;
		}

		static Object FromFile(string file, string name)
		{
			string ext = Path.GetExtension(file);
			Object o = null;
			if (Array.IndexOf(s_textExtensions, ext.ToLowerInvariant()) >= 0) o = new TextAsset(File.ReadAllBytes(file));
			else if (s_artTypes.TryGetValue(ext, out string typeName)) o = Placeholder(Type.GetType("UnityEngine." + typeName), name);
			if (o != null) o.name = name;
			return o;
		}

		static Object Resolve(Object o, Type type)
		{
			if (type.IsInstanceOfType(o)) return o;
			if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		// A blank asset of the asked type, named after its path; prefabs are kept out of the scene.
		static Object Placeholder(Type type, string name)
		{
			if (type == null || type.IsAbstract || type == typeof(Object) || type == typeof(TextAsset)) return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = new GameObject(name);
				go.MarkAsAsset();
				return type == typeof(GameObject) ? go : (Object)(go.GetComponent(type) ?? go.AddComponent(type));
			}
			Object o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Object.CreateBlank(type);
			o.name = name;
			return o;
		}
	}
}
