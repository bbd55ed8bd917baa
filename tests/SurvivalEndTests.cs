using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	// Jobs 12 and 17 at the end of a survival run, through the start.
	public class SurvivalEndTests
	{
		// Idle players die in the easy survival level: the fail screen shows, the first (so record) time goes to the online
		// leaderboard in milliseconds with the player count as detail, and the GIF tracker writes its best moments as
		// gifs/survivalGif0.gif in the save folder (the working directory). The GIF is encoded on a thread, so the run goes
		// on for a while after the fail (the file appears about 20 simulated seconds later).
		[Fact]
		public void SurvivalEndUploadsTheScoreAndWritesTheGif()
		{
			string save = HostRun.NewSaveDir();
			string output = HostRun.Run(120, "", 0, "GameSurvival", save);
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
	}
}
