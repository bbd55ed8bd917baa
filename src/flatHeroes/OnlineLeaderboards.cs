/*
 * Reads and posts scores on Steam leaderboards for each game mode through one MonoBehaviour
 * instance. Each request is a lemon Action: OnStart asks SteamLeaderboardsHelper to find (or
 * create) a board by name, and Step polls PetitionChecker states on each call, issuing a download
 * or upload once the lookup succeeds. Results go back through a caller's PetitionChecker, are
 * written onto this component, or are pushed into Game.challengeMode. Init must run before any
 * request is built, because each request copies m_steamRequester in its constructor, and Update
 * pumps that helper every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;
using Steamworks;
using flatHeroes;
using System.Text;
using System;
using Rewired;
using Action = lemon.Action;
using Random = UnityEngine.Random;

namespace flatHeroes
{
	public class OnlineLeaderboards : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake and returned by Get; the last component to wake is the one Get returns.
		/// </summary>
		private static OnlineLeaderboards ms_instance;

		//Local
		private SteamLeaderboardsHelper m_steamRequester;
		private List<LeaderboardEntry> m_entries;

		//params
		private int m_numEntries = 10;
		/// <summary>
		/// Indexed by (int)LeaderboardId in GetLeaderboardName, so its order must match that enum.
		/// The Daily slot holds a placeholder because Daily names come from the helper instead.
		/// Example: Ultimate is 9 and maps to the tenth string.
		/// </summary>
		private string[] m_leaderboardNames =
		{
            "easyScores",
            "verticalScores",
            "phasesScores",
            "miniVerticalScores",
            "arrowsScores",
            "multiplayerScores",
            "slowMoJamScores",
            "twitchScores",
            "----",
            "ultimateScores"
        };

        public List<LeaderboardEntry> entries { get { return m_entries; } }


		// DAILY
		public bool testLeaderboardVerified = false;
		/// <summary>
		/// Capacity and maximum capacity are both 8, which exactly fits the digits ParseDate
		/// writes. The builder is static, so every ParseDate call reuses it.
		/// </summary>
		private static StringBuilder m_dateStringBuilder = new StringBuilder(8, 8);
		/// <summary>
		/// Stays -1 until RequestPlayerScoreSteam finds exactly one row for the user; any other row
		/// count resets it to -1.
		/// </summary>
		private float m_latestQueriedPlayerScore = -1;

		public float latestQueriedPlayerScore { get { return m_latestQueriedPlayerScore; } }

		/// <summary>
		/// Values double as indices into m_leaderboardNames; Count is the number of real ids, not a
		/// board.
		/// </summary>
		public enum LeaderboardId
		{
            Easy,
            Vertical,
            Phases,
            MiniVertical,
            Arrows,
            Multiplayer,
            SlowMoJam,
            Twitch,
			Daily,
            Ultimate,
			Count
		}

        /// <summary>
        /// Chooses how GetFormattedScore turns a score in seconds into text.
        /// </summary>
        public enum ScoreFormat
        {
            Time,
            Points,

            //Technical
            Count
        }

        /// <summary>
        /// One row of a downloaded board. The score is held in seconds as a float, and numPlayers
        /// is -1 when the row carries no player count.
        /// </summary>
        public class LeaderboardEntry
		{
			public int globalRank;
			public string id;
			public string name;
			public float scoreFloat;
			public int numPlayers;

			/// <summary>
			/// On a failed parse, TryParse writes 0, so bad numPlayers or score text leaves that
			/// field at 0.
			/// </summary>
			public LeaderboardEntry(int globalRank, string id, string name, string score, string numPlayers)
			{
				this.globalRank = globalRank;
				this.name = name;
				this.id = id;
				int.TryParse(numPlayers, out this.numPlayers);
				float.TryParse(score, out scoreFloat);
			}

			public LeaderboardEntry(int globalRank, string id, string name, float score, int numPlayers)
			{
				this.globalRank = globalRank;
				this.name = name;
				this.id = id;
				this.numPlayers = numPlayers;
				this.scoreFloat = score;
			}

			public string GetFormattedScore(ScoreFormat scoreFormat)
			{
				return GetFormattedScore(scoreFloat, scoreFormat);
            }

            /// <summary>
            /// Time goes through StringUtils.SecondsToStopwatchResult; Points uses N0, so 12345.6
            /// becomes 12,346 with the current culture's grouping. Any other value, including
            /// Count, returns an empty string.
            /// </summary>
            public static string GetFormattedScore(float score, ScoreFormat scoreFormat)
			{
				string result = string.Empty;
				switch (scoreFormat)
				{
					case ScoreFormat.Time:
						StringUtils.SecondsToStopwatchResult(score, out result);
						break;
					case ScoreFormat.Points:
						result = score.ToString("N0");
						break;
				}
				return result;
			}
        }

		/// <summary>
		/// Downloads a range of a board and returns the rows through the caller's PetitionChecker,
		/// which reads Processing from OnStart until Step sets Succeeded with the list or Failed.
		/// </summary>
		public class RequestTopScoresSteam : Action
		{
			SteamLeaderboardsHelper m_steamLeaderboards;
			PetitionChecker<bool> m_findLeaderboardPetition;
			PetitionChecker<List<LeaderboardEntry_t>> m_downloadScoresPetition;
			OnlineLeaderboards m_target;
			LeaderboardId m_leaderboardId;

			PetitionChecker<List<LeaderboardEntry>> m_passedInPetitionChecker;

			ELeaderboardDataRequest m_dataRequest;
			int m_rangeStart;
			int m_rangeEnd;

			public RequestTopScoresSteam(PetitionChecker<List<LeaderboardEntry>> petitionChecker, OnlineLeaderboards target,
				LeaderboardId leaderboardId, ELeaderboardDataRequest dataRequest, int rangeStart, int rangeEnd)
			{
				m_target = target;
				m_leaderboardId = leaderboardId;
				m_steamLeaderboards = m_target.m_steamRequester;
				m_passedInPetitionChecker = petitionChecker;
				m_dataRequest = dataRequest;
				m_rangeStart = rangeStart;
				m_rangeEnd = rangeEnd;
				timeMode = TimeMode.Real;
			}

			protected override void OnStart()
			{
				base.OnStart();
				// The board is looked up by name first; the download is only issued after this
				// lookup reports success.
				m_findLeaderboardPetition = m_steamLeaderboards.FindLeaderboardIfNeeded(m_target.GetLeaderboardName(m_leaderboardId));
				m_passedInPetitionChecker.state = PetitionChecker<List<LeaderboardEntry>>.State.Processing;
			}

			protected override ActionStatus Step()
			{
				// Started keeps the action running and Stopped ends it. A lookup or download that
				// ends in any state other than Succeeded drops through to the Failed path at the
				// bottom.
				if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Processing)
				{
					return ActionStatus.Started;
				}
				else
				{
					if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Succeeded)
					{
						// A null petition means the download hasn't been issued yet, so it is sent
						// on the first Step after the lookup succeeds.
						if (m_downloadScoresPetition == null)
						{
							m_downloadScoresPetition = m_steamLeaderboards.DownloadScores(m_dataRequest, m_rangeStart, m_rangeEnd);
							return ActionStatus.Started;
						}
						else
						{
							if (m_downloadScoresPetition.state == PetitionChecker<List<LeaderboardEntry_t>>.State.Processing)
							{
								return ActionStatus.Started;
							}
							else
							{
								if (m_downloadScoresPetition.state == PetitionChecker<List<LeaderboardEntry_t>>.State.Succeeded)
								{
									List<LeaderboardEntry> result = new List<LeaderboardEntry>();

									List<LeaderboardEntry_t> entries = m_downloadScoresPetition.result;
									// Player counts arrive as a separate list indexed like the
									// rows, so row i pairs with numPlayers[i].
									List<int> numPlayers = m_steamLeaderboards.GetNumPlayersOfRequestedEntry(m_dataRequest);
									for (int i = 0; i < entries.Count; i++)
									{
										LeaderboardEntry_t entry = entries[i];
										// The display name comes from
										// SteamFriends.GetFriendPersonaName for the row's user,
										// and the entry id is that user's id as text.
										string friendName = SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);

										// Steam holds scores as integer milliseconds; dividing by
										// 1000f turns 83450 into 83.45 seconds for the entry.
										int scoreMs = entry.m_nScore;

										int numPlayersOfScore = -1;

										// A count is attached only when the list reaches index i
										// and m_cDetails is exactly 1. Example: a row with
										// m_cDetails 0 keeps -1 even when numPlayers has an entry
										// for it.
										if (numPlayers.Count > i &&
											entry.m_cDetails == 1// 0 -> singleplayer (0 players), 1 -> multiplayer (cDetails players)
											)
										{
											numPlayersOfScore = numPlayers[i];
										}

										//finally add to list
										result.Add(new LeaderboardEntry(entry.m_nGlobalRank, entry.m_steamIDUser.ToString(), friendName, scoreMs / 1000f, numPlayersOfScore));
									}

									m_passedInPetitionChecker.state = PetitionChecker<List<LeaderboardEntry>>.State.Succeeded;
									m_passedInPetitionChecker.result = result;
									return ActionStatus.Stopped;
								}
							}
						}
					}
				}

				// Reached when the lookup or the download ended without success.
				m_passedInPetitionChecker.state = PetitionChecker<List<LeaderboardEntry>>.State.Failed;
				return ActionStatus.Stopped;
			}
		}

		/// <summary>
		/// Downloads the friends view of a board with ranks 1 through m_numEntries, giving every
		/// row -1 players. Only the caller's result is written; its state is left as the caller set
		/// it.
		/// </summary>
		public class RequestFriendsScoresSteam : Action
		{
			SteamLeaderboardsHelper m_steamLeaderboards;
			PetitionChecker<bool> m_findLeaderboardPetition;
			PetitionChecker<List<LeaderboardEntry_t>> m_downloadScoresPetition;
			OnlineLeaderboards m_target;
			LeaderboardId m_leaderboardId;

			PetitionChecker<List<LeaderboardEntry>> m_passedInPetitionChecker;

			public RequestFriendsScoresSteam(PetitionChecker<List<LeaderboardEntry>> petitionChecker, OnlineLeaderboards target, LeaderboardId leaderboardId)
			{
				m_target = target;
				m_leaderboardId = leaderboardId;
				m_steamLeaderboards = m_target.m_steamRequester;
				m_passedInPetitionChecker = petitionChecker;
				timeMode = TimeMode.Real;
			}

			protected override void OnStart()
			{
				base.OnStart();
				m_findLeaderboardPetition = m_steamLeaderboards.FindLeaderboardIfNeeded(m_target.GetLeaderboardName(m_leaderboardId));
			}

			protected override ActionStatus Step()
			{
				if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Processing)
				{
					return ActionStatus.Started;
				}
				else
				{
					if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Succeeded)
					{
						if (m_downloadScoresPetition == null)
						{
							// With the default m_numEntries of 10, the range passed is 1 to 10.
							m_downloadScoresPetition = m_steamLeaderboards.DownloadScores(ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 1, m_target.m_numEntries);
							return ActionStatus.Started;
						}
						else
						{
							if (m_downloadScoresPetition.state == PetitionChecker<List<LeaderboardEntry_t>>.State.Processing)
							{
								return ActionStatus.Started;
							}
							else
							{
								if (m_downloadScoresPetition.state == PetitionChecker<List<LeaderboardEntry_t>>.State.Succeeded)
								{
									List<LeaderboardEntry> result = new List<LeaderboardEntry>();

									List<LeaderboardEntry_t> entries = m_downloadScoresPetition.result;

									for (int i = 0; i < entries.Count; i++)
									{
										LeaderboardEntry_t entry = entries[i];
										string friendName = SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);

										int scoreMs = entry.m_nScore;

										//finally add to list
										result.Add(new LeaderboardEntry(entry.m_nGlobalRank, entry.m_steamIDUser.ToString(), friendName, scoreMs / 1000f, -1));
									}

									m_passedInPetitionChecker.result = result;
								}
							}
						}
					}
				}

				// Once the lookup ends without success or the download has ended, control falls to
				// base.Step, which decides what this action returns.
				return base.Step();
			}
		}

		/// <summary>
		/// Reads the top row of yesterday's daily board and hands it to
		/// Game.challengeMode.SetPreviousWinner; success needs exactly one row.
		/// </summary>
		public class RequestPreviousDailyWinner : Action
		{
			SteamLeaderboardsHelper m_steamLeaderboards;
			PetitionChecker<bool> m_findLeaderboardPetition;
			PetitionChecker<List<LeaderboardEntry_t>> m_downloadScoresPetition;

			/// <summary>
			/// Internal status only, not exposed, so other code sees the outcome through
			/// SetPreviousWinner.
			/// </summary>
			PetitionChecker<bool> m_petitionChecker = new PetitionChecker<bool>(false);

			OnlineLeaderboards m_target;
			ELeaderboardDataRequest m_dataRequest;
			int m_rangeStart;
			int m_rangeEnd;

			public RequestPreviousDailyWinner(OnlineLeaderboards target)
			{
				m_target = target;
				m_steamLeaderboards = m_target.m_steamRequester;
				m_dataRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal; // 0 -> winner position
				// A range of 1 to 1 asks for the single first-place row.
				m_rangeStart = 1;
				m_rangeEnd = 1;
				timeMode = TimeMode.Real;
			}

			protected override void OnStart()
			{
				base.OnStart();
				// The name comes from the helper's yesterday name, not the LeaderboardId table.
				// The download petition is cleared so a rerun issues a fresh download.
				m_findLeaderboardPetition = m_steamLeaderboards.FindLeaderboardIfNeeded(m_target.GetYesterdayLeaderboardName());
				m_downloadScoresPetition = null;

				m_petitionChecker.state = PetitionChecker<bool>.State.Processing;
			}

			protected override ActionStatus Step()
			{
				// A null lookup petition is treated as failure before any state is read.
				if (m_findLeaderboardPetition == null)
				{
					m_petitionChecker.state = PetitionChecker<bool>.State.Failed;
					return ActionStatus.Stopped;
				}
				else
				{
					if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Processing)
					{
						return ActionStatus.Started;
					}
					else
					{
						if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Succeeded)
						{
							if (m_downloadScoresPetition == null)
							{
								m_downloadScoresPetition = m_steamLeaderboards.DownloadScores(m_dataRequest, m_rangeStart, m_rangeEnd);
								return ActionStatus.Started;
							}
							else
							{
								if (m_downloadScoresPetition.state == PetitionChecker<List<LeaderboardEntry_t>>.State.Processing)
								{
									return ActionStatus.Started;
								}
								else
								{
									if (m_downloadScoresPetition.state == PetitionChecker<List<LeaderboardEntry_t>>.State.Succeeded)
									{
										List<LeaderboardEntry> result = new List<LeaderboardEntry>();

										List<LeaderboardEntry_t> entries = m_downloadScoresPetition.result;
										List<int> numPlayers = m_steamLeaderboards.GetNumPlayersOfRequestedEntry(m_dataRequest);
										for (int i = 0; i < entries.Count; i++)
										{
											LeaderboardEntry_t entry = entries[i];
											string friendName = SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);

											int scoreMs = entry.m_nScore;

											int numPlayersOfScore = -1;

											if (numPlayers.Count > i &&
												entry.m_cDetails == 1// 0 -> singleplayer (0 players), 1 -> multiplayer (cDetails players)
												)
											{
												numPlayersOfScore = numPlayers[i];
											}

											//finally add to list
											result.Add(new LeaderboardEntry(entry.m_nGlobalRank, entry.m_steamIDUser.ToString(), friendName, scoreMs / 1000f, numPlayersOfScore));
										}

										// Only exactly one row counts as a winner; zero rows fall
										// through to Failed.
										if (result.Count == 1)
										{
											m_petitionChecker.state = PetitionChecker<bool>.State.Succeeded;
											Game.challengeMode.SetPreviousWinner(result[0]);
											return ActionStatus.Stopped;
										}
									}
								}
							}
						}
					}
				}

				m_petitionChecker.state = PetitionChecker<bool>.State.Failed;
				return ActionStatus.Stopped;
			}
		}

		/// <summary>
		/// Fetches the user's global rank on a board, passes it to
		/// Game.challengeMode.SetNewQueriedRank and exposes it as a float in the public
		/// petitionChecker.
		/// </summary>
		public class RequestPlayerRankSteam : Action
		{
			SteamLeaderboardsHelper m_steamLeaderboards;
			PetitionChecker<bool> m_findLeaderboardPetition;
			PetitionChecker<List<LeaderboardEntry_t>> m_downloadScoresPetition;

			/// <summary>
			/// Starts at -1, which is also the result whenever no single rank is found.
			/// </summary>
			public PetitionChecker<float> petitionChecker = new PetitionChecker<float>(-1f);

			OnlineLeaderboards m_target;
			LeaderboardId m_leaderboardId;

			public RequestPlayerRankSteam(OnlineLeaderboards target, LeaderboardId leaderboardId)
			{
				m_leaderboardId = leaderboardId;
				m_target = target;
				m_steamLeaderboards = m_target.m_steamRequester;
				timeMode = TimeMode.Real;
			}

			protected override void OnStart()
			{
				base.OnStart();
				m_findLeaderboardPetition = m_steamLeaderboards.FindLeaderboardIfNeeded(m_target.GetLeaderboardName(m_leaderboardId));
				m_downloadScoresPetition = null;

				petitionChecker.state = PetitionChecker<float>.State.Processing;
			}


			protected override ActionStatus Step()
			{
				if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Processing)
				{
					return ActionStatus.Started;
				}
				else
				{
					if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Succeeded)
					{
						if (m_downloadScoresPetition == null)
						{
							// In the Steam API, a global-around-user request with range 0 to 0
							// returns just the user's own row.
							m_downloadScoresPetition = m_steamLeaderboards.DownloadScores(ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, 0);
							return ActionStatus.Started;
						}
						else
						{
							if (m_downloadScoresPetition.state == PetitionChecker<List<LeaderboardEntry_t>>.State.Processing)
							{
								return ActionStatus.Started;
							}
							else
							{
								if (m_downloadScoresPetition.state == PetitionChecker<List<LeaderboardEntry_t>>.State.Succeeded)
								{
									List<LeaderboardEntry_t> playerEntry = m_downloadScoresPetition.result;

									//this should always be 1, because it's us
									if (playerEntry.Count == 1)
									{
										// Example: a user ranked 57th ends with result 57, and
										// challengeMode is told 57 for this id.
										int rank = playerEntry[0].m_nGlobalRank;
										
										Game.challengeMode.SetNewQueriedRank(m_leaderboardId, rank);

										petitionChecker.state = PetitionChecker<float>.State.Succeeded;
										petitionChecker.result = rank;

										return ActionStatus.Stopped;
									}
									else
									{
										// Any row count other than one is still reported as
										// Succeeded, with -1 as the rank.
										Game.challengeMode.SetNewQueriedRank(m_leaderboardId,-1);

										petitionChecker.state = PetitionChecker<float>.State.Succeeded;
										petitionChecker.result = -1;

										return ActionStatus.Stopped;
									}
								}
							}
						}

					}
					else
					{
						// A lookup that ends in any state other than Succeeded is also reported as
						// Succeeded with -1, not Failed.
						petitionChecker.state = PetitionChecker<float>.State.Succeeded;
						petitionChecker.result = -1;

						return ActionStatus.Stopped;
					}
				}

				// Only a download that ends without success reaches here and marks Failed.
				petitionChecker.state = PetitionChecker<float>.State.Failed;
				return ActionStatus.Stopped;
			}
		}
		
		/// <summary>
		/// Fetches the user's own score on a board and writes it in seconds to
		/// m_latestQueriedPlayerScore, which is read through latestQueriedPlayerScore.
		/// </summary>
		public class RequestPlayerScoreSteam : Action
		{
			SteamLeaderboardsHelper m_steamLeaderboards;
			PetitionChecker<bool> m_findLeaderboardPetition;
			PetitionChecker<List<LeaderboardEntry_t>> m_downloadScoresPetition;

			OnlineLeaderboards m_target;
			LeaderboardId m_leaderboardId;

			public RequestPlayerScoreSteam(OnlineLeaderboards target, LeaderboardId leaderboardId)
			{
				m_leaderboardId = leaderboardId;
				m_target = target;
				m_steamLeaderboards = m_target.m_steamRequester;
				timeMode = TimeMode.Real;
			}

			protected override void OnStart()
			{
				base.OnStart();
				m_findLeaderboardPetition = m_steamLeaderboards.FindLeaderboardIfNeeded(m_target.GetLeaderboardName(m_leaderboardId));
			}

			protected override ActionStatus Step()
			{
				if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Processing)
				{
					return ActionStatus.Started;
				}
				else
				{
					if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Succeeded)
					{
						if (m_downloadScoresPetition == null)
						{
							m_downloadScoresPetition = m_steamLeaderboards.DownloadScores(ELeaderboardDataRequest.k_ELeaderboardDataRequestUsers, 1, 2);
							return ActionStatus.Started;
						}
						else
						{
							if (m_downloadScoresPetition.state == PetitionChecker<List<LeaderboardEntry_t>>.State.Processing)
							{
								return ActionStatus.Started;
							}
							else
							{
								if (m_downloadScoresPetition.state == PetitionChecker<List<LeaderboardEntry_t>>.State.Succeeded)
								{
									List<LeaderboardEntry_t> playerEntry = m_downloadScoresPetition.result;

									//this should always be 1, because it's us
									if (playerEntry.Count == 1)
									{
										int scoreMs = playerEntry[0].m_nScore;

										// Milliseconds back to seconds: 61500 becomes 61.5.
										m_target.m_latestQueriedPlayerScore = scoreMs / 1000f;
									}
									else
									{
										// A failed lookup or download skips both branches and
										// leaves the previous value in place.
										m_target.m_latestQueriedPlayerScore = -1;
									}
								}
							}
						}
					}
				}
				return base.Step();
			}
		}

		/// <summary>
		/// Finds or creates the board, then uploads the score in milliseconds along with the player
		/// count.
		/// </summary>
		public class SetPlayerScoreSteam : Action
		{
			SteamLeaderboardsHelper m_steamLeaderboards;
			PetitionChecker<bool> m_findLeaderboardPetition;
			PetitionChecker<bool> m_uploadScorePetition;

			OnlineLeaderboards m_target;
			float m_newScore;
			int m_numPlayers;
			LeaderboardId m_leaderboardId;

			public SetPlayerScoreSteam(OnlineLeaderboards target, float newScore, int numPlayers, LeaderboardId leaderboardId)
			{
				m_target = target;
				m_leaderboardId = leaderboardId;
				m_newScore = newScore;
				m_numPlayers = numPlayers;
				m_steamLeaderboards = m_target.m_steamRequester;
				timeMode = TimeMode.Real;
			}

			protected override void OnStart()
			{
				base.OnStart();
				// Unlike the readers, uploads use FindOrCreate with a descending sort and a
				// time-in-seconds display type, so a board named here for the first time is
				// created with those settings.
				m_findLeaderboardPetition = m_steamLeaderboards.FindOrCreateLeaderboardIfNeeded(
					m_target.GetLeaderboardName(m_leaderboardId), ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeSeconds);
			}

			protected override ActionStatus Step()
			{
				if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Processing)
				{
					return ActionStatus.Started;
				}
				else
				{
					if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Succeeded)
					{
						if (m_uploadScorePetition == null)
						{
							// Seconds to whole milliseconds, rounded: 12.3456 becomes 12346.
							int scoreMs = Mathf.RoundToInt(m_newScore * 1000);
							m_uploadScorePetition = m_steamLeaderboards.UploadScore(scoreMs, m_numPlayers);
							return ActionStatus.Started;
						}
						else
						{
							// Once the upload has ended, whatever its outcome, or the lookup has
							// failed, control falls to base.Step.
							if (m_uploadScorePetition.state == PetitionChecker<bool>.State.Processing)
							{
								return ActionStatus.Started;
							}
						}
					}
				}
				return base.Step();
			}
		}

		/// <summary>
		/// Looks up a board by a fixed name and reads its first global rows. If exactly one row
		/// comes back with score 42, testLeaderboardVerified is set. If that single row has any
		/// other score, a white dot text object is placed at the main camera's top-right edge at
		/// zero scale, and a linear ScaleInterpolation runs on it with a random value between 1 and
		/// 60.
		/// </summary>
		public class CheckTestLeaderboardSteam : Action
		{
			SteamLeaderboardsHelper m_steamLeaderboards;
			PetitionChecker<bool> m_findLeaderboardPetition;
			PetitionChecker<List<LeaderboardEntry_t>> m_downloadScoresPetition;
			OnlineLeaderboards m_target;

			public CheckTestLeaderboardSteam(OnlineLeaderboards target)
			{
				m_target = target;
				m_steamLeaderboards = m_target.m_steamRequester;
				timeMode = TimeMode.Real;
			}

			protected override void OnStart()
			{
				base.OnStart();
				m_findLeaderboardPetition = m_steamLeaderboards.FindLeaderboardIfNeeded("CuacTest");
			}

			protected override ActionStatus Step()
			{
				if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Processing)
				{
					return ActionStatus.Started;
				}
				else
				{
					if (m_findLeaderboardPetition.state == PetitionChecker<bool>.State.Succeeded)
					{
						if (m_downloadScoresPetition == null)
						{
							// Ranks 1 to 2 are requested, but only a result of exactly one row is
							// acted on below.
							m_downloadScoresPetition = m_steamLeaderboards.DownloadScores(ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 2);
							return ActionStatus.Started;
						}
						else
						{
							if (m_downloadScoresPetition.state == PetitionChecker<List<LeaderboardEntry_t>>.State.Processing)
							{
								return ActionStatus.Started;
							}
							else
							{
								if (m_downloadScoresPetition.state == PetitionChecker<List<LeaderboardEntry_t>>.State.Succeeded)
								{
									List<LeaderboardEntry> result = new List<LeaderboardEntry>();

									List<LeaderboardEntry_t> entries = m_downloadScoresPetition.result;

									if(m_downloadScoresPetition.result.Count == 1)
									{
										if(m_downloadScoresPetition.result[0].m_nScore == 42)
										{
											m_target.testLeaderboardVerified = true;
										}
										else
										{
											Camera cam = Camera.main;
											// Screen x is 5 pixels in from the right edge and y is
											// 5 pixels above the top, at depth 10 from the camera,
											// so the point sits just past the top of the view.
											Vector3 topRightPos = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth - 5, cam.pixelHeight + 5, 10));
											TextObject dot = TextObject.GenerateObject(FontType.CorbertMedium);
											dot.name = "magicDot";
											dot.transform.position = topRightPos;
											// Parenting to the camera keeps the dot at the same
											// spot on screen as the camera moves.
											dot.transform.parent = cam.transform;
											dot.transform.localScale = Vector3.zero;
											dot.text = ".";
											dot.color = Color.white;

											new ScaleInterpolation(dot.transform, 0, 0.02f, Random.Range(1f,60f), Ease.Linear).Execute();
										}

									}
								}
							}
						}
					}
				}

				return base.Step();
			}
		}


        //--------------------
        public static OnlineLeaderboards Get()
		{
			return ms_instance;
		}

		void Awake()
		{
			// Get returns null until some instance has woken.
			ms_instance = this;
		}
        /// <summary>
        /// Creates the helper that every request copies in its constructor and that Update pumps,
        /// so it must run before Update or any request is built. On a Final build whose content is
        /// not TestEvent, it also starts the test board check.
        /// </summary>
        public void Init()
		{
			m_steamRequester = new SteamLeaderboardsHelper();

			if (Publishing.Get().build == Publishing.Build.Final && Publishing.Get().content != Publishing.Content.TestEvent)
			{
				new CheckTestLeaderboardSteam(this).Execute();
			}
		}

		void Update()
		{
			// While the menu action is active, challengeMode is asked to query stats if it needs
			// to; the helper's DoUpdate runs every frame either way.
			if (GameMenu.GetMenuAction().isActive)
			{
				Game.challengeMode.QueryStatsIfNeeded();
			}
			m_steamRequester.DoUpdate();
		}

        /// <summary>
        /// Daily is resolved by the helper at call time. Any other id indexes m_leaderboardNames,
        /// so passing Count throws IndexOutOfRangeException.
        /// </summary>
        public string GetLeaderboardName(LeaderboardId leaderboardId)
		{
			if(leaderboardId == LeaderboardId.Daily)
			{
				return m_steamRequester.GetDailyLeaderboardName();
			}
			else
			{
				return (m_leaderboardNames[(int)leaderboardId]);
			}
		}

		public string GetYesterdayLeaderboardName()
		{
			return m_steamRequester.GetYesterdayLeaderboardName();
		}

        public string GetLatestRequestedDate()
		{
            string result = m_steamRequester.GetDate();
			return result;
        }

		public string GetDailyTimeLeft()
		{
			string result = null;
			result = (m_steamRequester.GetDailyTimeLeft());
			return result;
		}


		/// <summary>
		/// Year, month and day are zero-padded to 4, 2 and 2 digits with no separators, so month 3
		/// and day 5 end in 0305, filling all 8 characters of the shared builder.
		/// </summary>
		public static string ParseDate(DateTime dateTime)
		{
			m_dateStringBuilder.Length = 0;
			m_dateStringBuilder.AppendFormat("{0:0000}{1:00}{2:00}", dateTime.Year, dateTime.Month, dateTime.Day);
			return m_dateStringBuilder.ToString();
		}

		/// <summary>
		/// Only the Hours component is used, so whole days are dropped: 1 day, 2 hours, 3 minutes
		/// and 4 seconds gives 02:03:04.
		/// </summary>
		public static string ParseDailyTimeLeft(TimeSpan dateTime)
		{
			return dateTime.Hours.ToString("00") + ":" + dateTime.Minutes.ToString("00") + ":" + dateTime.Seconds.ToString("00");
		}
	}
}
