using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using flatHeroes;
using Xunit;

namespace Tests
{
	// Versus modes, player selection with AI bots, the party screen, through the start; and the arena size rules of MatchSetup.
	public class VersusTests
	{
		[Theory]
		[InlineData("GameZones", "Zones", "zones")]
		[InlineData("GameBattle", "DeathMatch", "battles")]
		[InlineData("GameRunner", "Runner", "runner")]
		[InlineData("GameCatch", "Catch", "catch")]
		public void VersusModeStartsItsArenaFromItsTestState(string testState, string mode, string folder)
		{
			string output = HostRun.Run(12, "", 0, testState);
			Assert.Matches(@"\[state\] t=12\.0 game=InGame mode=" + mode + " .*players=2 .*level=0:" + folder + "/", output);
			// Every part of the player that reads input has registered it (charge, taunt).
			Assert.DoesNotContain("KeyNotFoundException", output);
		}

		[Fact]
		public void MenuVersusZonesWithKeyboardPlayerAndTwoBotsStartsAMatchOfThree()
		{
			// Right twice: Versus; the first typed key raises the gamepad advice, a held Space dismisses it; Space: Versus' modes; Space: Zones;
			// Space joins the keyboard player, I adds a bot twice, Return starts.
			string output = HostRun.Run(24, "3:RightArrow 4:RightArrow 5:Space 7:Space+1 10:Space 12:Space 14:Space 15:I 16:I 17:Return+1", 0, "Menu");
			Assert.Matches(@"menu=Versus/Zones", output);
			Assert.Matches(@"\[state\] t=24\.0 game=InGame mode=Zones .*players=3 .*level=1:zones/", output);
			// The HUD gets its first Update once the mode has handed it the teams.
			Assert.DoesNotContain("at flatHeroes.GameHUD", output);
		}

		[Theory]
		[InlineData("DeathMatch", "13:RightArrow")]
		[InlineData("Runner", "13:RightArrow 14:RightArrow")]
		[InlineData("Catch", "13:RightArrow 14:RightArrow 15:RightArrow")]
		public void MenuBattleRunnerAndCatchWithTwoBotsEndWithAWinnerOnTheScoreScreen(string mode, string toMode)
		{
			// The modes as unlocked by play; the keyboard player joins and stays still, the two bots hunt it (Battle) or chase the pickup.
			string save = HostRun.NewSaveDir();
			string file = Path.Combine(save, "steam", "remote", "saveGame.dat");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (FileStream f = File.Create(file))
				new BinaryFormatter().Serialize(f, new Dictionary<string, int> { { "Unlocks_GameModeDeathMatch", 2 }, { "Unlocks_GameModeRunner", 2 }, { "Unlocks_GameModeCatch", 2 } });
			// The bots are slow to reach a pickup high in the arena: most matches take 30 s to 2 min, but one whose pickup
			// sits where the bots' jumps keep missing it can take over 3 (the seed is the clock's minute times its second).
			string output = HostRun.Run(480, "3:RightArrow 4:RightArrow 5:Space 7:Space+1 10:Space " + toMode + " 16:Space 18:Space 19:I 20:I 21:Return+1", 0, "Menu", save);
			Assert.Matches(@"game=InGame mode=" + mode + " .*players=3 ", output);
			Assert.Matches(@"game=Results mode=" + mode + " ", output);
			Assert.Matches(@"game=Menu mode=" + mode + " .*overlay=scores ", output);
		}

		[Fact]
		public void PadHotJoinsAMatchRunningWithFreeSlots()
		{
			// Keyboard player and one bot start Zones; the first pad, unused, holds A in the match and joins as a third player.
			string output = HostRun.Run(30, "3:RightArrow 4:RightArrow 5:Space 7:Space+1 10:Space 12:Space 14:Space 15:I 17:Return+1 23:pad1:A+3", 1, "Menu");
			Assert.Matches(@"\[state\] t=22\.0 game=InGame mode=Zones .*players=2 ", output);
			Assert.Matches(@"\[state\] t=30\.0 game=InGame mode=Zones .*players=3 ", output);
		}

		[Fact]
		public void MenuPlayerSelectionWithoutEnoughPlayersDoesNotStart()
		{
			// Only the keyboard player joins: Zones needs two, so Return shakes the count down instead of starting.
			string output = HostRun.Run(22, "3:RightArrow 4:RightArrow 5:Space 7:Space+1 10:Space 12:Space 14:Space 17:Return+1", 0, "Menu");
			Assert.Matches(@"\[state\] t=22\.0 game=Menu mode=Zones ", output);
		}

		[Fact]
		public void PartyScreenStateOpensThePartyStagesScreen()
		{
			string output = HostRun.Run(4, "", 0, "PartyScreen");
			Assert.DoesNotContain("at flatHeroes.Game.Start()", output);
			Assert.DoesNotContain("at ScenarioReplica", output);
			Assert.Matches(@"\[state\] t=4\.0 game=Menu ", output);
		}

		[Theory]
		[InlineData(ArenaSize.Small, Game.Mode.DeathMatch, ScenarioArea.ScenarioSize.Small)]
		[InlineData(ArenaSize.Small, Game.Mode.Zones, ScenarioArea.ScenarioSize.Medium)]
		[InlineData(ArenaSize.Big, Game.Mode.Coop, ScenarioArea.ScenarioSize.Small)]
		[InlineData(ArenaSize.Count, Game.Mode.Runner, ScenarioArea.ScenarioSize.Medium)]
		public void ArenaSizeMapsToScenarioSizeByMode(ArenaSize arena, Game.Mode mode, ScenarioArea.ScenarioSize expected)
		{
			// Non-versus modes take Small whatever the arena; the three objective modes go one size up; Count falls back to Medium.
			Assert.Equal(expected, MatchSetup.GetScenarioSize(arena, mode, 2));
		}

		[Fact]
		public void PlayerSidesSwapTheMiddleSlots()
		{
			Assert.Equal(new[] { 0, 2, 1, 3, 0 }, new[] { PlayerManager.GetPlayerBySide(0), PlayerManager.GetPlayerBySide(1),
				PlayerManager.GetPlayerBySide(2), PlayerManager.GetPlayerBySide(3), PlayerManager.GetPlayerBySide(7) });
		}
	}

	// Rearranging the players placed on the centre, on the start's own scene (host Scene.Build) run in this process.
	[Collection("InProcessScene")]
	public class VersusSceneTests
	{
		// A player who joins in place of another, while the first player keeps its slot, takes the next slot and not the first one's.
		[Fact]
		public void RearrangeGivesAJoiningPlayerItsOwnSlot()
		{
			HostRun.BuildScene("GameBattle", 60);
			PlayerStats[] all = PlayerManager.main.allPlayers;
			PlacePlayersOnCenter place = new PlacePlayersOnCenter(new List<PlayerStats> { all[0], all[1] });
			place.PushUpdate(new List<PlayerStats> { all[0], all[2] });
			place.Execute();
			for (int frame = 0; frame < 120; frame++) UnityEngine.EngineLoop.Step(Host.Program.frameTime);
			Assert.NotEqual(all[0].c_playerMovement.stickyOffset, all[2].c_playerMovement.stickyOffset);
		}
	}
}
