/*
 * Builds a separate cutscene world, moved far from the play area, and plays a short sequence for
 * each unlockable item: a mode, a palette, a speedrun or a dark world. The constructor creates all
 * the actors once and hides them, along with one replay scenario shared as a static by every
 * instance. OnStart saves the game mode, recolours the actors, preloads a replay, and then calls
 * one Prepare method chosen by itemToUnlock. Step calls the matching Step method, either reading
 * keyframes or reporting the status of the replay schedule. OnStop and OnFinish both call Clean,
 * which hides actors, returns pooled platforms and restores the saved game mode.
 */
using lemon;
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

namespace flatHeroes
{
    /// <summary>
    /// A cutscene action whose content is chosen by itemToUnlock, which must be set before the
    /// action starts, because OnStart, Step and Clean all branch on it.
    /// </summary>
    [System.Serializable]
    public class UnlockModeCutscenes : CutsceneAction
    {
        /// <summary>
        /// Holds the item whose replay was last preloaded into m_genericReplay, so a second
        /// PrewarmCutscene call for the same item returns without reloading. It starts at
        /// UnlockItem.Count, so the first call for any other item does the load.
        /// </summary>
        private static UnlockableManager.UnlockItem m_lastPrewarmItem = UnlockableManager.UnlockItem.Count;

        private GameObject m_backgroundPlane;
        private Zone m_zone;
        private WinerSquare m_squareMark;
        private PickUp m_pickUp;
        /// <summary>
        /// Holds the pooled platforms taken in PrepareZonesCutscene. Clean returns them to the pool
        /// and OnStart empties the list. The replay scenario's own platforms are never added here.
        /// </summary>
        private List<Platform> m_platforms;
        /// <summary>
        /// Holds the copies of the player prefab built by the constructor, one per
        /// PlayerManager.numPlayers. The zones and palette cutscenes show them, and Clean hides
        /// them again.
        /// </summary>
        private PlayerStats[] m_players;
        private Circle m_circleColorSwap;
        /// <summary>
        /// Holds the parallel list that runs the replay cutscenes. It is reused by clearing and
        /// refilling it in each Prepare method, and its status is what the runner and generic Step
        /// methods return.
        /// </summary>
        private ActionParallelList m_replaySchedule;
        /// <summary>
        /// Holds the game mode read in OnStart. Clean writes it back, undoing the
        /// SetMode(DeathMatch) done by PrepareBattlesCutscene.
        /// </summary>
        private Game.Mode m_gameModeBeforeStart;

        /// <summary>
        /// The one replay scenario shared by all instances and all static Prewarm methods. It is
        /// assigned only in the constructor, so at least one instance must exist before any Prewarm
        /// call.
        /// </summary>
        private static ReplayScenario m_genericReplay;
        /// <summary>
        /// Stays true in this class, so the shared replay is created only when m_genericReplay is
        /// still null.
        /// </summary>
        private static bool m_oneAndOnlyReplatObject = true;
        private ReplayScenario m_speedRunScenarioReplay;

        public Palette paletteToUnlock;
        /// <summary>
        /// Picks which Prepare, Step and Clean branch runs. Palette, speedrun and dark-world items
        /// fall through to the UnlockableManager checks in each default branch.
        /// </summary>
        public UnlockableManager.UnlockItem itemToUnlock;
        private StyleSwapperAction m_styleSwaper; 
        private PaletteUnlockCutsceneCameraHelper m_paletteUnlockCutsceneCameraHelper;
        private DropShadowAndPerpetua m_dropShadowAndPerpetua;
        /// <summary>
        /// OnStart sets its waitTime to 100000. Only PrepareGenericCutscene lowers it to the replay
        /// length, for example 6.9 + 0.04 - 0.6 = 6.34 s for DarkWorld1. Clean aborts it if it is
        /// still active.
        /// </summary>
        public WaitAction timeWhileCutsceneIsHappening = new WaitAction(0);
        /// <summary>
        /// Subtracted from the replay time when timeWhileCutsceneIsHappening is set in
        /// PrepareGenericCutscene.
        /// </summary>
        public float outTime = 0.6f;
        /// <summary>
        /// The Lerp factor from the special colour toward the background colour. At 0.96 the
        /// background plane is 96% background colour and 4% special colour.
        /// </summary>
        public float stripeColorPercentage = 0.96f;
        /// <summary>
        /// StepZonesCutscene casts each entry of currentKeyFrames to this enum. The nine
        /// AddKeyFrame calls in PrepareZonesCutscene pair with these nine members in order.
        /// LockPlatform has no case in the step, so it only takes up a time slot.
        /// </summary>
        enum CutsceneZonesKeyFrame
        {
            ShowPlatform,
            LockPlatform,
            DropPlayer0,
            DropPlayer1,
            DropPlayer2,
            DropPlayer3,
            HidePlatform,
            DesactivePlatformCollision,
            Finish
        };

        /// <summary>
        /// StepRunnerCutscene casts keyframes to this enum. PrepareRunnerCutscene adds eleven
        /// keyframes, matching ShootBullet0 to ShootBullet10. The members after them get no
        /// keyframe, so the runner ends when m_replaySchedule does.
        /// </summary>
        enum CutsceneRunnerKeyFrame
        {
            ShootBullet0, ShootBullet1, ShootBullet2, ShootBullet3, ShootBullet4, ShootBullet5,
            ShootBullet6, ShootBullet7, ShootBullet8, ShootBullet9, ShootBullet10,
            HidePlatform0, HidePlatform1,
            DesactivePlatformCollision1,
            Finish
        };

