/*
 * Builds and plays a scripted promotional trailer on top of the game's coop mode, combining
 * recorded gameplay replays, animated captions, camera moves and slow motion into nested action
 * lists. The constructor sets up a second camera, the scene and the title, then queues the opening
 * replay segment that GenerateArrowsGameplayAction returns. Each other segment builder also
 * returns one composed lemon.Action. Segments hand state to each other through fields: hide lists,
 * carrousels and replays stored by one builder are consumed by the next. The builders therefore
 * need to run in this order: until-things-get-intense, die, repeat, beat your record, chat
 * integration, bring friends, unlock maps, become a hero. A shared wrapper that OnNextStep
 * advances drives the step circle, and Step ticks a stopwatch whose text target switches between
 * two timer labels.
 */
using System.Collections.Generic;
using lemon;
using lemon.flat;
using lemon.graphic;
using UnityEngine;


namespace flatHeroes
{
/// <summary>
/// Trailer built on TrailerBase. The constructor queues its opening segment with AddWithDelay. Step
/// is overridden to advance the stopwatch before the base step runs. OnStart and OnFinish change
/// global game settings around the base behaviour.
/// </summary>
public class TrailerSwitchAnnouncement: TrailerBase
{
	/// <summary>
	/// Created in the constructor from the gameplay camera and its pixel size. It ends up parented
	/// to the console prefab, so the console's rotations carry it along.
	/// </summary>
	CameraOutputFrame backgroundCameraFrame;
	/// <summary>
	/// Extra camera created in the constructor. GenerateArrowsGameplayAction dives it toward the
	/// console and back by moving its transform by a relative offset and then by the opposite
	/// offset.
	/// </summary>
	Camera presentationCamera;
	Camera gamePlayCamera;

	/// <summary>
	/// Replay of the opening level, created in GenerateArrowsGameplayAction.
	/// HackStuffBecauseTooLongToExplain reads its platforms, so that method can only run once this
	/// replay exists.
	/// </summary>
	ReplayScenario arrowsReplay;
	float pickupAppear;
	int m_preloadedDataIndex;

	/// <summary>
	/// Step indicator. OnNextStep writes its stage and appear direction, GenerateRepeatAction spins
	/// its border, and several segments reparent or move it. It must be assigned before any segment
	/// that uses it is generated.
	/// </summary>
	CountDownCircle stepsCircle;
	/// <summary>
	/// One wrapper shared by the step list of every segment. OnNextStep swaps in a fresh countdown
	/// action each time, so running the wrapper afterwards plays the countdown for the step just
	/// entered.
	/// </summary>
	WrapAction updateCountDownAction;

	PlayerStats selectedPlayer;
	Triangle selectedArrow;
	Vector3 selectedArrowTargetPos;
	/// <summary>
	/// Parent of the caption containers. Moving or reparenting it moves every caption built under
	/// it at once.
	/// </summary>
	Transform textParent;
	FlatHeroesTitle title;

	/// <summary>
	/// Card carrousel of five replays built in GenerateDieInACoolWayAction. BeatYourRecord,
	/// GenerateBringFriendsAction and GenerateUnlockAllMaps fetch replays from it by index, so it
	/// must be built before them.
	/// </summary>
	ReplaysCarrousel m_replaysCarrousel;
	/// <summary>
	/// Vertical stack of five replays built in GenerateUnlockAllMaps. GenerateBecomeAHero stops and
	/// hides every replay in it except the last.
	/// </summary>
	ReplaysCarrousel m_replaysCarrouselUnlockThem;
	/// <summary>
	/// Last replay of the vertical stack. The closing segment binds its logo screen to this
	/// replay's game set, jumps its players and stops it.
	/// </summary>
	ReplayScenario m_finalReplay;
	Transform m_powHandler;

	TextObject m_timerTextA;
	TextObject m_timerTextB;
	/// <summary>
	/// Points at whichever of the two timer labels the stopwatch writes to. OnStopWatchAStarts and
	/// OnStopWatchBStarts switch it, and Step writes through it, so it must be set before the
	/// stopwatch first runs.
	/// </summary>
	TextObject m_selectedTimeText;
	ActionParallelList m_resetStopWatch;
	ActionParallelList m_swapStopWatchToB;
	ActionParallelList m_swapStopWatchToA;
	/// <summary>
	/// Running stopwatch value in seconds. Step adds deltaTime to this value only, and whichever
	/// label is selected shows it.
	/// </summary>
	float m_stopwatchTimeA;
	/// <summary>
	/// Counts stopwatch starts. UpdateStopwatchTime reads the count before incrementing it to
	/// choose the start value.
	/// </summary>
	int m_numStopwatchRestarts;
	float m_stopwatchTimeB;
	/// <summary>
	/// Set by the two start handlers and cleared by StopStopWatch. Step advances the time only
	/// while it is true.
	/// </summary>
	bool m_runningStopwatch;

	/// <summary>
	/// Hide lists: each one is filled by the segment that shows the matching words. The next
	/// segment adds it to its own schedule, so the previous caption disappears as the new one
	/// starts.
	/// </summary>
	ActionParallelList hideDieCool;
	ActionParallelList hideSurviviveUntilThingsGetIntense;
	ActionParallelList hideRepeatText; // repeat over and over
	ActionParallelList hideBeatYourRecord;
	ActionParallelList hideTwitchIntegration;
	ActionParallelList hideBringYourFriends;
	ActionParallelList hideUnlockAllTheMaps;

	/// <summary>
	/// Created in BeatYourRecord and reparented under the card carrousel in GenerateUnlockAllMaps,
	/// so it scrolls away with the cards.
	/// </summary>
	TextObject alsoText;
	/// <summary>
	/// Built in GenerateBringFriendsAction. Its first children hide the replay copies of players 1
	/// to 3 at once, and then each live player joins on its own delay.
	/// </summary>
	ActionParallelList m_playersJoinIn;
	/// <summary>
	/// Reassigned by both GenerateArrowsGameplayAction and GenerateBecomeAHero. HackStuff reads
	/// whichever instance was assigned last and skips it while the field is null.
	/// </summary>
	CoopClearScreen coopClearScreen;
	ActionParallelList startTheGameHide;
	/// <summary>
	/// Cursor into the three target players of HackChunksReact. Each call post-increments it.
	/// </summary>
	int playerIndex;

	/// <summary>
	/// Starts at 1, so the first OnNextStep sets stage 1. It is incremented after every use.
	/// </summary>
	int currentStep = 1;
	string m_stopwatchText = string.Empty;
	/// <summary>
	/// Caption containers sit at z = -cameraFar + 11.68, which is -3.12 with the default 14.8.
	/// BeatYourRecord moves the camera to z = -(cameraFar ± 0.95). Changing this value shifts both
	/// together.
	/// </summary>
	public float cameraFar = 14.8f;

	/// <summary>
	/// Sets up the presentation camera, the frame for the gameplay view, the scene, coop mode, the
	/// text root and the title. It then builds the opening segment and queues it at time 0. The
	/// scene must already contain a ScenarioArea and at least four players.
	/// </summary>
	public TrailerSwitchAnnouncement()
	{
		// MAKE PRESENTATION CAMERA //
		GameObject cameraGo = new GameObject("presentation camera");
		// Second camera parked at x = -200, away from the gameplay area. It clears to solid gray
		// and uses forward rendering. Depth 0 fixes its draw order among the cameras.
		presentationCamera = cameraGo.AddComponent<Camera>();
		presentationCamera.depth = 0;
		presentationCamera.renderingPath = RenderingPath.Forward;
		presentationCamera.backgroundColor = Color.gray;
		presentationCamera.clearFlags = CameraClearFlags.SolidColor;
		presentationCamera.transform.position = Vector3.right * -200;

		// Distance ahead of the presentation camera at which the frame is placed. The same
		// distance is used to size the frame.
		float dist = 20;

		gamePlayCamera = Camera.main;
		// Uses the main camera's pixel size at construction time. A later change of resolution is
		// not picked up here.
		backgroundCameraFrame = CameraOutputFrame.GenerateGameObject(gamePlayCamera, gamePlayCamera.pixelWidth, gamePlayCamera.pixelHeight);
		backgroundCameraFrame.name = "camera background frame";

		backgroundCameraFrame.transform.parent = presentationCamera.transform;
		// Parenting to the presentation camera and resetting make the next offset and scale
		// camera-relative. The frame sits 20 units straight ahead and is scaled uniformly by the y
		// of GetAreaSize2 at that distance.
		backgroundCameraFrame.transform.ResetLocal();
		backgroundCameraFrame.transform.localPosition = Vector3.forward * dist;
		backgroundCameraFrame.transform.localScale = Vector3.one * CameraUtils.GetAreaSize2(presentationCamera, dist).y;
		// Assigning transform.parent keeps the world pose. The frame stays where the presentation
		// camera put it but from now on moves and rotates with the console prefab.
		backgroundCameraFrame.transform.parent = PromotionPrefabs.Get().switchConsole;


		GameObject da = new GameObject();
		AudioSource audioSource = da.AddComponent<AudioSource>();
		// The `as` cast leaves the clip null if the resource is missing or is not an AudioClip.
		AudioClip trailerAudioClip = Resources.Load("NotGameStuff/promotion/trailer/FH_trailer_audio") as AudioClip;
		audioSource.clip = trailerAudioClip;

		// SAME AS MAIN GAME //
		ScenarioArea scenario = Object.FindObjectOfType<ScenarioArea>();
		BackgroundFill.Get().mode = BackgroundFill.Mode.FitSceneario;
		// The scenario comes from FindObjectOfType just above. That call returns null when the
		// scene has no ScenarioArea, and these assignments would then throw. Camera fitting is
		// switched off and the platforms are created up front.
		scenario.fitCamera = false;
		scenario.c_scenarioPlatforms.PreCreatePlatforms(true);

		// COOP START //
		Game.Get().SetMode(Game.Mode.Coop);
		// Coop mode is set before enemies are unblocked.
		EnemyManager.main.block = false;


		// TEXT MIDDLE PARENT //
		textParent = new GameObject("text parent").transform;
		// Root for the caption containers. GenerateUnlockAllMaps later parents it to the main
		// camera, and GenerateBecomeAHero animates its y to 0.222.
		textParent.position = new Vector3(0, 0.31f, 1.12f);
		textParent.localScale = Vector3.one * 0.55f;

		
		// START TIME //
		float time = 0;


		// MAKE POW UP //
		m_powHandler = new GameObject("pow handler").transform;
		// Placed only by this assignment. With no parent, local and world position are the same.
		m_powHandler.localPosition = new Vector3(-17, 25.41f, -128);
		PlacePlayersOnCenter placePlayersOnCenter = new PlacePlayersOnCenter ();
		placePlayersOnCenter.overrideSpaceBetweenPlayers = 1.65f;
		placePlayersOnCenter.moveTime = 0.2f;

		// Title scaled to 3. Its winner square is shown immediately through Execute, not
		// scheduled.
		title = FlatHeroesTitle.GenerateGameObject(StyleManager.titleStyle, false , FlatHeroesTitle.LabelText.SurvivalMode);
		title.transform.localScale = Vector3.one * 3;
		title.winnerSquare.SetScale(1);
		title.winnerSquare.Show().Execute();
		title.transform.position = Vector3.down * 5;
		title.labelPositionOffset = new Vector3(0.256f,-0.33f,0);


		// Gives the label's pointer box its own transparent material so that setting its color
		// does not touch a shared material.
		title.textLabel.m_pointToBox.SetMaterial(new Material(ShaderUtils.transparentDiffuse));
		title.textLabel.m_pointToBox.GetComponent<Renderer>().material.color = StyleManager.currentPalette.special;
		// Needs at least four players: the label dodges player index 3 within a radius of 0.27.
		title.objectToDodge = PlayerManager.main.allPlayers[3].transform;
		title.dodgeRadius = 0.27f;
		title.labelFollowFactor = 16.4f;

		// Replaces the downward placement set just after the title was created. The title is then
		// shown at once.
		title.transform.localPosition = new Vector3(6.27f, -5.21f, 1.68f);
		title.Show().Execute();

		// Building the segment now also creates arrowsReplay, the console logo and coopClearScreen
		// as side effects.
		lemon.Action waveClearSetUp = GenerateArrowsGameplayAction();

		ActionList arrows = new ActionList();
		// The camera is first put at z = -18, and only then does the segment run.
		arrows.Add(new SetCameraPosition(new Vector3(0, 0, -18)));
		arrows.Add(waveClearSetUp);
		// time is still 0, so the sequence is queued at the start of the trailer.
		AddWithDelay(arrows, time);
	}

