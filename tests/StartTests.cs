using Xunit;

namespace Tests
{
	public class StartTests
	{
		// Job 1: the intro and title run by themselves; a press of Return on the title opens the main menu, and the arrows move through it.
		[Fact]
		public void StartReachesTheMainMenuAndMovesThroughIt()
		{
			string output = HostRun.Run(16, "10:Return 13:Right");
			Assert.DoesNotMatch(@"t=[1-9]\.0 .* menu=[^-\s]", output);
			Assert.Matches(@"t=12\.0 game=Menu .* menu=Campaign/", output);
			Assert.Matches(@"t=14\.0 game=Menu .* menu=(?!Campaign/)[^-\s]", output);
		}
	}
}
