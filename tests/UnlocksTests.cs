using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using flatHeroes;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("Tests.FirstSceneOrder", "Tests")]

namespace Tests
{
	[CollectionDefinition("InProcessScene", DisableParallelization = true)]
	public class InProcessSceneCollection { }

	// The game keeps what it makes with the first scene of a process (the score screen holds that scene's leaderboard), and a later
	// test's scene runs beside the objects the earlier ones left: the unlock test, which plays a match through to its score screen,
	// builds the process's first scene. Its collection runs first; the others follow by name (xunit's own order is random).
	[CollectionDefinition("FirstScene", DisableParallelization = true)]
	public class FirstSceneCollection { }

	public class FirstSceneOrder : ITestCollectionOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
		{
			return collections.OrderBy(c => c.DisplayName != "FirstScene").ThenBy(c => c.DisplayName);
		}
	}

	// An unlock earned in play: a Zones match's time passes the death match threshold, the score screen's check unlocks it,
	// the unlock message and the mode's cutscene run. The scene is the start's own (host Scene.Build), run in this process.
	[Collection("FirstScene")]
	public class UnlocksTests
	{
		[Fact]
		public void ZonesPlayTimeUnlocksTheDeathMatchWithMessageAndCutscene()
		{
			// Earlier sessions left 115 s of competitive play in the save; the death match opens past 120 s.
			string otherTestsSaves = Application.persistentDataPath;
			Application.persistentDataPath = HostRun.NewSaveDir();
			string file = Path.Combine(Application.persistentDataPath, "steam", "remote", "saveGame.dat");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (FileStream f = File.Create(file))
				new BinaryFormatter().Serialize(f, new Dictionary<string, int> { { "Unlocks_timeInCompetitiveModes", 115000 } });
			Host.Scene.Build("GameZones");
			UnlockableManager unlocks = null;
			bool cutscene = false, playersActive = true, playersMoved = false;
			Vector3[] firstPositions = null;
			for (int frame = 1; frame <= 65 * 60; frame++)
			{
				EngineLoop.Step(Host.Program.frameTime);
				unlocks = UnlockableManager.Get();
				if (frame == 45 * 60)
				{
					// 45 s into the match (nobody touched a key, longer than an event build's idle watcher waits) the clock has run
					// and nothing is unlocked yet; the match then ends in a win and the finish runs on to the score screen.
					Assert.InRange(GameStats.GetTotalTimeInCompetitiveModes(), 44.5f, 45.5f);
					Assert.Equal(UnlockableManager.UnlockStatus.Locked, unlocks.GetUnlockStatus(UnlockableManager.UnlockItem.GameModeDeathMatch));
					GameMode.current.SetFinishMode(GameMode.FinishMode.Won);
				}
				ReplayScenario replay = System.Array.Find(Object.FindObjectsOfType<ReplayScenario>(), r => r.name == "generic replay");
				if (!UnlockItemMessage.Get().lemonActive || Game.Get().GetMode() != Game.Mode.DeathMatch || replay == null)
					continue;
				// The cutscene's replay players show and move as the replay has them.
				cutscene = true;
				Vector3[] positions = System.Array.ConvertAll(replay.playerManager.allPlayers, p => p.transform.position);
				playersActive &= System.Array.TrueForAll(replay.playerManager.allPlayers, p => p.gameObject.activeInHierarchy);
				playersMoved |= firstPositions != null && !System.Linq.Enumerable.SequenceEqual(positions, firstPositions);
				firstPositions = firstPositions ?? positions;
			}
			Application.persistentDataPath = otherTestsSaves;
			Assert.Equal(UnlockableManager.UnlockStatus.Unlocked, unlocks.GetUnlockStatus(UnlockableManager.UnlockItem.GameModeDeathMatch));
			Assert.InRange(SaveGameManager.Get().GetTimeInCompetitiveMode(), 159.5f, 160.5f);
			// The battle cutscene plays its replay in the death match while the message shows, then gives the mode back.
			Assert.True(cutscene);
			Assert.True(playersActive);
			Assert.True(playersMoved);
			Assert.False(UnlockItemMessage.Get().lemonActive);
			Assert.Equal(Game.Mode.Zones, Game.Get().GetMode());
			Assert.True(ScoreScreen.Get().isActive);
		}
	}
}
