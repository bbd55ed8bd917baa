/*
 * Singleton that collects each player's PlayerExperience component into one array. Create must be
 * called after PlayerManager.main has its players set up.
 */
using UnityEngine;

namespace flatHeroes
{
	public class PlayerExperienceManager 
	{
		private static PlayerExperienceManager ms_instance;

		private PlayerExperience[] m_playerExperienceArray;

		private PlayerExperienceManager()
		{
			// The array is sized from PlayerManager.numPlayers, but the loop runs over
			// allPlayers.Length.
			m_playerExperienceArray = new PlayerExperience[PlayerManager.numPlayers];
			for(int i = 0; i < PlayerManager.main.allPlayers.Length; ++i)
			{
				m_playerExperienceArray[i] = PlayerManager.main.allPlayers[i].c_playerExperience;
			}
		}

		public static void Create()
		{
			ms_instance = new PlayerExperienceManager();
		}

		/// <summary>
		/// Returns null until Create has run. Calling Create again replaces the instance with a
		/// fresh snapshot.
		/// </summary>
		public static PlayerExperienceManager Get()
		{
			return ms_instance;
		}
	}
}
