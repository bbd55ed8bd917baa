using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using flatHeroes;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Trailers and presentations (Test build states), and the auto test, test event and demo flows with their date limit.
	public class TrailersTests
	{
		static string Run(float seconds, string keys, string testState, string publishing)
		{
			return HostRun.Run(seconds, keys, 0, testState, null, publishing);
		}

		static string StateAt(string output, int second)
		{
			return Regex.Match(output, @"\[state\] t=" + second + @"\.0 .*").Value;
		}

		static string AfterStart(string output)
		{
			return output.Substring(output.IndexOf("[state]"));
		}

		// A trailer waits 52.5 s on the title, then plays its level with the four heroes it stages; the switch and "feel like
		// this" presentations start at 63 s and silence the game's music for their own; the logo stages play a match on a logo arena at
		// once. The arena has its size before the trailers build their platforms, so the game start they launch runs through to its
		// end (the state line's trailer=off): the first trailer goes on from its heroes to its last screen, the enemies' (world 6's traps, the three other heroes gone), and
		// the minimal versus trailer's scripted heroes jump and shoot.
		[Fact]
		public void TrailerStatesStartAndRunWithoutExceptions()
		{
			// The runs are independent processes: run them side by side.
			var runs = new[] { Task.Run(() => HostRun.Run(85, "", 0, "NeatTrailer")), Task.Run(() => HostRun.Run(88, "", 0, "TrailerVersus")),
				Task.Run(() => HostRun.Run(90, "", 0, "TrailerSwitchAnnouncement")), Task.Run(() => HostRun.Run(72, "", 0, "TrailerFeelLikeThis")),
				Task.Run(() => HostRun.Run(8, "", 0, "LogoStageSmash")), Task.Run(() => HostRun.Run(8, "", 0, "LogoStageFriends")),
				Task.Run(() => HostRun.Run(76, "", 0, "Trailer")), Task.Run(() => HostRun.Run(80, "", 0, "TrailerMinimalVersus")) };
			string neat = runs[0].Result, versus = runs[1].Result, presentation = runs[2].Result, feel = runs[3].Result, logo = runs[4].Result,
				logoFriends = runs[5].Result, trailer = runs[6].Result, minimalVersus = runs[7].Result;
			Assert.Contains("game=Menu mode=Coop", StateAt(neat, 50));
			Assert.Matches(@"game=InGame mode=Coop .*players=4 enemies=[1-9].*level=0:waves/trailer/neatTrailer .*trailer=on", StateAt(neat, 60));
			Assert.Contains("trailer=off", StateAt(neat, 85));

			Assert.Contains("game=Menu mode=Coop", StateAt(versus, 50));
			Assert.Matches(@"game=InGame mode=DeathMatch .*players=4 .*level=0:battles/trailer/trailerArena .*trailer=on", StateAt(versus, 60));
			Assert.Contains("trailer=off", StateAt(versus, 88));

			Assert.Contains("music=0.23", StateAt(presentation, 62));
			Assert.Contains("music=0.00", StateAt(presentation, 90));
			Assert.Contains("music=0.23", StateAt(feel, 62));
			Assert.Contains("music=0.00", StateAt(feel, 72));

			Assert.Matches(@"game=InGame mode=DeathMatch .*level=0:battles/logo/fortress ", StateAt(logo, 8));
			Assert.Matches(@"game=InGame mode=DeathMatch .*level=0:battles/logo/logoArena ", StateAt(logoFriends, 8));

			Assert.Matches(@"game=InGame mode=Coop .*players=4 .*level=1:waves/", StateAt(trailer, 60));
			Assert.Matches(@"game=InGame mode=Coop .*players=1 .*level=2:waves/world6/w6Traps .*replay=Replaying .*trailer=off", StateAt(trailer, 76));

			Assert.Matches(@"game=InGame mode=DeathMatch .*players=4 .*level=0:battles/trailer/trailerArena .*trailer=off", StateAt(minimalVersus, 80));

			foreach (string output in new[] { neat, versus, presentation, feel, logo, logoFriends, trailer, minimalVersus })
				Assert.DoesNotContain("Exception: ", AfterStart(output));
		}

		// A Final build of the test event content is past its limit date: the title never offers the start, so the same
		// presses that open the main menu of the complete game leave it on the title. A build name or a test state asked for
		// beside it leaves the build Final, so neither gets past the title either.
		[Fact]
		public void ExpiredTestEventBuildDoesNotStartPlay()
		{
			const string keys = "4:Return 6:Return 8:Return 10:Return";
			var runs = new[] { Task.Run(() => Run(14, keys, "", "TestEvent")), Task.Run(() => Run(14, keys, "", "TestEvent,Release")),
				Task.Run(() => Run(14, keys, "GameWaves", "TestEvent")) };
			foreach (Task<string> run in runs)
			{
				string testEvent = run.Result;
				Assert.DoesNotMatch(@"menu=[^-\s]", testEvent);
				Assert.DoesNotContain("game=InGame", testEvent);
				Assert.Contains("game=Menu", StateAt(testEvent, 14));
			}
		}

		// The survival demo goes from its title straight into a survival run, with no main menu (once the gamepad advice that the first
		// Return raises is dismissed: Return, Space joins, Return starts). The idle players die and the fail screen shows, with no
		// menu button in the demo.
		[Fact]
		public void SurvivalDemoStartsStraightIntoSurvival()
		{
			string output = Run(60, "4:Return 6:Space+1 10:Return 12:Space 13:Return+1", "", "SurvivalDemo");
			Assert.Contains("game=InGame mode=Challenges meta=Survival", StateAt(output, 18));
			Assert.DoesNotMatch(@"menu=[^-\s]", output);
			Assert.Matches(@"game=Results mode=Challenges meta=Survival .*overlay=fail ", StateAt(output, 60));
			Assert.DoesNotContain("Exception:", output);
		}

		// The auto test keeps the players alive, kills the enemies every 15 s and presses Next on the clear screen, so a Test build
		// plays on to the next level by itself, through world 1's boss (its count-down shows the boss icon) and the world-cleared
		// screen (it loads each level dot's sound) into world 2.
		[Fact]
		public void AutoTestPlaysOnThroughTheWaves()
		{
			string auto = Run(600, "", "GameWaves", "autoTest");
			Assert.Contains("game=InGame mode=Coop", StateAt(auto, 10));
			Assert.Contains("level=0:waves/world1/", StateAt(auto, 10));
			Assert.Matches(@"game=InGame .*level=1:waves/world1/", auto);
			Assert.Matches(@"game=InGame .*level=15:waves/world1/w1SwapperBoss ", auto);
			Assert.Matches(@"game=InGame .*level=\d+:waves/world2/", auto);
			Assert.DoesNotMatch(@"at lemon\.flat\.Contour\.|at flatHeroes\.SoundEffectPlayer\.LoadSound", auto);
		}

		// The date limit applies to Final builds only, and there to the test event content or an expiry flag; the auto test never
		// runs in a Final build.
		[Fact]
		public void DateLimitAndAutoTestFollowTheBuildKind()
		{
			GameObject settings = new GameObject("publishing");
			Publishing publishing = settings.AddComponent<Publishing>();
			AutoTestManager autoTest = settings.AddComponent<AutoTestManager>();
			GameObject asset = new GameObject("game");
			asset.MarkAsAsset();
			Game game = asset.AddComponent<Game>();
			DateTime limit;
			bool requireInternet;

			publishing.build = Publishing.Build.Final;
			publishing.content = Publishing.Content.TestEvent;
			Assert.True(game.GetDateLimit(out limit, out requireInternet));
			Assert.Equal(new DateTime(2019, 1, 1), limit);

			publishing.content = Publishing.Content.Complete;
			Assert.False(game.GetDateLimit(out limit, out requireInternet));
			publishing.expiryDate = true;
			Assert.True(game.GetDateLimit(out limit, out requireInternet));

			publishing.build = Publishing.Build.Test;
			publishing.content = Publishing.Content.TestEvent;
			Assert.False(game.GetDateLimit(out limit, out requireInternet));

			autoTest.doAutoTest = true;
			Assert.True(autoTest.AreWeAutoTesting());
			publishing.build = Publishing.Build.Final;
			Assert.False(autoTest.AreWeAutoTesting());
		}

		// A seek into an interpolation that waits a delay shows the progress made after the delay.
		[Fact]
		public void SeekPastTheDelayShowsTheInterpolatedValue()
		{
			lemon.FloatInterpolation move = new lemon.FloatInterpolation(0f, 10f, 2f, lemon.Ease.Linear);
			move.SetDelay(1f);
			float timeTaken;
			move.Seek(1.5f, out timeTaken);
			Assert.Equal(2.5f, move.val, 3);
			Assert.Equal(lemon.ActionStatus.Running, move.status);
		}
	}

	// The chunk explosions that the trailers' pieces use, on the start's own scene (host Scene.Build) run in this process.
	[Collection("InProcessScene")]
	public class TrailerChunksTests
	{
		// A pre-explosion or an explosion given an extra velocity adds it to the pieces without random sizes asked for.
		[Fact]
		public void ChunkExplosionsAddTheirExtraVelocity()
		{
			HostRun.BuildScene("Menu", 1);
			lemon.TriangleSplitter[] splitters = new lemon.TriangleSplitter[2];
			for (int i = 0; i < 2; i++)
			{
				GameObject quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
				splitters[i] = quad.AddComponent<lemon.TriangleSplitter>();
				splitters[i].Init(quad, 0, 2);
			}
			new lemon.ChunksPreExplodeOriginAction(splitters[0], Vector3.zero, 0f, Vector3.up * 5f).ExecuteNow();
			new lemon.ChunksExplodeOriginAction(splitters[1], Vector3.zero, 0f, Vector3.up * 5f).ExecuteNow();
			Assert.True(splitters[0].rigidbodies[0].velocity.y > 0f);
			Assert.True(splitters[1].rigidbodies[0].velocity.y > 0f);
		}
	}
}
