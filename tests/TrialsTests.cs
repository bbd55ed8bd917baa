using System.IO;
using System.Text;
using Xunit;

namespace Tests
{
	public class TrialsTests
	{
		// Job 5: the keyboard player attacks the two targets beside the spawn, walks left and attacks the third; the clock stops,
		// the clear screen comes with the level's rank for that time (4 s is under every threshold: all four squares) and the time is saved.
		[Fact]
		public void ClearedTrialStopsTheClockShowsItsRankAndSavesTheTime()
		{
			string dir = HostRun.NewSaveDir();
			string output = HostRun.Run(9, "3.3:LeftShift 3.6:LeftArrow+0.3 4.3:LeftShift", 0, "GameTrials,keyboardControlP1", dir);
			Assert.Matches(@"t=4\.0 game=InGame mode=TrialsSingle .* rank=-", output);
			Assert.Matches(@"t=6\.0 game=Menu mode=TrialsSingle .* score=(4\.\d+) .* rank=4", output);
			Assert.DoesNotContain("Exception:", output);
			Assert.Contains("TrialsTime_trials0", Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(dir, "steam", "remote", "saveGame.dat"))));
		}
	}
}
