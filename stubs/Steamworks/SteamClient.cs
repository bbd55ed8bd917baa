// Stand-in for Steamworks.NET's SteamUser, SteamFriends, SteamApps and SteamUtils: one local user (id and persona name
// from the settings STEAM_ID and STEAM_PERSONA_NAME), no friends, the names of the users in downloaded leaderboard entries,
// the game language from STEAM_LANGUAGE, the machine clock.
using System;

namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			return SteamLocal.userId;
		}

		public static bool BLoggedOn()
		{
			return SteamManager.Initialized;
		}
	}

	public static class SteamFriends
	{
		public static string GetPersonaName()
		{
			return SteamLocal.personaName;
		}

		public static string GetFriendPersonaName(CSteamID steamIDFriend)
		{
			if (steamIDFriend.m_SteamID == SteamLocal.userId.m_SteamID) return SteamLocal.personaName;
			return SteamLocal.names.TryGetValue(steamIDFriend.m_SteamID, out string name) ? name : "[unknown]";
		}
	}

	public static class SteamApps
	{
		public static string GetCurrentGameLanguage()
		{
			return SteamLocal.language;
		}
	}

	public static class SteamUtils
	{
		public static uint GetServerRealTime()
		{
			return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
	}
}
