/*
 * Runs Steam leaderboard requests against one board at a time and tracks the Steam server's date
 * for the daily boards. A caller finds or creates a board, then uploads scores or downloads
 * entries. Each request starts a Steamworks call, binds it to a CallResult and returns a reused
 * PetitionChecker that is Processing until the matching callback sets Succeeded or Failed.
 * Downloads go into four slots indexed by the ELeaderboardDataRequest value, each with its own
 * callback, entry list and parallel player-count list. DoUpdate is called repeatedly so the cached
 * date advances and day changes reach challenge mode.
 */
using UnityEngine;
using lemon;
using System.Collections.Generic;
using System;
using Steamworks;

namespace flatHeroes
{
	public class SteamLeaderboardsHelper
	{
		/// <summary>
		/// Board handle, meaningful only while m_isLeaderboardValid is true. OnFindLeaderboard sets
		/// that flag, and a switch to another board name clears it.
		/// </summary>
		private SteamLeaderboard_t m_leaderboard;
		private bool m_isLeaderboardValid;

		private string m_leaderboardName;
		public string leaderboardName { get { return m_leaderboardName; } }

		private CallResult<LeaderboardFindResult_t> m_leaderboardFoundCallback;
		private CallResult<LeaderboardScoreUploaded_t> m_uploadScoreCallback;
		/// <summary>
		/// These four slots share indexing with the arrays below, so slot i's callback fills
		/// entries[i] and details[i] and sets petition[i].
		/// </summary>
		private CallResult<LeaderboardScoresDownloaded_t>[] m_downloadScoreCallback = new CallResult<LeaderboardScoresDownloaded_t>[4];

		private PetitionChecker<bool> m_findLeaderboardPetition;
		private PetitionChecker<bool> m_uploadScorePetition;

		private PetitionChecker<List<LeaderboardEntry_t>>[] m_downloadScoresPetition = new PetitionChecker<List<LeaderboardEntry_t>>[4];
		/// <summary>
		/// Parallel to leaderboardEntries: item k is the detail int read with entry k, the player
		/// count that UploadScore sends.
		/// </summary>
		private List<int>[] leaderboardDetails = new List<int>[4];
		private List<LeaderboardEntry_t>[] leaderboardEntries = new List<LeaderboardEntry_t>[4];

		/// <summary>
		/// Realtime of the last server-time read, or -1 when there is no valid read. -1 makes
		/// DoUpdate query Steam again.
		/// </summary>
		private float m_timeDateRequested = -1;
		private DateTime m_latestRequestedDate;
		private string m_latestRequestedDateParsed;

		public SteamLeaderboardsHelper ()
		{
			for( int i = 0; i < leaderboardEntries.Length; ++i )
			{
				leaderboardEntries[i] = new List<LeaderboardEntry_t>( 10 );
			}

			m_leaderboardFoundCallback = CallResult<LeaderboardFindResult_t>.Create (OnFindLeaderboard);
			m_uploadScoreCallback = CallResult<LeaderboardScoreUploaded_t>.Create (OnUploadScore);
			// The order here must match the slot numbers that DownloadScores takes from its cast
			// of the request type.
			m_downloadScoreCallback[0] = CallResult<LeaderboardScoresDownloaded_t>.Create (OnDownloadScore);
			m_downloadScoreCallback[1] = CallResult<LeaderboardScoresDownloaded_t>.Create( OnDownloadLocalScore );
			m_downloadScoreCallback[2] = CallResult<LeaderboardScoresDownloaded_t>.Create( OnDownloadFriendsScore );
			m_downloadScoreCallback[3] = CallResult<LeaderboardScoresDownloaded_t>.Create( OnDownloadUsersScore );

			m_findLeaderboardPetition = new PetitionChecker<bool> (false);
			// Each download petition is constructed with the same list object its callback fills.
			for( int i = 0; i < m_downloadScoresPetition.Length; ++i )
				m_downloadScoresPetition[i] = new PetitionChecker<List<LeaderboardEntry_t>>( leaderboardEntries[i] );
			m_uploadScorePetition = new PetitionChecker<bool> (false);

			for( int i = 0; i < leaderboardDetails.Length; ++i )
				leaderboardDetails[i] = new List<int>( 10 );
		}

