// Stand-in for the SteamManager MonoBehaviour that starts the Steam client and pumps its callbacks every frame.
using UnityEngine;
using Steamworks;

public class SteamManager : MonoBehaviour
{
	// The game's own app id, from the store page that src/flatHeroes/PauseManager.cs opens.
	public static uint s_appID = 508790;

	private static SteamManager s_instance;

	public static bool Initialized { get { return s_instance != null; } }

	private void Awake()
	{
		if (s_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Update()
	{
		if (s_instance == this) SteamAPI.RunCallbacks();
	}

	private void OnDestroy()
	{
		if (s_instance == this) s_instance = null;
	}
}
