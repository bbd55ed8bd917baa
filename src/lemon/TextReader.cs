using System.IO;
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Text records kept as files, one file per key, in a "records" folder under the persistent
	/// data path. For text that does not fit well in PlayerPrefs.
	/// </summary>
	public static class TextReader
	{
		static string GetPath(string key)
		{
			string folder = Path.Combine(Application.persistentDataPath, "records");
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, key + ".txt");
		}

		/// <summary>
		/// The stored text of the key, or defaultValue when there is no record.
		/// </summary>
		public static string GetRecord(string key, string defaultValue)
		{
			string path = GetPath(key);
			return File.Exists(path) ? File.ReadAllText(path) : defaultValue;
		}

		public static void SetRecord(string key, string value)
		{
			File.WriteAllText(GetPath(key), value ?? "");
		}
	}
}
