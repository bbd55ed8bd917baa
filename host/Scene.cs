using System;
using System.Reflection;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using lemon;
using lemon.flat;
using lemon.graphic;
using flatHeroes;
using Object = UnityEngine.Object;

namespace Host
{
	// The scene Unity would load, built in code: prefabs are assets (never woken), scene objects are loaded from them
	// (Instantiate: Unity's serialization defaults, then Awake in the order placed here).
	public static class Scene
	{
		// "TestEvent" or "SurvivalDemo,Release,autoTest": Publishing's content, distribution or build for the run, and autoTest to turn on
		// AutoTestManager. The expiry date and flag keep Publishing's values, and a teaser that expires (TestEvent content or the flag)
		// stays a Final build whatever the build name or test state, so the game's own date check decides.
		public static string publishingSettings = "";

		public static void Build(string testState)
		{
			// Unity's editor runs in the project folder; the save folder stands in for it, so what the game writes by relative path
			// (replays, nets, gifs, screenshots) stays there.
			System.IO.Directory.SetCurrentDirectory(Application.persistentDataPath);
			GameObject camera = Asset("Main Camera", typeof(Camera), typeof(DropShadowAndPerpetua));
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0f, 0f, -15f);
			camera.GetComponent<Camera>().fieldOfView = 30f;
			Load(camera);

			Publishing publishing = Asset<Publishing>("Publishing");
			TestSettings testSettings = Asset<TestSettings>("TestSettings");
			// As the editor left the component when it was added (its Reset): the game loads inside Game.Start, before the first frame's
			// Updates (OnlineLeaderboards, ScenarioArea) that read what it loads. A Final build's own Reset sets the same.
			testSettings.avoidParallelLoad = true;
			if (testState != "")
			{
				// "GameWaves,recordReplay,godMode": the initial state, then TestSettings' switches to turn on.
				string[] test = testState.Split(',');
				publishing.build = Publishing.Build.Test;
				testSettings.initialState = (TestSettings.InitialState)Enum.Parse(typeof(TestSettings.InitialState), test[0]);
				for (int i = 1; i < test.Length; i++) typeof(TestSettings).GetField(test[i]).SetValue(testSettings, true);
				// The trailers stage four heroes (their set-ups place and drive allPlayers 0 to 3), the count TestSettings' Reset gives.
				if (testSettings.trailerStage) testSettings.defaultNumberOfPlayers = 4;
				// LevelManager.Init has no path for a logo stage: its first round plays the level the versus scheduler's logo list
				// holds at levelIndex, as its next rounds do.
				if (testSettings.logoStage)
					Game.onLoadComplete.Subscribe(e => Game.versusBattles.levelSchedulerProgessiveArenas.LoadLevel(testSettings.levelIndex, GameManagersSet.main));
			}
			foreach (string setting in publishingSettings.Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				if (Enum.TryParse(setting, out Publishing.Content content)) publishing.content = content;
				else if (Enum.TryParse(setting, out Publishing.Distribution distribution)) publishing.distribution = distribution;
				else if (setting != "autoTest") publishing.build = (Publishing.Build)Enum.Parse(typeof(Publishing.Build), setting);
			}
			if (publishing.content == Publishing.Content.TestEvent || publishing.expiryDate) publishing.build = Publishing.Build.Final;
			Load(publishing);
			Load(testSettings);
			Load(Asset<SteamManager>("SteamManager"));
			Load(Asset<Lemon>("Lemon"));

			Circle circle = Mesh<Circle>("circle");
			Shape shape = Mesh<Shape>("shape");
			Triangle triangle = Mesh<Triangle>("triangle");
			CommonObjectsLibrary common = Asset<CommonObjectsLibrary>("CommonObjectsLibrary");
			GameObject[] commonPrefabs = { Asset("empty"), Asset("rigidbody", typeof(Rigidbody)), Asset("rigidbody box", typeof(Rigidbody), typeof(BoxCollider)),
				circle.gameObject, shape.gameObject };
			common.objectsToGenerateInfo = Array.ConvertAll(commonPrefabs, prefab => new CommonObjectsLibrary.ObjectToGenerateInfo { prefab = prefab, objectsArray = new GameObject[0] });
			common.transformToGenerateInfo = new[] { new CommonObjectsLibrary.TransformGenerateInfo { prefab = commonPrefabs[0].transform, objectsArray = new Transform[0] } };
			Load(common);

			Register("circle", circle);
			Register("triangle", triangle);
			Register("player", PlayerPrefab());
			Register("PivotedQuad", Primitive(Asset("PivotedQuad"), PrimitiveType.Quad).transform.parent);
			foreach (string plane in new[] { "simplePlane", "SimplePlane", "gamepadIcon", "toolIcon", "brush" })
			{
				Register(plane, PrimitiveAsset(plane, plane.EndsWith("lane") ? PrimitiveType.Plane : PrimitiveType.Quad));
			}
			// Art the game loads untyped: blank images of the logo's shape.
			Resources.Register("credits/flatHeroesLogo", new Texture2D(512, 256) { name = "flatHeroesLogo" });
			Resources.Register("twitterLogo", new Texture2D(256, 256) { name = "twitterLogo" });
			foreach (string logo in new[] { "miniFHLogo", "miniFHLogo_demo" }) Resources.Register(logo, new Texture2D(256, 128) { name = logo });
			foreach (string text in new[] { "simple3DTextLight", "simple3DTextRegular", "simple3DTextSemiBold", "simple3DTextFancyFont" })
				Register(text, Text(text, "fonts/OpenSans/OpenSans-Regular"));