        /// <summary>
        /// Creates every actor once: a background quad, a zone, player copies, a winner square, a
        /// pickup and a colour-swap circle. All of them are hidden and parented under m_world. It
        /// also adds the palette camera components, disabled, and creates the shared replay if none
        /// exists yet.
        /// </summary>
        public UnlockModeCutscenes(CutsceneManager cutsceneManager) : base(cutsceneManager)
        {
            // The quad is scaled to 40 units so it fills the view from the camera distances of
            // about 8 to 18 units used by the Prepare methods.
            float backgroundSide = 40f;
            m_backgroundPlane = GameObject.CreatePrimitive(PrimitiveType.Quad);

            m_backgroundPlane.name = "cutscene background";
            // The quad's collider is removed so it cannot push the player copies or the bullets.
            Object.Destroy(m_backgroundPlane.gameObject.GetComponent<Collider>());
            m_backgroundPlane.transform.parent = m_world.transform;
            m_backgroundPlane.transform.localScale = Vector3.one * backgroundSide;
            m_backgroundPlane.transform.localPosition = Vector3.forward * 1f;
            m_backgroundPlane.GetComponent<Renderer>().material = new Material(ShaderUtils.diffuse);

            m_zone = Zone.GenerateGameObject();
            m_zone.transform.parent = m_world.transform;
            m_zone.SetState(Zone.State.Deactive);
            m_zone.transform.parent = m_world.transform;
            m_zone.transform.localPosition = Vector3.forward * 0.01f;
            m_zone.gameObject.SetActive(false);

            // Each copy gets Init(i, null), controller index -2 and mode Off. It also loses its
            // PlayerAIBrain, so nothing but this class moves it. Its chunks are parked at x =
            // 1100, away from the scene.
            PlayerStats baseCharacter = Resources.Load("player", typeof(PlayerStats)) as PlayerStats;
            int numPlayers = PlayerManager.numPlayers;
            m_players = new PlayerStats[numPlayers];
            for (int i = 0; i < numPlayers; i++)
            {
                m_players[i] = (PlayerStats) Object.Instantiate(baseCharacter);
                m_players[i].Init(i, null);
                m_players[i].gameObject.SetActive(false);
                m_players[i].transform.parent = m_world.transform;
                m_players[i].gameObject.name = "player actor " + i;
                m_players[i].SetMode(PlayerStats.Mode.Off);
                m_players[i].SetControllerIndex(-2);
                m_players[i].c_attackCircle.cameraManager = null;
                m_players[i].SetChunksPositionAndStop(Vector3.right * 1100f);
                Object.Destroy(m_players[i].gameObject.GetComponent<PlayerAIBrain>());
            }
            m_squareMark = WinerSquare.GenerateGameObject();
            m_squareMark.Init();
            m_squareMark.gameObject.SetActive(false);

            m_pickUp = PickUp.GenerateObject();
            m_pickUp.transform.parent = m_world.transform;
            m_pickUp.gameObject.name = "pickup actor";
            m_pickUp.gameObject.SetActive(false);

            m_circleColorSwap = Circle.GenerateGameObject();
            m_circleColorSwap.transform.parent = m_world.transform;
            m_circleColorSwap.gameObject.SetActive(false);
            m_circleColorSwap.numSegments = 128;
            m_circleColorSwap.Init();

            // Moves the whole cutscene world to x = 500. The shared replay created below takes
            // this position when it is unparented.
            m_world.transform.position = Vector3.right * 500f;

            m_platforms = new List<Platform>();

            // The style swapper uses this cutscene's camera. The two camera components stay
            // disabled until PreparePaletteCutscene turns them on and CleanPalette turns them off.
            m_styleSwaper = new StyleSwapperAction();
            m_styleSwaper.updateBackgroundCorners = false;
            m_styleSwaper.camera = camera;
            m_paletteUnlockCutsceneCameraHelper = 
            	m_styleSwaper.camera.gameObject.AddComponent<PaletteUnlockCutsceneCameraHelper>();
            m_dropShadowAndPerpetua = 
            	m_styleSwaper.camera.gameObject.AddComponent<DropShadowAndPerpetua>();

            // Indexes players 0 to 3 directly, as PreparePaletteCutscene also does.
            // PlayerManager.numPlayers must therefore be at least 4 when the constructor runs.
            m_styleSwaper.AddObject(m_players[0].GetRenderer(), Palette.ColorType.Player1);
            m_styleSwaper.AddObject(m_players[1].GetRenderer(), Palette.ColorType.Player2);
            m_styleSwaper.AddObject(m_players[2].GetRenderer(), Palette.ColorType.Player3);
            m_styleSwaper.AddObject(m_players[3].GetRenderer(), Palette.ColorType.Player4);

            m_paletteUnlockCutsceneCameraHelper.enabled = false;
            m_dropShadowAndPerpetua.enabled = false;


            // The replay is muted, with its walls and danger-wall pulse turned off.
            if(m_oneAndOnlyReplatObject && m_genericReplay == null)
            {
                m_genericReplay = ReplayScenario.GenerateGameObject();
                m_genericReplay.name = "generic replay";
                m_genericReplay.replayGameSet.soundEffectPlayer.volume = 0;
                m_genericReplay.transform.parent = m_world.transform;
                m_genericReplay.transform.localPosition = Vector3.zero;
                // It is given the world's position, with localPosition zero, and then unparented.
                // It keeps x = 500 in world space, and later moves of m_world (the palette
                // cutscene uses 2000) do not carry it along.
                m_genericReplay.transform.parent = null;
                m_genericReplay.scenarioArea.colorOffset = 1;
                m_genericReplay.backgroundFill.outMargin = 0;
                m_genericReplay.scenarioArea.forceDontDrawnWalls = true;
                m_genericReplay.scenarioArea.DeactiveDangerWallsPulse();
                m_genericReplay.scenarioArea.DisableDrawWalls();
            }
            // Created once here and only cleared and refilled after this, so the same list object
            // is reused across runs.
            m_replaySchedule = new ActionParallelList();
        }

        /// <summary>
        /// Resets per-run state, recolours the actors from the current palette, preloads the
        /// replay, and then calls one Prepare method for itemToUnlock. base.OnStart is called last,
        /// after the Prepare method has set action and keyframes.
        /// </summary>
        protected override void OnStart()
        {
            // Clears the keyframes from the previous run. Platforms from that run were already
            // returned to the pool by Clean, so only the list itself is emptied here.
            ClearKeyframes();
            m_platforms.Clear();

            // Saved so that Clean can restore it after PrepareBattlesCutscene switches the game to
            // DeathMatch.
            m_gameModeBeforeStart = Game.Get().mode;
            
            // Lerp(special, background, 0.96) gives a colour 96% of the way from the special
            // colour to the background colour.
            Color gradientColor = Color.Lerp(StyleManager.Get().GetSpecialColor(), StyleManager.Get().GetBackgroundColour(), stripeColorPercentage);
            m_backgroundPlane.GetComponent<Renderer>().material.color = gradientColor;

            for (int i = 0; i < m_players.Length; i++)
            {
                m_players[i].SetColor(StyleManager.currentPalette.players[i]);
            }

            m_squareMark.SetColor(StyleManager.currentPalette.special);
            m_pickUp.SetColor(StyleManager.currentPalette.special);

            // Puts the world back at x = 500, because a previous palette cutscene moved it to
            // 2000.
            m_world.transform.position = new Vector3(500, 0, 0);
        	// Sets the wait very long by default. Only PrepareGenericCutscene shortens it to the
        	// length of the replay.
        	timeWhileCutsceneIsHappening.waitTime = 100000;

        	// Preloads before preparing. The call returns at once if this item was already
        	// prewarmed, and it loads nothing for zones, palettes or speedruns.
        	PrewarmCutscene(itemToUnlock);

        	// Zones, battles, catch and runner each have their own Prepare method. Challenges and
        	// dark worlds share the generic one, and palette and speedrun items are found through
        	// the UnlockableManager checks in the default branch.
        	switch (itemToUnlock)
            {
                case UnlockableManager.UnlockItem.GameModeChallenges:
                	PrepareGenericCutscene(itemToUnlock); break;
                case UnlockableManager.UnlockItem.GameModeZones: 
                	PrepareZonesCutscene(); break;
                case UnlockableManager.UnlockItem.GameModeDeathMatch: 
                	PrepareBattlesCutscene(); break;
                case UnlockableManager.UnlockItem.GameModeCatch:
                	PrepareCatchCutscene(); break;
                case UnlockableManager.UnlockItem.GameModeRunner:
                	PrepareRunnerCutscene(); break;
                // An item matching none of the checks only logs an error here. Step then logs
                // again and returns Stopped.
                default: 
                	if(UnlockableManager.IsPalette(itemToUnlock)) PreparePaletteCutscene();
                	else if(UnlockableManager.IsSpeedRun(itemToUnlock)) PrepareSpeedrunCutscene();
                	else if(UnlockableManager.IsDarkWorld(itemToUnlock))PrepareGenericCutscene(itemToUnlock);
                	else Debug.LogError("Not specific action for unlock " + itemToUnlock);
                	break;
            }
            base.OnStart();
        }

