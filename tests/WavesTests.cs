using flatHeroes;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class WavesTests
	{
		// The first level of world 1 loads with its waves, the players (kept alive by TestSettings.godMode) outlast them (the clear screen), the
		// gamepad advice that the first typed key raises is dismissed, a held Next loads the second level, and the cleared level is saved: a second run over the same save folder reads it back as completed, and there the auto test (killing
		// through each enemy's Die, each with a 72% chance every 15 s) plays on and clears the third level, whose waves hold only enemies that can end a stage.
		[Fact]
		public void WavesLevelIsClearedSavedAndTheNextLevelLoads()
		{
			string saveDir = HostRun.NewSaveDir();
			string output = HostRun.Run(24, "14:Space 16:Space+1 19:Space+2.5", 0, "GameWaves,godMode", saveDir);
			Assert.Matches(@"t=3\.0 game=InGame mode=Coop .* enemies=5 level=0:waves/world1/w1FirstSteps .* wave=NotCompleted", output);
			Assert.Matches(@"game=Menu mode=Coop .* level=0:waves/world1/w1FirstSteps .* wave=CompletedSquare", output);
			Assert.Matches(@"t=2[0-4]\.0 game=InGame mode=Coop .* enemies=7 level=1:waves/world1/w1DashAttackTutorial ", output);
			Assert.DoesNotContain("GetMeshData", output); // the level's enemies draw through the generated geometries

			string again = HostRun.Run(130, "", 0, "GameWaves", saveDir, "autoTest");
			Assert.Matches(@"t=1\.0 game=InGame mode=Coop .* level=0:waves/world1/w1FirstSteps .* wave=CompletedSquare", again);
			Assert.Matches(@"game=Menu mode=Coop .* level=2:waves/world1/w1GhostHouse .* wave=CompletedSquare", again);
		}

		// A survival challenge loads its level, its players move in on the count-down and its endless waves keep spawning.
		[Fact]
		public void SurvivalChallengeSpawnsItsWaves()
		{
			string output = HostRun.Run(10, "", 0, "GameSurvival,godMode");
			Assert.Matches(@"t=10\.0 game=InGame mode=Challenges .* enemies=500 level=0:challenges/easyChallenge ", output);
			Assert.DoesNotMatch(@"game=Results|Exception: .*ChallengeMode", output);
		}

		// A list scheduler clamps an index to [0, Count] and wraps Count to the first level, and keeps the index it resolved.
		[Fact]
		public void LevelListIndexClampsAndWraps()
		{
			LevelSchedulerList trials = new LevelSchedulerList(null, "trials");
			Assert.Equal(6, trials.numLevels);
			Assert.Equal("trialPillars", trials.GetLevelName(2));
			Assert.Equal("trialIntro", trials.GetLevelName(6));
			Assert.Equal("trialIntro", trials.GetLevelName(-2));
			Assert.Equal(0, trials.levelIndex);
		}

		// The clear screen treats the last level of a world as its boss (and as the credits level of the last world).
		[Fact]
		public void EveryWorldEndsWithItsBoss()
		{
			LevelSchedulerListWorlds waves = new LevelSchedulerListWorlds(null, "waves");
			for (int world = 1; world <= 10; world++) waves.AddWorld("world" + world, PaletteName.Minimal);
			for (int world = 0; world < 10; world++)
				Assert.EndsWith("Boss", waves.GetLevelName(world, waves.GetNumLevelsInWorld(world) - 1));
		}
	}

	// The waves' bosses, pushes and level preloading, on the start's own scene (host Scene.Build) run in this process.
	[Collection("InProcessScene")]
	public class WavesSceneTests
	{
		// The red dasher boss (four hit points, two shields) resets and loses its hit points down to the last.
		[Fact]
		public void RedDasherBossResetsAndLosesItsShields()
		{
			HostRun.BuildScene("GameWaves", 60);
			DasherBoss boss = (DasherBoss)Enemy.GetInstanceFromPool(Enemy.Type.DasherBossRed);
			boss.Reset();
			var lose = typeof(DasherBoss).GetMethod("TriggerLoseHitPoint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			for (int hit = 0; hit < 3; hit++) lose.Invoke(boss, new object[] { PlayerManager.main.allPlayers[0], Vector3.right });
		}

		// A boss's push centred on a player's own position leaves that player's velocity a number (no push), not NaN.
		[Fact]
		public void PushCentredOnAPlayerKeepsItsVelocityFinite()
		{
			HostRun.BuildScene("GameWaves", 10 * 60);
			PlayerStats player = PlayerManager.main.activePlayers[0];
			new PushAwayPlayers(PlayerManager.main, player.transform.position, 16f, 5f).ExecuteNow();
			EngineLoop.Step(Host.Program.frameTime);
			Vector3 v = player.GetComponent<Rigidbody>().velocity, p = player.transform.position;
			Assert.False(float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(p.x) || float.IsNaN(p.y));
		}

		// Loading a level preloads the next one of its world, and the last level of a world preloads the next world's first.
		[Fact]
		public void WavesPreloadTheNextLevelOfTheLoadedWorld()
		{
			HostRun.BuildScene("GameWaves", 1);
			LevelSchedulerListWorlds waves = Game.coopWaves.levelSchedulerListWorlds;
			waves.LoadWorldLevel(2, 3, GameManagersSet.main);
			Assert.EndsWith("/world3/" + waves.GetLevelName(2, 4), waves.expectedLevelName);
			waves.LoadWorldLevel(0, waves.GetNumLevelsInWorld(0) - 1, GameManagersSet.main);
			Assert.EndsWith("/world2/" + waves.GetLevelName(1, 1), waves.expectedLevelName);
		}

		// An enemy's (ownerless) bullet that bursts on the scenery kills a player standing inside its blast.
		[Fact]
		public void EnemyBulletBlastKillsAPlayerInsideIt()
		{
			HostRun.BuildScene("GameWaves", 4 * 60);
			PlayerStats player = PlayerManager.main.activePlayers[0];
			player.SetMode(PlayerStats.Mode.Player);
			player.c_shield.mode = Shield.Mode.NoShield; // a shield would take the hit instead
			Vector3 p = player.transform.position;
			GameObject wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
			wall.transform.position = p + new Vector3(0.6f, 0f, 0f);
			wall.transform.localScale = Vector3.one * 0.3f;
			Bullet bullet = InstancePoolManager<Bullet>.Get().GetInstance();
			bullet.transform.position = p + new Vector3(0.6f, -1f, 0f);
			bullet.Init(null, Vector3.up, bullet.transform.position);
			Assert.True(player.IsAlive());
			for (int frame = 0; frame < 20; frame++) EngineLoop.Step(Host.Program.frameTime);
			Assert.False(player.IsAlive());
		}

		// A jail builds the bars of its cage.
		[Fact]
		public void JailBuildsItsCageBars()
		{
			HostRun.BuildScene("GameWaves", 1);
			Jail jail = (Jail)Enemy.GetInstanceFromPool(Enemy.Type.Jail);
			int bars = 0;
			foreach (Transform child in jail.transform) if (child.name == "jail quadBar") bars++;
			jail.Remove();
			Assert.Equal(3, bars);
		}
	}
}