	/// <summary>
	/// Builds the opening segment: a replay played from 17 s in, slow motion, a camera dive toward
	/// the console with a full console spin while the replay is paused, and the end-of-wave logo
	/// screen with captions. It returns part2. Children of part2 are timed from its own start, and
	/// every other list here is nested inside it.
	/// </summary>
	lemon.Action GenerateArrowsGameplayAction()
	{
		ReplayScenario.ReplayInfo replayInfo = new ReplayScenario.ReplayInfo();
		replayInfo.levelPath = "waves/trailer/TrailerINNArrowEnd";
		replayInfo.replayPath = "/TrailerIIN/MissileFinal";
		// This start time also sets the delay of the logo screen below: 21.8 - 17 = 4.8 s after
		// part2 starts.
		replayInfo.startTime = 17;

		arrowsReplay = ReplayScenario.GenerateGameObject(replayInfo);
		arrowsReplay.replayGameSet.soundEffectPlayer.volume = 0;
		// The local offset is applied before detaching. Unparenting keeps the world position, so
		// the replay stays where that offset placed it.
		arrowsReplay.transform.localPosition = Vector3.forward * 2;
		arrowsReplay.transform.parent = null;
		arrowsReplay.scenarioArea.colorOffset = 1;
		Vector3 logoUpPos = Vector3.up * 0.06f;
		// Special palette color with alpha 0, so the logo starts fully transparent until its
		// fade-in show raises it.
		Color logoColor = new Color(StyleManager.currentPalette.special.r, StyleManager.currentPalette.special.g, StyleManager.currentPalette.special.b, 0);
		
		TextureFrame logo = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/switch_logo");
		logo.transform.localPosition = new Vector3(1.2f, -1.48f, -5);
		logo.transform.localScale = Vector3.one * 1.075f;
		logo.GenerateFadeMovementShow3(0.4f, 0.2f, Ease.OutQuad, Ease.Explosion, logoUpPos);
		logo.color = logoColor;

		// The replay is prewarmed right away, while the segment is being built, not when it plays.
		arrowsReplay.Prewarm().Execute();

		// EPIC SLOW-MOTION //

		GameObject arrowsSlowMoObject = new GameObject();

		ActionList arrowsReplaySlo = new ActionList();
		// The multiplier and its finish step receive the same GameObject, which ties the finish to
		// this multiplier. Time runs at 0.12 for a 0.4 s wait, and the stopwatch freezes at the
		// same moment.
		arrowsReplaySlo.Add(new MultiplyTimeAction(arrowsSlowMoObject, 0.12f));
		arrowsReplaySlo.Add(new DelegateAction(StopStopWatch));
		arrowsReplaySlo.Add(new WaitAction(0.4f));
		arrowsReplaySlo.Add(new FinishTimeMultiplierAction(arrowsSlowMoObject));


		// FINAL CAMERA //
		float localTime = 0;
		float cameraTransitionZoomIn = 1.0f;
		float waitTime = 2.2f;
		// Timings of the dive: 1.0 s in, the 2.2 s spin, and 0.6 s out.
		float cameraTransitionZoomOut = 0.6f;

		Vector3 cameraZoomOffset = new Vector3(0,0,-66.72f);

		ActionList consoleRotator = new ActionList();
		// Full turn on Y from 0 to 359.9 over 2.2 s. The next action then sets the rotation to
		// exactly zero, so the console parent ends square.
		consoleRotator.Add(new RotationInterpolationEuler(PromotionPrefabs.Get().switchConsole.parent, new Vector3(0,0,0), new Vector3(0,359.9f,0), waitTime, Ease.CenterQuartic));
		consoleRotator.Add(new SetRotationAction(PromotionPrefabs.Get().switchConsole.parent, Vector3.zero, true));
		


		ActionParallelList p2 = new ActionParallelList();
		p2.timeOptionsCanBeOverriden = false;
		// Real time, locked against override. Its own delays are meant to hold while it applies
		// the 0.04 multiplier below.
		p2.timeMode = TimeMode.Real;
		// Moves the camera by (0, 0, -66.72) relative to where it stands over 1 s. Later, the
		// opposite offset returns it to the same point.
		p2.Add(new PositionInterpolationRelative(presentationCamera.transform, cameraZoomOffset, cameraTransitionZoomIn, Ease.Explosion));
		localTime += 0.1f;
		p2.Add(new RotationInterpolation(PromotionPrefabs.Get().switchConsole, new Vector3(-17.69f, 0,0), cameraTransitionZoomIn * 0.8f, Ease.OutQuad));
		// At 0.1 s, slows time further to 0.04 on the same key object that arrowsReplaySlo uses.
		p2.AddWithDelay(new MultiplyTimeAction(arrowsSlowMoObject, 0.04f), localTime);
		localTime += 0.2f;
		// localTime is now 0.1 + 0.2 + 0.7 = 1.0 s. The spin and the replay pause both start here.
		localTime += 0.7f; // EPIC CONSOLE MOVEMENT //
		p2.AddWithDelay(consoleRotator, localTime);

		p2.AddWithDelay(new DelegateAction(arrowsReplay.Pause), localTime);
		// Resume lands at 1.0 + 2.2 - 0.1 = 3.1 s, just before the 2.2 s spin ends at 3.2 s.
		localTime += waitTime - 0.1f;
		p2.AddWithDelay(new DelegateAction(arrowsReplay.Resume), localTime);
		localTime += 0.1f;
		// At 3.2 s the camera moves back by the negated offset over 0.6 s. Meanwhile the console
		// tilts from -17.69 back to zero, so both return to their starting pose.
		p2.AddWithDelay(new PositionInterpolationRelative(presentationCamera.transform, -cameraZoomOffset, cameraTransitionZoomOut, Ease.Explosion), localTime);
		p2.AddWithDelay(new RotationInterpolation(PromotionPrefabs.Get().switchConsole, new Vector3(-17.69f, 0,0), Vector3.zero, cameraTransitionZoomOut, Ease.OutQuad), localTime);
		localTime += 1.2f;
		// At 4.4 s the slow motion on this key object ends.
		p2.AddWithDelay(new FinishTimeMultiplierAction(arrowsSlowMoObject), localTime);
		arrowsReplaySlo.Add(new FinishTimeMultiplierAction(arrowsSlowMoObject));

		PositionInterpolation titleGoDown = new PositionInterpolation(title.transform, new Vector3(6.27f, -4.09f, 1.68f), 0.6f, Ease.OutBackSuperLight);

		ActionParallelList superHighJumpParallel = new ActionParallelList();
		ActionParallelList superLowJumpHallel = new ActionParallelList();

		// Requires four players. Player i starts at i × 0.04 s, so player 3 starts at 0.12 s. The
		// high jump raises each player by 0.59 over 0.4 s, and the low jump brings them down by
		// the same 0.59 over 0.1 s.
		for (int i = 0; i < 4; i++) 
		{
			superHighJumpParallel.AddWithDelay(new PositionInterpolationRelative(PlayerManager.main.allPlayers[i].transform, Vector3.up * 0.59f, 0.4f, Ease.OutBackLight), i * 0.04f);
			superLowJumpHallel.AddWithDelay(new PositionInterpolationRelative(PlayerManager.main.allPlayers[i].transform, Vector3.down * 0.59f, 0.1f, Ease.InBackSuperLight), i * 0.04f);
		}

		// Title drops from y -4.09 to -7.21 over 0.2 s, starting at the explicit position rather
		// than the current one.
		PositionInterpolation titleGoDownALittleBit = new PositionInterpolation(title.transform, new Vector3(6.27f, -4.09f, 1.68f), new Vector3(6.27f, -7.21f, 1.68f), 0.2f, Ease.OutBackLight);


		// A TEXT //
	
		float textYPos = 0.72f;

		Vector3 down = Vector3.down * 0.12f;
		Vector3 up = Vector3.zero;
		float easeTime = 0.4f;
		// Shared by the four heading words: each starts 0.12 below its target and has the same 0.3
		// upward target offset.
		Vector3 targetOffset = Vector3.up * 0.3f;
		TextObject headerA = CreateText("A", FontType.CorbertRegular);
		// First word sits at x = -1.12 and y = 0.72, left-anchored, at scale 0.028.
		headerA.transform.localPosition = new Vector3(-2.24f/2f, textYPos, 0);
		headerA.textMesh.anchor = TextAnchor.MiddleLeft;
		headerA.textMesh.fontSize = 100;
		headerA.transform.localScale = Vector3.one * 0.028f;
		headerA.GenerateFadeMovementShow(easeTime, 0.4f, Ease.OutCubic, Ease.OutCubic, down, targetOffset);
		SetStartSentence(headerA);

		TextObject headerMin = CreateText("minimalistic", FontType.CorbertRegular);
		// The following words copy headerA's text settings. CopyTextPropertiesAndSetPosition
		// places them.
		CopyTextPropertiesAndSetPosition(headerA, headerMin);
		headerMin.GenerateFadeMovementShow(easeTime, 0.4f, Ease.OutCubic, Ease.OutCubic, down, targetOffset);

		// ACTION TEXT //

		TextObject headerAction = CreateText("action", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(headerA, headerAction);
		// This word starts from up = Vector3.zero, so unlike its neighbours it has no downward
		// starting offset.
		headerAction.GenerateFadeMovementShow(easeTime, 0.4f, Ease.OutCubic, Ease.OutCubic, up, targetOffset);


		// GAME TEXT //

		TextObject headerGame = CreateText("game", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(headerA, headerGame);
		headerGame.GenerateFadeMovementShow(easeTime, 0.4f, Ease.OutCubic, Ease.OutCubic, down, targetOffset);

		// COMMING TEXT //
		
		TextObject headerCommingTo = CreateText("Is comming to", FontType.CorbertRegular);
		// Second caption set up on its own: left-anchored at (-2.66, -2.01), font size 80, scale
		// 0.06.
		headerCommingTo.transform.localPosition = new Vector3(-2.66f, -2.01f, -0.03f);
		headerCommingTo.textMesh.anchor = TextAnchor.MiddleLeft;
		headerCommingTo.textMesh.fontSize = 80;
		headerCommingTo.transform.localScale = Vector3.one * 0.06f;
		headerCommingTo.GenerateFadeMovementShow(easeTime, 0.4f, Ease.OutCubic, Ease.OutCubic, down, targetOffset);
		SetStartSentence(headerCommingTo);

		localTime = 0;
		ActionParallelList superCoolText = new ActionParallelList();
		superCoolText.AddWithDelay(headerA.Show(), localTime);
		localTime += 0.1f;
		superCoolText.AddWithDelay(headerMin.Show(), localTime);
		localTime += 0.1f;
		superCoolText.AddWithDelay(headerAction.Show(), localTime);
		localTime += 0.1f;
		// The heading words show at 0, 0.1, 0.2 and 0.3 s after superCoolText starts.
		superCoolText.AddWithDelay(headerGame.Show(), localTime);

		// Set before CoopClearScreen.Create, so the flag is already in place when the logo screen
		// is built.
		TestSettings.Get().finishWaveWithLogo = true;

		// Bound to the arrows replay's game set and stored in the field that HackStuff reads.
		coopClearScreen = CoopClearScreen.Create(CoopClearScreen.Mode.ShowLogo, arrowsReplay.replayGameSet);
		coopClearScreen.logoScaleFactor = 1;
		coopClearScreen.logoUpFactor = 0.568f;

		float powTime = 21.8f;
		ActionParallelList coopClear = new ActionParallelList();
		coopClear.Add(coopClearScreen);
		// Within coopClear: the screen starts at 0 s, the landing jump and title drop at 0.01 s,
		// the camera dive at 0.4 s and the replay stop at 1.0 s.
		coopClear.AddWithDelay(p2, 0.4f);
		coopClear.AddWithDelay(arrowsReplay.StopAction(), 1.0f);
		coopClear.AddWithDelay(superLowJumpHallel, 0.01f);
		coopClear.AddWithDelay(titleGoDownALittleBit, 0.01f);
		// Captions follow at 1.6 s, the second caption at 2.8 s and the logo at 3.0 s.
		coopClear.AddWithDelay(superCoolText, 1.6f);
		coopClear.AddWithDelay(headerCommingTo.Show(), 2.8f);
		coopClear.AddWithDelay(logo.Show(), 3.0f);

		// FINAL STEP //

		localTime = 0;
		ActionParallelList part2 = new ActionParallelList();
		// At 0 s both scene adjustments run and the replay starts playing. Slow motion starts at
		// 0.2 s and the high jump at 0.35 s.
		part2.Add(new DelegateAction(HackStuff));
		part2.Add(new DelegateAction(HackStuffBecauseTooLongToExplain));
		part2.Add(arrowsReplay.PlayAction());
		part2.AddWithDelay(arrowsReplaySlo, 0.2f);
		part2.AddWithDelay(superHighJumpParallel, 0.35f);
		// Delay 21.8 - 17 = 4.8 s, so the logo screen starts about 4.8 s of replay after the 17 s
		// starting point. In part2 time, the dive therefore begins at 5.2 s.
		part2.AddWithDelay(coopClear, powTime - replayInfo.startTime);

		return part2;
	}

	/// <summary>
	/// Builds the "survive until things get intense" caption segment. It stores the hide list that
	/// the die segment uses. It reads stepsCircle, updateCountDownAction and startTheGameHide, so
	/// those must already be set.
	/// </summary>
	lemon.Action GenerateUntilThingsGetIntenseAction()
	{
		Vector3 scaleOutOffset = Vector3.left * 0.6f;
		Vector3 scrollOffset = Vector3.down * 0.6f;
		float delay = 0.4f;
		Vector3 scrollOffsetB = Vector3.down * 0.6f;
		Vector3 centerInPixels2 = new Vector3(0.58f, 0.52f, 0);

		TextObject becomeHeroText;

		// CREATE CONTAINER TEXT IN PRESENTATION //
		Transform parent = new GameObject("Survive until things get intense").transform;
		parent.parent = textParent;
		parent.ResetLocal();
		parent.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
		// With cameraFar 14.8, the container lands at (-3.43 + 0.58, -7.13 + 0.52, -3.12) =
		// (-2.85, -6.61, -3.12) inside textParent. The other caption segments use the same
		// formula.
		parent.localPosition += centerInPixels2;

		// BECOME TEXT //

		becomeHeroText = CreateText("Survive", FontType.CorbertRegular);
		becomeHeroText.transform.parent = parent;
		becomeHeroText.transform.localPosition = new Vector3(0, 0, 0);
		becomeHeroText.textMesh.fontSize = 100;
		// Scale 0.25 × 0.3 = 0.075, shared by the caption words in the other segments.
		becomeHeroText.transform.localScale = Vector3.one * 0.25f * 0.3f;
		becomeHeroText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleOutOffset, scrollOffsetB);
		SetStartSentence(becomeHeroText);

		TextObject untilText = CreateText("until", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(becomeHeroText, untilText);
		untilText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleOutOffset, scrollOffsetB);

		TextObject thingsText = CreateText("things", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(becomeHeroText, thingsText);
		thingsText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleOutOffset, scrollOffsetB);
		
		TextObject gettheText = CreateText("get", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(becomeHeroText, gettheText);
		gettheText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleOutOffset, scrollOffsetB);

		// The quoted word uses the medium font and a longer 0.6 s show duration.
		TextObject intenseTest = CreateText("\"intense\"", "as2", FontType.CorbertMedium);
		CopyTextPropertiesAndSetPosition(becomeHeroText, intenseTest);
		intenseTest.GenerateFadeMovementShow3(delay, 0.6f, Ease.OutCubic, Ease.OutCubic, scrollOffset, scrollOffsetB);

		TextObject footnoteText = CreateText("*Over 100 beautifully challenging handcrafted levels + epic bosses", FontType.CorbertRegular);
		footnoteText.transform.parent = parent;
		footnoteText.transform.localPosition = new Vector3(0.58f, -0.88f, 0);
		footnoteText.textMesh.anchor = TextAnchor.MiddleLeft;
		footnoteText.textMesh.fontSize = 100;
		footnoteText.transform.localScale = Vector3.one * 0.032f;
		// Footnote is left-anchored at small scale (0.032) and fades in from 0.1 above its place.
		footnoteText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, Vector3.up * 0.1f);

		PositionInterpolation untilInterpolator = new PositionInterpolation(untilText.transform, new Vector3(8.8f, 0, 0), 0.2f, Ease.OutQuad);
		// Starting from the current value, so the move begins wherever the word is at run time
		// rather than at a stored point.
		untilInterpolator.useCurrentValueAsStart = true;
		ActionParallelList surviveFootnoteInterpolator = new ActionParallelList();
		surviveFootnoteInterpolator.Add(untilInterpolator);
		// The first word's text is replaced 0.15 s into the move.
		surviveFootnoteInterpolator.AddWithDelay(new TextMeshSetText(becomeHeroText.textMesh, "Survive as many levels*"), 0.15f);
		ActionList surviveFootnoteInterpolatorList = new ActionList();
		surviveFootnoteInterpolatorList.Add(surviveFootnoteInterpolator);
		surviveFootnoteInterpolatorList.Add(new WaitAction(0.1f));
		surviveFootnoteInterpolatorList.Add(footnoteText.Show());

		// Same pattern with a slightly shorter x of 8.55, and no footnote marker.
		PositionInterpolation untilInterpolator2 = new PositionInterpolation(untilText.transform, new Vector3(8.55f, 0, 0), 0.2f, Ease.OutQuad);
		untilInterpolator2.useCurrentValueAsStart = true;
		ActionParallelList surviveInterpolator = new ActionParallelList();
		surviveInterpolator.Add(new TextMeshSetText(becomeHeroText.textMesh, "Survive as many levels"));
		surviveInterpolator.Add(untilInterpolator2);
		ActionList surviveInterpolatorList = new ActionList();
		surviveInterpolatorList.Add(surviveInterpolator);
		surviveInterpolatorList.Add(footnoteText.Hide());

		// SHOW CODE //

		float time = 0;

		ActionParallelList textContainer = new ActionParallelList();
		textContainer.Add(becomeHeroText.Show());
		time += 0.09f;
		textContainer.AddWithDelay(untilText.Show(), time);
		time += 0.09f;
		textContainer.AddWithDelay(thingsText.Show(), time);
		time += 0.09f;
		textContainer.AddWithDelay(gettheText.Show(), time);
		time += 0.8f;
		// The words show at 0, 0.09, 0.18 and 0.27 s, and the quoted word at 1.07 s.
		textContainer.AddWithDelay(intenseTest.Show(), time);

		time = 0;
		ActionParallelList showText = new ActionParallelList();
		showText.Add(textContainer);

		// Real time and locked against override, so the hide runs at normal speed even while a
		// time multiplier is active.
		hideSurviviveUntilThingsGetIntense = new ActionParallelList();
		hideSurviviveUntilThingsGetIntense.timeMode = TimeMode.Real;
		hideSurviviveUntilThingsGetIntense.timeOptionsCanBeOverriden = false;
		hideSurviviveUntilThingsGetIntense.Add(becomeHeroText.Hide());
		hideSurviviveUntilThingsGetIntense.Add(untilText.Hide());
		hideSurviviveUntilThingsGetIntense.Add(thingsText.Hide());
		hideSurviviveUntilThingsGetIntense.Add(gettheText.Hide());
		hideSurviviveUntilThingsGetIntense.Add(intenseTest.Hide());

		time = 0;
		ActionList everythingFinal = new ActionList();
		// OnNextStep runs before the shared wrapper so that the wrapper plays the countdown for
		// the step it has just installed.
		everythingFinal.Add(new DelegateAction(OnNextStep));
		everythingFinal.Add(updateCountDownAction);

		ActionParallelList super = new ActionParallelList();
		// Detaches the step circle at segment start. The hide list, step advance and words all
		// start at the same moment.
		super.Add(new SetParentAction(stepsCircle.transform, null));
		super.AddWithDelay(startTheGameHide, time);
		super.AddWithDelay(everythingFinal, time);
		super.AddWithDelay(showText, time);

		return super;
	}