		public string GetDailyLeaderboardName()
		{
			return "daily" + GetDate();
		}

		public string GetYesterdayLeaderboardName()
		{
			// Built from the cached server date, so it is only correct after DoUpdate has obtained
			// a date.
			DateTime yesterday = m_latestRequestedDate.Subtract( new System.TimeSpan(1,0,0,0) );
			return "daily" + OnlineLeaderboards.ParseDate( yesterday );
		}

		public string GetDate()
		{
			return m_latestRequestedDateParsed;
		}

		public string GetDailyTimeLeft()
		{
			// -1 means there is no server date yet, so there is nothing to count down from.
			if( m_timeDateRequested < 0 )
			{
				return null;
			}
			// Example: a cached time of 14:30:00 gives midnight of the next day minus that time,
			// 9:30:00 left.
			DateTime today = new DateTime( m_latestRequestedDate.Year, m_latestRequestedDate.Month, m_latestRequestedDate.Day );
			today = today.AddDays( 1 );
			TimeSpan timeSpan = today - m_latestRequestedDate;
			return OnlineLeaderboards.ParseDailyTimeLeft( timeSpan );
		}

		public void DoUpdate()
		{
			// Re-syncs with Steam server time when there is no valid read or a minute has passed
			// since the last one. In between, the cached date advances by unscaled frame time, so
			// pausing or time scaling doesn't slow it.
			if( m_timeDateRequested < 0 || Time.realtimeSinceStartup - m_timeDateRequested > 60 )
			{
				RecomputeDate();
			}
			else if( m_timeDateRequested > 0 )
			{
				DateTime newDate = m_latestRequestedDate.AddSeconds( Time.unscaledDeltaTime );
				// Crossing midnight locally refreshes the parsed date and notifies challenge mode,
				// as a server read would.
				if( m_latestRequestedDate.Day != newDate.Day )
				{
					m_latestRequestedDateParsed = OnlineLeaderboards.ParseDate( newDate );
					Game.challengeMode.OnDayChanged( m_latestRequestedDate, newDate );
				}
				m_latestRequestedDate = newDate;
			}
		}

		void RecomputeDate()
		{
			if( SteamUser.BLoggedOn() )
			{
				// True on the first read or after a logged-off reset. It also short-circuits the
				// Length check below while the parsed string is still null.
				bool shoudlForceUpdate = m_timeDateRequested < 0;
				m_timeDateRequested = Time.realtimeSinceStartup;
				DateTime date = new DateTime( 1970,1,1,0,0,0,DateTimeKind.Unspecified );
				// Server time is Unix seconds; for example, 86400 gives 1970-01-02 00:00:00.
				date = date.AddSeconds( SteamUtils.GetServerRealTime() );
				if( shoudlForceUpdate || m_latestRequestedDate.Day != date.Day || m_latestRequestedDateParsed.Length == 0 )
					m_latestRequestedDateParsed = OnlineLeaderboards.ParseDate( date );
				// On the first read the previous date is DateTime's default (day 1), so
				// OnDayChanged fires unless the server day is also the 1st.
				if( m_latestRequestedDate.Day != date.Day )
				{
					Game.challengeMode.OnDayChanged( m_latestRequestedDate, date );
				}
				m_latestRequestedDate = date;
			}
			else
			{
				// When not logged on, the helper drops back to the no-date state so the next
				// DoUpdate tries again.
				m_timeDateRequested = -1;
				m_latestRequestedDateParsed = string.Empty;
			}
		}

		public PetitionChecker<bool> FindLeaderboardIfNeeded( string leaderboardName )
		{
			return FindLeaderboardIfNeeded( leaderboardName, false, ELeaderboardSortMethod.k_ELeaderboardSortMethodNone, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNone );
		}

		public PetitionChecker<bool> FindOrCreateLeaderboardIfNeeded( string leaderboardName, ELeaderboardSortMethod sortMethod, ELeaderboardDisplayType displayType )
		{
			return FindLeaderboardIfNeeded( leaderboardName, true, sortMethod, displayType );
		}
			
