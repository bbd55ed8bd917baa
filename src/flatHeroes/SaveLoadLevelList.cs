using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// Reads a level list: a text resource with one level name a line. Blank lines and lines
	/// starting with # are skipped.
	/// </summary>
	public static class SaveLoadLevelList
	{
		/// <summary>
		/// Null when the resource does not exist.
		/// </summary>
		public static LevelListSave LoadLevelList(string path)
		{
			TextAsset file = Resources.Load<TextAsset>(path);
			if (file == null)
			{
				Debug.LogWarning("Level list not found: " + path);
				return null;
			}

			List<string> levelNames = new List<string>();
			StringReader reader = new StringReader(file.text);
			for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
			{
				line = line.Trim();
				if (line.Length > 0 && !line.StartsWith("#"))
				{
					levelNames.Add(line);
				}
			}
			return new LevelListSave(levelNames);
		}
	}
}
