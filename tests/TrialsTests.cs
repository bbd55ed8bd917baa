using System.IO;
using System.Text;
using Xunit;

namespace Tests
{
	public class TrialsTests
	{
		// The trial's three targets stand, each once, from its start; the keyboard player attacks the two beside the spawn, walks
		// left and attacks the third; the clock stops, the clear screen comes with the level's rank for that time (4 s is under every
		// threshold: all four squares) and the time is saved.
		// On the clear screen the first typed key raises the gamepad advice, a held Space dismisses it, and a held Next opens the second trial,
		// whose targets sit above its steps where the level puts them. A wall holds a player who presses into it, so the arrow toward the wall
		// is let go before each jump off it and only tapped to come back to it. From the left wall each time: a jump, a tap right and a hit beside
		// the lowest; a jump and two wall jumps, the last a leap right, and a hit falling past the second; again a jump and two wall jumps, the last
		// a leap right, a hit just before the top one, and the leap on over the top step to the last, which a hit there ends.
		[Fact]
		public void ClearedTrialStopsTheClockShowsItsRankAndSavesTheTime()
		{
			string dir = HostRun.NewSaveDir();
			string output = HostRun.Run(30, "3.3:LeftShift 3.6:LeftArrow+0.3 4.3:LeftShift 8:Space 10:Space+1 13:Space+1 "
				+ "15.508:LeftArrow+1.5 17.008:Space+0.3 17.108:RightArrow+0.05 17.608:LeftShift "
				+ "18.508:LeftArrow+0.45 19.008:Space+0.3 19.508:Space+0.3 19.533:LeftArrow+0.25 20.008:RightArrow+0.6 20.058:Space+0.1 20.858:LeftShift "
				+ "21.508:LeftArrow+1.4 23.008:Space+0.3 23.508:Space+0.3 23.533:LeftArrow+0.2 23.858:Space+0.3 24.008:RightArrow+1.2 24.458:LeftShift "
				+ "25.408:LeftShift",
				0, "GameTrials,keyboardControlP1", dir);
			Assert.Matches(@"t=1\.0 game=InGame mode=TrialsSingle .* rank=- crowd=- alive=StandStillTarget:3 ", output);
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
