using System.IO;
using System.Text;
using Xunit;

namespace Tests
{
	public class TrialsTests
	{
		// Job 5: the keyboard player attacks the two targets beside the spawn, walks left and attacks the third; the clock stops,
		// the clear screen comes with the level's rank for that time (4 s is under every threshold: all four squares) and the time is saved.
		// On the clear screen the first typed key raises the gamepad advice, a held Space dismisses it, and a held Next opens the second trial,
		// whose targets sit above its steps where the level puts them. From a wall each time: a jump and a hit beside the lowest; two wall jumps up the left wall, a leap right and a hit falling past the second; three
		// wall jumps, a leap right and a hit past the top one; from the right wall two wall jumps, a leap left and a hit over the last.
		[Fact]
		public void ClearedTrialStopsTheClockShowsItsRankAndSavesTheTime()
		{
			string dir = HostRun.NewSaveDir();
			string output = HostRun.Run(30, "3.3:LeftShift 3.6:LeftArrow+0.3 4.3:LeftShift 8:Space 10:Space+1 13:Space+1 "
				+ "15.525:LeftArrow+1.5 17.025:Space+0.3 17.125:RightArrow+0.2 17.625:LeftShift "
				+ "18.525:LeftArrow+1.5 19.025:Space+0.3 19.525:Space+0.3 20.025:RightArrow+0.6 20.075:Space+0.1 20.875:LeftShift "
				+ "21.525:LeftArrow+2.7 23.025:Space+0.3 23.525:Space+0.3 24.025:Space+0.3 24.225:RightArrow+0.8 24.775:LeftShift "
				+ "25.625:RightArrow+2.4 27.025:Space+0.3 27.525:Space+0.3 28.025:LeftArrow+0.6 28.075:Space+0.1 28.275:LeftShift",
				0, "GameTrials,keyboardControlP1", dir);
			Assert.Matches(@"t=4\.0 game=InGame mode=TrialsSingle .* rank=-", output);
			Assert.Matches(@"t=6\.0 game=Menu mode=TrialsSingle .* score=(4\.\d+) .* rank=4", output);
			Assert.Matches(@"t=17\.0 game=InGame mode=TrialsSingle .* level=1:trials/trialSteps .* rank=-", output);
			Assert.Matches(@"t=30\.0 game=Menu mode=TrialsSingle .* level=1:trials/trialSteps .* rank=[1-4]", output);
			Assert.DoesNotContain("Exception:", output);
			string save = Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(dir, "steam", "remote", "saveGame.dat")));
			Assert.Contains("TrialsTime_trials0", save);
			Assert.Contains("TrialsTime_trials1", save);
		}
	}
}
