using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using flatHeroes;
using Xunit;

namespace Tests
{
	// Scores, GIFs and retries at the end of a survival run, through the start.
	public class SurvivalEndTests
	{
		// The players die in the easy survival level (the keyboard one strikes at the missiles until 6 s, so that the run
		// outlasts the GIF tracker's window of 100 frames at 24 a second, which it needs full): the fail screen shows, the first
		// (so record) time goes to the online leaderboard in milliseconds with the player count as detail, and the GIF tracker
		// writes its best moments as gifs/survivalGif0.gif in the save folder (the working directory). The GIF is encoded on a
		// thread, so the run goes on for a while after the fail (the file appears about 20 simulated seconds later).
		[Fact]
		public void SurvivalEndUploadsTheScoreAndWritesTheGif()
		{
			string save = HostRun.NewSaveDir();
			string output = HostRun.Run(120, "3.1:LeftShift 3.5:LeftShift 3.9:LeftShift 4.3:LeftShift 4.7:LeftShift 5.1:LeftShift 5.5:LeftShift 5.9:LeftShift",
				0, "GameSurvival,keyboardControlP1", save);
			Assert.Matches(@"t=5\.0 game=InGame mode=Challenges .*players=2 .*level=0:challenges/easyChallenge .*overlay=- ", output);
			Assert.Matches(@"t=120\.0 game=Results mode=Challenges .*overlay=fail ", output);
			Assert.DoesNotContain("Exception:", output);

			string board = File.ReadAllText(Path.Combine(save, "steam", "leaderboards.txt"));
			Match entry = Regex.Match(board, @"board\teasyScores\t\d+\t\d+\r?\nentry\t\d+\t(\d+)\t2\b");
			Assert.True(entry.Success, board);
			int ms = int.Parse(entry.Groups[1].Value);
			Assert.InRange(ms, 1000, 15000);

			byte[] gif = File.ReadAllBytes(Path.Combine(save, "gifs", "survivalGif0.gif"));
			Assert.Equal("GIF89a", System.Text.Encoding.ASCII.GetString(gif, 0, 6));
			Assert.True(gif.Length > 1000);
		}

		// The daily survival, from the menu of a save where survival is open: its arena and enemies come from the day's seed, the idle
		// keyboard player dies (within about a minute), the fail screen shows and the time goes to the day's board.
		[Fact]
		public void DailySurvivalEndsWithItsFailScreen()
		{
			string save = SurvivalOpenSave();
			string output = HostRun.Run(90, "3:RightArrow 5:Space 7:Space+1 10:Space 12:LeftArrow 14:Space 16:Space 17:Return+1", 0, "Menu", save);
			Assert.Matches(@"menu=Survival/Survival Daily ", output);
			Assert.Matches(@"game=InGame mode=Challenges meta=Survival players=1 ", output);
			Assert.Matches(@"t=90\.0 game=Results mode=Challenges meta=Survival .*overlay=fail ", output);
			Assert.Matches(@"board\tdaily\d{8}\t\d+\t\d+\r?\nentry\t\d+\t\d+\t1\b", File.ReadAllText(Path.Combine(save, "steam", "leaderboards.txt")));
			Assert.DoesNotContain("Exception:", output);
		}

		// The Survival menu opens on the entry after the daily, the free mix, and starts the level that it names.
		[Fact]
		public void SurvivalMenuStartsTheMixItNames()
		{
			string output = HostRun.Run(21, "3:RightArrow 5:Space 7:Space+1 10:Space 12:Space 14:Space 15:Return+1", 0, "Menu", SurvivalOpenSave());
			Assert.Matches(@"menu=Survival/Survival Mix ", output);
			Assert.Matches(@"t=21\.0 game=InGame mode=Challenges meta=Survival players=1 .*level=2:challenges/easyChallenge ", output);
			Assert.DoesNotContain("Exception:", output);
		}

		// The survival demo's Phases: the idle players die, and R held on the fail screen while the run's enemies still hide starts a
		// new run whose players spawn on its count-down and play on.
		[Fact]
		public void SurvivalRetryWithEnemiesAliveBringsThePlayersBack()
		{
			string output = HostRun.Run(58, "3:Return 5:Space 7:Space+1 10:Space 12:Space 14:Space 15:Return+1 48:R+1.5", 0, "", null, "SurvivalDemo");
			Assert.Matches(@"t=51\.0 game=InGame .*level=4:challenges/phasesChallenge .*alive=\w", output);
			Assert.Matches(@"t=58\.0 game=InGame .*overlay=- ", output);
			Assert.DoesNotContain("Exception:", output);
		}

		// A survival record saved earlier (1000 s on the easy level) is read back when the level starts, so the idle
		// players' early deaths beat no record: the run restarts at once instead of ending on the results' fail screen.
		[Fact]
		public void SavedSurvivalRecordIsLoadedAtStart()
		{
			string output = HostRun.Run(20, "", 0, "GameSurvival,keyboardControlP1", SaveWith("ChallengesScore_easyChallenge", 1000000));
			Assert.Matches(@"t=20\.0 game=InGame mode=Challenges .*level=0:challenges/easyChallenge ", output);
			Assert.DoesNotContain("game=Results", output);
			Assert.DoesNotContain("Exception:", output);
		}

		// A save where the campaign has opened survival.
		internal static string SurvivalOpenSave()
		{
			return SaveWith("Unlocks_GameModeChallenges", (int)UnlockableManager.UnlockStatus.Shown);
		}

		// A save holding one value.
		static string SaveWith(string key, int value)
		{
			string save = HostRun.NewSaveDir();
			Directory.CreateDirectory(Path.Combine(save, "steam", "remote"));
			using (FileStream f = File.Create(Path.Combine(save, "steam", "remote", "saveGame.dat")))
				new BinaryFormatter().Serialize(f, new Dictionary<string, int> { { key, value } });
			return save;
		}
	}
}
