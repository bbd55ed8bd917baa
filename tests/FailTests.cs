using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using flatHeroes;
using Xunit;

namespace Tests
{
	// The waves' failure path and the campaign started from the main menu, through the start.
	public class FailTests
	{
		// Idle players in the first waves level are hit by its missiles; with every player dead the co-op fail screen shows
		// and the level restarts.
		[Fact]
		public void IdlePlayersAreKilledAndTheFailScreenShows()
		{
			string output = HostRun.Run(12, "", 0, "GameWaves");
			Assert.Matches(@"t=5\.0 game=InGame mode=Coop .*players=2 .*level=0:waves/world1/w1FirstSteps .*overlay=- ", output);
			Assert.Matches(@"t=[89]\.0 game=InGame mode=Coop .*level=0:waves/world1/w1FirstSteps .*overlay=fail ", output);
			Assert.Matches(@"t=12\.0 game=InGame mode=Coop .*overlay=- .*wave=NotCompleted", output);
			Assert.DoesNotContain("Exception:", output);
		}

		// Over the save an earlier run left with world 1's level 1 cleared (its menu entry carries the cleared mark): Campaign,
		// world 1, on level 2 (Space selects, once the gamepad advice that the first typed key raises is dismissed), then the keyboard player
		// joins with Space and Return starts the level with that one player.
		[Fact]
		public void MenuCampaignLevelStartsWithTheKeyboardPlayer()
		{
			string save = HostRun.NewSaveDir();
			Directory.CreateDirectory(Path.Combine(save, "steam", "remote"));
			using (FileStream f = File.Create(Path.Combine(save, "steam", "remote", "saveGame.dat")))
				new BinaryFormatter().Serialize(f, new Dictionary<string, int> { { "WavesLevel_w1DashAttackTutorial", (int)SaveGameManager.WavesLevelsState.CompletedSquare } });
			string output = HostRun.Run(20, "5:Space 7:Space+1 10:Space 12:Space 14:Space 16:Space 17:Return+1", 0, "Menu", save);
			Assert.Matches(@"menu=Campaign/World 1/2 ", output);
			Assert.Matches(@"\[state\] t=20\.0 game=InGame mode=Coop .*players=1 enemies=9 level=2:waves/world1/w1GhostHouse ", output);
		}
	}
}