        /// <summary>
        /// Loads the replay for item into the shared scenario. Dark worlds and Challenges go
        /// through PrewarmGenericCutscene, and battle, catch and runner have their own loaders.
        /// Other items load nothing and leave m_lastPrewarmItem unchanged.
        /// </summary>
        public static void PrewarmCutscene(UnlockableManager.UnlockItem item)
        {
        	// Skips the reload when this item's replay was the last one loaded, for example when a
        	// cutscene for the same item starts twice in a row.
        	if(m_lastPrewarmItem == item) return;
        	if(UnlockableManager.IsDarkWorld(item) || item == UnlockableManager.UnlockItem.GameModeChallenges)
        	{
        		PrewarmGenericCutscene(item);
        		m_lastPrewarmItem = item;
        	}
        	else
        	{
	            switch (item)
	            {
	            	case UnlockableManager.UnlockItem.GameModeDeathMatch:
	                	PrewarmBattlesCutscene(); 
	                	m_lastPrewarmItem = item;
	                	break;
	                case UnlockableManager.UnlockItem.GameModeCatch:
	                	PrewarmCatchCutscene(); 
	                	m_lastPrewarmItem = item;
	                	break;
	            	case UnlockableManager.UnlockItem.GameModeRunner:
	                	PrewarmRunnerCutscene(); 
	                	m_lastPrewarmItem = item;
	                	break;
	            }
	        }
        }

        /// <summary>
        /// Shows or hides the background quad's renderer.
        /// </summary>
        public void SetBackgroundRendererStatus(bool status)
        {
        	m_backgroundPlane.GetComponent<Renderer>().enabled = status;
        }