		private PetitionChecker<bool> FindLeaderboardIfNeeded( string leaderboardName, bool createIfNotFound, ELeaderboardSortMethod sortMethod, ELeaderboardDisplayType displayType )
		{
			// If the same board is already found, it reports success at once and reuses the handle
			// without a Steam call.
			if( m_isLeaderboardValid && m_leaderboardName == leaderboardName )
			{
				m_findLeaderboardPetition.state = PetitionChecker<bool>.State.Succeeded;
				return m_findLeaderboardPetition;
			}

			// Switching boards invalidates the handle and empties every slot, so the previous
			// board's entries can't be read under the new name.
			m_isLeaderboardValid = false;
			for( int i = 0; i < leaderboardEntries.Length; ++i )
			{
				leaderboardEntries[i].Clear();
				leaderboardDetails[i].Clear();
			}
			m_leaderboardName = leaderboardName;

			SteamAPICall_t apiCall;
			if (createIfNotFound) {
				apiCall = SteamUserStats.FindOrCreateLeaderboard (m_leaderboardName, sortMethod, displayType);
			} else {
				apiCall = SteamUserStats.FindLeaderboard (m_leaderboardName);
			}
			// The result arrives in OnFindLeaderboard. Until then the handle is invalid, so
			// uploads and downloads fail immediately.
			m_leaderboardFoundCallback.Set (apiCall);
			m_findLeaderboardPetition.state = PetitionChecker<bool>.State.Processing;
			return m_findLeaderboardPetition;
		}

		public PetitionChecker<bool> UploadScore( int score, int numPlayers )
		{
			if (m_isLeaderboardValid == false)
			{
				m_uploadScorePetition.state = PetitionChecker<bool>.State.Failed;
				return m_uploadScorePetition;
			}
			// The player count travels as the entry's only detail int. With KeepBest, Steam keeps
			// whichever of the old and new scores ranks better under the board's sort method.
			int[] details = new int[1];
			details[0] = numPlayers;
			SteamAPICall_t apiCall = SteamUserStats.UploadLeaderboardScore( m_leaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, details, details.Length );
			m_uploadScoreCallback.Set( apiCall );
			m_uploadScorePetition.state = PetitionChecker<bool>.State.Processing;
			return m_uploadScorePetition;
		}

		public PetitionChecker<List<LeaderboardEntry_t>> DownloadScores( ELeaderboardDataRequest dataRequest, int rangeStart, int rangeEnd )
		{
			if (m_isLeaderboardValid == false)
			{
				// With no found board, the slot's petition fails at once and no Steam call is
				// made.
				m_downloadScoresPetition[(int)dataRequest].state = PetitionChecker<List<LeaderboardEntry_t>>.State.Failed;
				return m_downloadScoresPetition[(int)dataRequest];
			}

			// Both lists are cleared before the call because the callback appends to both, which
			// keeps entries and details in step.
			leaderboardEntries[(int)dataRequest].Clear();
			leaderboardDetails[(int)dataRequest].Clear();

			SteamAPICall_t apiCall = SteamUserStats.DownloadLeaderboardEntries( m_leaderboard, dataRequest, rangeStart, rangeEnd );
			m_downloadScoreCallback[(int)dataRequest].Set( apiCall );
			m_downloadScoresPetition[(int)dataRequest].state = PetitionChecker<List<LeaderboardEntry_t>>.State.Processing;
			return m_downloadScoresPetition[(int)dataRequest];
		}

		void OnFindLeaderboard(LeaderboardFindResult_t pCallback, bool IOfailure )
		{
			// see if we encountered an error during the call
			if( pCallback.m_bLeaderboardFound != 0 && IOfailure == false )
			{
				m_findLeaderboardPetition.state = PetitionChecker<bool>.State.Succeeded;
				// The handle is stored only on success. A failure leaves m_isLeaderboardValid
				// false, as FindLeaderboardIfNeeded left it.
				m_leaderboard = pCallback.m_hSteamLeaderboard;
				m_isLeaderboardValid = true;
			}
			else
			{
				m_findLeaderboardPetition.state = PetitionChecker<bool>.State.Failed;
			}
		}