			GamePrefabs prefabs = Asset<GamePrefabs>("GamePrefabs");
			prefabs.shape = shape;
			prefabs.circlePrefab = circle;
			prefabs.newCirclePrefab = Mesh<NewCircle>("new circle");
			prefabs.circleElasticPrefab = Mesh<CircleElastic>("circle elastic");
			prefabs.generatedGeometryObjectPrefab = Mesh<GeneratedGeometryObject>("generated geometry object");
			prefabs.textMeshCorbetRegular = Text("text corbert regular", "fonts/Corbert-Regular_new");
			prefabs.textOpenSansLight = Text("text open sans light", "fonts/OpenSans/OpenSans-Light");
			prefabs.textMeshComicSans = Text("text comic sans", "fonts/ComicSans/ComicSans");
			prefabs.textOpenSansLightTextObject = prefabs.textOpenSansLight.gameObject.AddComponent<TextObject>();
			prefabs.textOpenSansLightTextObject.c_textMesh = prefabs.textOpenSansLight;
			prefabs.textOpenSansLightTextObject.font = FontType.OpenSansLight;
			prefabs.twoSidedMeshControlSansLight = TwoSidedText();
			prefabs.playerPrefab = Resources.Load<PlayerStats>("player");
			prefabs.scenarioPrefab = ScenarioAsset();
			prefabs.gettingAwesomeParticle = Mesh<GettingAwesomeParticle>("getting awesome particle");
			prefabs.gettingAwesomeParticle.circleElastic = Part<CircleElastic>(prefabs.gettingAwesomeParticle);
			prefabs.playCountDown = PlayCountDownAsset(Asset("play count down"));
			prefabs.quadBeam = Mesh<QuadBeam>("quad beam");
			prefabs.quadrilateral = Mesh<Quadrilateral>("quadrilateral");
			prefabs.triangle = triangle;
			prefabs.showLogo = LogoAsset();
			prefabs.hearbeatAnimation = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 0.1f), new Keyframe(0.2f, 0f),
				new Keyframe(0.3f, 0.06f), new Keyframe(0.45f, 0f), new Keyframe(1.63f, 0f));
			prefabs.calreMexLogo = Load(Asset("calreMexLogo"));
			Load(prefabs);

			ShaderUtilsFlatHeroes shaders = Asset<ShaderUtilsFlatHeroes>("ShaderUtils");
			shaders.defaultEnemies_FillEditor = new Material(Shader.Find("FlatHeroes/DefaultEnemies")) { name = "defaultEnemies" };
			shaders.defaultDanger_FillEditor = new Material(Shader.Find("FlatHeroes/DefaultDanger")) { name = "defaultDanger" };
			shaders.defaultEnemiesFaded_FillEditor = new Material(Shader.Find("FlatHeroes/DefaultEnemiesFaded")) { name = "defaultEnemiesFaded" };
			Load(shaders);

			// Pools (they publish themselves when constructed), then the managers, in the order their Awakes read each other.
			Pool<ShapePoolManager, Shape>(prefabs.shape);
			Pool<CirclePoolManager, Circle>(prefabs.circlePrefab);
			Pool<ElasticCirclePoolManager, CircleElastic>(prefabs.circleElasticPrefab);
			Pool<GettingAwesomeParticlePoolManager, GettingAwesomeParticle>(prefabs.gettingAwesomeParticle);
			Pool<SpeedLinePoolManager, SpeedLine>(Mesh<SpeedLine>("speed line"));
			Pool<MenuLabelPoolManager, MenuLabel>(Asset<MenuLabel>("menu label"));
			Pool<DailyWinnersMenuLabelPoolManager, DailyWinnersMenuLabel>(Mesh<DailyWinnersMenuLabel>("daily winners label"));
			MenuLevelCompleteRank completeRank = Mesh<MenuLevelCompleteRank>("level complete rank");
			completeRank.m_renderer = completeRank.GetComponent<Renderer>();
			Pool<MenuLevelCompleteRankPoolManager, MenuLevelCompleteRank>(completeRank);
			Pool<BulletRepelEffectPoolManager, WaveExpansionEffect>(Asset<WaveExpansionEffect>("wave expansion effect"));
			Pool<RescuePlayerPulsePoolManager, RescuePlayerPulse>(Mesh<RescuePlayerPulse>("rescue player pulse"));
			Pool<CollisionParticlesPoolManager, CollisionParticles>(Asset<CollisionParticles>("collision particles"));
			Pool<BulletCollisionParticlesPoolManager, BulletCollisionParticles>(Asset<BulletCollisionParticles>("bullet collision particles"));
			Pool<PlayerCollisionParticlesPoolManager, PlayerCollisionParticles>(Asset<PlayerCollisionParticles>("player collision particles"));
			Pool<AttackRepelParticlesPoolManager, AttackRepelParticles>(Asset<AttackRepelParticles>("attack repel particles"));
			Pool<ExplosionParticlesPoolManager, ExplosionParticles>(Asset<ExplosionParticles>("explosion particles"));
			Pool<ScenarioPulsePoolManager, ScenarioPulse>(Asset<ScenarioPulse>("scenario pulse"));
			Pool<MissilePoolManager, Missile>(EnemyAsset<Missile>());
			Pool<DasherBossPoolManager, DasherBoss>(EnemyAsset<DasherBoss>());
			Pool<StandStillTargetPoolManager, StandStillTarget>(EnemyAsset<StandStillTarget>());
			Pool<LongPlatformPoolManager, LongPlatform>(EnemyAsset<LongPlatform>());
			Pool<TargetSurroundPoolManager, TargetSurround>(EnemyAsset<TargetSurround>());
			Pool<GridderPoolManager, Gridder>(EnemyAsset<Gridder>());
			Pool<JavelinPoolManager, Javelin>(EnemyAsset<Javelin>());
			Pool<TierBossPoolManager, TierBoss>(EnemyAsset<TierBoss>());
			Pool<NinjaPoolManager, Ninja>(EnemyAsset<Ninja>());
			Pool<SwapperBossPoolManager, SwapperBoss>(EnemyAsset<SwapperBoss>());
			Pool<HangingBossPoolManager, HangingBoss>(EnemyAsset<HangingBoss>());
			Pool<ShotgunMinePoolManager, ShotgunMine>(EnemyAsset<ShotgunMine>());
			Pool<MinigunSquaredPoolManager, MinigunSquared>(EnemyAsset<MinigunSquared>());
			Pool<AttractorPoolManager, Attractor>(EnemyAsset<Attractor>());
			Pool<HangingBossBombPoolManager, HangingBossBomb>(EnemyAsset<HangingBossBomb>());
			Pool<BounceJumperPoolManager, BounceJumper>(EnemyAsset<BounceJumper>());
			Pool<SuperBombPoolManager, SuperBomb>(EnemyAsset<SuperBomb>());
			Pool<DashKnotBossPoolManager, DashKnotBoss>(EnemyAsset<DashKnotBoss>());
			Pool<SnakePoolManager, Snake>(EnemyAsset<Snake>());
			Pool<BarsBossBarPoolManager, BarsBossBar>(EnemyAsset<BarsBossBar>());
			Pool<PlatformTrapPoolManager, PlatformTrap>(EnemyAsset<PlatformTrap>());
			// A trap takes to the attacks once it wakes and holds its platform only once spawned: its prefab is kept inactive, so the
			// pool's copies wake when first handed out, not when the pool fills.
			EnemyAsset<PlatformTrap>().gameObject.SetActive(false);
			Pool<ShooterPoolManager, Shooter>(EnemyAsset<Shooter>());
			Pool<TornadoBossSweeperPoolManager, TornadoBossSweeper>(EnemyAsset<TornadoBossSweeper>());
			Pool<BomberBossBombPoolManager, BomberBossBomb>(EnemyAsset<BomberBossBomb>());
			Pool<BubbleCellPoolManager, BubbleCell>(EnemyAsset<BubbleCell>());
			Pool<FollowerTrailBossPoolManager, FollowerTrailBoss>(EnemyAsset<FollowerTrailBoss>());
			Pool<HangingBossBallPoolManager, HangingBossBall>(EnemyAsset<HangingBossBall>());
			Pool<BarsBossPoolManager, BarsBoss>(EnemyAsset<BarsBoss>());
			Pool<BulletPoolManager, Bullet>(EnemyAsset<Bullet>());
			Pool<TrialTargetPoolManager, TrialTarget>(EnemyAsset<TrialTarget>());
			Pool<HookingClawPoolManager, HookingClaw>(EnemyAsset<HookingClaw>());
			Pool<TriBeamerPoolManager, TriBeamer>(EnemyAsset<TriBeamer>());
			Pool<FlockerPoolManager, Flocker>(EnemyAsset<Flocker>());
			Pool<ShooterBossPoolManager, ShooterBoss>(EnemyAsset<ShooterBoss>());
			Pool<CeilingBallPoolManager, CeilingBall>(EnemyAsset<CeilingBall>());
			Pool<SuddenBombPoolManager, SuddenBomb>(EnemyAsset<SuddenBomb>());
			Pool<PiercingArrowsPoolManager, PiercingArrows>(EnemyAsset<PiercingArrows>());
			Pool<TornadoBossPoolManager, TornadoBoss>(EnemyAsset<TornadoBoss>());
			Pool<StretcherPoolManager, Stretcher>(EnemyAsset<Stretcher>());
			Pool<SwapperPoolManager, Swapper>(EnemyAsset<Swapper>(typeof(BoxCollider)));
			Pool<SegmentMinePoolManager, SegmentMine>(EnemyAsset<SegmentMine>());
			Pool<FollowerTrailWeakPointPoolManager, FollowerTrailWeakPoint>(EnemyAsset<FollowerTrailWeakPoint>());
			Pool<RotorPoolManager, Rotor>(EnemyAsset<Rotor>());
			Pool<MiniArrowPoolManager, MiniArrow>(EnemyAsset<MiniArrow>());
			Pool<BombermanBossBombPoolManager, BombermanBossBomb>(EnemyAsset<BombermanBossBomb>(typeof(BoxCollider)));
			Pool<MegaMissilePoolManager, MegaMissile>(EnemyAsset<MegaMissile>());
			Pool<BombermanBossBettlePoolManager, BombermanBossBettle>(EnemyAsset<BombermanBossBettle>());
			Pool<JailPoolManager, Jail>(EnemyAsset<Jail>());
			Pool<SeekingMinePoolManager, SeekingMine>(EnemyAsset<SeekingMine>());
			Pool<EnforcerPoolManager, Enforcer>(EnemyAsset<Enforcer>());
			Pool<SuddenBombBossPoolManager, SuddenBombBoss>(EnemyAsset<SuddenBombBoss>());
			Pool<BeamerPoolManager, Beamer>(EnemyAsset<Beamer>());
			Pool<StomperPoolManager, Stomper>(EnemyAsset<Stomper>());
			Pool<PulguerPoolManager, Pulguer>(EnemyAsset<Pulguer>());
			Pool<BomberBossBulletPoolManager, BomberBossBullet>(EnemyAsset<BomberBossBullet>());
			Pool<BombermanBossPoolManager, BombermanBoss>(EnemyAsset<BombermanBoss>());
			Pool<GhostPoolManager, Ghost>(EnemyAsset<Ghost>());
			Pool<KillPlayerCapsuleTriggerPoolManager, KillPlayerCapsuleTrigger>(EnemyAsset<KillPlayerCapsuleTrigger>());
			Pool<BomberBossWavePulsePoolManager, BomberBossWavePulse>(EnemyAsset<BomberBossWavePulse>());
			Pool<TargeterPoolManager, Targeter>(EnemyAsset<Targeter>());
			Pool<HarmlessBulletPoolManager, HarmlessBullet>(EnemyAsset<HarmlessBullet>());
			Pool<MegaNinjaPoolManager, MegaNinja>(EnemyAsset<MegaNinja>());
			Pool<BomberBossPoolManager, BomberBoss>(EnemyAsset<BomberBoss>());
			EnemyAsset<Missile>().c_triangle = Part<Triangle>(EnemyAsset<Missile>());
			EnemyAsset<Missile>().m_trailTail = Part<TrailTail>(EnemyAsset<Missile>());
			EnemyAsset<Ghost>().c_circle = Part<Circle>(EnemyAsset<Ghost>());
			EnemyAsset<Ghost>().c_tail = Part<Triangle>(EnemyAsset<Ghost>());
			EnemyAsset<Rotor>().c_circle = Part<Circle>(EnemyAsset<Rotor>());
			EnemyAsset<BounceJumper>().c_circle = Part<Circle>(EnemyAsset<BounceJumper>());
			EnemyAsset<SuperBomb>().c_circle = Part<Circle>(EnemyAsset<SuperBomb>());
			EnemyAsset<SuddenBomb>().c_circle = Part<Circle>(EnemyAsset<SuddenBomb>());
			EnemyAsset<SeekingMine>().m_circlePulse = Part<Circle>(EnemyAsset<SeekingMine>());
			EnemyAsset<Ninja>().c_quad = Part<Quadrilateral>(EnemyAsset<Ninja>());
			EnemyAsset<Ninja>().m_myTrail = Part<TrailTail>(EnemyAsset<Ninja>());
			EnemyAsset<MegaNinja>().c_quad = Part<Quadrilateral>(EnemyAsset<MegaNinja>());
			EnemyAsset<MegaNinja>().m_myTrail = Part<TrailTail>(EnemyAsset<MegaNinja>());
			EnemyAsset<PiercingArrows>().c_quad = Part<Quadrilateral>(EnemyAsset<PiercingArrows>());
			EnemyAsset<PiercingArrows>().m_trailTail = Part<TrailTail>(EnemyAsset<PiercingArrows>());
			EnemyAsset<MiniArrow>().c_triangle = Part<Triangle>(EnemyAsset<MiniArrow>());
			EnemyAsset<MiniArrow>().m_trailTail = Part<TrailTail>(EnemyAsset<MiniArrow>());
			EnemyAsset<MiniArrow>().m_myRigidbody = EnemyAsset<MiniArrow>().GetComponent<Rigidbody>();
			MinigunSubSquare subSquare = Asset<MinigunSubSquare>("minigun sub square", typeof(MeshFilter), typeof(MeshRenderer), typeof(Rigidbody));
			subSquare.GetComponent<Rigidbody>().useGravity = false;
			subSquare.m_trailTail = Part<TrailTail>(subSquare);
			EnemyAsset<MinigunSquared>().minigunSubSquarePrefab = subSquare;
			EnemyAsset<Bullet>().c_circle = Part<Circle>(EnemyAsset<Bullet>());
			EnemyAsset<Bullet>().m_trailTail = Part<TrailTail>(EnemyAsset<Bullet>());
			// A bullet's casts leave out its own layer, and its blast hits through its collider as a trigger.
			EnemyAsset<Bullet>().gameObject.layer = LayerMask.NameToLayer("Bullet");
			EnemyAsset<Bullet>().GetComponent<SphereCollider>().isTrigger = true;
			EnemyAsset<BomberBoss>().c_circle = Part<Circle>(EnemyAsset<BomberBoss>());
			EnemyAsset<BomberBossBomb>().c_circle = Part<Circle>(EnemyAsset<BomberBossBomb>());
			EnemyAsset<BomberBossBullet>().c_circle = Part<Circle>(EnemyAsset<BomberBossBullet>());
			EnemyAsset<BomberBossBullet>().c_trailTail = Part<TrailTail>(EnemyAsset<BomberBossBullet>());
			EnemyAsset<BomberBossWavePulse>().c_circle = Part<Circle>(EnemyAsset<BomberBossWavePulse>());
			EnemyAsset<DashKnotBoss>().c_trailTail = Part<TrailTail>(EnemyAsset<DashKnotBoss>());
			EnemyAsset<Enforcer>().c_triangle = Part<Triangle>(EnemyAsset<Enforcer>());
			EnemyAsset<Enforcer>().m_trailTail = Part<TrailTail>(EnemyAsset<Enforcer>());
			EnemyAsset<Flocker>().c_quad = Part<Quadrilateral>(EnemyAsset<Flocker>());
			EnemyAsset<Flocker>().m_trailTail = Part<TrailTail>(EnemyAsset<Flocker>());
			EnemyAsset<HangingBossBall>().c_outterCircle = Part<Circle>(EnemyAsset<HangingBossBall>());
			EnemyAsset<HangingBossBall>().innerCollider = Child(EnemyAsset<HangingBossBall>().gameObject, "inner collider").AddComponent<SphereCollider>();
			EnemyAsset<HangingBossBomb>().c_circle = Part<Circle>(EnemyAsset<HangingBossBomb>());
			EnemyAsset<HangingBossBomb>().c_trailTail = Part<TrailTail>(EnemyAsset<HangingBossBomb>());
			EnemyAsset<MegaMissile>().c_triangle = Part<Triangle>(EnemyAsset<MegaMissile>());
			EnemyAsset<MegaMissile>().m_trailTail = Part<TrailTail>(EnemyAsset<MegaMissile>());
			EnemyAsset<SeekingMine>().m_trailTail = Part<TrailTail>(EnemyAsset<SeekingMine>());
			EnemyAsset<SuddenBombBoss>().c_circle = Part<Circle>(EnemyAsset<SuddenBombBoss>());
			EnemyAsset<ShooterBoss>().mainCircle = Part<CircleWobbly>(EnemyAsset<ShooterBoss>());
			EnemyAsset<ShooterBoss>().liquidLinePrefab = ScriptableObject.CreateInstance<LiquidLine>();
			// The legacy particles that the mini arrows and the harmless bullets emit where they hit.
			EnemyAsset<MiniArrow>().collisionParticlesPrefab = EnemyAsset<HarmlessBullet>().collisionParticlesPrefab
				= Asset<ParticleEmitter>("collision particles emitter", typeof(ParticleRenderer));
			EnemyAsset<StandStillTarget>().GetComponent<Rigidbody>().isKinematic = EnemyAsset<TrialTarget>().GetComponent<Rigidbody>().isKinematic = true; // they stay where the level puts them
			EnemyAsset<BubbleCell>().m_myParticleSystem = Part<ParticleSystem>(EnemyAsset<BubbleCell>());
			EnemyAsset<KillPlayerCapsuleTrigger>().c_capsuleCollider = EnemyAsset<KillPlayerCapsuleTrigger>().gameObject.AddComponent<CapsuleCollider>();
			EnemyAsset<SegmentMine>().c_boxCollider = EnemyAsset<SegmentMine>().gameObject.AddComponent<BoxCollider>();
			EnemyAsset<Ninja>().pathPreviewMaterial = EnemyAsset<MegaNinja>().pathPreviewMaterial = EnemyAsset<Javelin>().pathPreviewMaterial = EnemyAsset<Javelin>().pathPreviewMaterialActive
				= EnemyAsset<TrialTarget>().circleMaterial = EnemyAsset<SegmentMine>().enemyMaterial = EnemyAsset<SegmentMine>().lineMaterial = new Material(Shader.Find("Standard"));
			Pool<AnticipationCirclePoolManager, AnticipationCircle>(Asset<AnticipationCircle>("anticipation circle"));
			EnemyAsset<AnticipationCircle>().m_anticipationCircle = Part<Circle>(EnemyAsset<AnticipationCircle>());
			EnemyAsset<LongPlatform>().tag = Platform.platformTag;
			EnemyAsset<LongPlatform>().gameObject.layer = LayerMask.NameToLayer("PlatformLayer");
			EnemyAsset<CollisionParticles>().wallCollisionParticles = Part<ParticleSystem>(EnemyAsset<CollisionParticles>());
			EnemyAsset<BulletCollisionParticles>().wallCollisionParticles = Part<ParticleSystem>(EnemyAsset<BulletCollisionParticles>());
			EnemyAsset<ExplosionParticles>().wallCollisionParticles = Part<ParticleSystem>(EnemyAsset<ExplosionParticles>());
			EnemyAsset<PlayerCollisionParticles>().particles = Part<ParticleSystem>(EnemyAsset<PlayerCollisionParticles>());
			EnemyAsset<AttackRepelParticles>().particles = Part<ParticleSystem>(EnemyAsset<AttackRepelParticles>());
			Pool<TwoSidedWithTextControlPoolManager, TwoSidedWithTextControl>(prefabs.twoSidedMeshControlSansLight);
			Pool<PlatformPoolManager, Platform>(PlatformPrefab());
			Load(Asset<PoolPreloadManager>("PoolPreloadManager"));
			Load(Asset<TimeManager>("TimeManager"));
			// Ahead of the actions (script execution order): a recording flag an action sets lasts until ReplayManager's next Update.
			Load(Asset<ReplayManager>("ReplayManager"));
			Load(Asset<ActionTaskManager>("ActionTaskManager"));
			Load(Asset<TrailTailManager>("TrailTailManager"));
			Load(Asset<CameraManager>("CameraManager"));
			Load(Asset<MenuInput>("MenuInput"));
			ScenarioArea scenario = Load(ScenarioAsset());
			Load(Asset("StyleManager", typeof(GeneratedGeometriesManager), typeof(StyleManager)));
			Load(Asset<BackgroundFill>("BackgroundFill", typeof(MeshFilter), typeof(MeshRenderer)));
			SoundLibrary sounds = Asset<SoundLibrary>("SoundLibrary");
			for (int i = 0; i < sounds.soundEffects.Length; i++) sounds.soundEffects[i] = new SoundEffect();
			// Missing audio is a blank placeholder: each clip list holds one blank clip, as the scene's hold theirs; Awake hands the lists to the entries.
			foreach (FieldInfo list in typeof(SoundLibrary).GetFields())
				if (list.FieldType == typeof(AudioClip[])) list.SetValue(sounds, new[] { AudioClip.Create(list.Name, 44100, 2, 44100, false) });
			Load(sounds);
			Load(Asset<SoundEffectPlayer>("SoundEffectPlayer"));
			Load(Asset<SongsLibrary>("SongsLibrary"));
			Load(Asset<MusicManager>("MusicManager"));
			Load(Asset<QualityManager>("QualityManager"));
			Load(Asset<PostOnTwitter>("PostOnTwitter"));
			Load(Asset<OnlineLeaderboards>("OnlineLeaderboards"));
			Load(Asset<UnlockableManager>("UnlockableManager"));
			Load(Asset<LevelManager>("LevelManager"));
			Load(Asset<PlayerManager>("PlayerManager"));
			Load(Asset<EnemyManager>("EnemyManager"));
			Load(Asset<PauseManager>("PauseManager"));
			Load(Asset<HotJoinHud>("HotJoinHud"));
			Load(Asset<AddOnManager>("AddOnManager"));
			Load(Asset<DaDemoSettings>("DaDemoSettings"));
			AutoTestManager autoTest = Asset<AutoTestManager>("AutoTestManager");
			autoTest.doAutoTest = Array.IndexOf(publishingSettings.Split(','), "autoTest") >= 0;
			Load(autoTest);
			// Only the event builds that read it carry the idle watcher: idle in a menu, it relocks progress and clears the play time.
			if (publishing.content == Publishing.Content.TestEvent || publishing.content == Publishing.Content.DaDemo) Load(Asset<TestEventManager>("TestEventManager"));
			Load(Asset<InGameMessageManager>("InGameMessageManager"));
			Load(Asset<KonamiCode>("KonamiCode"));
			Load(Asset<ControllerManager>("ControllerManager"));
			Load(PromotionAsset());
			Load(Asset<MenuButtonHints>("MenuButtonHints"));
			// The gamepad advice's Start reads the save and builds its pop-up, so it joins once the game has loaded them.
			Game.onLoadComplete.Subscribe(e => Load(Asset<KeyboardWarning>("KeyboardWarning")));
			Load(Asset<VersionLabel>("VersionLabel"));
			Load(Asset<CreditsScreen>("CreditsScreen"));
			Load(Asset<OptionsMenu>("OptionsMenu"));
			FastForwardIconManager fastForward = Asset<FastForwardIconManager>("FastForwardIconManager");
			fastForward.fastForwardIcon = Child(fastForward.gameObject, "fast forward icon").AddComponent<FastForwardIcon>();
			Load(fastForward);
			GameHUD hud = Load(Asset<GameHUD>("GameHUD"));

			Game game = Asset<Game>("Game");
			game.startCountDownPrefab = Asset<StartCountDown>("start count down");
			game.startCountDownPrefab.playCountDownObject = PlayCountDownAsset(Child(game.startCountDownPrefab.gameObject, "play count down"));
			SetPrivate(game, "m_scenarioArea", scenario);
			SetPrivate(game, "m_gameHUD", hud);
			// The achievements read the modes, so their manager joins once the game has loaded them.
			Game.onLoadComplete.Subscribe(e => Load(Asset<FHAchievementManager>("FHAchievementManager")));
			Load(game);
		}

		// A prefab: an object kept out of the scene, so nothing on it wakes; its clones are live.
		static GameObject Asset(string name, params Type[] components)
		{
			var go = new GameObject(name);
			go.MarkAsAsset();
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		static T Asset<T>(string name, params Type[] components) where T : Component
		{
			return Asset(name, components).AddComponent<T>();
		}

		static T Mesh<T>(string name) where T : Component
		{
			return Asset<T>(name, typeof(MeshFilter), typeof(MeshRenderer));
		}

		static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		static GameObject PrimitiveAsset(string name, PrimitiveType type)
		{
			GameObject primitive = GameObject.CreatePrimitive(type);
			primitive.MarkAsAsset();
			primitive.name = name;
			primitive.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard"));
			return primitive;
		}

		// A quad or plane of art, as the game's own art parts are (TwoSidedMeshControl destroys its sides' colliders): none of these
		// classes reads a collider, and the title's would stand as a wall in the middle of every arena.
		static GameObject Primitive(GameObject parent, PrimitiveType type)
		{
			GameObject primitive = PrimitiveAsset(type.ToString(), type);
			Object.DestroyImmediate(primitive.GetComponent<Collider>());
			primitive.transform.SetParent(parent.transform, false);
			return primitive;
		}

		static TextMesh Text(string name, string font)
		{
			TextMesh text = Asset<TextMesh>(name, typeof(MeshRenderer));
			text.font = Resources.Load<Font>(font);
			text.GetComponent<Renderer>().sharedMaterial = text.font.material;
			return text;
		}

		// A scene object, loaded the way Unity loads one from the scene file.
		static T Load<T>(T asset) where T : Object
		{
			T live = Object.Instantiate(asset);
			live.name = asset.name;
			if (live is Component c) c.gameObject.name = ((Component)(object)asset).gameObject.name;
			return live;
		}

		static void Register(string path, Object asset)
		{
			Resources.Register(path, asset is Component c ? c.gameObject : asset);
		}

		static void Pool<TPool, T>(T prefab) where TPool : InstancePoolManager<T> where T : Component
		{
			TPool pool = Asset<TPool>(typeof(TPool).Name);
			pool.m_prefab = prefab;
			Load(pool);
		}

		static void SetPrivate(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}

		static TwoSidedWithTextControl TwoSidedText()
		{
			TwoSidedWithTextControl control = Asset<TwoSidedWithTextControl>("two sided text open sans light");
			GameObject text = Child(control.gameObject, "text", typeof(MeshRenderer), typeof(TextMesh));
			text.GetComponent<TextMesh>().font = Resources.Load<Font>("fonts/OpenSans/OpenSans-Light");
			text.GetComponent<TextMesh>().anchor = TextAnchor.MiddleCenter;
			text.GetComponent<TextMesh>().fontSize = 50;
			text.transform.localScale = Vector3.one * 0.1f;
			text.transform.Rotate(Vector3.down * 180);
			control.renderA = text.GetComponent<Renderer>();
			control.renderB = Primitive(control.gameObject, PrimitiveType.Plane).GetComponent<Renderer>();
			return control;
		}

		// A pooled body (enemies and their shots): a mesh with a body on the enemy layer that the game's own code shapes and moves.
		// Once its pool exists, the pool's prefab.
		static T EnemyAsset<T>(Type collider = null) where T : Component
		{
			if (InstancePoolManager<T>.Get() != null) return InstancePoolManager<T>.Get().m_prefab;
			GameObject go = Asset(typeof(T).Name, typeof(MeshFilter), typeof(MeshRenderer), typeof(Rigidbody), collider ?? typeof(SphereCollider));
			go.tag = Enemy.enemyTag;
			go.layer = LayerMask.NameToLayer("Enemy");
			go.GetComponent<Rigidbody>().useGravity = false;
			return go.AddComponent<T>();
		}

		// A part of a pooled body, on a child of its own.
		static T Part<T>(Component body) where T : Component
		{
			return Child(body.gameObject, typeof(T).Name, typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<T>();
		}

		// The arena's size before any level sets one: Medium's 6 (ScenarioArea.DetermineNextSize), the size MatchSetup falls back to and the
		// Medium, trailer and logo arenas hold.
		static ScenarioArea ScenarioAsset()
		{
			ScenarioArea scenario = Asset<ScenarioArea>("ScenarioArea", typeof(ScenarioPlatforms), typeof(ScenarioBehaviour));
			scenario.m_width = scenario.m_height = 6f;
			return scenario;
		}

		// A platform of the scenario: a pinned body (PlatformPoolManager adds its DynamicJoint); Init makes its two-sided mesh.
		// ScenarioPlatforms sets its length (scale x) and keeps the prefab's thickness (scale y): 0.1, as ReplaysCarrousel sets it when
		// it rescales an arena and as the arena's walls are drawn. The bots' landing nodes, 0.1 over a platform's middle line, lie above
		// it, and a platform set low or high in an arena stays clear of the floor or ceiling (a unit-thick one reached into it and came to
		// rest against it, a block that walled off a corner and that no bot got over).
		static Platform PlatformPrefab()
		{
			GameObject go = Asset("platform", typeof(Rigidbody), typeof(BoxCollider));
			go.tag = Platform.platformTag;
			go.layer = LayerMask.NameToLayer("PlatformLayer");
			go.GetComponent<Rigidbody>().useGravity = false;
			go.transform.localScale = new Vector3(1f, 0.1f, 1f);
			return go.AddComponent<Platform>();
		}

		// Trailer art: the movies (state only) and the console models the presentations turn and zoom, on a pivot.
		static PromotionPrefabs PromotionAsset()
		{
			PromotionPrefabs promotion = Asset<PromotionPrefabs>("PromotionPrefabs");
			promotion.gifMovie = new MovieTexture { name = "gifMovie", width = 1920, height = 1080 };
			promotion.trailerMovie = new MovieTexture { name = "trailerMovie", width = 1920, height = 1080 };
			promotion.demoTrailer = new MovieTexture { name = "demoTrailer", width = 1920, height = 1080 };
			GameObject console = Child(Child(promotion.gameObject, "switch console pivot"), "switch console");
			Child(console, "screen", typeof(Animator));
			Child(console, "JoyConLeft", typeof(Animator));
			Child(console, "JoyConRight", typeof(Animator));
			promotion.switchConsole = console.transform;
			promotion.switchProControllerConsole = Child(promotion.gameObject, "switch pro controller", typeof(Animator)).transform;
			return promotion;
		}

		static PlayCountDown PlayCountDownAsset(GameObject go)
		{
			PlayCountDown countDown = go.AddComponent<PlayCountDown>();
			countDown.m_playIcon = Child(go, "play icon", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<Shape>();
			countDown.m_squareBoneA = Child(go, "bone A", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<Shape>();
			countDown.m_squareBoneB = Child(go, "bone B", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<Shape>();
			countDown.m_waveCircleA = Child(go, "wave circle", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<Circle>();
			countDown.m_auxCircle = Child(go, "aux circle", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<Circle>();
			return countDown;
		}

		static FlatHeroesLogo LogoAsset()
		{
			FlatHeroesLogo logo = Asset<FlatHeroesLogo>("flat heroes logo");
			logo.introAnimator = logo.gameObject.AddComponent<Animator>();
			logo.title = Primitive(logo.gameObject, PrimitiveType.Quad);
			logo.titleRenderer = logo.title.GetComponent<Renderer>();
			logo.playerParent = Child(logo.gameObject, "player parent");
			logo.player = Primitive(logo.playerParent, PrimitiveType.Quad);
			logo.playerRenderer = logo.player.GetComponent<Renderer>();
			logo.fakeAttack = Child(logo.player, "fake attack", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<AttackCircleFake>();
			logo.trailA = Child(logo.player, "trail A");
			logo.trailB = Child(logo.player, "trail B");
			logo.trailC = Child(logo.player, "trail C");
			return logo;
		}

		// The player: its parts on the root, the attack circles and the charge on children, as PlayerStats.Init and the parts expect.
		static PlayerStats PlayerPrefab()
		{
			GameObject go = Asset("player", typeof(Rigidbody), typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer));
			go.layer = LayerMask.NameToLayer("Player");
			go.tag = PlayerStats.playerTag;
			PlayerStats p = go.AddComponent<PlayerStats>();
			p.c_rigidBody = go.GetComponent<Rigidbody>();
			p.c_rigidBody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation; // the players move in the plane
			p.c_playerInput = go.AddComponent<PlayerInput>();
			p.c_playerController = go.AddComponent<PlayerController>();
			p.c_playerMovement = go.AddComponent<PlayerMovement>();
			p.c_charge = Child(go, "charge").AddComponent<Charge>(); // the cutscenes switch its object off
			p.c_shield = go.AddComponent<Shield>();
			p.c_speedLines = go.AddComponent<SpeedLines>();
			p.c_dieAndRespawn = go.AddComponent<DieAndRespawn>();
			GameObject chunk = PrimitiveAsset("chunk", PrimitiveType.Cube);
			chunk.AddComponent<Rigidbody>();
			chunk.AddComponent<PlayerChunk>();
			p.c_dieAndRespawn.chunkPrefab = chunk;
			p.c_dieAndRespawn.chunkPrefabRounded = Asset("rounded chunk", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody),
				typeof(RoundedQuad), typeof(PlayerChunk));
			p.c_multikillListener = go.AddComponent<MultikillListener>();
			p.c_playerExperience = go.AddComponent<PlayerExperience>();
			p.c_playerSymbolsManager = go.AddComponent<PlayerSymbolsManager>();
			p.c_replayablePlayer = go.AddComponent<ReplayablePlayer>();
			p.c_spawnPreview = go.AddComponent<SpawnPreview>();
			p.c_playerPulseEffects = go.AddComponent<PlayerPulseEffects>();
			p.c_playerRocket = go.AddComponent<PlayerRocket>();
			p.c_playerSummoning = go.AddComponent<PlayerSummoning>();
			p.c_playerTaunt = go.AddComponent<PlayerTaunt>();
			p.c_playerGhost = go.AddComponent<PlayerGhost>();
			p.c_playerScoreText = go.AddComponent<PlayerScoreText>();
			p.c_getAwesomeLineEffect = Child(go, "get awesome line", typeof(TrailTail)).AddComponent<GetAwesomeLineEffect>(); // it hides its own object on Start
			p.c_getAwesomeLineEffect.trailTail = p.c_getAwesomeLineEffect.GetComponent<TrailTail>(); // the trail it leaves along its line
			p.c_playerButtonHint = go.AddComponent<PlayerButtonHints>();
			p.c_playerButtonHint.offsets = new[] { new Vector3(0.4f, 0.5f, 0f), new Vector3(0.4f, 0.5f, 0f) };
			p.c_attackCircle = Child(go, "attack circle", typeof(MeshFilter), typeof(MeshRenderer), typeof(SphereCollider)).AddComponent<AttackCircle>();
			p.c_attackCircle.GetComponent<Collider>().isTrigger = true;
			p.c_rangeAttack = Child(go, "range attack", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<RangeAttack>();
			p.c_dashParticles = p.c_playerMovement.dashParticles = Child(go, "dash particles").AddComponent<ParticleSystem>();
			return p;
		}
	}
}