	/// <summary>
	/// Builds the "die in a cool way" segment. It creates the five-replay card carrousel, slides
	/// the live scenario out, and swaps the stopwatch to the second label. It uses the hide list
	/// from the previous segment.
	/// </summary>
	lemon.Action GenerateDieInACoolWayAction()
	{
		Vector3 scrollOffset = Vector3.left * 0.4f;
		Vector3 scrollOffsetB = Vector3.up * 0.6f;
		float delay = 0.4f;
		Vector3 scrollOffsetC = Vector3.down * 0.6f;
		Ease cestaEase = Ease.OutBackLight;
		Vector3 centerInPixels2 = new Vector3(0.58f, 0.52f, 0);

		// CREATE CONTAINER TEXT IN PRESENTATION //
		Transform container2 = new GameObject("DieCool").transform;
		container2.parent = textParent;
		container2.ResetLocal();
		container2.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
		container2.localPosition += centerInPixels2;

		TextObject dieText = CreateText("Die", FontType.CorbertRegular);
		dieText.transform.parent = container2;
		dieText.transform.localPosition = new Vector3(0,0,0);
		dieText.textMesh.anchor = TextAnchor.MiddleLeft;
		dieText.textMesh.fontSize = 100;
		dieText.transform.localScale = Vector3.one * 0.25f * 0.3f;
		// The first word takes a full 1 s to show, and it enters from above instead of from the
		// left.
		dieText.GenerateFadeMovementShow3(delay, 1, Ease.OutCubic, Ease.OutCubic, scrollOffsetB, scrollOffsetC);

		TextObject inText = CreateText("in", "in2", FontType.CorbertRegular);
		CopyTextProperties(dieText, inText);
		// Words in this segment get explicit x offsets in the container rather than helper
		// placement.
		inText.transform.localPosition = new Vector3(1.41f, 0,0);
		inText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scrollOffset, scrollOffsetC);

		TextObject aText = CreateText("a", FontType.CorbertRegular);
		CopyTextProperties(dieText, aText);
		aText.transform.localPosition = new Vector3(2.276f,0,0);
		aText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scrollOffset, scrollOffsetC);

		TextObject coolText = CreateText("cool", FontType.CorbertRegular);
		CopyTextProperties(dieText, coolText);
		coolText.transform.localPosition = new Vector3(2.94f,0,0);
		// These three middle words use the lighter back-ease entrance from above.
		coolText.GenerateFadeMovementShow3(delay, 0.4f, cestaEase, Ease.OutCubic, scrollOffsetB, scrollOffsetC);

		TextObject dramaticText = CreateText("dramatic", FontType.CorbertRegular);
		CopyTextProperties(dieText, dramaticText);
		dramaticText.transform.localPosition = new Vector3(4.77f,0,0);
		dramaticText.GenerateFadeMovementShow3(delay, 0.4f, cestaEase, Ease.OutCubic, scrollOffsetB, scrollOffsetC);

		TextObject sloMoText = CreateText("slow-mo", FontType.CorbertRegular);
		CopyTextProperties(dieText, sloMoText);
		sloMoText.transform.localPosition = new Vector3(8.18f,0,0);
		sloMoText.GenerateFadeMovementShow3(delay, 0.6f, cestaEase, Ease.OutCubic, scrollOffsetB, scrollOffsetC);

		TextObject wayText = CreateText("way", FontType.CorbertRegular);
		CopyTextProperties(dieText, wayText);
		wayText.transform.localPosition = new Vector3(11.67f,0,0);
		wayText.GenerateFadeMovementShow3(delay, 0.2f, Ease.OutCubic, Ease.OutCubic, scrollOffset, scrollOffsetC);



		// SHOW CODE //

		float time = 0;

		ActionParallelList roundedAppearAction = new ActionParallelList();
		// Real time and locked, so the word timings hold while the slow motion in this segment
		// runs.
		roundedAppearAction.timeMode = TimeMode.Real;
		roundedAppearAction.timeOptionsCanBeOverriden = false;

		float tt = 0.6f;

		roundedAppearAction.Add(dieText.Show());
		time += tt;
		// The words show at 0, 0.6, 0.68, 1.02, 1.36, 1.70 and 2.10 s: the first gap is 0.6 and
		// later gaps are 0.08, 0.34 and 0.40.
		roundedAppearAction.AddWithDelay(inText.Show(), time);
		time += 0.08f;
		roundedAppearAction.AddWithDelay(aText.Show(), time);
		time += 0.34f;
		roundedAppearAction.AddWithDelay(coolText.Show(), time);
		time += 0.34f;
		roundedAppearAction.AddWithDelay(dramaticText.Show(), time);
		time += 0.34f;
		roundedAppearAction.AddWithDelay(sloMoText.Show(), time);
		time += 0.42f - 0.02f;
		roundedAppearAction.AddWithDelay(wayText.Show(), time);

		hideDieCool = new ActionParallelList();
		hideDieCool.Add(dieText.Hide());
		hideDieCool.Add(inText.Hide());
		hideDieCool.Add(aText.Hide());
		hideDieCool.Add(coolText.Hide());
		hideDieCool.Add(dramaticText.Hide());
		hideDieCool.Add(sloMoText.Hide());
		hideDieCool.Add(wayText.Hide());




		// THE ANGLE CHANGE //



		Vector3 localGameplayScenarioDirection = Vector3.left * 20;
		// Scenario, players and enemies all shift 20 to the left over 0.8 s with the same ease, so
		// they stay aligned.
		float moveOutTime = 0.8f;
		Ease moveOutEase = Ease.OutQuadCubic;

		ActionParallelList moveOutScenario = new ActionParallelList();
		moveOutScenario.name = "moveOutScenario";
		moveOutScenario.Add(new PositionInterpolationRelative(Game.Get().GetScenarioArea().transform,
															  localGameplayScenarioDirection,
															  moveOutTime, moveOutEase
															 ));
		moveOutScenario.Add(new PositionInterpolationRelative(PlayerManager.main.transform,
															  localGameplayScenarioDirection,
															  moveOutTime, moveOutEase
															 ));

		moveOutScenario.Add(new PositionInterpolationRelative(EnemyManager.main.transform,
															  localGameplayScenarioDirection,
															  moveOutTime, moveOutEase
															 ));


		// At 0.8 s, when the slide ends, the scenario transform is set to x = -200.
		moveOutScenario.AddWithDelay(new SetPositionAction(Game.Get().GetScenarioArea().transform,
															  Vector3.left * 200,false
															 ),0.8f);


		// PART 3 //

		int num = 5;
		ReplayScenario.ReplayInfo[] replayInfos = new ReplayScenario.ReplayInfo[num];
		float[] replayScale = new float[num];
		// Passed to Init together with the infos and scales. Index i of replayInfos and
		// replayScale describes the i-th card.
		float[] replayPlayerScale = new float[num];

		replayInfos[0] = new ReplayScenario.ReplayInfo();
		replayInfos[0].levelPath = "waves/trailer/TrailerIINMainDie1";
		replayInfos[0].replayPath = "/TrailerIIN/Die2New";
		// Each replay starts partway into its recording: 5 s, 2.7 s, 0.7 s, 4.5 s and 4.5 s in.
		replayInfos[0].startTime = 5f;
		replayScale[0] = 0;
		replayPlayerScale[0] = 8;

		replayInfos[1] = new ReplayScenario.ReplayInfo();
		replayInfos[1].levelPath = "waves/trailer/TrailerIINMainDie1";
		replayInfos[1].replayPath = "/TrailerIIN/Die3New";
		replayInfos[1].startTime = 2.7f;
		replayScale[1] = 0;
		replayPlayerScale[0] = 8;

		replayInfos[2] = new ReplayScenario.ReplayInfo();
		replayInfos[2].levelPath = "waves/trailer/TrailerIINMainDie1";
		replayInfos[2].replayPath = "/TrailerIIN/Beat";
		replayInfos[2].startTime = 0.7f;
		replayScale[2] = 2f;
		replayPlayerScale[0] = 2f;

		replayInfos[3] = new ReplayScenario.ReplayInfo();
		replayInfos[3].levelPath = "waves/trailer/TrailerIINTwitch";
		replayInfos[3].replayPath = "/TrailerIIN/twitch5";
		replayInfos[3].startTime = 4.5f;
		replayScale[3] = 4.4f;
		replayPlayerScale[0] = 2f;

		replayInfos[4] = new ReplayScenario.ReplayInfo();
		replayInfos[4].levelPath = "waves/trailer/TrailerIINMulti2";
		replayInfos[4].replayPath = "/TrailerIIN/Friends5";
		replayInfos[4].startTime = 4.5f;
		replayScale[4] = 100;
		replayPlayerScale[0] = 8;

		m_replaysCarrousel = ReplaysCarrousel.GenerateObject();
		m_replaysCarrousel.showMode = ReplaysCarrousel.ShowMode.Cards;
		m_replaysCarrousel.showTime = 2.2f;
		m_replaysCarrousel.easeStyleIn = Ease.InQuadCubic;
		m_replaysCarrousel.moveInTime = 1.0f;
		m_replaysCarrousel.easeStyleOut = Ease.OutQuadCubic;
		m_replaysCarrousel.moveOutTime = 0.8f;
		// Show time, move-in/out eases and durations, spacing factor and target scale of the
		// cards. These must be set before Init, which receives the data.
		m_replaysCarrousel.timeBetweenReplaysFactor = 0.62f;
		m_replaysCarrousel.scaleTarget = 6.6f;
		m_replaysCarrousel.mandangaLoca = false;
		m_replaysCarrousel.Init(replayInfos, replayScale, replayPlayerScale);
		m_replaysCarrousel.transform.localScale = Vector3.one * 1;
		m_replaysCarrousel.transform.localPosition = Vector3.up * 0.41f;
		// Prewarmed immediately at build time.
		m_replaysCarrousel.Prewarm().Execute();

		Color backgroundColor2 = StyleManager.currentPalette.special;
		// Special palette color with the background info alpha from StyleManager.
		backgroundColor2 = new Color(backgroundColor2.r, backgroundColor2.g, backgroundColor2.b, StyleManager.Get().GetBackgroundInfoAlpha());

		// EPIC TRIANGLES //
		Triangle triangle1 = Resources.Load("triangle", typeof(Triangle)) as Triangle;
		// Resources.Load with `as` yields null if the prefab is missing; Instantiate would then
		// fail.
		Triangle arrow = GameObject.Instantiate(triangle1);
		arrow.Init();
		arrow.transform.position = new Vector3(-0.5f,0f,0.2f) + Vector3.up * 0.248f;
		// Rotated 270 degrees about Z and collapsed: both edge positions start at 0.
		arrow.transform.Rotate(Vector3.forward * 270);
		arrow.GetComponent<Renderer>().material.color = backgroundColor2;
		arrow.topPos = 0;
		arrow.downPos = 0;
		arrow.overture = 0.3f * Mathf.PI; // 54º

		ActionParallelList setToZero = new ActionParallelList();
		setToZero.Add(new Triangle.SetEdgeAction(arrow, Vertical.Top, 0));
		setToZero.Add(new Triangle.SetEdgeAction(arrow, Vertical.Down, 0));
		
		ActionParallelList arrowAppear = new ActionParallelList();
		arrowAppear.Add(setToZero);
		arrowAppear.Add(arrow.MoveTop(1.2f, 0.3f, Ease.OutBack));
		// Edges reset to 0, the top edge extends to 1.2 over 0.3 s, and the down edge follows 0.4
		// s later over 0.2 s.
		arrowAppear.Add(new DelayedAction(arrow.MoveDown(1.2f, 0.2f, Ease.InCirc), 0.4f));

		time = 0;

		ActionList resumableActionOne = new ActionList();
		resumableActionOne.Add(new DelegateAction(OnNextStep));
		resumableActionOne.Add(updateCountDownAction);

		GameObject nothingObject = new GameObject();
		// Slows time to 0.12 on a key object of its own and freezes the stopwatch, then restores
		// time 0.4 s later.
		ActionList actionList = new ActionList();
		actionList.Add(new MultiplyTimeAction(nothingObject, 0.12f));
		actionList.Add(new DelegateAction(StopStopWatch));
		actionList.Add(new WaitAction(0.4f));
		actionList.Add(new FinishTimeMultiplierAction(nothingObject));

		ActionParallelList secondParallel = new ActionParallelList();
		// At 0 s: step advance, hide of the previous caption, new words and slow motion.
		secondParallel.AddWithDelay(resumableActionOne, time);
		secondParallel.AddWithDelay(hideSurviviveUntilThingsGetIntense, time);
		secondParallel.AddWithDelay(roundedAppearAction, time);
		secondParallel.AddWithDelay(actionList, time);
		time += 0.18f;
		// Cards at 0.18 s, scenario slide at 0.38 s, and the stopwatch swap to the second label at
		// 0.48 s.
		secondParallel.AddWithDelay(new ExecuteAction(m_replaysCarrousel.Show()), time);
		time += 0.2f;
		secondParallel.AddWithDelay(moveOutScenario, time);
		time += 0.1f;
		secondParallel.AddWithDelay(m_swapStopWatchToB, time);