		void OnUploadScore(LeaderboardScoreUploaded_t pCallback, bool IOfailure )
		{
			// see if we encountered an error during the call
			if( IOfailure == false && pCallback.m_bSuccess == 1 )
			{
				m_uploadScorePetition.state = PetitionChecker<bool>.State.Succeeded;
			}
			else
			{
				m_uploadScorePetition.state = PetitionChecker<bool>.State.Failed;
			}
		}

		void OnDownloadScore(LeaderboardScoresDownloaded_t pCallback, bool IOfailure)
		{
			// see if we encountered an error during the call
			if (IOfailure== false)
			{
				// This is the slot 0 handler; the three below differ only in the slot they fill.
				// Only IOfailure is checked, so a board with no entries succeeds with empty lists.
				int playerCount = pCallback.m_cEntryCount;
				// load the specified leaderboard data into the game
				LeaderboardEntry_t entry;
				for (int index = 0; index < playerCount; ++index)
				{
					int[] details = new int[1];
					// Each entry is read with room for exactly one detail int, matching the single
					// value UploadScore sends.
					SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, index, out entry, details, details.Length);
					leaderboardDetails[0].Add(details[0]);
					leaderboardEntries[0].Add( entry );
				}

				m_downloadScoresPetition[0].state = PetitionChecker<List<LeaderboardEntry_t>>.State.Succeeded;
			}
			else
			{
				m_downloadScoresPetition[0].state = PetitionChecker<List<LeaderboardEntry_t>>.State.Failed;
			}
		}

		void OnDownloadLocalScore(LeaderboardScoresDownloaded_t pCallback, bool IOfailure)
		{
			// see if we encountered an error during the call
			if (IOfailure== false)
			{
				LeaderboardEntry_t entry;

				int playerCount = pCallback.m_cEntryCount;
				// load the specified leaderboard data into the game
				for (int index = 0; index < playerCount; ++index)
				{
					int[] details = new int[1];
					SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, index, out entry, details, details.Length );
					leaderboardDetails[1].Add(details[0]);
					leaderboardEntries[1].Add( entry );
				}

				m_downloadScoresPetition[1].state = PetitionChecker<List<LeaderboardEntry_t>>.State.Succeeded;
			}
			else
			{
				m_downloadScoresPetition[1].state = PetitionChecker<List<LeaderboardEntry_t>>.State.Failed;
			}
		}

		void OnDownloadFriendsScore(LeaderboardScoresDownloaded_t pCallback, bool IOfailure)
		{
			// see if we encountered an error during the call
			if (IOfailure== false)
			{
				LeaderboardEntry_t entry;

				int playerCount = pCallback.m_cEntryCount;
				// load the specified leaderboard data into the game
				for (int index = 0; index < playerCount; ++index)
				{
					int[] details = new int[1];
					SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, index, out entry, details, details.Length );
					leaderboardDetails[2].Add(details[0]);
					leaderboardEntries[2].Add( entry );
				}

				m_downloadScoresPetition[2].state = PetitionChecker<List<LeaderboardEntry_t>>.State.Succeeded;
			}
			else
			{
				m_downloadScoresPetition[2].state = PetitionChecker<List<LeaderboardEntry_t>>.State.Failed;
			}
		}

		void OnDownloadUsersScore(LeaderboardScoresDownloaded_t pCallback, bool IOfailure)
		{
			// see if we encountered an error during the call
			if (IOfailure== false)
			{
				LeaderboardEntry_t entry;

				int playerCount = pCallback.m_cEntryCount;
				// load the specified leaderboard data into the game
				for (int index = 0; index < playerCount; ++index)
				{
					int[] details = new int[1];
					SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, index, out entry, details, details.Length );
					leaderboardDetails[3].Add(details[0]);
					leaderboardEntries[3].Add( entry );
				}

				m_downloadScoresPetition[3].state = PetitionChecker<List<LeaderboardEntry_t>>.State.Succeeded;
			}
			else
			{
				m_downloadScoresPetition[3].state = PetitionChecker<List<LeaderboardEntry_t>>.State.Failed;
			}
		}

		public List<int> GetNumPlayersOfRequestedEntry( ELeaderboardDataRequest dataRequest )
		{
			// Returns the slot's live list, not a copy, so its contents change on the next
			// download into that slot or on a board switch.
			return leaderboardDetails[(int)dataRequest];
		}
	}
}
