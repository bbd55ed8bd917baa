using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using flatHeroes;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Trailers and presentations (Test build states), and the auto test, test event and demo flows with their date limit.
	public class TrailersTests
	{
		// HostRun with the start's sixth argument: Publishing's content, distribution or build names, and autoTest.
		static string Run(float seconds, string keys, string testState, string publishing)
		{
			ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), seconds.ToString(System.Globalization.CultureInfo.InvariantCulture),
				keys, "0", testState, HostRun.NewSaveDir(), publishing })
				psi.ArgumentList.Add(arg);
			using (Process p = Process.Start(psi))
			{
				var err = p.StandardError.ReadToEndAsync();
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output + err.Result;
			}
		}

		static string StateAt(string output, int second)
		{
			return Regex.Match(output, @"\[state\] t=" + second + @"\.0 .*").Value;
		}

		static string AfterStart(string output)
		{
			return output.Substring(output.IndexOf("[state]"));
		}

		// Job 15: a trailer waits 52.5 s on the title, then plays its level; the logo stage plays a match at once.
		[Fact]
		public void TrailerStatesStartAndRunWithoutExceptions()
		{
			foreach (string state in new[] { "NeatTrailer", "TrailerMinimal" })
			{
				string output = HostRun.Run(62, "", 0, state);
				Assert.Contains("game=Menu mode=Coop", StateAt(output, 50));
				Assert.Contains("game=InGame mode=Coop", StateAt(output, 60));
				Assert.DoesNotContain("Exception: ", AfterStart(output));
				if (state == "NeatTrailer") Assert.Matches(@"enemies=[1-9].*level=0:waves/trailer/neatTrailer", StateAt(output, 60));
			}

			string logo = HostRun.Run(8, "", 0, "LogoStageSmash");
			Assert.Contains("game=InGame mode=DeathMatch", StateAt(logo, 8));
			Assert.DoesNotContain("Exception: ", AfterStart(logo));
		}

		// Job 19: a Final build of the test event content is past its limit date: the title never offers the start, so the same
		// presses that open the main menu of the complete game leave it on the title.
		[Fact]
		public void ExpiredTestEventBuildDoesNotStartPlay()
		{
			const string keys = "4:Return 6:Return 8:Return 10:Return";
			string complete = Run(14, keys, "", "");
			Assert.Matches(@"game=Menu .*menu=Campaign/", StateAt(complete, 14));

			string testEvent = Run(14, keys, "", "TestEvent");
			Assert.DoesNotMatch(@"menu=[^-\s]", testEvent);
			Assert.DoesNotContain("game=InGame", testEvent);
			Assert.Contains("game=Menu", StateAt(testEvent, 14));
		}

		// The survival demo goes from its title straight into a survival run, with no main menu.
		[Fact]
		public void SurvivalDemoStartsStraightIntoSurvival()
		{
			string output = Run(14, "4:Return 6:Return 8:Return 10:Return", "", "SurvivalDemo");
			Assert.Contains("game=InGame mode=Challenges meta=Survival", StateAt(output, 14));
			Assert.DoesNotMatch(@"menu=[^-\s]", output);
		}

		// The auto test keeps the players alive, kills the enemies every 15 s and presses Next on the clear screen, so a Test build
		// plays on to the next level by itself; without it the idle players fall in the first level.
		[Fact]
		public void AutoTestPlaysOnThroughTheWaves()
		{
			string auto = Run(40, "", "GameWaves", "autoTest");
			Assert.Contains("game=InGame mode=Coop", StateAt(auto, 10));
			Assert.Contains("level=0:waves/world1/", StateAt(auto, 10));
			Assert.Matches(@"game=InGame .*level=1:waves/world1/", auto);

			string manual = Run(24, "", "GameWaves", "");
			Assert.Matches(@"game=Menu .*level=0:waves/world1/", StateAt(manual, 24));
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
			Assert.True(limit < DateTime.UtcNow);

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
	}
}