		return secondParallel;
	}

	/// <summary>
	/// Builds the "repeat" segment: three stacked copies of the same word swap in turn while the
	/// step-circle border spins three times. It uses hideDieCool from the die segment and stores
	/// hideRepeatText for the next one.
	/// </summary>
	lemon.Action GenerateRepeatAction()
	{
		// REPEAT x3 //
		Vector3 scaleOutOffset = Vector3.left * 0.6f;
		Vector3 scrollOffset = Vector3.down * 0.6f;
		float delay = 0.4f;
		Vector3 scrollOffsetB = Vector3.down * 0.6f;
		Vector3 centerInPixels2 = new Vector3(0.58f, 0.52f, 0);

		// CREATE CONTAINER TEXT IN PRESENTATION //
		Transform container = new GameObject("Repeat x3").transform;
		container.parent = textParent;
		container.ResetLocal();
		container.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
		container.localPosition += centerInPixels2;

		TextObject repeatText = CreateText("Repeat", FontType.CorbertRegular);
		repeatText.transform.parent = container;
		repeatText.transform.localPosition = new Vector3(0, 0, 0);
		repeatText.textMesh.anchor = TextAnchor.MiddleLeft;
		repeatText.textMesh.fontSize = 100;
		repeatText.transform.localScale = Vector3.one * 0.25f * 0.3f;
		repeatText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutQuad, Ease.OutQuad, scaleOutOffset, scrollOffsetB);

		TextObject repeatText2 = CreateText("Repeat", "Repeat2", FontType.CorbertRegular);
		CopyTextProperties(repeatText, repeatText2);
		// The second and third copies share the first copy's position, so showing one copy and
		// hiding another looks like the word replaying in place.
		repeatText2.transform.localPosition = repeatText.transform.localPosition;
		repeatText2.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffset, scrollOffsetB);

		TextObject repeatText3 = CreateText("Repeat", "Repeat3", FontType.CorbertRegular);
		CopyTextProperties(repeatText, repeatText3);
		repeatText3.transform.localPosition = repeatText.transform.localPosition;
		repeatText3.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffset, scrollOffsetB);

		hideRepeatText = new ActionParallelList();
		hideRepeatText.Add(repeatText.Hide());
		hideRepeatText.Add(repeatText2.Hide());
		hideRepeatText.Add(repeatText3.Hide());

		float timeUp = 0.8f;
		// Gap per stage is a full turn divided by numStages: with 6 stages, 2π/6 ≈ 1.047 rad, and
		// the wide gap is 3.5 times that, ≈ 3.665. numStages is cast to float by the division, so
		// 0 stages gives infinity rather than an exception.
		float spaceSmall = Mathf.PI * 2 / stepsCircle.numStages * 1;
		float spaceBig = spaceSmall * 3.5f;

		Circle.SpaceInterpolation circleUp2 = new Circle.SpaceInterpolation(stepsCircle.borderCircle, 
												  spaceSmall, 
												  spaceBig,
												  timeUp * 0.4f, Ease.OutQuad);
		// The gap widens over 0.32 s and then narrows back over 0.32 s, ending at the original
		// spacing.
		Circle.SpaceInterpolation circleDown2 = new Circle.SpaceInterpolation(stepsCircle.borderCircle, 
												  spaceBig, 
												  spaceSmall,
												  timeUp * 0.4f, Ease.OutQuad);
		ActionList circleSpace = new ActionList();
		circleSpace.Add(circleUp2);
		circleSpace.Add(circleDown2);
		
		ActionParallelList borderSpin = new ActionParallelList();
		// The border turns 0 to 355 degrees on Z over 0.8 s while its gap widens and narrows.
		borderSpin.Add(new RotationInterpolationEuler(stepsCircle.borderCircle.transform, Vector3.zero, Vector3.forward * 355, timeUp, Ease.OutQuad));
		borderSpin.Add(circleSpace);

		ActionList borderSpinList = new ActionList();
		borderSpin.timeOptionsCanBeOverriden = false;
		borderSpin.timeMode = TimeMode.Real;
		borderSpinList.Add(borderSpin);
		// The final set snaps the border back to zero rotation after each spin.
		borderSpinList.Add(new SetRotationAction(stepsCircle.borderCircle.transform, Vector3.zero, true));

		float tp = 0;
		ActionList everythingFinal2 = new ActionList();
		everythingFinal2.Add(new DelegateAction(OnNextStep));
		everythingFinal2.Add(updateCountDownAction);

		GameObject firstFreezeObject = new GameObject();
		ActionList actionList = new ActionList();
		// Two separate key objects let each short slow-motion burst (0.18 speed, waits of 0.12 s
		// and 0.1 s) be finished on its own. Each burst also stops the stopwatch.
		actionList.Add(new MultiplyTimeAction(firstFreezeObject, 0.18f));
		actionList.Add(new DelegateAction(StopStopWatch));
		actionList.Add(new WaitAction(0.12f));
		actionList.Add(new FinishTimeMultiplierAction(firstFreezeObject));

		GameObject secondFreezeObject = new GameObject();
		ActionList actionList2 = new ActionList();
		actionList2.Add(new MultiplyTimeAction(secondFreezeObject, 0.18f));
		actionList2.Add(new DelegateAction(StopStopWatch));
		actionList2.Add(new WaitAction(0.1f));
		actionList2.Add(new FinishTimeMultiplierAction(secondFreezeObject));

		ActionParallelList super = new ActionParallelList();
		super.AddWithDelay(everythingFinal2, tp);
		super.AddWithDelay(hideDieCool, tp);
		super.Add(borderSpinList);
		super.AddWithDelay(repeatText.Show(), tp);
		tp += 2.08f;
		// The first freeze comes at 2.08 s and the spin at 2.42 s. At 2.62 s the second copy
		// replaces the first.
		super.AddWithDelay(actionList, tp);
		tp += 0.34f;
		super.AddWithDelay(borderSpinList, tp);
		tp += 0.2f;
		super.AddWithDelay(repeatText.Hide(), tp);
		super.AddWithDelay(repeatText2.Show(), tp);
		tp += 1.69f;
		// The second freeze comes at 4.31 s and the spin at 4.91 s. At 5.11 s the third copy
		// replaces the second.
		super.AddWithDelay(actionList2, tp);
		tp += 0.6f;
		super.AddWithDelay(borderSpinList, tp);
		tp += 0.2f;
		super.AddWithDelay(repeatText2.Hide(), tp);
		super.AddWithDelay(repeatText3.Show(), tp);

		return super;
	}

	/// <summary>
	/// Builds the "beat your record" segment: the record player wins the winner square, a dark
	/// panel slides in with a playing GIF frame, and then an 8-bar leaderboard icon where the
	/// bottom bar climbs to the top. It reads the card carrousel and m_timerTextB, and it creates
	/// alsoText.
	/// </summary>
	lemon.Action BeatYourRecord()
	{

		Vector3 scrollOffsetBecome = Vector3.forward * 0.6f;
		float delayBecome = 0.4f;
		Vector3 scrollOffsetBecomeB = Vector3.right * 0.7f;
		Vector3 centerInPixels = new Vector3(0.58f, 0.52f, 0);

		// CREATE CONTAINER TEXT IN PRESENTATION //
		Transform container = new GameObject("Beat your Record").transform;
		container.parent = textParent;
		container.ResetLocal();
		container.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
		container.localPosition += centerInPixels;

		TextObject becomeAHeroTextAr = CreateText("Beat", FontType.CorbertRegular);
		becomeAHeroTextAr.transform.parent = container;
		becomeAHeroTextAr.transform.localPosition = new Vector3(0, 0, 0);
		becomeAHeroTextAr.textMesh.anchor = TextAnchor.MiddleLeft;
		becomeAHeroTextAr.textMesh.fontSize = 100;
		becomeAHeroTextAr.transform.localScale = Vector3.one * 0.25f * 0.3f;
		// These three words take the offsets as they stand here. Later reassignments of the same
		// locals affect only the text created after them.
		becomeAHeroTextAr.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);

		TextObject heroTextAr = CreateText("your", FontType.CorbertRegular);
		CopyTextProperties(becomeAHeroTextAr, heroTextAr);
		heroTextAr.transform.localPosition = new Vector3(1.927f,0,0);
		heroTextAr.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);

		TextObject heroTextAr2 = CreateText("record", FontType.CorbertRegular);
		CopyTextProperties(becomeAHeroTextAr, heroTextAr2);
		heroTextAr2.transform.localPosition = new Vector3(3.775f,0,0);
		heroTextAr2.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);


		// SHOW CODE //

		float time = 0;

		ActionParallelList roundedAppearAction = new ActionParallelList();
		roundedAppearAction.timeMode = TimeMode.Real;
		roundedAppearAction.timeOptionsCanBeOverriden = false;

		float textTime = 0.5f;

		roundedAppearAction.Add(becomeAHeroTextAr.Show());
		time += textTime;
		// The words show at 0, 0.5 and 1.0 s.
		roundedAppearAction.AddWithDelay(heroTextAr.Show(), time);
		time += textTime;
		roundedAppearAction.AddWithDelay(heroTextAr2.Show(), time);

		hideBeatYourRecord = new ActionParallelList();
		hideBeatYourRecord.timeMode = TimeMode.Real;
		hideBeatYourRecord.timeOptionsCanBeOverriden = false;
		hideBeatYourRecord.Add(becomeAHeroTextAr.Hide());
		hideBeatYourRecord.Add(heroTextAr.Hide());
		hideBeatYourRecord.Add(heroTextAr2.Hide());

		// Player 0 of card replay 2. The carrousel must have been built with at least three
		// replays.
		PlayerStats recordPlayer = m_replaysCarrousel.GetReplayScenario(2).playerManager.allPlayers[0];


		ActionParallelList winnerSquareGain = new ActionParallelList();
		winnerSquareGain.Add(new LemonObject.ColorObjectInterpolation(m_timerTextB, StyleManager.currentPalette.attack, 0.4f, Ease.Explosion));
		winnerSquareGain.Add(new DelegateAction(HackPow));
		// Recolors the second timer, activates winning square 0, points it at the record player
		// and plays the gain sound, all at once.
		winnerSquareGain.Add(new WinnerSquareSetTargetAction(Game.Get().GetWinningSquares()[0], recordPlayer.transform));
		winnerSquareGain.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.GainWinnerSquare));

		// OVER GAMEPLAY AREA //
		QuadContour quadContour = new QuadContour();
		float heightt = 1.35f;

		quadContour.quadVertices[0] = new Vector3(-2, heightt, 0);
		quadContour.quadVertices[1] = new Vector3(12, heightt, 0);
		quadContour.quadVertices[2] = new Vector3(-1, -heightt, 0);
		// The panel is 2 × 1.35 = 2.7 tall. Its top edge runs from x -2 to 12 and its bottom edge
		// from -1 to 12.
		quadContour.quadVertices[3] = new Vector3(12, -heightt, 0);

		float amountBlackOut = 0.98f;
		// 98% of the way from the special color to the background color, so the panel is almost
		// background-colored.
		Color leaderboardsBackgroundColor = Color.Lerp(StyleManager.currentPalette.special, StyleManager.currentPalette.background, amountBlackOut);
		Shape bgShape =  Shape.GenerateGameObject();
		bgShape.SetOutContour(quadContour);
		bgShape.color = leaderboardsBackgroundColor;
		bgShape.transform.localPosition = new Vector3(10, 0, -4);
		bgShape.transform.localScale = new Vector3(1,1,1);

		float panelSlideTime = 0.4f;
		Ease panelSlideEase = Ease.Explosion;
		float cameraOffset = -0.95f;
		float cameraInTime = 2.8f;
		float cameraOutTime = 0.8f;
		float textLineHeight = 0.55f;

		// Slides from x 8.4 to -5 over 0.4 s, with an explicit start.
		PositionInterpolation leaderBoardsAppear = new PositionInterpolation(bgShape.transform, new Vector3(8.4f, 0,-4),new Vector3(-5 , 0, -4), panelSlideTime, panelSlideEase);

		MovieTexture movie = PromotionPrefabs.Get().gifMovie;

		MovieTextureFrame spriteFrame = MovieTextureFrame.GenerateGameObject(movie);
		spriteFrame.transform.SetParentAndReset(bgShape.transform);
		spriteFrame.transform.transform.localPosition = new Vector3(6.43f, 0,-0.84f);
		spriteFrame.transform.localScale = Vector3.one * 1.8f;
		spriteFrame.material.shader = ShaderUtils.unlit;
		spriteFrame.GenerateFadeMovementShow3(0.2f, 0.2f, Ease.Explosion, Ease.Explosion, Vector3.forward);
		spriteFrame.color = new Color(1, 1, 1, 0);
		spriteFrame.audioSource.enabled = false;
		// The GIF frame starts transparent, muted and inactive. ActivateAndShowAction later turns
		// it on.
		spriteFrame.gameObject.SetActive(false);

		scrollOffsetBecome = Vector3.forward;
		// From here on, the GIF and leaderboard words enter from 1 unit forward with no show
		// delay.
		delayBecome = 0;

		Transform gifTextHandler = new GameObject("And get an awesome GIF").transform;
		gifTextHandler.parent = bgShape.transform;
		gifTextHandler.ResetLocal();
		gifTextHandler.localPosition = new Vector3(4.6f, 0.4111111f, -0.28f);
		// Child of the panel, so the GIF words slide in with it.
		gifTextHandler.localScale = new Vector3(0.54f, 0.54f, 0.54f);

		TextObject headerA2 = CreateText("Get", FontType.CorbertMedium);
		headerA2.transform.parent = gifTextHandler;
		headerA2.transform.localPosition = new Vector3(-1.119f, textLineHeight, 0);
		// Right-anchored: "Get" and "awesome" end just left of "an" and "GIF", on two lines at y =
		// ±0.55.
		headerA2.textMesh.anchor = TextAnchor.MiddleRight;
		headerA2.textMesh.alignment = TextAlignment.Right;
		headerA2.textMesh.fontSize = 100;
		headerA2.transform.localScale = Vector3.one * 0.25f * 0.3f;
		headerA2.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);

		TextObject headerMin2 = CreateText("an", FontType.CorbertMedium);
		CopyTextProperties(headerA2, headerMin2);
		headerMin2.transform.localPosition = new Vector3(0, textLineHeight, 0);
		headerMin2.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);

		TextObject headerAction2 = CreateText("awesome", FontType.CorbertMedium);
		CopyTextProperties(headerA2, headerAction2);
		headerAction2.transform.localPosition = new Vector3(-1.45f, -textLineHeight, 0);
		headerAction2.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);

		TextObject headerGame2 = CreateText("GIF", FontType.CorbertMedium);
		CopyTextProperties(headerA2, headerGame2);
		headerGame2.transform.localPosition = new Vector3(0, -textLineHeight, 0);
		headerGame2.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);

		time = 0;
		ActionParallelList awesomeText = new ActionParallelList();
		awesomeText.Add(headerA2.Show());
		time += 0.22f;
		awesomeText.AddWithDelay(headerMin2.Show(), time);
		time += 0.22f;
		awesomeText.AddWithDelay(headerAction2.Show(), time);
		time += 0.22f;
		// The four GIF words show at 0, 0.22, 0.44 and 0.66 s. time keeps the value 0.66 after
		// this.
		awesomeText.AddWithDelay(headerGame2.Show(), time);

		// LEADERBOARDS //

		Transform leaderboardsHandler = new GameObject("Climb in the leaderboards").transform;
		leaderboardsHandler.parent = bgShape.transform;
		leaderboardsHandler.ResetLocal();
		leaderboardsHandler.localPosition = new Vector3(5.07f, 0.28f, -2.77f);
		leaderboardsHandler.localScale = new Vector3(0.4f, 0.4f, 0.4f);

		// Template only: its settings and position are copied to the shown words, and this object
		// itself is not in the show list.
		TextObject textObject = CreateText("And", "And4", FontType.CorbertMedium);
		textObject.transform.parent = leaderboardsHandler;
		textObject.transform.localPosition = new Vector3(-3.158f, textLineHeight, 0);
		textObject.textMesh.anchor = TextAnchor.MiddleLeft;
		textObject.textMesh.alignment = TextAlignment.Right;
		textObject.textMesh.fontSize = 100;
		textObject.transform.localScale = Vector3.one * 0.25f * 0.3f;
		textObject.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);
		SetStartSentence(textObject);

		TextObject textObject2 = CreateText("And", FontType.CorbertMedium);
		CopyTextProperties(textObject, textObject2);
		textObject2.transform.localPosition = textObject.transform.localPosition;
		textObject2.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);

		TextObject textObject3 = CreateText("be", FontType.CorbertMedium);
		CopyTextPropertiesAndSetPosition(textObject, textObject3);
		textObject3.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);

		TextObject textObject4 = CreateText("the", FontType.CorbertMedium);
		CopyTextPropertiesAndSetPosition(textObject, textObject4);
		textObject4.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);

		TextObject textObject5 = CreateText("first", FontType.CorbertMedium);
		CopyTextProperties(textObject, textObject5);
		// The highlighted word uses the attack color, a larger scale of 0.12, and a forward z of
		// -0.71.
		textObject5.SetOpaqueColor(StyleManager.currentPalette.attack);
		textObject5.transform.localPosition = new Vector3(-3.06f, -0.59f, -0.71f);
		textObject5.transform.localScale = Vector3.one * 0.12f;
		textObject5.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);

		TextObject textObject6 = CreateText("on", FontType.CorbertMedium);
		CopyTextProperties(textObject, textObject6);
		textObject6.transform.localPosition = new Vector3(-0.034f, -0.203f, 0);
		textObject6.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);

		TextObject textObject7 = CreateText("the", FontType.CorbertMedium);
		CopyTextProperties(textObject, textObject7);
		// Shares x with the earlier "the" so both line up in a column.
		textObject7.transform.localPosition = new Vector3(textObject4.transform.localPosition.x, -0.987f, 0);
		textObject7.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);

		TextObject textObject8 = CreateText("leaderboards", FontType.CorbertMedium);
		CopyTextProperties(textObject, textObject8);
		textObject8.transform.localPosition = new Vector3(-4.01f, -1.761f, 0);
		textObject8.GenerateFadeMovementShow3(delayBecome, 0.4f, Ease.OutQuad, Ease.OutQuad, scrollOffsetBecome, scrollOffsetBecomeB);

		Transform leaderboardIcon = new GameObject("Leaderboard Icon").transform;
		leaderboardIcon.SetParentAndReset(bgShape.transform);
		leaderboardIcon.localPosition = new Vector3(6.75f, 0.66f, -1.141f);

		ActionParallelList barsClimb = new ActionParallelList();
		ActionParallelList barsAppear = new ActionParallelList();
		ActionParallelList barsBounce = new ActionParallelList();
		Vector3 barOffset = Vector3.down * 0.2f;
		Vector3 barPosition = Vector3.zero;
		// Per-bar step sizes: climb moves shift 0.048 s earlier per bar, appearances come 0.08 s
		// apart, and bounces 0.034 s apart.
		float climbDelayStep = 0.048f;
		float appearDelayStep = 0.08f;
		float bounceDelayStep = 0.034f;
		// Appearance starts at 7 × 0.08 = 0.56 s, so bar i appears at 0.56 + 0.08i; bar 7 appears
		// at 1.12 s.
		float appearDelay = appearDelayStep * 7f;
		float bounceDelay = 0;

		// Bar i sits at y = -0.2i under the icon. Bars 0 to 6 step down one slot while bar 7, at y
		// = -1.4, climbs 1.4 to the top.
		for (int i = 0; i < 8; i++)
		{
			RoundedQuad bar = RoundedQuad.GenerateGameObject();
			bar.outWidth = 1.13f;
			bar.outHeight = 0.0408f;
			bar.inWidth = 0;
			bar.inHeight = 0;
			bar.outCornerRadius = 0.01f;
			bar.inCornerRadius = 0;
			bar.Init();
			bar.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
			bar.color = StyleManager.currentPalette.special;
			bar.color = new Color(bar.color.r, bar.color.g, bar.color.b, 0);
			bar.transform.SetParentAndReset(leaderboardIcon);
			bar.transform.localPosition = barPosition;
			// The alpha was set to zero just above, so each bar fades in from the left.
			bar.GenerateFadeMovementShow3(0.24f, 0.4f, Ease.OutQuad, Ease.OutSin, Vector3.left * 0.3f);
			barsAppear.AddWithDelay(bar.Show(), appearDelay);

			if (i < 7)
			{
				// time here still holds 0.66 from the GIF words. Bar 0 drops at 0.66 s, bar 1 at
				// 0.612 s, and bar 6 at 0.66 - 6 × 0.048 = 0.372 s.
				barsClimb.AddWithDelay(new PositionInterpolationRelative(bar.transform, barOffset, 0.2f, Ease.OutQuad), time);
				time -= climbDelayStep;

				// The bounce depth goes from 0.34 for bar 0 to about 0.323 for bar 6. Each bounce
				// goes toward the camera and back.
				Vector3 bounceOffset = Vector3.back * Mathf.Lerp(0.34f, 0.32f, i / 7f);
				ActionList bounce = new ActionList();
				bounce.Add(new PositionInterpolationRelative(bar.transform, bounceOffset, 0.14f, Ease.Explosion));
				bounce.Add(new PositionInterpolationRelative(bar.transform, -bounceOffset, 0.12f, Ease.InQuad));
				barsBounce.AddWithDelay(bounce, bounceDelay);
			}

			if (i == 7)
			{
				float climbTime = 0.9f;
				float jumpHeight = 1.2f;

				ActionList jump = new ActionList();
				// The climbing bar hops 1.2 toward the camera in 0.63 s and returns in 0.27 s,
				// matching the 0.9 s climb.
				jump.Add(new PositionInterpolationRelative(bar.transform, Vector3.back * jumpHeight, climbTime * 0.7f, Ease.OutQuad));
				jump.Add(new PositionInterpolationRelative(bar.transform, Vector3.forward * jumpHeight, climbTime * 0.3f, Ease.InCubic));

				RoundedQuad glow = RoundedQuad.GenerateGameObject();
				glow.outWidth = bar.outWidth;
				glow.outHeight = bar.outHeight;
				// The glow ring is 0.03 narrower and 0.0075 shorter inside, leaving a thin outline
				// around the bar.
				glow.inWidth = glow.outWidth - 0.03f;
				glow.inHeight = glow.outHeight - 0.0075f;
				glow.outCornerRadius = bar.outTopRightCornerRadius;
				glow.MakeInsideRadiusRelativeToOutside();
				glow.Init();
				glow.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
				glow.color = StyleManager.currentPalette.attack;
				glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, 0);
				glow.transform.SetParentAndReset(bar.transform);

				ActionParallelList glowAction = new ActionParallelList();
				// The glow grows to (1.4, 5.6, 1) over 0.2 s while it fades from alpha 1 to 0.
				glowAction.Add(new ScaleInterpolation(glow.transform, new Vector3(1.4f, 5.6f, 1), 0.2f, Ease.OutQuadCubic));
				glowAction.Add(new ActivateGameObject(glow.gameObject, true));
				glowAction.Add(new LemonObject.ColorAlphaObjectInterpolation(glow, 1, 0, 0.2f, Ease.Linear));

				barsClimb.Add(new PositionInterpolationRelative(bar.transform, -barOffset * 7f, climbTime, Ease.OutQuad));
				barsClimb.Add(new LemonObject.ColorObjectInterpolation(bar, StyleManager.currentPalette.attack, 0.2f, Ease.Explosion));
				barsClimb.Add(jump);
				// The shake at 0.891 s lands just before the climb ends. The bounce and glow start
				// exactly at 0.9 s.
				barsClimb.AddWithDelay(new ShakeCameraAction(0.05f, 18f, 0.06f), climbTime * 0.99f);
				barsClimb.AddWithDelay(barsBounce, climbTime);
				barsClimb.AddWithDelay(glowAction, climbTime);
			}

			barPosition += barOffset;
			appearDelay += appearDelayStep;
			bounceDelay += bounceDelayStep;
		}

		time = 0;
		ActionParallelList leaderboardsText = new ActionParallelList();
		leaderboardsText.AddWithDelay(textObject2.Show(), time);
		time += 0.22f;
		leaderboardsText.AddWithDelay(textObject3.Show(), time);
		time += 0.22f;
		leaderboardsText.AddWithDelay(textObject4.Show(), time);
		time += 0.22f;
		leaderboardsText.AddWithDelay(textObject5.Show(), time);
		time += 0.22f;
		leaderboardsText.AddWithDelay(textObject6.Show(), time);
		time += 0.22f;
		leaderboardsText.AddWithDelay(textObject7.Show(), time);
		time += 0.22f;
		// Leaderboard words show 0.22 s apart, from 0 to 1.32 s.
		leaderboardsText.AddWithDelay(textObject8.Show(), time);

		time = 0;
		ActionParallelList gifSequence = new ActionParallelList();
		gifSequence.Add(leaderBoardsAppear);
		// The camera moves to z = -(14.8 - 0.95) = -13.85 over 2.8 s, closer than the exit
		// position.
		gifSequence.Add(new CameraPositionInterpolation(Vector3.back * (cameraFar + cameraOffset), cameraInTime, Ease.Explosion));
		time += 0.4f;
		gifSequence.AddWithDelay(awesomeText, time);
		time += 1.2f;
		// The GIF text comes at 0.4 s and the GIF at 1.6 s.
		gifSequence.AddWithDelay(new ActivateAndShowAction(spriteFrame), time);
		gifSequence.AddWithDelay(spriteFrame.GetPlayAction(), time);
		time += 2f;
		// At 3.6 s the GIF and its text slide 9 to the left together to make room for the
		// leaderboard.
		gifSequence.AddWithDelay(new PositionInterpolationRelative(gifTextHandler, Vector3.left * 9f, 0.4f, Ease.OutQuad), time);
		gifSequence.AddWithDelay(new PositionInterpolationRelative(spriteFrame.transform, Vector3.left * 9f, 0.4f, Ease.OutQuad), time);
		time += 0.2f;
		gifSequence.AddWithDelay(leaderboardsText, time);
		time += 0.4f;
		gifSequence.AddWithDelay(barsAppear, time);
		time += 1.4f;
		// Leaderboard text comes at 3.8 s, bars appear at 4.2 s and the bars climb at 5.6 s.
		gifSequence.AddWithDelay(barsClimb, time);

		ActionParallelList leaderboardsOut = new ActionParallelList();
		leaderboardsOut.Add(new PositionInterpolationRelative(bgShape.transform, new Vector3(-13.5f, 0, 0), panelSlideTime, panelSlideEase));
		// The panel leaves by 13.5 to the left, the camera goes to z = -15.75, and the step circle
		// drops by 1.
		leaderboardsOut.Add(new CameraPositionInterpolation(Vector3.back * (cameraFar - cameraOffset), cameraOutTime, Ease.OutQuad));
		leaderboardsOut.Add(hideBeatYourRecord);
		leaderboardsOut.Add(new PositionInterpolationRelative(stepsCircle.transform, Vector3.down, 0.2f, Ease.OutQuad));

		ActionList leaderboardsSequence = new ActionList();
		leaderboardsSequence.timeMode = TimeMode.Real;
		// Real time and locked. The sequence waits 0.9 s after the GIF part before the exit.
		leaderboardsSequence.timeOptionsCanBeOverriden = false;
		leaderboardsSequence.Add(gifSequence);
		leaderboardsSequence.Add(new WaitAction(0.9f));
		leaderboardsSequence.Add(leaderboardsOut);

		alsoText = CreateText("Also!", FontType.CorbertRegular);
		alsoText.transform.parent = textParent;
		// Placed directly under textParent with the caption z but without the usual center offset.
		// It enters from 4 to the left over a 0.8 s delay.
		alsoText.transform.localPosition = new Vector3(-5.21f, -6.61f, -cameraFar + 11.68f);
		alsoText.textMesh.fontSize = 100;
		alsoText.transform.localScale = Vector3.one * 0.25f * 0.3f;
		alsoText.GenerateFadeMovementShow3(0.8f, 0.4f, Ease.CenterQuartic, Ease.OutCubic, Vector3.left * 4f, Vector3.left * 2f);
		SetStartSentence(alsoText);

		time = 0;
		ActionList resumableActionOne = new ActionList();
		resumableActionOne.Add(new DelegateAction(OnNextStep));
		resumableActionOne.Add(updateCountDownAction);

		GameObject nothingObject = new GameObject();
		ActionList actionList = new ActionList();
		// Slows time to 0.14 for a 1.3 s wait, without stopping the stopwatch.
		actionList.Add(new MultiplyTimeAction(nothingObject, 0.14f));
		actionList.Add(new WaitAction(1.3f));
		actionList.Add(new FinishTimeMultiplierAction(nothingObject));

		ActionParallelList secondParallel = new ActionParallelList();
		secondParallel.AddWithDelay(resumableActionOne, time);
		secondParallel.AddWithDelay(hideRepeatText, time);
		// At 0 s: step advance, hide of the repeat words and the winner square gain.
		secondParallel.AddWithDelay(winnerSquareGain, time);
		time += 0.2f;
		secondParallel.AddWithDelay(actionList, time);
		secondParallel.AddWithDelay(roundedAppearAction, time);
		time += 0.3f;
		// Slow motion and words come at 0.2 s and the leaderboard at 0.5 s. At 1.6 s the stopwatch
		// swaps to label A and the standalone word appears.
		secondParallel.AddWithDelay(leaderboardsSequence, time);
		time += 1.1f;
		secondParallel.AddWithDelay(m_swapStopWatchToA, time);
		secondParallel.AddWithDelay(new ExecuteAction(alsoText.Show()), time);

		return secondParallel;
	}

	/// <summary>
	/// Builds the chat-integration segment: a scrolling chat filled with scripted messages and a
	/// crowd vote with fake votes, then both are cleared. It stores the hide list used by the
	/// bring-friends segment.
	/// </summary>
	lemon.Action GenerateTwitchIntegrationAction()
	{
		Vector3 scaleOutOffset = Vector3.left * 0.6f;
		float delay = 0.4f;
		Vector3 scrollOffsetB = Vector3.down * 0.6f;
		Vector3 centerInPixels2 = new Vector3(0.58f, 0.52f, 0);

		// CREATE CONTAINER TEXT IN PRESENTATION //
		Transform container = new GameObject("Twitch integration").transform;
		container.parent = textParent;
		container.ResetLocal();
		container.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
		container.localPosition += centerInPixels2;

		TextObject twitchText = CreateText("Twitch", FontType.CorbertRegular);
		twitchText.transform.parent = container;
		twitchText.transform.localPosition = new Vector3(0, 0, 0);
		twitchText.textMesh.fontSize = 100;
		twitchText.transform.localScale = Vector3.one * 0.25f * 0.3f;
		twitchText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleOutOffset, scrollOffsetB);
		SetStartSentence(twitchText);

		TextObject integrationText = CreateText("integration", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(twitchText, integrationText);
		integrationText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleOutOffset, scrollOffsetB);

		InGameMessageManager twitchChat = new GameObject("twitchChat").AddComponent<InGameMessageManager>();
		twitchChat.transform.position = new Vector3(-6.23f, 9.41f, 0);
		twitchChat.timeMode = TimeMode.Real;
		twitchChat.initPosX = 0.05f;
		twitchChat.initPosY = 0.8f;
		twitchChat.anchorTransform = twitchChat.transform;
		twitchChat.messagesCanPush = true;
		twitchChat.maxWidth = 1.3f;
		twitchChat.maxMessages = 24;
		twitchChat.textSize = 0.033f;
		twitchChat.fontType = FontType.OpenSansRegular;
		twitchChat.appearOffset = new Vector3(-100, 0, 0);
		// Real time, at most 24 messages, messages can push older ones, and each message stays 10
		// s. Init comes after all settings.
		twitchChat.timePerMessage = 10;
		twitchChat.Init();

		ActionParallelList chatMessages = new ActionParallelList();
		float chatTime = 0;
		// Messages are 0.1 s apart, with two pairs sharing a slot; the last one goes out at 1.1 s,
		// the final chatTime.
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>PixelFan42</size></b>: there's no way you can survive this!"), chatTime);
		chatTime += 0.1f;
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>NightOwl</size></b>: LOL!"), chatTime);
		chatTime += 0.1f;
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>PixelFan42</size></b>: close one!"), chatTime);
		chatTime += 0.1f;
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>ChatWatcher</size></b>: this is game is the best!"), chatTime);
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>PixelFan42</size></b>: noob!!"), chatTime);
		chatTime += 0.1f;
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>BlueRunner</size></b>: Always the hardest option!"), chatTime);
		chatTime += 0.1f;
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>_Mentor_</size></b>: Did you ever hear the tragedy of Darth Plagueis The Wise?"), chatTime);
		chatTime += 0.1f;
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>PixelFan42</size></b>: stop trolling pls!"), chatTime);
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>_Mentor_</size></b>: I thought not"), chatTime);
		chatTime += 0.1f;
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>StudioBits</size></b>: We made this"), chatTime);
		chatTime += 0.1f;
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>CaptainEcho</size></b>: Cuac!"), chatTime);
		chatTime += 0.1f;
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>StreamGazer</size></b>: Oooh, that's Flat Heroes!"), chatTime);
		chatTime += 0.1f;
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>CatsAndFrogs</size></b>: Send n***s"), chatTime);
		chatTime += 0.1f;
		chatMessages.AddWithDelay(new InGameMessageManager.ShowMessageAction(twitchChat, "<b><size=40>ChatWatcher</size></b>: is it up to 4 players? yay!"), chatTime);

		lemon.Action chatOut = new PositionInterpolationRelative(twitchChat.transform, new Vector3(-5, 0, 0), 0.5f, Ease.InBackLight);

		CrowdSpawning crowdSpawning = new GameObject("crowdSpawning").AddComponent<CrowdSpawning>();
		// Kept inactive until the vote list activates it and calls OnLevelStart at the same
		// moment.
		crowdSpawning.gameObject.SetActive(false);

		ActionParallelList votes = new ActionParallelList();
		float voteTime = 0;
		votes.AddWithDelay(new ActivateGameObject(crowdSpawning.gameObject, true), voteTime);
		votes.AddWithDelay(new DelegateAction(crowdSpawning.OnLevelStart), voteTime);
		voteTime += 2f;
		votes.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawning, "Oskar", 2), voteTime);
		voteTime += 0.3f;
		votes.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawning, "_Mentor_", 1), voteTime);
		voteTime += 0.5f;
		votes.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawning, "StudioBits", 2), voteTime);
		voteTime += 0.5f;
		votes.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawning, "CaptainEcho", 2), voteTime);
		voteTime += 0.2f;
		votes.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawning, "MarkusWho?", 0), voteTime);
		voteTime += 0.2f;
		votes.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawning, "Tobias", 1), voteTime);
		voteTime += 0.2f;
		votes.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawning, "CatsAndFrogs", 0), voteTime);
		voteTime += 0.3f;
		// The first vote comes 2 s in and the last at 4.2 s, the final voteTime.
		votes.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawning, "Zentrix", 2), voteTime);

		lemon.Action hideVotes = new ActivateGameObject(crowdSpawning.gameObject, false);

		// SHOW CODE //

		float time = 0;
		ActionParallelList textContainer = new ActionParallelList();
		textContainer.Add(twitchText.Show());
		time += 0.09f;
		textContainer.AddWithDelay(integrationText.Show(), time);

		time = 0;
		ActionParallelList showText = new ActionParallelList();
		showText.Add(textContainer);

		hideTwitchIntegration = new ActionParallelList();
		hideTwitchIntegration.timeMode = TimeMode.Real;
		hideTwitchIntegration.timeOptionsCanBeOverriden = false;
		hideTwitchIntegration.Add(twitchText.Hide());
		hideTwitchIntegration.Add(integrationText.Hide());

		time = 0;
		ActionParallelList twitchAction = new ActionParallelList();
		time += 0.8f;
		// The words come at 0.8 s and the chat at 1.0 s. Votes start at 1.0 + 1.1 - 0.5 = 1.6 s,
		// overlapping the end of the chat.
		twitchAction.AddWithDelay(showText, time);
		time += 0.2f;
		twitchAction.AddWithDelay(chatMessages, time);
		time += chatTime - 0.5f;
		twitchAction.AddWithDelay(votes, time);
		time += voteTime - 0.2f;
		// The stopwatch swaps at 1.6 + 4.2 - 0.2 = 5.6 s. The chat slides out and the votes hide
		// at 5.8 s, and the words hide at 6.0 s.
		twitchAction.AddWithDelay(m_swapStopWatchToB, time);
		time += 0.2f;
		twitchAction.AddWithDelay(chatOut, time);
		twitchAction.AddWithDelay(hideVotes, time);
		time += 0.2f;
		twitchAction.AddWithDelay(hideTwitchIntegration, time);

		return twitchAction;
	}

	/// <summary>
	/// Builds the bring-friends segment: players 1 to 3 jump in, move to fixed spots next to the
	/// replay, and are swapped for their counterparts in card replay 4. It uses
	/// hideTwitchIntegration and stores hideBringYourFriends.
	/// </summary>
	lemon.Action GenerateBringFriendsAction()
	{
		Vector3 scaleOutOffset = Vector3.left * 0.6f;
		float delay = 0.4f;
		Vector3 scrollOffsetB = Vector3.down * 0.6f;
		Vector3 centerInPixels2 = new Vector3(0.58f, 0.52f, 0);

		// CREATE CONTAINER TEXT IN PRESENTATION //
		Transform container = new GameObject("Also...").transform;
		container.parent = textParent;
		container.ResetLocal();
		container.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
		container.localPosition += centerInPixels2;

		TextObject bringText = CreateText("Bring", FontType.CorbertRegular);
		bringText.transform.parent = container;
		bringText.transform.localPosition = new Vector3(0, 0, 0);
		bringText.textMesh.fontSize = 100;
		bringText.transform.localScale = Vector3.one * 0.25f * 0.3f;
		bringText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleOutOffset, scrollOffsetB);
		SetStartSentence(bringText);

		TextObject yourText = CreateText("your", "your2", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(bringText, yourText);
		yourText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleOutOffset, scrollOffsetB);

		TextObject friendsText = CreateText("friends", "friends2", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(bringText, friendsText);
		friendsText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleOutOffset, scrollOffsetB);

		TextObject andText = CreateText("and", "and2", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(bringText, andText);
		andText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleOutOffset, scrollOffsetB);

		TextObject helpText = CreateText("help", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(bringText, helpText);
		helpText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleOutOffset, scrollOffsetB);

		TextObject eachText = CreateText("each", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(bringText, eachText);
		eachText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleOutOffset, scrollOffsetB);

		TextObject otherText = CreateText("other", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(bringText, otherText);
		otherText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleOutOffset, scrollOffsetB);

		TextObject footnoteText = CreateText("*Over 100 beautifully challenging handcrafted levels + epic bosses", FontType.CorbertRegular);
		footnoteText.transform.parent = container;
		footnoteText.transform.localPosition = new Vector3(0.58f, -0.88f, 0);
		footnoteText.textMesh.anchor = TextAnchor.MiddleLeft;
		footnoteText.textMesh.fontSize = 100;
		footnoteText.transform.localScale = Vector3.one * 0.032f;
		footnoteText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, Vector3.up * 0.1f);

		PositionInterpolation yourInterpolator = new PositionInterpolation(yourText.transform, new Vector3(8.8f, 0, 0), 0.2f, Ease.OutQuad);
		// Starts from the current position, like the other word shifts.
		yourInterpolator.useCurrentValueAsStart = true;
		ActionParallelList surviveMoreInterpolator = new ActionParallelList();
		surviveMoreInterpolator.Add(yourInterpolator);
		surviveMoreInterpolator.AddWithDelay(new TextMeshSetText(bringText.textMesh, "Survive as many levels*"), 0.15f);
		ActionList surviveMoreInterpolatorList = new ActionList();
		surviveMoreInterpolatorList.Add(surviveMoreInterpolator);
		surviveMoreInterpolatorList.Add(new WaitAction(0.1f));
		surviveMoreInterpolatorList.Add(footnoteText.Show());

		PositionInterpolation yourInterpolator2 = new PositionInterpolation(yourText.transform, new Vector3(8.55f, 0, 0), 0.2f, Ease.OutQuad);
		yourInterpolator2.useCurrentValueAsStart = true;
		ActionParallelList surviveInterpolator = new ActionParallelList();
		surviveInterpolator.Add(new TextMeshSetText(bringText.textMesh, "Survive as many levels"));
		surviveInterpolator.Add(yourInterpolator2);
		ActionList surviveInterpolatorList = new ActionList();
		surviveInterpolatorList.Add(surviveInterpolator);
		surviveInterpolatorList.Add(footnoteText.Hide());

		// Card replay 4 must exist, and its player array must cover index 3.
		PlayerStats[] replayPlayers = m_replaysCarrousel.GetReplayScenario(4).replayGameSet.playerManager.GetAllPlayers();
		Vector3 targetCenter = new Vector3(20, -0.34f, 0);
		Vector3[] targetPositions = new Vector3[]
		{
			targetCenter + new Vector3(0.612f, -1.162f, 0),
			targetCenter + new Vector3(0, 2.204f, 0),
			targetCenter + new Vector3(-0.7f, -1.174f, 0)
		};
		Vector3 joinStart = new Vector3(19.5f, -1.63f, -7.04f);
		Vector3 joinPosition = joinStart;
		// Jump-in points step 0.5 right: x = 19.5, 20.0 and 20.5 for players 1, 2 and 3.
		Vector3 joinSpacing = Vector3.right * 0.5f;

		m_playersJoinIn = new ActionParallelList();
		// Reactivates players 1 to 3 in icon mode as soon as the join list starts.
		m_playersJoinIn.Add(new DelegateAction(ActivateOtherPlayersHack));

		int[] playerIndices = new int[]{1, 2, 3};
		float[] joinDelays = new float[]{0.81f, 0.93f, 1.2f};

		for (int i = 0; i < 3; i++)
		{
			int index = playerIndices[i];
			Transform player = PlayerManager.main.allPlayers[index].transform;

			// Rises from 2.2 below the join point over 0.4 s, using local values.
			PositionInterpolation jumpIn = new PositionInterpolation(player, joinPosition + Vector3.down * 2.2f, joinPosition, 0.4f, Ease.OutBackLight);
			jumpIn.useLocalValues = true;

			float moveTime = 0.4f;

			// Begins from wherever the jump left the player.
			PositionInterpolation moveToTarget = new PositionInterpolation(player, targetPositions[i], moveTime, Ease.InBackLight);
			moveToTarget.useCurrentValueAsStart = true;

			ActionParallelList moveParallel = new ActionParallelList();
			moveParallel.Add(moveToTarget);

			ActionParallelList swapParallel = new ActionParallelList();
			PlayerStats replayPlayer = replayPlayers[index];
			replayPlayer.c_speedLines.TurnOff().Execute();
			replayPlayer.c_speedLines.enabled = false;
			// The replay counterpart is hidden now, at build time, with its speed lines off and
			// disabled.
			replayPlayer.gameObject.SetActive(false);

			ActionParallelList showReplayPlayer = new ActionParallelList();
			showReplayPlayer.Add(new ActivateScript(replayPlayer.c_speedLines, true));
			showReplayPlayer.Add(new ActivateGameObject(replayPlayer.gameObject, true));
			showReplayPlayer.AddWithDelay(replayPlayer.c_speedLines.TurnOn(), 0.2f);
			swapParallel.Add(showReplayPlayer);
			// The replay counterpart appears with speed lines turning on 0.2 s later, while the
			// live player is deactivated in the same step.
			swapParallel.Add(new ActivateGameObject(PlayerManager.main.allPlayers[index].gameObject, false));

			ActionList joinSequence = new ActionList();
			joinSequence.Add(jumpIn);
			joinSequence.Add(new WaitAction(0.6f));
			joinSequence.Add(moveParallel);
			joinSequence.Add(swapParallel);

			ActionParallelList joinAction = new ActionParallelList();
			joinAction.Add(joinSequence);
			// The shake at 0.384 s falls just before the 0.4 s jump-in ends, since moveTime equals
			// the jump duration.
			joinAction.AddWithDelay(new ShakeCameraAction(0.2f, 15f, 0.05f), moveTime * 0.96f);

			m_playersJoinIn.Add(replayPlayer.c_speedLines.TurnOff());
			m_playersJoinIn.Add(new ActivateScript(replayPlayer.c_speedLines, false));
			m_playersJoinIn.Add(new ActivateGameObject(replayPlayer.gameObject, false));
			// The hide steps run at once. The joins start at 0.81, 0.93 and 1.2 s.
			m_playersJoinIn.AddWithDelay(joinAction, joinDelays[i]);

			joinPosition += joinSpacing;
		}

		// SHOW CODE //

		float time = 0;

		ActionParallelList roundedAppearAction = new ActionParallelList();
		roundedAppearAction.timeMode = TimeMode.Real;
		roundedAppearAction.timeOptionsCanBeOverriden = false;
		roundedAppearAction.Add(bringText.Show());
		time += 0.08f;
		roundedAppearAction.AddWithDelay(yourText.Show(), time);
		time += 0.08f;
		roundedAppearAction.AddWithDelay(friendsText.Show(), time);
		// "Bring your friends" shows at 0, 0.08 and 0.16 s. The rest waits until 7.44 s and then
		// follows 0.08 s apart, up to 7.68 s.
		time += 7.28f;
		roundedAppearAction.AddWithDelay(andText.Show(), time);
		time += 0.08f;
		roundedAppearAction.AddWithDelay(helpText.Show(), time);
		time += 0.08f;
		roundedAppearAction.AddWithDelay(eachText.Show(), time);
		time += 0.08f;
		roundedAppearAction.AddWithDelay(otherText.Show(), time);

		time = 0;
		hideBringYourFriends = new ActionParallelList();
		hideBringYourFriends.timeMode = TimeMode.Real;
		hideBringYourFriends.timeOptionsCanBeOverriden = false;
		hideBringYourFriends.Add(bringText.Hide());
		hideBringYourFriends.Add(yourText.Hide());
		hideBringYourFriends.Add(friendsText.Hide());
		hideBringYourFriends.Add(andText.Hide());
		hideBringYourFriends.Add(helpText.Hide());
		hideBringYourFriends.Add(eachText.Hide());
		hideBringYourFriends.Add(otherText.Hide());

		time = 0;
		ActionList everythingFinal = new ActionList();
		everythingFinal.Add(new DelegateAction(OnNextStep));
		everythingFinal.Add(updateCountDownAction);

		GameObject nothingObject = new GameObject();
		ActionList actionList = new ActionList();
		actionList.Add(new MultiplyTimeAction(nothingObject, 0.16f));
		actionList.Add(new WaitAction(0.06f));
		actionList.Add(new FinishTimeMultiplierAction(nothingObject));

		ActionParallelList final = new ActionParallelList();
		final.AddWithDelay(hideTwitchIntegration, time);
		time += 0.2f;
		final.AddWithDelay(roundedAppearAction, time);
		final.AddWithDelay(m_playersJoinIn, time);
		// time is set, not added. The brief 0.16 slow motion lasts 0.06 s and starts at 6.87 s.
		time = 6.87f;
		final.AddWithDelay(actionList, time);

		return final;
	}

	/// <summary>
	/// Builds the unlock-maps segment: a vertical stack of five replays scrolls past while the card
	/// carrousel scrolls with it, and the step circle and captions are pinned to the main camera.
	/// It uses hideBringYourFriends and alsoText, and it sets m_finalReplay.
	/// </summary>
	lemon.Action GenerateUnlockAllMaps()
	{
		Vector3 scrollOffset = Vector3.left * 0.4f;
		float delay = 0.4f;
		Vector3 scrollOffsetC = Vector3.down * 0.6f;
		Vector3 centerInPixels2 = new Vector3(0.58f, 0.52f, 0);

		// CREATE CONTAINER TEXT IN PRESENTATION //
		Transform container = new GameObject("UnlockAllTheMaps").transform;
		container.parent = textParent;
		container.ResetLocal();
		container.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
		container.localPosition += centerInPixels2;

		TextObject unlockText = CreateText("Unlock", FontType.CorbertRegular);
		unlockText.transform.parent = container;
		unlockText.transform.localPosition = new Vector3(0, 0, 0);
		unlockText.textMesh.fontSize = 100;
		unlockText.transform.localScale = Vector3.one * 0.25f * 0.3f;
		unlockText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scrollOffset, scrollOffsetC);
		SetStartSentence(unlockText);

		TextObject allText = CreateText("all", "all2", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(unlockText, allText);
		allText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scrollOffset, scrollOffsetC);

		TextObject theText = CreateText("the", "the2", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(unlockText, theText);
		theText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scrollOffset, scrollOffsetC);

		TextObject mapsText = CreateText("maps", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(unlockText, mapsText);
		mapsText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, scrollOffset, scrollOffsetC);

		TextObject footnoteText = CreateText("*They could get really intense...", FontType.CorbertRegular);
		footnoteText.transform.parent = container;
		footnoteText.transform.localPosition = new Vector3(0.58f, -0.88f, 0);
		footnoteText.textMesh.anchor = TextAnchor.MiddleLeft;
		footnoteText.textMesh.fontSize = 100;
		footnoteText.transform.localScale = Vector3.one * 0.032f;
		footnoteText.GenerateFadeMovementShow3(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, Vector3.up * 0.1f);

		PositionInterpolation allInterpolator = new PositionInterpolation(allText.transform, new Vector3(8.8f, 0, 0), 0.2f, Ease.OutQuad);
		allInterpolator.useCurrentValueAsStart = true;
		ActionParallelList footnoteInterpolator = new ActionParallelList();
		footnoteInterpolator.Add(allInterpolator);
		// Replaces the first word with "*" during the shift.
		footnoteInterpolator.AddWithDelay(new TextMeshSetText(unlockText.textMesh, "*"), 0.15f);
		ActionList footnoteInterpolatorList = new ActionList();
		footnoteInterpolatorList.Add(footnoteInterpolator);
		footnoteInterpolatorList.Add(new WaitAction(0.1f));
		footnoteInterpolatorList.Add(footnoteText.Show());

		PositionInterpolation allInterpolator2 = new PositionInterpolation(allText.transform, new Vector3(8.55f, 0, 0), 0.2f, Ease.OutQuad);
		allInterpolator2.useCurrentValueAsStart = true;
		ActionParallelList surviveInterpolator = new ActionParallelList();
		surviveInterpolator.Add(new TextMeshSetText(unlockText.textMesh, "Survive as many levels"));
		surviveInterpolator.Add(allInterpolator2);
		ActionList surviveInterpolatorList = new ActionList();
		surviveInterpolatorList.Add(surviveInterpolator);
		surviveInterpolatorList.Add(footnoteText.Hide());

		// SHOW CODE //

		float time = 0;

		ActionParallelList textContainer = new ActionParallelList();
		textContainer.Add(unlockText.Show());
		time += 0.08f;
		textContainer.AddWithDelay(allText.Show(), time);
		time += 0.08f;
		textContainer.AddWithDelay(theText.Show(), time);
		time += 0.4f;
		// The words show at 0, 0.08 and 0.16 s, and "maps" at 0.56 s.
		textContainer.AddWithDelay(mapsText.Show(), time);

		time = 0;
		hideUnlockAllTheMaps = new ActionParallelList();
		hideUnlockAllTheMaps.timeMode = TimeMode.Real;
		hideUnlockAllTheMaps.timeOptionsCanBeOverriden = false;
		hideUnlockAllTheMaps.Add(unlockText.Hide());
		hideUnlockAllTheMaps.Add(allText.Hide());
		hideUnlockAllTheMaps.Add(theText.Hide());
		hideUnlockAllTheMaps.Add(mapsText.Hide());

		// THE ANGLE CHANGE //

		Vector3 localGameplayScenarioDirection = Vector3.left * 20;
		float moveTime = 1.2f;
		Ease moveEase = Ease.OutQuadCubic;

		ActionParallelList moveOutScenario = new ActionParallelList();
		moveOutScenario.name = "moveOutScenario";
		moveOutScenario.Add(new PositionInterpolationRelative(Game.Get().GetScenarioArea().transform, localGameplayScenarioDirection, moveTime, moveEase));
		moveOutScenario.Add(new PositionInterpolationRelative(PlayerManager.main.transform, localGameplayScenarioDirection, moveTime, moveEase));
		moveOutScenario.Add(new PositionInterpolationRelative(EnemyManager.main.transform, localGameplayScenarioDirection, moveTime, moveEase));
		// The scenario is set to x = -200 at 0.8 s, while the 1.2 s slide of players and enemies
		// continues.
		moveOutScenario.AddWithDelay(new SetPositionAction(Game.Get().GetScenarioArea().transform, Vector3.left * 200, false), 0.8f);

		int num = 5;
		ReplayScenario.ReplayInfo[] replayInfos = new ReplayScenario.ReplayInfo[num];
		float[] replayScale = new float[num];

		replayInfos[0] = new ReplayScenario.ReplayInfo();
		replayInfos[0].levelPath = "waves/trailer/TrailerIINMulti2C";
		replayInfos[0].replayPath = "/TrailerIIN/TrailerIINMulti2C";
		replayInfos[0].startTime = 4.05f;
		replayScale[0] = 0;

		replayInfos[1] = new ReplayScenario.ReplayInfo();
		replayInfos[1].levelPath = "waves/trailer/TrailerIINMulti2B";
		replayInfos[1].replayPath = "/TrailerIIN/TrailerIINMulti2B";
		replayInfos[1].startTime = 2f;
		replayScale[1] = 0;

		replayInfos[2] = new ReplayScenario.ReplayInfo();
		replayInfos[2].levelPath = "waves/trailer/TrailerIINMulti2D";
		replayInfos[2].replayPath = "/TrailerIIN/TrailerIINMulti2D";
		replayInfos[2].startTime = 4.7f;
		replayScale[2] = 0;

		replayInfos[3] = new ReplayScenario.ReplayInfo();
		replayInfos[3].levelPath = "waves/trailer/TrailerIINTwitch";
		replayInfos[3].replayPath = "/TrailerIIN/twitch2";
		replayInfos[3].startTime = 7.3f;
		replayScale[3] = 5.4f;

		replayInfos[4] = new ReplayScenario.ReplayInfo();
		replayInfos[4].levelPath = "waves/trailer/TrailerINNArrowEnd";
		replayInfos[4].replayPath = "/TrailerIIN/MissileFinal";
		// The last entry replays the opening level from 17.2 s in, and it becomes m_finalReplay.
		replayInfos[4].startTime = 17.2f;
		replayScale[4] = 0;

		m_replaysCarrouselUnlockThem = ReplaysCarrousel.GenerateObject();
		m_replaysCarrouselUnlockThem.showMode = ReplaysCarrousel.ShowMode.JustPlace;
		// Stacked 11.5 apart on Y and prewarmed immediately.
		m_replaysCarrouselUnlockThem.offsetBetweenReplays = new Vector3(0, 11.5f, 0);
		m_replaysCarrouselUnlockThem.scaleTarget = 6.6f;
		m_replaysCarrouselUnlockThem.mandangaLoca = false;
		m_replaysCarrouselUnlockThem.Init(replayInfos, replayScale);
		m_replaysCarrouselUnlockThem.transform.localScale = Vector3.one * 1;
		m_replaysCarrouselUnlockThem.transform.localPosition = Vector3.up * 0.41f;
		m_replaysCarrouselUnlockThem.Prewarm().Execute();
		// num - 1 = 4, the last replay.
		m_finalReplay = m_replaysCarrouselUnlockThem.GetReplayScenario(num - 1);

		Color backgroundColor2 = StyleManager.currentPalette.special;
		backgroundColor2 = new Color(backgroundColor2.r, backgroundColor2.g, backgroundColor2.b, StyleManager.Get().GetBackgroundInfoAlpha());

		// EPIC TRIANGLES //
		Triangle triangle1 = Resources.Load("triangle", typeof(Triangle)) as Triangle;
		Triangle arrow = GameObject.Instantiate(triangle1);
		arrow.Init();
		arrow.transform.position = new Vector3(-0.5f,0f,0.2f) + Vector3.up * 0.248f;
		arrow.transform.Rotate(Vector3.forward * 270);
		arrow.GetComponent<Renderer>().material.color = backgroundColor2;
		arrow.topPos = 0;
		arrow.downPos = 0;
		arrow.overture = 0.3f * Mathf.PI; // 54º

		ActionParallelList setToZero = new ActionParallelList();
		setToZero.Add(new Triangle.SetEdgeAction(arrow, Vertical.Top, 0));
		setToZero.Add(new Triangle.SetEdgeAction(arrow, Vertical.Down, 0));

		ActionParallelList arrowAppear = new ActionParallelList();
		arrowAppear.Add(setToZero);
		arrowAppear.Add(arrow.MoveTop(1.2f, 0.3f, Ease.OutBack));
		arrowAppear.Add(new DelayedAction(arrow.MoveDown(1.2f, 0.2f, Ease.InCirc), 0.4f));

		time = 0;

		Ease aEase = Ease.InBackOutQuad;
		ActionList resumableActionOne = new ActionList();
		resumableActionOne.Add(new DelegateAction(OnNextStep));
		resumableActionOne.Add(updateCountDownAction);

		GameObject nothingObject = new GameObject();
		ActionList actionList = new ActionList();
		actionList.Add(new MultiplyTimeAction(nothingObject, 0.12f));
		actionList.Add(new WaitAction(0.4f));
		actionList.Add(new FinishTimeMultiplierAction(nothingObject));

		ActionParallelList secondParallel = new ActionParallelList();
		// Reparenting the word under the card carrousel makes it scroll away with the cards.
		secondParallel.AddWithDelay(new SetParentAction(alsoText.transform, m_replaysCarrousel.transform), time);
		secondParallel.AddWithDelay(resumableActionOne, time);
		secondParallel.AddWithDelay(hideBringYourFriends, time);
		secondParallel.AddWithDelay(textContainer, time);
		secondParallel.AddWithDelay(new SetParentAction(stepsCircle.transform, Camera.main.transform), time);
		// The step circle and captions become children of the main camera so they stay in frame
		// during the scroll.
		secondParallel.AddWithDelay(new SetParentAction(textParent, Camera.main.transform), time);
		secondParallel.AddWithDelay(new ExecuteAction(m_replaysCarrouselUnlockThem.Show()), time);
		time += 0.2f;
		secondParallel.AddWithDelay(new DelegateAction(HackStuffBecauseTooLongToExplain), time);
		// At 0.2 s both carrousels move by 11.5 × -5 = -57.5 on Y over 2.6 s, so they stay in
		// step. The platforms of the opening replay are recolored at the same time.
		secondParallel.AddWithDelay(new PositionInterpolationRelative(m_replaysCarrouselUnlockThem.transform, m_replaysCarrouselUnlockThem.offsetBetweenReplays * -5f, 2.6f, aEase), time);
		secondParallel.AddWithDelay(new PositionInterpolationRelative(m_replaysCarrousel.transform, m_replaysCarrouselUnlockThem.offsetBetweenReplays * -5f, 2.6f, aEase), time);
		time += 0.2f;
		time += 0.2f;
		// The scenario slide starts at 0.6 s.
		secondParallel.AddWithDelay(moveOutScenario, time);

		return secondParallel;
	}

	/// <summary>
	/// Deactivates players 1 to 3.
	/// </summary>
	void RemoveOtherPlayersHack()
	{
		Game.playerManager.DeactivatePlayer(1);
		Game.playerManager.DeactivatePlayer(2);
		Game.playerManager.DeactivatePlayer(3);
	}

	/// <summary>
	/// Activates players 1 to 3 and puts each in icon mode.
	/// </summary>
	void ActivateOtherPlayersHack()
	{
		Game.playerManager.ActivatePlayer(1);
		Game.playerManager.ActivatePlayer(2);
		Game.playerManager.ActivatePlayer(3);
		Game.playerManager.allPlayers[1].SetMode(PlayerStats.Mode.Icon);
		Game.playerManager.allPlayers[2].SetMode(PlayerStats.Mode.Icon);
		Game.playerManager.allPlayers[3].SetMode(PlayerStats.Mode.Icon);
	}

	/// <summary>
	/// Both activates the GameObject and enables the component of winning square 0, the one that
	/// BeatYourRecord targets.
	/// </summary>
	void HackPow()
	{
		Game.Get().GetWinningSquares()[0].gameObject.SetActive(true);
		Game.Get().GetWinningSquares()[0].enabled = true;
	}

	/// <summary>
	/// Mutes the main sound effect player.
	/// </summary>
	void HackStuffFinal()
	{
		SoundEffectPlayer.main.volume = 0;
	}

	/// <summary>
	/// Builds the closing segment: the final caption, the logo screen over the last stacked replay,
	/// player jumps, heading text and three badge images, with the other replays stopped and sound
	/// faded. It reads m_finalReplay, m_replaysCarrouselUnlockThem, hideUnlockAllTheMaps and
	/// m_timerTextB.
	/// </summary>
	lemon.Action GenerateBecomeAHero()
	{
		// BECOME A HERO //
		Vector3 becomeOffset = Vector3.zero;
		Vector3 becomeOffset2 = Vector3.up * 0.4f;
		float delay = 0;
		float delayBecome = 0.4f;
		Vector3 targetOffset = Vector3.down * 0.4f;

		Transform container = new GameObject("BeAHero").transform;
		container.parent = textParent;
		container.ResetLocal();
		// No center offset here: the container sits at (-2.75, -6.59, -3.12) with the default
		// cameraFar.
		container.localPosition = new Vector3(-2.75f, -6.59f, -cameraFar + 11.68f);

		TextObject becomeHeroText = CreateText("And", FontType.CorbertRegular);
		becomeHeroText.transform.parent = container;
		becomeHeroText.transform.localPosition = new Vector3(0, 0, 0);
		becomeHeroText.textMesh.anchor = TextAnchor.MiddleLeft;
		becomeHeroText.textMesh.fontSize = 100;
		becomeHeroText.transform.localScale = Vector3.one * 0.25f * 0.3f;
		// The first word and the bracketed group enter from 0.4 above with a 0.4 s delay. The
		// middle words use no delay or starting offset.
		becomeHeroText.GenerateFadeMovementShow(0.4f, 0.4f, Ease.OutCubic, Ease.OutCubic, becomeOffset2, targetOffset);
		SetStartSentence(becomeHeroText);

		TextObject becomeHeroText2 = CreateText("become", "a2", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(becomeHeroText, becomeHeroText2);
		becomeHeroText2.GenerateFadeMovementShow(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, becomeOffset, targetOffset);

		TextObject becomeHeroText3 = CreateText("a", "a2", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(becomeHeroText, becomeHeroText3);
		becomeHeroText3.GenerateFadeMovementShow(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, becomeOffset, targetOffset);

		TextObject becomeHeroText4 = CreateText("hero", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(becomeHeroText, becomeHeroText4);
		becomeHeroText4.GenerateFadeMovementShow(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, becomeOffset, targetOffset);

		TextObject becomeHeroText5 = CreateText("(", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(becomeHeroText, becomeHeroText5);
		becomeHeroText5.GenerateFadeMovementShow(delayBecome, 0.4f, Ease.OutCubic, Ease.OutCubic, becomeOffset2, targetOffset);

		TextObject becomeHeroText6 = CreateText("or", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(becomeHeroText, becomeHeroText6);
		becomeHeroText6.GenerateFadeMovementShow(delayBecome, 0.4f, Ease.OutCubic, Ease.OutCubic, becomeOffset2, targetOffset);

		TextObject becomeHeroText7 = CreateText("heroes", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(becomeHeroText, becomeHeroText7);
		becomeHeroText7.GenerateFadeMovementShow(delayBecome, 0.4f, Ease.OutCubic, Ease.OutCubic, becomeOffset2, targetOffset);

		TextObject becomeHeroText8 = CreateText(")", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(becomeHeroText, becomeHeroText8);
		becomeHeroText8.GenerateFadeMovementShow(delayBecome, 0.4f, Ease.OutCubic, Ease.OutCubic, becomeOffset2, targetOffset);


		// SHOW CODE //

		float time = 0;


		ActionParallelList pp = new ActionParallelList();
		pp.timeMode = TimeMode.Real;
		pp.timeOptionsCanBeOverriden = false;

		float textTime = 0.8f;

		pp.Add(becomeHeroText.Show());
		time += textTime;
		pp.AddWithDelay(becomeHeroText2.Show(), time);
		time += textTime - 0.5f;
		pp.AddWithDelay(becomeHeroText3.Show(), time);
		time += textTime - 0.5f;
		pp.AddWithDelay(becomeHeroText4.Show(), time);
		// Words show at 0, 0.8, 1.1 and 1.4 s, and the bracketed part at 2.7, 2.78, 2.86 and 2.94
		// s.
		time += 1.3f;
		pp.AddWithDelay(becomeHeroText5.Show(), time);
		time += 0.08f;
		pp.AddWithDelay(becomeHeroText6.Show(), time);
		time += 0.08f;
		pp.AddWithDelay(becomeHeroText7.Show(), time);
		time += 0.08f;
		pp.AddWithDelay(becomeHeroText8.Show(), time);

		ActionParallelList ppHide = new ActionParallelList();
		ppHide.timeMode = TimeMode.Real;
		ppHide.timeOptionsCanBeOverriden = false;
		ppHide.Add(becomeHeroText.Hide());
		ppHide.Add(becomeHeroText2.Hide());
		ppHide.Add(becomeHeroText3.Hide());
		ppHide.Add(becomeHeroText4.Hide());
		ppHide.Add(becomeHeroText5.Hide());
		ppHide.Add(becomeHeroText6.Hide());
		ppHide.Add(becomeHeroText7.Hide());
		ppHide.Add(becomeHeroText8.Hide());


		// A TEXT //

		float textYPos = 0.72f;

		Vector3 down = Vector3.down * 0.12f;
		Vector3 up = Vector3.zero;
		delay = 0.4f;
		// New values for the heading words only; the caption words above already took the old
		// ones.
		targetOffset = Vector3.up * 0.3f;

		TextObject headerA = CreateText("A", FontType.CorbertRegular);
		headerA.transform.localPosition = new Vector3(-2.24f / 2f, textYPos, 0);
		headerA.textMesh.anchor = TextAnchor.MiddleLeft;
		headerA.textMesh.fontSize = 100;
		headerA.transform.localScale = Vector3.one * 0.028f;
		headerA.GenerateFadeMovementShow(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, down, targetOffset);
		SetStartSentence(headerA);

		TextObject headerMin = CreateText("minimalistic", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(headerA, headerMin);
		headerMin.GenerateFadeMovementShow(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, down, targetOffset);

		// ACTION TEXT //

		TextObject headerAction = CreateText("action", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(headerA, headerAction);
		headerAction.GenerateFadeMovementShow(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, up, targetOffset);


		// GAME TEXT //

		TextObject headerGame = CreateText("game", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(headerA, headerGame);
		headerGame.GenerateFadeMovementShow(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, down, targetOffset);

		time = 0;
		ActionParallelList showActionListParallel = new ActionParallelList();
		showActionListParallel.AddWithDelay(headerA.Show(), time);
		time += 0.1f;
		showActionListParallel.AddWithDelay(headerMin.Show(), time);
		time += 0.1f;
		showActionListParallel.AddWithDelay(headerAction.Show(), time);
		time += 0.1f;
		showActionListParallel.AddWithDelay(headerGame.Show(), time);

		// GET THE DEMO TEXT //

		TextObject headerGetThe = CreateText("Get the", FontType.CorbertRegular);
		headerGetThe.transform.localPosition = new Vector3(-2.66f, -2.01f, -0.03f);
		headerGetThe.textMesh.anchor = TextAnchor.MiddleLeft;
		headerGetThe.textMesh.fontSize = 80;
		headerGetThe.transform.localScale = Vector3.one * 0.06f;
		headerGetThe.GenerateFadeMovementShow(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, down, targetOffset);
		SetStartSentence(headerGetThe);

		TextObject headerDemo = CreateText("demo", "a2", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(headerGetThe, headerDemo);
		headerDemo.SetOpaqueColor(StyleManager.currentPalette.attack);
		headerDemo.GenerateFadeMovementShow(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, down, targetOffset);

		TextObject headerNow = CreateText("now!", "a2", FontType.CorbertRegular);
		CopyTextPropertiesAndSetPosition(headerGetThe, headerNow);
		headerNow.GenerateFadeMovementShow(delay, 0.4f, Ease.OutCubic, Ease.OutCubic, down, targetOffset);

		ActionParallelList getTheDemo = new ActionParallelList();
		getTheDemo.Add(headerGetThe.Show());
		getTheDemo.Add(headerDemo.Show());
		// All three words start together.
		getTheDemo.Add(headerNow.Show());

		ActionParallelList textParentUp = new ActionParallelList();
		time = 0;
		// Raises textParent to y 0.222 over 0.8 s.
		textParentUp.Add(new PositionYInterpolation(textParent.transform, 0.222f, 0.8f, Ease.OutQuad));

		GameObject nothingObject = new GameObject();
		ActionList slowMotion = new ActionList();
		slowMotion.Add(new MultiplyTimeAction(nothingObject, 0.22f));
		slowMotion.Add(new WaitAction(0.2f));
		slowMotion.Add(new FinishTimeMultiplierAction(nothingObject));

		time = 0;

		// The flag is set again before this logo screen is created, bound to the final replay's
		// game set.
		TestSettings.Get().finishWaveWithLogo = true;

		coopClearScreen = CoopClearScreen.Create(CoopClearScreen.Mode.ShowLogo, m_finalReplay.replayGameSet);
		coopClearScreen.logoScaleFactor = 1.3f;
		coopClearScreen.logoUpFactor = 0.568f;

		ActionParallelList playersJump = new ActionParallelList();
		Vector3 jumpOffset = Vector3.up * 0.085f;
		time = 0;
		// Players jump 0.085 up and back, 0.06 s apart, for as many players as numPlayers2
		// reports.
		for (int i = 0; i < m_finalReplay.playerManager.numPlayers2; i++)
		{
			Transform player = m_finalReplay.playerManager.allPlayers[i].transform;
			ActionList jump = new ActionList();
			jump.Add(new PositionInterpolationRelative(player, jumpOffset, 0.18f, Ease.OutCubic));
			jump.Add(new PositionInterpolationRelative(player, -jumpOffset, 0.18f, Ease.InQuad));
			playersJump.AddWithDelay(jump, time);
			time += 0.06f;
		}

		Vector3 logoUpPos = Vector3.up * 0.06f;
		Color logoColor = new Color(StyleManager.currentPalette.special.r, StyleManager.currentPalette.special.g, StyleManager.currentPalette.special.b, 0);

		TextureFrame flatHeroesLogo = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/switch_logo");
		flatHeroesLogo.transform.localPosition = new Vector3(1.2f, -1.48f, -5);
		flatHeroesLogo.transform.localScale = Vector3.one * 1.075f;
		flatHeroesLogo.GenerateFadeMovementShow3(0.4f, 0.2f, Ease.OutQuad, Ease.Explosion, logoUpPos);
		// Each image starts at alpha 0 in the special color and rises 0.06 on show.
		flatHeroesLogo.color = logoColor;

		TextureFrame streamerBackgroundLogo = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/availableOnItchIOBadge");
		streamerBackgroundLogo.transform.localPosition = new Vector3(-0.27f, -1.84f, -5);
		streamerBackgroundLogo.GenerateFadeMovementShow3(0.5f, 0.2f, Ease.OutQuad, Ease.OutQuad, logoUpPos);
		streamerBackgroundLogo.transform.localScale = Vector3.one * 0.36f;
		streamerBackgroundLogo.color = logoColor;

		TextureFrame playPCLogo = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/GameJoltBadge");
		playPCLogo.transform.localPosition = new Vector3(0.8f, -1.84f, -5);
		playPCLogo.transform.localScale = Vector3.one * 0.36f;
		playPCLogo.GenerateFadeMovementShow3(0.4f, 0.2f, Ease.OutQuad, Ease.OutQuad, logoUpPos);
		playPCLogo.color = logoColor;

		SoundEffectPlayer.PlayerVolumeInterpolation replayVolumeOut = new SoundEffectPlayer.PlayerVolumeInterpolation(m_finalReplay.replayGameSet.soundEffectPlayer, 0, 0.2f, Ease.OutQuad);
		// Both the final replay's sound and the main sound fade to 0 over 0.2 s.
		SoundEffectPlayer.PlayerVolumeInterpolation mainVolumeOut = new SoundEffectPlayer.PlayerVolumeInterpolation(SoundEffectPlayer.main, 0, 0.2f, Ease.OutQuad);

		time = 0;
		ActionParallelList stopReplays = new ActionParallelList();
		// Skips the last index, so every replay except m_finalReplay is deactivated and stopped.
		for (int i = 0; i < m_replaysCarrouselUnlockThem.NumReplayScenarios() - 1; i++) 
		{
			stopReplays.Add(new ActivateGameObject(m_replaysCarrouselUnlockThem.GetReplayScenario(i).gameObject, false));
			stopReplays.Add(m_replaysCarrouselUnlockThem.GetReplayScenario(i).StopAction());
		}

		ActionParallelList coopClear = new ActionParallelList();
		coopClear.Add(coopClearScreen);
		// Within coopClear: the timer label flies up 2.4 at 0.3 s, the caption hides at 1.2 s and
		// the final replay stops at 1.7 s.
		coopClear.AddWithDelay(m_finalReplay.StopAction(), 1.7f);
		coopClear.AddWithDelay(new PositionInterpolationRelative(m_timerTextB.transform, Vector3.up * 2.4f, 0.4f, Ease.Explosion), 0.3f);
		coopClear.AddWithDelay(ppHide, 1.2f);

		ActionParallelList final = new ActionParallelList();
		final.Add(textParentUp);
		final.Add(hideUnlockAllTheMaps);
		time += 0.2f;
		// Added without a delay, so this starts at 0 s despite time already being 0.2.
		final.Add(stopReplays);
		final.AddWithDelay(pp, time);
		time += 0.4f;
		time += 0.58f;
		// The caption comes at 0.2 s and the logo screen at 1.18 s. The volume fades at 1.28 s.
		final.AddWithDelay(coopClear, time);
		time += 0.1f;
		final.AddWithDelay(replayVolumeOut, time);
		final.AddWithDelay(mainVolumeOut, time);
		time += 2;
		final.AddWithDelay(showActionListParallel, time);
		time += 0.8f;
		final.AddWithDelay(playersJump, time);
		time += 0.8f;
		// The heading comes at 3.28 s and the jumps at 4.08 s. At 4.88 s the last words come and
		// the stack's replays stop.
		final.AddWithDelay(getTheDemo, time);
		final.AddWithDelay(m_replaysCarrouselUnlockThem.StopReplaysAction(), time);
		time += 0.5f;
		final.AddWithDelay(flatHeroesLogo.Show(), time);
		time += 0.2f;
		final.AddWithDelay(streamerBackgroundLogo.Show(), time);
		time += 0.2f;
		// Logo at 5.38 s, then the two badges at 5.58 and 5.78 s.
		final.AddWithDelay(playPCLogo.Show(), time);

		return final;
	}

	/// <summary>
	/// While the stopwatch runs, adds the frame's deltaTime to m_stopwatchTimeA, formats it and
	/// writes it into the selected label. It then defers to the base step. m_selectedTimeText must
	/// have been set by a start handler before the flag turns on.
	/// </summary>
	protected override ActionStatus Step ()
	{
		if (m_runningStopwatch)
		{
			m_stopwatchTimeA += Time.deltaTime;
			StringUtils.SecondsToStopwatchResult(m_stopwatchTimeA, out m_stopwatchText);
			m_selectedTimeText.text = m_stopwatchText;
		}
		return base.Step ();
	}

	void HackGif()
	{
		// Puts the card carrousel back at its local origin.
		m_replaysCarrousel.transform.localPosition = Vector3.zero;
	}

	void HackStuffTitle()
	{
		// Switches the title to text-label mode and mutes music.
		title.SetMode(FlatHeroesTitle.Mode.TextLabel);
		MusicManager.Get().userVolume = 0;
	}

	/// <summary>
	/// Prepares the opening shot: pushes the logo screen's players back if one exists, hides the
	/// fast-forward icon, sets the camera to z = -16, mutes music and hides all four walls.
	/// </summary>
	void HackStuff()
	{
		if (coopClearScreen != null)
		{
			coopClearScreen.farPlayersLogoFromCamera = 7;
		}
		FastForwardIconManager.Get().gameObject.SetActive(false);
		CameraManager.Get().SetCameraPosition(Vector3.back * 16);
		MusicManager.Get().userVolume = 0;
		BackgroundFill.Get().outMargin = 8;
		BackgroundFill.Get().zPos = -0.02f;

		ScenarioArea area = Game.Get().GetScenarioArea();
		area.GetWall(0).ActivateRenderer(false);
		area.GetWall(1).ActivateRenderer(false);
		area.GetWall(2).ActivateRenderer(false);
		area.GetWall(3).ActivateRenderer(false);

		float spaceBetweenPlayers = 0.6f;
		float x = spaceBetweenPlayers * -1.5f + 9.05f;
		float y = -6.39f;
		float z = 6.99f;
		// Lines players up 0.6 apart, centered on 9.05: x = 8.15, 8.75, 9.35 and 9.95 for four
		// players. Each is frozen and shown as an icon.
		for (int i = 0; i < PlayerManager.numPlayers; i++)
		{
			PlayerManager.main.allPlayers[i].transform.position = new Vector3(x, y, z);
			PlayerManager.main.allPlayers[i].transform.rotation = Quaternion.identity;
			PlayerManager.main.allPlayers[i].Freeze();
			PlayerManager.main.allPlayers[i].SetMode(PlayerStats.Mode.Icon);
			x += spaceBetweenPlayers;
		}
	}

	/// <summary>
	/// Renames, flips 180 degrees on X and recolors every platform of the opening replay in the
	/// player-2 color. Each call adds another half turn to the mesh.
	/// </summary>
	void HackStuffBecauseTooLongToExplain()
	{
		Color color = StyleManager.currentPalette.player2;
		List<Platform> platforms = arrowsReplay.replayGameSet.scenarioArea.c_scenarioPlatforms.GetPlatforms();
		for (int i = 0; i < platforms.Count; i++)
		{
			platforms[i].name = "touched!";
			platforms[i].twoSidedMesh.transform.Rotate(Vector3.right * 180);
			platforms[i].twoSidedMesh.SetFrontColor(color);
			platforms[i].twoSidedMesh.SetRearColorNow(color);
		}
	}

	/// <summary>
	/// Puts the scenario, players and enemies at y = 0.34.
	/// </summary>
	void HackStuff2()
	{
		Vector3 offset = Vector3.up * 0.34f;
		Game.Get().GetScenarioArea().transform.position = offset;
		PlayerManager.main.transform.position = offset;
		EnemyManager.main.transform.position = offset;
	}

	/// <summary>
	/// Pushes the death chunks of player 2 in the card carrousel's second replay away from a live
	/// player. The velocity gained is 0.4 times the offset, so a chunk 2 units right of the player
	/// gains 0.8 to the right. The targets are players 0, 1 and 3 in call order, so only three
	/// calls have one.
	/// </summary>
	void HackChunksReact()
	{
		int[] targetPlayers = new int[]{0, 1, 3};
		int target = targetPlayers[playerIndex++];
		GameObject[] chunks = m_replaysCarrousel.secondReplay.playerManager.allPlayers[2].c_dieAndRespawn.chunks;
		Vector3 origin = PlayerManager.main.allPlayers[target].transform.position;
		for (int i = 0; i < chunks.Length; i++)
		{
			Rigidbody body = chunks[i].GetComponent<Rigidbody>();
			Vector3 direction = body.transform.position - origin;
			body.velocity += direction * 0.4f;
		}
	}

	void StopStopWatch()
	{
		// Step stops advancing; the label keeps its last text.
		m_runningStopwatch = false;
	}

	/// <summary>
	/// Picks the start value from the number of earlier starts: the first start begins at 0, the
	/// second at 26.4, then 14.6, 48.1, 18.3 and 4.1; the seventh and later begin at 0 again. Both
	/// timer values are reset to it.
	/// </summary>
	void UpdateStopwatchTime()
	{
		float startTime = 0;
		if (m_numStopwatchRestarts == 1)
		{
			startTime = 26.4f;
		}
		else if (m_numStopwatchRestarts == 2)
		{
			startTime = 14.6f;
		}
		else if (m_numStopwatchRestarts == 3)
		{
			startTime = 48.1f;
		}
		else if (m_numStopwatchRestarts == 4)
		{
			startTime = 18.3f;
		}
		else if (m_numStopwatchRestarts == 5)
		{
			startTime = 4.1f;
		}
		m_stopwatchTimeA = startTime;
		m_stopwatchTimeB = startTime;
		m_numStopwatchRestarts++;
	}

	void OnStopWatchAStarts()
	{
		// Resets the time before turning the stopwatch on and targeting label A in the special
		// color.
		UpdateStopwatchTime();
		m_runningStopwatch = true;
		m_selectedTimeText = m_timerTextA;
		m_selectedTimeText.SetOpaqueColor(StyleManager.currentPalette.special);
	}

	void OnStopWatchBStarts()
	{
		// Same as the label A handler, but targets label B.
		UpdateStopwatchTime();
		m_runningStopwatch = true;
		m_selectedTimeText = m_timerTextB;
		m_selectedTimeText.SetOpaqueColor(StyleManager.currentPalette.special);
	}

	void HackStuff3()
	{
		// Hides the title's winner square at once.
		title.winnerSquare.Hide().Execute();
	}

    private void OnNextStep()
    {
		// The stage is written before the increment, so the first call sets stage 1. Steps 4 and 5
		// change the appear direction; other steps keep the current one.
		stepsCircle.currentStage = currentStep;
		switch (currentStep)
		{
			case 2:
				break;
			case 4:
				stepsCircle.appearDirection = Vector3.down;
				break;
			case 5:
				stepsCircle.appearDirection = Vector3.up;
				break;
		}
		currentStep++;
        // Swaps a new countdown action into the shared wrapper. Step lists run the wrapper right
        // after this call.
        updateCountDownAction.action = stepsCircle.UpdateCountDown();
    }

	/// <summary>
	/// Sets random scenario off, add-on icons and HUD off, quick start, restart mode and coop
	/// before the base start runs. Versus battles get no shield, and the main camera clears to a
	/// solid color.
	/// </summary>
	protected override void OnStart ()
	{
		GameMode.current.randomScenario = false;
		Game.Get().showAddOnIcons = false;
		Game.Get().quickStart = true;
		Game.Get().showHud = false;
		Game.Get().startMode = Game.StartMode.Restart;
		Game.Get().SetMode(Game.Mode.Coop);
		Game.versusBattles.shieldMode = Shield.Mode.NoShield;
		Camera.main.clearFlags = CameraClearFlags.SolidColor;

		GameObject background = GameObject.CreatePrimitive(PrimitiveType.Quad);
		background.GetComponent<Renderer>().material.shader = ShaderUtils.background;
		background.GetComponent<Renderer>().material.color = StyleManager.currentPalette.background;
		// A 100-unit quad 45 ahead of the main camera, parented to it so it stays behind the
		// scene.
		background.transform.localScale = Vector3.one * 100;
		background.transform.parent = Camera.main.transform;
		background.transform.localPosition = Vector3.forward * 45;
		background.name = "estas o que?";

		base.OnStart ();
	}

	protected override void OnFinish ()
	{
		// Coop waves get auto-hiding shields before the base finish runs.
		Game.coopWaves.shieldMode = Shield.Mode.AutoHide;
		base.OnFinish ();
	}

	/// <summary>
	/// Each step copies the target's world x into the trailer's selectedArrowTargetPos, keeping its
	/// y and z. As a nested class it can write that private field.
	/// </summary>
	class SetArrowFollowTargetX: lemon.Action
	{
		Transform target;
		TrailerSwitchAnnouncement trailer;
		public SetArrowFollowTargetX(TrailerSwitchAnnouncement trailer, Transform target)
		{
			this.target = target;
			this.trailer = trailer;
		}
		protected override ActionStatus Step ()
		{
			trailer.selectedArrowTargetPos = new Vector3(target.position.x, trailer.selectedArrowTargetPos.y, trailer.selectedArrowTargetPos.z);
			return base.Step ();
		}

	}
}
}
