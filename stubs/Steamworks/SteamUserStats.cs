// Stand-in for Steamworks.NET's SteamUserStats: achievements and stats kept per name, leaderboards kept per name,
// all stored under persistentDataPath/steam; leaderboard calls answer through CallResults on SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		private static ulong s_nextDownload = 1;
		private static readonly Dictionary<ulong, List<(LeaderboardEntry_t entry, int[] details)>> s_downloads = new Dictionary<ulong, List<(LeaderboardEntry_t, int[])>>();

		public static bool SetAchievement(string pchName)
		{
			SteamLocal.Load();
			// Any name counts as set here; Steam returns false for a name that is not an
			// achievement defined for the app.
			SteamLocal.achievements.Add(pchName);
			return true;
		}

		public static bool GetStat(string pchName, out float pData)
		{
			SteamLocal.Load();
			// A stat never set gives false and 0 here, while Steam gives true with the stat's
			// default value for any stat defined for the app.
			return SteamLocal.stats.TryGetValue(pchName, out pData);
		}

		public static bool SetStat(string pchName, float fData)
		{
			SteamLocal.Load();
			SteamLocal.stats[pchName] = fData;
			return true;
		}

		public static bool StoreStats()
		{
			SteamLocal.Load();
			SteamLocal.SaveStats();
			return true;
		}

		public static bool ResetAllStats(bool bAchievementsToo)
		{
			SteamLocal.Load();
			SteamLocal.stats.Clear();
			if (bAchievementsToo) SteamLocal.achievements.Clear();
			SteamLocal.SaveStats();
			return true;
		}

		public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
		{
			SteamLocal.Load();
			int index = SteamLocal.boards.FindIndex(b => b.name == pchLeaderboardName);
			return SteamAPI.Complete(FindResult(index));
		}

		// An existing board keeps its sort and display; a new one takes the given ones.
		public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
		{
			SteamLocal.Load();
			int index = SteamLocal.boards.FindIndex(b => b.name == pchLeaderboardName);
			if (index < 0)
			{
				SteamLocal.boards.Add(new SteamLocal.Board { name = pchLeaderboardName, sort = eLeaderboardSortMethod, display = eLeaderboardDisplayType });
				SteamLocal.SaveBoards();
				index = SteamLocal.boards.Count - 1;
			}
			return SteamAPI.Complete(FindResult(index));
		}

		private static LeaderboardFindResult_t FindResult(int index)
		{
			return new LeaderboardFindResult_t
			{
				m_hSteamLeaderboard = new SteamLeaderboard_t(index < 0 ? 0UL : (ulong)index + 1),
				m_bLeaderboardFound = (byte)(index < 0 ? 0 : 1)
			};
		}

		private static SteamLocal.Board Board(SteamLeaderboard_t handle)
		{
			ulong i = handle.m_SteamLeaderboard;
			return i >= 1 && i <= (ulong)SteamLocal.boards.Count ? SteamLocal.boards[(int)i - 1] : null;
		}

		private static bool Better(SteamLocal.Board board, int score, int than)
		{
			return board.sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? score < than : score > than;
		}

		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			SteamLocal.Board board = Board(hSteamLeaderboard);
			if (board == null) return SteamAPI.Complete(new LeaderboardScoreUploaded_t { m_bSuccess = 0 });
			ulong me = SteamLocal.userId.m_SteamID;
			SteamLocal.Entry entry = board.entries.Find(e => e.steamId == me);
			bool keepBest = eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
			if (entry == null || !keepBest || Better(board, nScore, entry.score))
			{
				if (entry == null) board.entries.Add(entry = new SteamLocal.Entry { steamId = me });
				int count = Math.Min(Math.Max(cScoreDetailsCount, 0), Math.Min(pScoreDetails?.Length ?? 0, 64));
				entry.score = nScore;
				entry.name = SteamLocal.personaName;
				entry.details = new int[count];
				if (count > 0) Array.Copy(pScoreDetails, entry.details, count);
				SteamLocal.SaveBoards();
			}
			return SteamAPI.Complete(new LeaderboardScoreUploaded_t { m_bSuccess = 1 });
		}

		// Global: ranks rangeStart..rangeEnd (from 1). AroundUser: user's rank + rangeStart .. + rangeEnd.
		// Friends: the user and friends (there are none). Users: the user's own entry.
		public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
		{
			SteamLocal.Board board = Board(hSteamLeaderboard);
			var ranked = board == null ? new List<SteamLocal.Entry>() : SteamLocal.Ranked(board);
			int userRank = ranked.FindIndex(e => e.steamId == SteamLocal.userId.m_SteamID) + 1;
			var picked = new List<(LeaderboardEntry_t, int[])>();
			switch (eLeaderboardDataRequest)
			{
				case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
					for (int r = Math.Max(1, nRangeStart); r <= Math.Min(nRangeEnd, ranked.Count); r++) picked.Add(Snapshot(ranked, r));
					break;
				case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
					if (userRank > 0)
						for (int r = Math.Max(1, userRank + nRangeStart); r <= Math.Min(userRank + nRangeEnd, ranked.Count); r++) picked.Add(Snapshot(ranked, r));
					break;
				default:
					if (userRank > 0) picked.Add(Snapshot(ranked, userRank));
					break;
			}
			ulong handle = s_nextDownload++;
			s_downloads[handle] = picked;
			return SteamAPI.Complete(new LeaderboardScoresDownloaded_t
			{
				m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(handle),
				m_cEntryCount = picked.Count
			});
		}

		private static (LeaderboardEntry_t, int[]) Snapshot(List<SteamLocal.Entry> ranked, int rank)
		{
			SteamLocal.Entry e = ranked[rank - 1];
			if (!string.IsNullOrEmpty(e.name)) SteamLocal.names[e.steamId] = e.name;
			var entry = new LeaderboardEntry_t { m_steamIDUser = new CSteamID(e.steamId), m_nGlobalRank = rank, m_nScore = e.score, m_cDetails = e.details.Length };
			return (entry, (int[])e.details.Clone());
		}

		public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
		{
			pLeaderboardEntry = default;
			if (!s_downloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out var picked) || index < 0 || index >= picked.Count)
				return false;
			pLeaderboardEntry = picked[index].entry;
			int[] details = picked[index].details;
			if (pDetails != null) Array.Copy(details, pDetails, Math.Max(0, Math.Min(details.Length, Math.Min(cDetailsMax, pDetails.Length))));
			return true;
		}
	}
}