        /// <summary>
        /// Resets everything any cutscene may have changed. The player copies are stopped,
        /// unrotated, hidden, rescaled and set to Off. The zone, square and pickup are hidden and
        /// the pooled platforms are returned. Then item-specific cleanup runs, the wait is aborted
        /// and the saved game mode is restored.
        /// </summary>
        private void Clean()
        {
            for (int i = 0; i < m_players.Length; i++)
            {
                // Only non-kinematic bodies have their linear and angular velocity set to zero.
                if(!(m_players[i].GetComponent<Rigidbody>().isKinematic))
                {
                    m_players[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
                    m_players[i].GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                }
                m_players[i].transform.rotation = Quaternion.identity;
                
                m_players[i].gameObject.SetActive(false);
                // Undoes the 0.8 icon scale set by PreparePaletteCutscene.
                m_players[i].transform.localScale = Vector3.one * PlayerStats.defaultScale;
                m_players[i].SetMode(PlayerStats.Mode.Off);
                m_players[i].c_speedLines.TurnOff().Execute();
            }
            m_zone.gameObject.SetActive(false);
            for (int i = 0; i < m_platforms.Count; i++)
            {
                // Re-enables the collider that the DesactivePlatformCollision keyframe turned off,
                // before the platform goes back to the pool.
                m_platforms[i].GetComponent<Collider>().enabled = true;
                InstancePoolManager<Platform>.Get().AddInstanceToPool(m_platforms[i]);
            }
            m_squareMark.gameObject.SetActive(false);
            m_pickUp.gameObject.SetActive(false);
            // The replay-based modes stop and hide the shared replay. The zones cleanup is empty,
            // and palette and speedrun items are matched through the default branch.
            switch (itemToUnlock)
            {
                case UnlockableManager.UnlockItem.GameModeZones: CleanZonesCutscene(); break;
                case UnlockableManager.UnlockItem.GameModeDeathMatch:
                case UnlockableManager.UnlockItem.GameModeRunner:
                case UnlockableManager.UnlockItem.GameModeCatch:
                case UnlockableManager.UnlockItem.GameModeChallenges:
                	CleanGenericCutscene(); break;
                default: 
                	if(UnlockableManager.IsPalette(itemToUnlock))CleanPalette();
                	else if(UnlockableManager.IsSpeedRun(itemToUnlock)) CleanSpeedrun();
                	else if(UnlockableManager.IsDarkWorld(itemToUnlock)) CleanGenericCutscene();
                	break;
            }

        	// Aborts the wait only if it is active, and then restores the mode saved in OnStart.
        	if(timeWhileCutsceneIsHappening.isActive)
        		timeWhileCutsceneIsHappening.Abort();
            Game.Get().SetMode(m_gameModeBeforeStart);
        }

        /// <summary>
        /// A stopped cutscene is cleaned up the same way as a finished one.
        /// </summary>
        protected override void OnStop()
        {
            Clean();
            base.OnStop();
        }

        /// <summary>
        /// Runs the same cleanup when the cutscene ends normally.
        /// </summary>
        protected override void OnFinish()
        {
            Clean();
            base.OnFinish();
        }

        /// <summary>
        /// Lets the base class advance first, and then returns the status of the branch for
        /// itemToUnlock. Zones and runner read keyframes. Battles, catch, challenges and dark
        /// worlds return the replay schedule's status, and palette and speedrun return
        /// action.status.
        /// </summary>
        protected override ActionStatus Step()
        {
            base.Step();

            switch (itemToUnlock)
            {
                case UnlockableManager.UnlockItem.GameModeZones: return StepZonesCutscene();
                case UnlockableManager.UnlockItem.GameModeRunner: return StepRunnerCutscene();
                case UnlockableManager.UnlockItem.GameModeDeathMatch:
                case UnlockableManager.UnlockItem.GameModeCatch:
                case UnlockableManager.UnlockItem.GameModeChallenges:
                	return StepGenericCutscene(itemToUnlock);
                default: 
                	if(UnlockableManager.IsPalette(itemToUnlock)) 
                		return StepPaletteCutscene();
                	else if(UnlockableManager.IsSpeedRun(itemToUnlock)) 
                		return StepSpeedrunCutscene();
                	else if(UnlockableManager.IsDarkWorld(itemToUnlock))
                		return StepGenericCutscene(itemToUnlock);
                	else Debug.LogError("Undefined item");
                    // Reached when no branch matched. The cutscene reports Stopped immediately.
                    return ActionStatus.Stopped;
            }
        }

        /// <summary>
        /// Sets up a fixed-size zone icon showing the player copies, above one pooled platform. It
        /// then schedules nine keyframes for StepZonesCutscene.
        /// </summary>
        private void PrepareZonesCutscene()
        {
            camera.fieldOfView = 30f;
            cameraManager.SetCameraPosition(m_world.transform.position + Vector3.back * 9.3f);
            // Equal minimum and maximum radius keep the zone at 1.2 units.
            m_zone.minRadius = 1.2f;
            m_zone.maxRadius = 1.2f;
            m_zone.thickness = 0.07f;
            m_zone.activeTime = 2.6f;
            m_zone.sleepTime = 12.345f;
            m_zone.nextPosition = Vector3.zero;
            m_zone.mode = Zone.Mode.Icon;
            m_zone.iconPlayers = m_players;
            m_zone.SetState(Zone.State.Showing);
            m_zone.gameObject.SetActive(true);

            // The platform is taken from the pool, widened to 1.8 on x and parented to the
            // background quad. It is moved while unpinned and kinematic, and Pin is called after
            // it reaches 0.15 below the world origin. It starts transparent on both sides until
            // ShowPlatform colours it.
            Platform platform = InstancePoolManager<Platform>.Get().GetInstance();
            platform.transform.localScale = new Vector3(1.8f, platform.transform.localScale.y, platform.transform.localScale.z);
            platform.Init(Vector3.up);
            platform.transform.parent = m_backgroundPlane.transform;
            platform.UnPin();
            platform.GetComponent<Rigidbody>().isKinematic = true;
            platform.transform.position = Vector3.down * 0.15f + m_world.transform.position;
            platform.Pin();
            platform.twoSidedMesh.SetFrontTransparent();
            platform.twoSidedMesh.SetRearTransparent();
            m_platforms.Add(platform);

            Color gradientColor = Color.Lerp(StyleManager.Get().GetSpecialColor(), StyleManager.Get().GetBackgroundColour(), stripeColorPercentage);
            m_backgroundPlane.GetComponent<Renderer>().material.color = gradientColor;

            float totalTime = 0;
            float periodBetweenWarnings = 0.1f;
            // The first two keyframes both fall at 0.1 s, because this call adds 0.1 before
            // totalTime is advanced. The trace is ShowPlatform and LockPlatform at 0.1, players
            // dropped at 0.2, 0.3, 0.4 and 0.5, HidePlatform at 1.9, collision off at 2.0 and
            // Finish at 3.3.
            AddKeyFrame(totalTime + 0.1f);

            totalTime += 0.1f;
            AddKeyFrame(totalTime);

            totalTime += periodBetweenWarnings;
            AddKeyFrame(totalTime);

            totalTime += periodBetweenWarnings;
            AddKeyFrame(totalTime);

            totalTime += periodBetweenWarnings;
            AddKeyFrame(totalTime);

            totalTime += periodBetweenWarnings;
            AddKeyFrame(totalTime);

            // This 1.4 s gap between the last drop and HidePlatform is the icon spin time.
            totalTime += 1.4f; //icon spin time 
            AddKeyFrame(totalTime);

            totalTime += 0.1f;
            AddKeyFrame(totalTime);

            totalTime += 1.3f; //Explosion time
            AddKeyFrame(totalTime);
        }

        /// <summary>
        /// Handles every keyframe listed in currentKeyFrames for this step. Several can fall in one
        /// step, such as the two at 0.1 s. Finish returns Stopped at once; otherwise the cutscene
        /// reports Started.
        /// </summary>
        private ActionStatus StepZonesCutscene()
        {
            for (int i = 0; i < currentKeyFrames.Count; i++)
            {
                switch((CutsceneZonesKeyFrame)currentKeyFrames[i])
                {
                    // Resets the rotation of both the platform and its mesh before rotating it to
                    // player 3's colour, so the rotation starts from a known pose.
                    case CutsceneZonesKeyFrame.ShowPlatform:
                        m_platforms[0].transform.rotation = Quaternion.identity;
                        m_platforms[0].twoSidedMesh.transform.rotation = Quaternion.identity;
                        m_platforms[0].RotateToColor(StyleManager.currentPalette.player3).Execute();
                        break;

                    case CutsceneZonesKeyFrame.DropPlayer0: DropPlayer(0); break;
                    case CutsceneZonesKeyFrame.DropPlayer1: DropPlayer(1); break;
                    case CutsceneZonesKeyFrame.DropPlayer2: DropPlayer(2); break;
                    case CutsceneZonesKeyFrame.DropPlayer3: DropPlayer(3); break;

                    case CutsceneZonesKeyFrame.HidePlatform:
                        m_platforms[0].RotateToTransparent().Execute();
                        break;
                    case CutsceneZonesKeyFrame.DesactivePlatformCollision:
                        m_platforms[0].GetComponent<Collider>().enabled = false;
                        break;
                    // Ends the cutscene at 3.3 s. Any keyframes after it in the same step are not
                    // handled.
                    case CutsceneZonesKeyFrame.Finish:
                        return ActionStatus.Stopped;
                }
            }
            return ActionStatus.Started;
        }

        /// <summary>
        /// Shows one player copy in Player mode above the platform and turns on its speed lines.
        /// Each later index is placed 0.4 further right.
        /// </summary>
        private void DropPlayer(int index)
        {
            float offsetBetweenPlayers = 0.4f;
            // With an offset of 0.4, the x positions for indices 0 to 3 are -0.6, -0.2, 0.2 and
            // 0.6. They are centred on the world origin, 3.5 units up.
            float startPositionX = offsetBetweenPlayers * -1.5f;
            float startPositionY = 3.5f;
            m_players[index].gameObject.SetActive(true);
            m_players[index].SetMode(PlayerStats.Mode.Player);
            m_players[index].transform.parent = m_world.transform;
            m_players[index].transform.localPosition = new Vector3(startPositionX + (offsetBetweenPlayers * index), startPositionY, 0);
            // Turning on the speed lines is wrapped in a DelayedFrameAction instead of being
            // executed directly.
            new DelayedFrameAction(m_players[index].c_speedLines.TurnOn()).Execute();
        }

        private void CleanZonesCutscene()
        {

        }

        /// <summary>
        /// Loads the catch trailer level and replay into the shared scenario, starting at 3.12 s,
        /// and prewarms it through ExecuteNow.
        /// </summary>
        public static void PrewarmCatchCutscene()
        {
            ReplayScenario.ReplayInfo replayInfo = new ReplayScenario.ReplayInfo();
            replayInfo.levelPath = "waves/Trailer/UnlockCatch"; 
            replayInfo.replayPath = "UnlockCatch";
            replayInfo.startTime = 3.12f;
            m_genericReplay.LoadReplayInfo(replayInfo);
            // Uses m_genericReplay, which only the constructor creates.
            m_genericReplay.Prewarm().ExecuteNow();
        }

        /// <summary>
        /// Shows the pickup and brings the replay's platforms up from 1.8 units below, in order
        /// from left to right. The replay schedule plays the replay, and a short slow-down of the
        /// pickup starts at 2.6 s.
        /// </summary>
        private void PrepareCatchCutscene()
        {
            float replayTime = 4.2f;
            float replayFinishTime = 0.2f;
            float originalVolume = SoundEffectPlayer.main.volume;

            camera.fieldOfView = 30f;
            cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(-0.91f, 0.24f, -12.802f));

            Vector3 position = new Vector3(0.3f, 1.8f, 0) + m_world.transform.position;
            m_pickUp.gameObject.SetActive(true);
            // JustOnce mode with equal appear times fixes the pickup's appearance delay at 0.9 s,
            // at 0.3, 1.8 relative to the world.
            m_pickUp.mode = PickUp.Mode.JustOnce;
            m_pickUp.nextPosition = position;
            m_pickUp.appearTimeMin = 0.9f;
            m_pickUp.appearTimeMax = 0.9f;
            m_pickUp.activeTime = 10f;
            m_pickUp.SetStatus(PickUp.Status.Sleep);

            // Multiplies the pickup's time by 0.12 for 0.16 s and then ends the multiplier. The
            // schedule starts this list 2.6 s in.
            ActionList localSpeed = new ActionList();
            localSpeed.Add(new MultiplyTimeAction(m_pickUp, 0.12f));
            localSpeed.Add(new WaitAction(0.16f));
            localSpeed.Add(new FinishTimeMultiplierAction(m_pickUp));
            
            ActionParallelList platformMovementActions = new ActionParallelList();

            // Platform delays come from x: ((x + w/2) / w) * 0.6 maps the left edge to 0 and the
            // right edge to 0.6 s. The smallest value is then subtracted so the leftmost platform
            // starts at once. With w = 10, x = -3 gives 0.12 and x = 4 gives 0.54, so the delays
            // are 0 and 0.42.
            List<Platform> platforms = m_genericReplay.scenarioArea.c_scenarioPlatforms.GetPlatforms();
            float areaWidth = m_genericReplay.scenarioArea.GetWidth();
            float minArrivalTime = float.PositiveInfinity;
            for(int i = 0; i < platforms.Count; i++)
            {
                float arrivalTime = ((platforms[i].transform.localPosition.x + (areaWidth * 0.5f))/ areaWidth) * 0.6f;
                minArrivalTime = Mathf.Min(arrivalTime, minArrivalTime);
            }
            for(int i = 0; i < platforms.Count; i++)
            {
                Platform platform = platforms[i];
                // Each platform starts 1.8 below its place and is interpolated back to a zero
                // offset over 0.5 s, with OutBack easing.
                platform.positionOffset = Vector3.down * 1.8f;
                float arrivalTime = ((platform.transform.localPosition.x + (areaWidth * 0.5f))/ areaWidth) * 0.6f - minArrivalTime;
                platformMovementActions.AddWithDelay(
                        new Platform.PositionOffsetInterpolation(platform, platform.positionOffset,
                                                                 Vector3.zero, 0.5f, Ease.OutBack),
                        arrivalTime
                    );
            }

            // The schedule runs in parallel: it activates the replay, sets the replay's sound
            // player volume, moves the platforms, plays the replay, waits replayTime and adds the
            // delayed slow-down. The replay's sound player was muted in the constructor, and the
            // interpolation is given the main player's current volume and replayFinishTime.
            m_replaySchedule.Clear();
            m_replaySchedule.name = "replay schedule";
            m_replaySchedule.Add(new ActivateGameObject(m_genericReplay.gameObject, true));
            m_replaySchedule.Add(new SoundEffectPlayer.PlayerVolumeInterpolation(
                                          m_genericReplay.replayGameSet.soundEffectPlayer,
                                          originalVolume, replayFinishTime, Ease.OutQuad));
            m_replaySchedule.Add(platformMovementActions);
            m_replaySchedule.Add(m_genericReplay.PlayAction());
            // This wait keeps the schedule from ending before replayTime, which is 4.2 s for
            // catch.
            m_replaySchedule.Add(new WaitAction(replayTime));
            m_replaySchedule.AddWithDelay(localSpeed, 2.6f);

            m_replaySchedule.Execute();

            // The base action becomes a dummy, because m_replaySchedule drives this cutscene and
            // its status is what Step returns.
            action = Action.dummy;
        }

