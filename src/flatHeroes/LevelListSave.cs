using System.Collections.Generic;

namespace flatHeroes
{
	/// <summary>
	/// The level names of a folder, in play order.
	/// </summary>
	public class LevelListSave
	{
		private List<string> m_levelNames;

		public LevelListSave(List<string> levelNames)
		{
			m_levelNames = levelNames;
		}

		public int Count { get { return m_levelNames.Count; } }

		public string this[int index] { get { return m_levelNames[index]; } }
	}
}
