using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using flatHeroes;
using Xunit;

namespace Tests
{
	// Options, pause, credits, saves and palettes, through the start and on SaveGameManager's own rules.
	public class MenusTests
	{
		static string SaveFile(string saveDir)
		{
			return Path.Combine(saveDir, "steam", "remote", "saveGame.dat");
		}

		static string StateAt(string output, int second)
		{
			return Regex.Match(output, @"\[state\] t=" + second + @"\.0 .*").Value;
		}

		[Fact]
		public void OptionsMenuSavesItsSettingsForTheNextRun()
		{
			string save = HostRun.NewSaveDir();
			// O opens the options, Down selects the music volume, Left lowers it from 2 to 1 of 3 squares; Up four times reaches the
			// Twitch channel, Space edits it (held, it also answers the gamepad advice that the typed O brought up), D E V type the
			// name, Return ends the entry, O closes and saves; the palette change then writes the player preferences.
			string first = HostRun.Run(17, "3:O 4:DownArrow 5:LeftArrow 6:UpArrow 7:UpArrow 8:UpArrow 9:UpArrow 10:Space+1 12:D 12.3:E 12.6:V 13:Return 14:O 15:LeftShift+1", 0, "Menu", save);
			Assert.Contains("overlay=- music=0.23", StateAt(first, 2));
			Assert.Contains("overlay=options", StateAt(first, 4));
			Assert.Contains("overlay=- music=0.12", StateAt(first, 15));
			Assert.True(File.Exists(SaveFile(save)));
			Assert.Contains("s\tTwitchChannel\tdev\n", File.ReadAllText(Path.Combine(save, "PlayerPrefs.txt")));

			string second = HostRun.Run(2, "", 0, "Menu", save);
			Assert.Contains("music=0.12", StateAt(second, 1));
		}

		[Fact]
		public void PauseMenuResumesRestartsAndQuitsToTheMenu()
		{
			// Start pauses and resumes; a held X (retry) restarts on the next stage; the keyboard player (P1) pauses with P and holds
			// Esc, as the pause screen labels its Menu, to leave for the main menu.
			string output = HostRun.Run(17, "3:pad1:Start 5:pad1:Start 7:pad1:Start 8:pad1:X+1 11:P 12:Escape+1.2", 2, "GameBattle,keyboardControlP1");
			Assert.Contains("game=InGame mode=DeathMatch", StateAt(output, 2));
			Assert.Contains("overlay=pause", StateAt(output, 4));
			Assert.Matches("game=InGame .*level=0:.*overlay=-", StateAt(output, 6));
			Assert.Contains("overlay=pause", StateAt(output, 8));
			Assert.Matches("game=InGame .*level=1:.*overlay=-", StateAt(output, 10));
			Assert.Contains("overlay=pause", StateAt(output, 12));
			Assert.Matches(@"game=Menu .*menu=[^-\s].*overlay=-", StateAt(output, 16));
			Assert.DoesNotContain("Exception: ", output.Substring(output.IndexOf("[state]")));
		}

		[Fact]
		public void CreditsOpenFromTheOptionsAndAnyKeySkipsThem()
		{
			// Up from the first option wraps to Credits; Space closes the options and opens the credits.
			string output = HostRun.Run(10, "3:O 4:UpArrow 5:Space 8:Space", 0, "Menu");
			Assert.Contains("overlay=options", StateAt(output, 4));
			Assert.Contains("overlay=credits", StateAt(output, 7));
			Assert.Contains("overlay=-", StateAt(output, 9));
		}

		[Fact]
		public void PaletteChangeSkipsLockedPalettesAndIsSaved()
		{
			string save = HostRun.NewSaveDir();
			// A fresh save starts on Minimal (20); The80s (3) and Neat (4) are the other unlocked palettes. Holding the palette
			// button steps past the locked 21.. and, wrapping, 0..2 to The80s, and the choice is saved.
			HostRun.Run(6, "3:LeftShift+1", 0, "Menu", save);
			Assert.Contains("i\tpalette\t3\n", File.ReadAllText(Path.Combine(save, "PlayerPrefs.txt")));
		}

		[Fact]
		public void SaveFileIsReadAndAForeignOneIsRejectedAsCorrupt()
		{
			string save = HostRun.NewSaveDir();
			Directory.CreateDirectory(Path.GetDirectoryName(SaveFile(save)));
			using (FileStream f = File.Create(SaveFile(save)))
				new BinaryFormatter().Serialize(f, new Dictionary<string, DateTime> { { "Option_MusicVolume", DateTime.Now } });
			string output = HostRun.Run(2, "", 0, "Menu", save);
			Assert.Contains("SaveGame is corrupted", output);
			Assert.Contains("music=0.23", StateAt(output, 1));
		}

		[Fact]
		public void LockedModeStaysLockedUntilTheSavedUnlocksOpenIt()
		{
			// Right twice reaches Versus; the first Space brings up the gamepad advice, a held Space answers it; Space opens Versus on
			// Zones, Right moves to Battle (the death match), locked on a fresh save: selecting it keeps the menu.
			const string keys = "3:RightArrow 4:RightArrow 6:Space 8:Space+1 11:Space 13:RightArrow 15:Space";
			string locked = HostRun.Run(17, keys, 0, "Menu");
			Assert.Matches("mode=Coop .*menu=Versus/Battle", StateAt(locked, 17));

			// The unlock as UnlockableManager saves it once earned opens the same entry.
			string save = HostRun.NewSaveDir();
			Directory.CreateDirectory(Path.GetDirectoryName(SaveFile(save)));
			using (FileStream f = File.Create(SaveFile(save)))
				new BinaryFormatter().Serialize(f, new Dictionary<string, int> { { "Unlocks_GameModeDeathMatch", (int)UnlockableManager.UnlockStatus.Unlocked } });
			string unlocked = HostRun.Run(17, keys, 0, "Menu", save);
			Assert.Contains("mode=DeathMatch", StateAt(unlocked, 17));
		}

		[Fact]
		public void SaveGameManagerKeepsCategoriesApartAndScoresInThousandths()
		{
			SaveGameManager save = new SaveGameManager();
			save.Init();
			Assert.Equal(-0.001f, save.GetTrialsScore("t1"));
			save.SetTrialsScore("t1", 12.3456f);
			Assert.Equal(12.346f, save.GetTrialsScore("t1"));
			Assert.Equal(-0.001f, save.GetChallengeScore("t1"));

			save.SetWavesLevelState("w1FirstSteps", true, SaveGameManager.WavesLevelsState.CompletedSquare);
			Assert.Equal(SaveGameManager.WavesLevelsState.NotCompleted, save.GetWavesLevelState("w1FirstSteps", false));
			Assert.Equal(SaveGameManager.WavesLevelsState.CompletedSquare, save.GetWavesLevelState("w1FirstSteps", true));

			save.SetUnlockState(UnlockableManager.UnlockItem.PaletteNeat, UnlockableManager.UnlockStatus.Shown);
			Assert.Equal(SaveGameManager.PaletteState.Locked, save.GetPaletteState(PaletteName.Neat));

			save.AddPlayedMode(Game.Mode.DeathMatch);
			save.AddPlayedMode(Game.Mode.DeathMatch);
			Assert.Equal(2, save.GetNumTimesPlayedMode(Game.Mode.DeathMatch));
			Assert.Equal(0, save.GetNumTimesPlayedMode(Game.Mode.Zones));
		}
	}
}