        /// <summary>
        /// Loads the battle trailer level and replay into the shared scenario, starting at 0.7 s,
        /// and prewarms it.
        /// </summary>
        public static void PrewarmBattlesCutscene()
        {
            ReplayScenario.ReplayInfo replayInfo = new ReplayScenario.ReplayInfo();
            replayInfo.levelPath = "waves/Trailer/UnlockBattle"; 
            replayInfo.replayPath = "UnlockBattle";
            replayInfo.startTime = 0.7f;
            m_genericReplay.LoadReplayInfo(replayInfo);
            m_genericReplay.Prewarm().ExecuteNow();
        }

        /// <summary>
        /// Plays the battle replay in DeathMatch mode with a fixed camera, through the same
        /// schedule layout as catch but with no platform motion.
        /// </summary>
        private void PrepareBattlesCutscene()
        {
            ReplayScenario scenario = m_genericReplay;

            // Changes the global game mode. Clean sets it back to the value saved in OnStart.
            Game.Get().SetMode(Game.Mode.DeathMatch);
            float replayTime = 2.8f;
            float replayFinishTime = 0.2f;
            float originalVolume = SoundEffectPlayer.main.volume;
            
            camera.fieldOfView = 30f;
            cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(0, 0.97f, -8.04f));
            // Slows the pickup to 0.12 for 0.16 s, starting 2.6 s into the schedule.
            ActionList localSpeed = new ActionList();
            localSpeed.Add(new MultiplyTimeAction(m_pickUp, 0.12f));
            localSpeed.Add(new WaitAction(0.16f));
            localSpeed.Add(new FinishTimeMultiplierAction(m_pickUp));

            m_replaySchedule.Clear();
            m_replaySchedule.name = "replay schedule";
            m_replaySchedule.Add(new ActivateGameObject(scenario.gameObject, true));
            m_replaySchedule.Add(new SoundEffectPlayer.PlayerVolumeInterpolation(
                                          scenario.replayGameSet.soundEffectPlayer,
                                          originalVolume, replayFinishTime, Ease.OutQuad));
            m_replaySchedule.Add(scenario.PlayAction());
            m_replaySchedule.Add(new WaitAction(replayTime));
            m_replaySchedule.AddWithDelay(localSpeed, 2.6f);

            m_replaySchedule.Execute();

            action = Action.dummy;
        }

        public static void PrewarmRunnerCutscene()
        {
            ReplayScenario.ReplayInfo replayInfo = new ReplayScenario.ReplayInfo();
            replayInfo.levelPath = "waves/Trailer/UnlockRunner"; 
            replayInfo.replayPath = "UnlockRunner";
            replayInfo.startTime = 4.12f;
            m_genericReplay.LoadReplayInfo(replayInfo);
            m_genericReplay.Prewarm().ExecuteNow();
        }

        /// <summary>
        /// Plays the runner replay with the winner square on the replay's first player. It adds
        /// eleven keyframes at which StepRunnerCutscene fires bullets, and the end comes from
        /// m_replaySchedule's status.
        /// </summary>
        private void PrepareRunnerCutscene()
        {
            float replayTime = 4.12f;
            float replayFinishTime = 0.2f;
            float originalVolume = SoundEffectPlayer.main.volume;

            camera.fieldOfView = 30f;
            cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(1.42f, 1.16f, -9.15f));
            ActionList localSpeed = new ActionList();
            localSpeed.Add(new MultiplyTimeAction(m_pickUp, 0.12f));
            localSpeed.Add(new WaitAction(0.16f));
            localSpeed.Add(new FinishTimeMultiplierAction(m_pickUp));

            m_squareMark.gameObject.SetActive(true);
            // The square follows the first player in the replay scenario, not one of this class's
            // copies.
            m_squareMark.SetTarget(m_genericReplay.playerManager.allPlayers[0].transform);

            m_replaySchedule.Clear();
            m_replaySchedule.Add(new ActivateGameObject(m_genericReplay.gameObject, true));
            m_replaySchedule.Add(new SoundEffectPlayer.PlayerVolumeInterpolation(
                                          m_genericReplay.replayGameSet.soundEffectPlayer,
                                          originalVolume, replayFinishTime, Ease.OutQuad));
            m_replaySchedule.Add(m_genericReplay.PlayAction());
            m_replaySchedule.Add(new WaitAction(replayTime));
            m_replaySchedule.AddWithDelay(localSpeed, 2.1f);

            m_replaySchedule.Execute();

            // The gap between shots is that replay player's bullet cooldown, read after the
            // schedule has started.
            float replayTimeCount = m_genericReplay.playerManager.allPlayers[0].c_rangeAttack.cooldownBullet;
            float totalTime = 0;

            // With a cooldown c, shots 0 to 5 fall at 1.8 + k·c s. Shot 6 adds an extra 0.2, and
            // shots 7 to 10 follow every c. With c = 0.25, shot 0 is at 1.8 s, shot 5 at 3.05 s,
            // shot 6 at 3.25 s and shot 10 at 4.25 s.
            totalTime += 1.8f;
            AddKeyFrame(totalTime);

            totalTime += replayTimeCount;
            AddKeyFrame(totalTime);

