using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using flatHeroes;
using lemon;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Achievements and leaderboards through the Steam stand-in, replays, neural nets.
	public class RecordsTests
	{
		// Jump, then three levitations chained in the multi-dash window: a triple dash, every 1.2 s.
		static string TripleDashes(int count)
		{
			return string.Join(" ", Enumerable.Range(0, count).Select(i => 5f + i * 1.2f).Select(t => string.Format(CultureInfo.InvariantCulture,
				"{0:0.00}:Space+0.05 {1:0.00}:Space+0.03 {2:0.00}:Space+0.03 {3:0.00}:Space+0.03", t, t + 0.35f, t + 0.45f, t + 0.55f)));
		}

		[Fact]
		public void FiveTripleDashesUnlockTheAchievementInTheSteamFolder()
		{
			string dir = HostRun.NewSaveDir();
			HostRun.Run(13, TripleDashes(6), 0, "GameWaves,keyboardControlP1,godMode", dir);
			Assert.Contains("achievement\tDashDashDash", File.ReadAllLines(Path.Combine(dir, "steam", "stats.txt")));
		}

		[Fact]
		public void RecordedWaveIsSavedAndLoadsBackForPlayback()
		{
			string dir = HostRun.NewSaveDir();
			HostRun.Run(20, "", 0, "GameWaves,recordReplay", dir);
			ReplayDataSet[] sets = Directory.GetFiles(Path.Combine(dir, "Assets", "Resources", "NotGameStuff", "Replays"), "w1FirstSteps - *.txt").Order().Select(file =>
			{
				using (StreamReader reader = File.OpenText(file)) return (ReplayDataSet)new XmlSerializer(typeof(ReplayDataSet)).Deserialize(reader);
			}).ToArray();
			ReplayDataSet set = sets[0];
			set.AfterSerializeOut();
			Assert.True(set.replayDuration > 1f);
			ReplayablePlayerData player = set.GetPlayerData(0);
			player.StartFromBeginning();
			TransformKeyFrame middle = player.m_transformFrames.GetNextFrameProgress(set.replayDuration / 2);
			Assert.NotNull(middle);
			Assert.True(middle.m_position.y < 0f); // the first players stand on the level's bottom platform
			Assert.Null(set.GetPlayerData(4)); // four players were recorded: a fifth live one gets no data

			// The players' next attempt is a second recording; its times count from its own start, as playback's clock does, so it plays
			// from its first frame.
			ReplayDataSet second = sets[1];
			second.AfterSerializeOut();
			Assert.InRange(second.GetPlayerData(0).m_transformFrames.keyframes[0].m_time, 0f, 0.1f);
			Assert.InRange(second.replayDuration, 1f, 10f);

			// The first attempt ends in the players' deaths; played back as the Trailer state's enemies replay, it runs to its end,
			// deaths and all, with no exception.
			Assert.NotEmpty(player.m_dieFrames.keyframes);
			string replays = Path.Combine(dir, "Assets", "Resources", "NotGameStuff", "Replays");
			File.Copy(Directory.GetFiles(replays, "w1FirstSteps - *.txt").Order().First(), Path.Combine(replays, "replay5.txt"));
			string playback = HostRun.Run(80, "", 0, "Trailer", dir);
			Assert.Matches(@"\[state\] t=80\.0 .*level=2:waves/world6/w6Traps .*replay=Off", playback);
			Assert.DoesNotContain("Exception: ", playback);
		}

		// The helper keeps the best score by the board's order, and the player count rides in the one detail slot. A first user's
		// survival run (another start, Alice) leaves a score on the save folder: this user's board names her.
		[Fact]
		public void LeaderboardKeepsTheBestScoreWithItsPlayerCount()
		{
			string save = HostRun.NewSaveDir(), id = Environment.GetEnvironmentVariable("STEAM_ID"), name = Environment.GetEnvironmentVariable("STEAM_PERSONA_NAME");
			Environment.SetEnvironmentVariable("STEAM_ID", "1001");
			Environment.SetEnvironmentVariable("STEAM_PERSONA_NAME", "Alice");
			try { HostRun.Run(15, "", 0, "GameSurvival,keyboardControlP1", save); } // the start takes the test's environment
			finally { Environment.SetEnvironmentVariable("STEAM_ID", id); Environment.SetEnvironmentVariable("STEAM_PERSONA_NAME", name); }
			Application.persistentDataPath = save;
			SteamLeaderboardsHelper helper = new SteamLeaderboardsHelper();
			string board = "records" + Guid.NewGuid().ToString("N");
			Assert.Equal(PetitionChecker<bool>.State.Failed, helper.UploadScore(1, 1).state); // no board found yet

			Assert.Equal(PetitionChecker<bool>.State.Failed, Answer(helper.FindLeaderboardIfNeeded(board)).state); // find never creates
			Assert.Equal(PetitionChecker<bool>.State.Succeeded, Answer(helper.FindOrCreateLeaderboardIfNeeded(board,
				ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeSeconds)).state);
			Assert.Equal(PetitionChecker<bool>.State.Succeeded, Answer(helper.UploadScore(61500, 3)).state);
			Assert.Equal(PetitionChecker<bool>.State.Succeeded, Answer(helper.UploadScore(42000, 1)).state);

			List<LeaderboardEntry_t> mine = Answer(helper.DownloadScores(ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, 0)).result;
			Assert.Equal(61500, Assert.Single(mine).m_nScore);
			Assert.Equal(new[] { 3 }, helper.GetNumPlayersOfRequestedEntry(ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser));

			Assert.Equal(PetitionChecker<bool>.State.Succeeded, Answer(helper.FindLeaderboardIfNeeded("easyScores")).state);
			LeaderboardEntry_t hers = Assert.Single(Answer(helper.DownloadScores(ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 10)).result);
			Assert.NotEqual(SteamUser.GetSteamID().m_SteamID, hers.m_steamIDUser.m_SteamID);
			Assert.Equal("Alice", SteamFriends.GetFriendPersonaName(hers.m_steamIDUser));
		}

		static PetitionChecker<T> Answer<T>(PetitionChecker<T> petition)
		{
			SteamAPI.RunCallbacks();
			return petition;
		}

		[Fact]
		public void LeaderboardTextRules()
		{
			Assert.Equal("20240305", OnlineLeaderboards.ParseDate(new DateTime(2024, 3, 5, 23, 59, 59)));
			Assert.Equal("02:03:04", OnlineLeaderboards.ParseDailyTimeLeft(new TimeSpan(1, 2, 3, 4))); // whole days are dropped
			OnlineLeaderboards.LeaderboardEntry entry = new OnlineLeaderboards.LeaderboardEntry(1, "7", "me", "12.5", "two");
			Assert.Equal(0, entry.numPlayers); // unparsable count
		}

		// Two survival achievements on one board unlock apart, each once, and only for their own board.
		[Fact]
		public void SurvivalTimeAchievementsFollowTheirBoardAndThreshold()
		{
			RecordingAchievements manager = new GameObject("achievements").AddComponent<RecordingAchievements>();
			new AchievementSurvivalTime(manager, OnlineLeaderboards.LeaderboardId.Phases, 110, Achievement.Value.Small, "Meh", "", "");
			new AchievementSurvivalTime(manager, OnlineLeaderboards.LeaderboardId.Phases, 210, Achievement.Value.Small, "Pro", "", "");
			foreach (var (time, board) in new[] { (200f, OnlineLeaderboards.LeaderboardId.Easy), (105f, OnlineLeaderboards.LeaderboardId.Phases),
				(110f, OnlineLeaderboards.LeaderboardId.Phases), (115f, OnlineLeaderboards.LeaderboardId.Phases), (215f, OnlineLeaderboards.LeaderboardId.Phases) })
			{
				ChallengeMode.survivalTimePassed5Secs.data = new ChallengeMode.SurvivalTimeData { time = time, leaderboardId = board };
				ChallengeMode.survivalTimePassed5Secs.Dispatch();
			}
			Assert.Equal(new[] { "Meh", "Pro" }, manager.shown);
		}

		class RecordingAchievements : AchievementManager
		{
			public readonly List<string> shown = new List<string>();
			protected override void ShowUnlockMessage(Achievement achievement) { shown.Add(achievement.apiName); }
		}

		// SaveNet writes under the editor's Assets/Resources/ai; LoadNet reads it back as a resource.
		[Fact]
		public void NeuralNetSavesAndLoadsBack()
		{
			Directory.CreateDirectory(Path.Combine("Assets", "Resources", "ai"));
			string name = "net" + Guid.NewGuid().ToString("N");
			NeuralNet net = new NeuralNet(3, 4, 2);
			try
			{
				SaveLoadNeuralNet.SaveNet(net, name);
				NeuralNet loaded = SaveLoadNeuralNet.LoadNet(name);
				Assert.Equal(net.layers, loaded.layers);
				Assert.Equal(net.weights, loaded.weights);
				Assert.Null(SaveLoadNeuralNet.LoadNet(name + "missing"));
			}
			finally
			{
				File.Delete(Path.Combine("Assets", "Resources", "ai", name + ".txt"));
			}
		}
	}
}
