using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// Every song of the game by name. The scene holds one; Get() returns the instance set in
	/// Awake.
	/// </summary>
	public class SongsLibrary : MonoBehaviour
	{
		public LayeredSong[] songs = new LayeredSong[0];

		private static SongsLibrary ms_instance;

		public static SongsLibrary Get() { return ms_instance; }

		void Awake()
		{
			ms_instance = this;
		}

		/// <summary>
		/// Null when no song has that name.
		/// </summary>
		public Song GetSong(string songName)
		{
			for (int i = 0; i < songs.Length; ++i)
			{
				if (songs[i] != null && songs[i].name == songName)
					return songs[i];
			}
			return null;
		}

		public bool DoesSongExists(string songName)
		{
			return GetSong(songName) != null;
		}

		public int GetNumSongs()
		{
			return songs.Length;
		}

		public Song GetSong(int index)
		{
			return songs[index];
		}
	}
}