            totalTime += replayTimeCount;
            AddKeyFrame(totalTime);

            totalTime += replayTimeCount;
            AddKeyFrame(totalTime);

            totalTime += replayTimeCount;
            AddKeyFrame(totalTime);

            totalTime += replayTimeCount;
            AddKeyFrame(totalTime);

            // Adds the extra 0.2 s gap that separates the first volley, aimed at platform 0, from
            // the second volley, aimed at the player.
            totalTime += 0.2f;
            AddKeyFrame(totalTime);

            totalTime += replayTimeCount;
            AddKeyFrame(totalTime);

            totalTime += replayTimeCount;
            AddKeyFrame(totalTime);

            totalTime += replayTimeCount;
            AddKeyFrame(totalTime);

            totalTime += replayTimeCount;
            AddKeyFrame(totalTime);

            totalTime += replayTimeCount;

            action = Action.dummy;
        }

        /// <summary>
        /// Fires one pooled bullet for each ShootBullet keyframe in this step, owned by the
        /// replay's first player. It returns the replay schedule's status, so the cutscene ends
        /// when that schedule does.
        /// </summary>
        private ActionStatus StepRunnerCutscene()
        {
            ReplayScenario scenario = m_genericReplay;
            for(int i = 0; i < currentKeyFrames.Count; i++)
            {
                CutsceneRunnerKeyFrame key = (CutsceneRunnerKeyFrame) currentKeyFrames[i];
                // Shots 0 to 5 start 5 above and 0.2 left of platform 0 and are aimed 0.4 right of
                // it. Each bullet is placed one unit along that direction from its start.
                PlayerStats player = scenario.playerManager.allPlayers[0];

                switch(key)
                {
                    case CutsceneRunnerKeyFrame.ShootBullet0:
                    case CutsceneRunnerKeyFrame.ShootBullet1:
                    case CutsceneRunnerKeyFrame.ShootBullet2:
                    case CutsceneRunnerKeyFrame.ShootBullet3:
                    case CutsceneRunnerKeyFrame.ShootBullet4:
                    case CutsceneRunnerKeyFrame.ShootBullet5:
                        // GetPlatforms is read again for each shot, and platform 0 is always the
                        // target of this volley.
                        List<Platform> platforms = scenario.scenarioArea.c_scenarioPlatforms.GetPlatforms();
                        Vector3 aux = platforms[0].transform.position + new Vector3(-0.2f, 5.0f, 0);
                        Vector3 direction = platforms[0].transform.position + Vector3.right * 0.4f - aux;
                        Bullet bullet = InstancePoolManager<Bullet>.Get().GetInstance();
                        bullet.transform.position = aux + direction.normalized;
                        bullet.Init(player, direction, aux);
                        bullet.color = StyleManager.currentPalette.special;
                        break;

                    case CutsceneRunnerKeyFrame.ShootBullet6:
                    case CutsceneRunnerKeyFrame.ShootBullet7:
                    case CutsceneRunnerKeyFrame.ShootBullet8:
                    case CutsceneRunnerKeyFrame.ShootBullet9:
                    case CutsceneRunnerKeyFrame.ShootBullet10:
                        // The replay must have at least three platforms, because index 2 is read
                        // here.
                        List<Platform> platformss = scenario.scenarioArea.c_scenarioPlatforms.GetPlatforms();
                        // Shots 6 to 10 start 4 below platform 2 and are aimed 0.8 to the right of
                        // the replay player, who keeps moving. The direction is recomputed for
                        // every shot.
                        Vector3 start = platformss[2].transform.position + Vector3.down * 4;
                        Vector3 direc = scenario.playerManager.allPlayers[0].transform.position + Vector3.right * 0.8f - start;
                        Bullet bullets = InstancePoolManager<Bullet>.Get().GetInstance();
                        bullets.transform.position = start + direc.normalized;
                        bullets.GetComponent<Renderer>().material.color = StyleManager.Get().GetSpecialColor();
                        bullets.Init(player, direc, start);
                        break;
                }
            }
            // Bullets do not decide the end. The cutscene stops when the replay schedule stops.
            return m_replaySchedule.status;
        }

        /// <summary>
        /// Builds the replay info for a dark world, from its index, or for Challenges, and loads
        /// and prewarms it in the shared scenario.
        /// </summary>
        public static void PrewarmGenericCutscene(UnlockableManager.UnlockItem unlockItem)
        {
        	ReplayScenario.ReplayInfo replayInfo = new ReplayScenario.ReplayInfo();

        	if(UnlockableManager.IsDarkWorld(unlockItem))
        	{
	        	int worldIndex = UnlockableManager.GetDarkWorldIndex(unlockItem);
	        	replayInfo.levelPath = "waves/Trailer/UnlockWorld" + worldIndex; 
	        	replayInfo.replayPath = "UnlockWorld" + worldIndex;
	        	// Each world from 1 to 10 has its own replay start time. Any other index pauses
	        	// the editor through Debug.Break and logs an error, leaving the start time at its
	        	// default.
	        	switch(worldIndex)
	        	{
		        	case 1: replayInfo.startTime = 1.2f; break;
		        	case 2: replayInfo.startTime = 0.3f; break;
		        	case 3: replayInfo.startTime = 0.42f; break;
		        	case 4: replayInfo.startTime = 0.03f; break;
		        	case 5: replayInfo.startTime = 1.8f; break;
		        	case 6: replayInfo.startTime = 0.82f; break;
		        	case 7: replayInfo.startTime = 0.42f; break;
		        	case 8: replayInfo.startTime = 0.6f; break;
					case 9: replayInfo.startTime = 0.42f; break;
		        	case 10: replayInfo.startTime = 0.42f; break;
		        	default: 
		        		Debug.Break();
		        		Debug.LogError("World Unlock values need to be setted for world " + worldIndex);
		        		break;
		        }
		    }
		    else if(unlockItem == UnlockableManager.UnlockItem.GameModeChallenges)
		    {
	        	replayInfo.levelPath = "waves/Trailer/UnlockSurvival"; 
	        	replayInfo.replayPath = "UnlockSurvival";
	        	replayInfo.startTime = 0.4f;
		    }
        	
        	// Loaded for every call. The only shown callers pass a dark world or Challenges, so
        	// one of the two branches above has filled the info.
        	m_genericReplay.LoadReplayInfo(replayInfo);
            m_genericReplay.Prewarm().ExecuteNow();
        }

        /// <summary>
        /// Used for Challenges and dark worlds. It sets the camera, the replay length and an
        /// optional pickup slow-down per item. Then it raises every replay platform except index 1
        /// from 4.5 below, in order from left to right, and starts the replay schedule.
        /// </summary>
        private void PrepareGenericCutscene(UnlockableManager.UnlockItem unlockItem)
        {
            // Never changed here, so the default branch logs -1 as the world.
            int worldIndex = -1;
            bool genericMustBeActiveAfterCutscene = false;
            // True for both items that OnStart sends here, so the winner square is shown for every
            // cutscene prepared here.
            genericMustBeActiveAfterCutscene |= UnlockableManager.IsDarkWorld(unlockItem);
            genericMustBeActiveAfterCutscene |= unlockItem == UnlockableManager.UnlockItem.GameModeChallenges;
            ReplayScenario scenario = m_genericReplay;
            float replayTime = 2.0f;
            camera.fieldOfView = 30f;

            if(genericMustBeActiveAfterCutscene)
            {
                m_squareMark.gameObject.SetActive(true);
                m_squareMark.SetTarget(scenario.playerManager.allPlayers[0].transform);
            }

            // Quickly revives every replay player and hides its charge object. StepGenericCutscene
            // hides the charge again on every step.
            for(int i = 0; i < scenario.playerManager.numPlayers2; i++)
            {
                scenario.playerManager.allPlayers[i].c_dieAndRespawn.QuickRecover().Execute();
                scenario.playerManager.allPlayers[i].c_charge.gameObject.SetActive(false);
            }

            // Stays null for items with no slow-down. Where set, it multiplies the pickup's time
            // by 0.12 or 0.18 for 0.16 to 0.20 s, starting at localSpeedActionTime into the
            // schedule.
            ActionList localSpeed = null;
            float localSpeedActionTime = 0;
            switch(unlockItem)
            {
            	case UnlockableManager.UnlockItem.GameModeChallenges:
                    replayTime = 10.2f;
					cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(0, 1.87f, -12.6f));
                break;

                case UnlockableManager.UnlockItem.DarkWorld1:
                    replayTime = 6.9f;
					cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(0, 1.09f, -8.84f));
                break;

                case UnlockableManager.UnlockItem.DarkWorld2:
                    replayTime = 5f;
					cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(0, 0, -8.85f));
                    localSpeed = new ActionList();
                    localSpeed.Add(new MultiplyTimeAction(m_pickUp, 0.18f));
                    localSpeed.Add(new WaitAction(0.20f));
                    localSpeed.Add(new FinishTimeMultiplierAction(m_pickUp));
                    localSpeedActionTime = 2.9f;
                break;

                case UnlockableManager.UnlockItem.DarkWorld3:
                    replayTime = 4.5f;
					cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(0, -2.03f, -8.5f));
                    localSpeed = new ActionList();
                    localSpeed.Add(new MultiplyTimeAction(m_pickUp, 0.12f));
                    localSpeed.Add(new WaitAction(0.18f));
                    localSpeed.Add(new FinishTimeMultiplierAction(m_pickUp));
                    localSpeedActionTime = 2.81f;
                break;

                case UnlockableManager.UnlockItem.DarkWorld4:
                    replayTime = 6.4f;
					cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(0, -0, -9.22f));
                break;

                case UnlockableManager.UnlockItem.DarkWorld5:
                    replayTime = 7.51f;
					cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(-1.44f, 0.65f, -10));
                break;

                case UnlockableManager.UnlockItem.DarkWorld6:
                    replayTime = 10;
					cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(0, 0, -8.85f));
                break;

                case UnlockableManager.UnlockItem.DarkWorld7:
                    replayTime = 8.5f;
					cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(0, 0.66f, -10.44f));
                    localSpeed = new ActionList();
                    localSpeed.Add(new MultiplyTimeAction(m_pickUp, 0.12f));
                    localSpeed.Add(new WaitAction(0.18f));
                    localSpeed.Add(new FinishTimeMultiplierAction(m_pickUp));
                    localSpeedActionTime = 7.75f;
                break;

                case UnlockableManager.UnlockItem.DarkWorld8:
                    replayTime = 5.4f;
					cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(0, 0, -17.72f));
                break;

                case UnlockableManager.UnlockItem.DarkWorld9:
                    replayTime = 6.3f;
					cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(0, 0.66f, -10.44f));
                    localSpeed = new ActionList();
                    localSpeed.Add(new MultiplyTimeAction(m_pickUp, 0.12f));
                    localSpeed.Add(new WaitAction(0.16f));
                    localSpeed.Add(new FinishTimeMultiplierAction(m_pickUp));
                    localSpeedActionTime = 5.6f;
                break;

                case UnlockableManager.UnlockItem.DarkWorld10:
                    replayTime = 6.4f;
					cameraManager.SetCameraPosition(m_world.transform.position + new Vector3(0, -0.82f, -10.66f));
                break;

                default: 
                    Debug.Break();
                    Debug.LogError("World Unlock values need to be setted for world " + worldIndex);
                break;
            }

        	// Sets the wait to end outTime before the replay ends, plus 0.04 s. DarkWorld2 gives 5
        	// + 0.04 - 0.6 = 4.44 s.
        	timeWhileCutsceneIsHappening.waitTime = replayTime + 0.04f - outTime;

            float replayFinishTime = 0.2f;
            float originalVolume = SoundEffectPlayer.main.volume;
            // Disables drawing of the replay's walls again, as the constructor does when it
            // creates the scenario.
            scenario.scenarioArea.DisableDrawWalls();

            ActionParallelList platformMovementActions = new ActionParallelList();

            List<Platform> platforms = scenario.scenarioArea.c_scenarioPlatforms.GetPlatforms();
            float areaWidth = scenario.scenarioArea.GetWidth();
            float minArrivalTime = float.PositiveInfinity;
            for(int i = 0; i < platforms.Count; i++)
            {
                float arrivalTime = ((platforms[i].transform.localPosition.x + (areaWidth * 0.5f))/ areaWidth) * 0.6f;
                minArrivalTime = Mathf.Min(arrivalTime, minArrivalTime);
            }
            // The platform at index 1 keeps its current offset and gets no interpolation. The
            // others start 4.5 below and rise over 0.5 s with OutBackLight easing, delayed by x as
            // in the catch cutscene.
            int indexOfThePlatformsThatDontLikeToBeMoved = 1;
            for(int i = 0; i < platforms.Count; i++)
            {
                if(indexOfThePlatformsThatDontLikeToBeMoved == i) continue;
                Platform platform = platforms[i];
                // positionOffset is set before the interpolation is built, so the same value is
                // passed as the starting point.
                platform.positionOffset = Vector3.down * 4.5f;
                float arrivalTime = ((platform.transform.localPosition.x + (areaWidth * 0.5f))/ areaWidth) * 0.6f - minArrivalTime;
                platformMovementActions.AddWithDelay(
                        new Platform.PositionOffsetInterpolation(platform, platform.positionOffset,
                                                                 Vector3.zero, 0.5f, Ease.OutBackLight),
                        arrivalTime
                    );
            }

            m_replaySchedule.Clear();
            m_replaySchedule.name = "replay schedule";
            m_replaySchedule.Add(new ActivateGameObject(scenario.gameObject, true));
            m_replaySchedule.Add(new SoundEffectPlayer.PlayerVolumeInterpolation(
                                          scenario.replayGameSet.soundEffectPlayer,
                                          originalVolume, replayFinishTime, Ease.OutQuad));
            m_replaySchedule.Add(platformMovementActions);
            m_replaySchedule.Add(scenario.PlayAction());
            m_replaySchedule.Add(new WaitAction(replayTime));
            // The slow-down is added only for DarkWorld2, 3, 7 and 9.
            if(localSpeed != null) m_replaySchedule.AddWithDelay(localSpeed, localSpeedActionTime);

            m_replaySchedule.Execute();

            // The base action becomes a dummy, because Step returns m_replaySchedule's status.
            action = Action.dummy;
        }

        /// <summary>
        /// Hides the charge object of every replay player on each step, then reports the replay
        /// schedule's status.
        /// </summary>
        private ActionStatus StepGenericCutscene(UnlockableManager.UnlockItem unlockItem)
        {
            ReplayScenario scenario = m_genericReplay;

            // numPlayers2 bounds the loop, as it does in PrepareGenericCutscene.
            for(int i = 0; i < scenario.playerManager.numPlayers2; i++)
            {
                scenario.playerManager.allPlayers[i].c_charge.gameObject.SetActive(false);
            }

            return m_replaySchedule.status;
        }

        /// <summary>
        /// Stops the shared replay at once and deactivates it, undoing the ActivateGameObject in
        /// the schedule.
        /// </summary>
        private void CleanGenericCutscene()
        {
            m_genericReplay.StopAction().ExecuteNow();
            m_genericReplay.gameObject.SetActive(false);
        }

        /// <summary>
        /// Moves the world to x = 2000 and lifts four small player icons into a row. A circle in
        /// the new palette's background colour then expands, the style swapper changes the palette
        /// inside it, and the icons sink again.
        /// </summary>
        private void PreparePaletteCutscene()
        {
            // Moves the world to x = 2000, well away from the shared replay left at x = 500.
            // OnStart moves the world back for the next run.
            m_world.transform.position = new Vector3(2000, 0, 0);

            camera.fieldOfView = 30f;
            cameraManager.SetCameraPosition(m_world.transform.position + Vector3.back * 9.3f);

            // The camera helper and drop-shadow components are enabled only for this cutscene, and
            // CleanPalette disables them.
            m_paletteUnlockCutsceneCameraHelper.SetPalettes(StyleManager.currentPalette, paletteToUnlock);
            m_paletteUnlockCutsceneCameraHelper.enabled = true;
            m_dropShadowAndPerpetua.enabled = true;
            m_styleSwaper.paletteA = StyleManager.currentPalette;
            m_styleSwaper.paletteB = paletteToUnlock;
            m_styleSwaper.waitTime = 2.9f;
            m_styleSwaper.expandMode = StyleSwapperAction.ExpandMode.Circle;
            m_styleSwaper.swapMode = StyleSwapperAction.SwapMode.General;
            // Everything in this parallel list starts together after the 0.2 s wait at the end:
            // the swapper, the icon entrances, the circle expand and the delayed shrink.
            ActionParallelList styleSwapper = new ActionParallelList();
            styleSwapper.Add(m_styleSwaper);

            ActionParallelList shrinkParallel = new ActionParallelList();
            float period = 0;
            float timeBetweenSubmergePlayers = 0.12f;
            float iconScaleParameter = 0.8f;
            // With a scale of 0.8, icons are spaced 1.28 apart and the first sits at -1.92. That
            // puts them at x = -1.92, -0.64, 0.64 and 1.92, at y = -0.4.
            Vector3 iconOffsetBetweenPlayers = Vector3.right * iconScaleParameter * 1.6f;
            // The small negative z places the icons just in front of the other actors.
            Vector3 startOffsetPosition = new Vector3(-iconOffsetBetweenPlayers.x * 1.5f, -0.4f, -0.001f);
            Vector3 playerSubmergeDisplacement = Vector3.down * 5;
            for(int i = 0; i < 4; i++)
            {
                m_players[i].gameObject.SetActive(true);
                m_players[i].SetMode(PlayerStats.Mode.Icon);
                m_players[i].transform.parent = m_world.transform;
                m_players[i].Restart();
                m_players[i].transform.localScale = Vector3.one * iconScaleParameter;
                // Each icon starts 5 below its slot. It rises over 0.7 s after a delay of 0, 0.12,
                // 0.24 or 0.36 s. Both interpolations start from the current local position.
                m_players[i].transform.localPosition = startOffsetPosition + playerSubmergeDisplacement;
                PositionInterpolation entranceAction = new PositionInterpolation(m_players[i].transform, startOffsetPosition, 0.7f, Ease.OutBackSuperLight);
                entranceAction.useLocalValues = true;
                entranceAction.useCurrentValueAsStart = true;
                styleSwapper.Add(new DelayedAction(entranceAction, period));
                PositionInterpolation exitAction = new PositionInterpolation(m_players[i].transform, startOffsetPosition + playerSubmergeDisplacement * 0.5f, 0.4f, Ease.InBackLight);
                exitAction.useLocalValues = true;
                exitAction.useCurrentValueAsStart = true;
                // Exit delays are 0.8 of the entrance delays (0, 0.096, 0.192 and 0.288 s) and
                // move each icon 2.5 below its slot over 0.4 s. They count from the moment the
                // shrink list starts.
                shrinkParallel.Add(new DelayedAction(exitAction, period * 0.8f));
                
                period += timeBetweenSubmergePlayers;
                startOffsetPosition += iconOffsetBetweenPlayers;
            }
            // The circle is placed 1.5 below the world centre and coloured with the new palette's
            // background colour.
            m_circleColorSwap.gameObject.SetActive(true);
            m_circleColorSwap.color = paletteToUnlock.background;
            m_circleColorSwap.transform.localPosition = Vector3.down * 1.5f;
            float expandTime = 1.6f;
            // The loop leaves period at 0.48 s, and this makes it 0.72 s, so the circle starts
            // expanding 0.72 s after the list starts.
            period += timeBetweenSubmergePlayers * 2f;
            Action outAction = m_circleColorSwap.Expand(0, 12.5f, expandTime, 1.6f, 0, Ease.InOutQuartic);
            styleSwapper.Add(new DelayedAction(outAction, period));
            // The icons start sinking 0.72 + 1.6 × 0.9 = 2.16 s after the list starts, near the
            // end of the expansion.
            period += expandTime * 0.9f;
            styleSwapper.Add(new DelayedAction(shrinkParallel, period));
            // Setting outRadius to zero means the first StepPaletteCutscene gives the swapper a
            // radius of zero.
            m_circleColorSwap.outRadius = 0;

            // A 0.2 s pause comes first, then the parallel list. This sequence replaces the base
            // action, and its status ends the palette cutscene.
            ActionList finalSequency = new ActionList();
            finalSequency.Add(new WaitAction(0.2f));
            finalSequency.Add(styleSwapper);
            action = finalSequency;
        }

        /// <summary>
        /// There is nothing for the speedrun cutscene to clean up.
        /// </summary>
        private void CleanSpeedrun()
        {

        }

        /// <summary>
        /// Only places the camera and sets a dummy action, whose status is then returned on each
        /// step.
        /// </summary>
        private void PrepareSpeedrunCutscene()
        {
            camera.fieldOfView = 30f;
            cameraManager.SetCameraPosition(m_world.transform.position + Vector3.back * 9.3f);
            action = Action.dummy;
        }

        /// <summary>
        /// Makes the style swapper follow the circle on each step, then returns the palette
        /// sequence's status.
        /// </summary>
        private ActionStatus StepPaletteCutscene()
        {
            m_styleSwaper.centerPos = m_circleColorSwap.transform.position;
            // The swap radius is 70% of the circle's outer radius, so an outRadius of 10 gives 7.
            m_styleSwaper.radius = m_circleColorSwap.outRadius * 0.7f;
            return action.status;
        }

        /// <summary>
        /// Ends when the dummy action set in PrepareSpeedrunCutscene reports that it has ended.
        /// </summary>
        private ActionStatus StepSpeedrunCutscene()
        {
        	return action.status;
        }

        /// <summary>
        /// Hides the swap circle and turns off the two camera components enabled in
        /// PreparePaletteCutscene. The player icons are hidden by Clean itself.
        /// </summary>
        private void CleanPalette()
        {
            m_circleColorSwap.gameObject.SetActive(false);
            m_paletteUnlockCutsceneCameraHelper.enabled = false;
            m_dropShadowAndPerpetua.enabled = false;
        }
    }
}
