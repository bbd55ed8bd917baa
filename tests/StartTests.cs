using Xunit;

namespace Tests
{
	public class StartTests
	{
		// The intro and title run by themselves; a press of Return on the title opens the main menu, and the arrows move through it.
		// On a fresh save that typed Return brings up the advice to play with a gamepad, which holds the title until its Ok (Space)
		// is held; it shows once: the Return typed in the menu afterwards leaves the arrows working.
		[Fact]
		public void StartReachesTheMainMenuAndMovesThroughIt()
		{
			string output = HostRun.Run(20, "10:Return 12:Space+1 17:Return 18:Right");
			Assert.DoesNotMatch(@"t=([1-9]|1[0-5])\.0 .* menu=[^-\s]", output);
			Assert.Matches(@"t=17\.0 game=Menu .* menu=Campaign/", output);
			Assert.Matches(@"t=20\.0 game=Menu .* menu=(?!Campaign/)[^-\s]", output);
		}

		// A Release build keeps TestSettings as the scene has them (only a Final build resets them): its start, up to the main menu
		// and its daily leaderboard queries (today's and the previous day's winner), logs no exception.
		[Fact]
		public void ReleaseStartLogsNoException()
		{
			string output = HostRun.Run(18, "10:Return 12:Space+1", publishing: "Release");
			Assert.Matches(@"t=18\.0 game=Menu .* menu=Campaign/", output);
			Assert.DoesNotContain("Exception", output);
		}
	}
}
