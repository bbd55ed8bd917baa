/*
 * Builds the action timelines for a bigger trailer sequence: a chain of gameplay replays, each
 * framed by camera-parented anchors that slide, swap palettes and fade in quote and source labels,
 * followed by a credits shot with a logo effect, texts and platform icons. GenerateTransition is
 * the core builder, and it advances shared state (numeplays, previousPalette,
 * previuosReplayObject) on every call, so the order in which transitions are generated decides
 * anchor offsets, palette indexes and which replay each scene stops. A player-death handler
 * applies slow motion during a window opened and closed by delegate actions in the main list. The
 * remaining methods adjust the camera, audio, physics, players and game mode for recording.
 */
using lemon;
using lemon.graphic;
using UnityEngine;

namespace flatHeroes
{
	public partial class Trailer : ActionList
	{
		partial class BiggerTrailer : ActionParallelList
		{
			/// <summary>
			/// Builds the whole replay sequence as one ActionList and returns it. Every transition
			/// is built immediately, in the order it will play, because each GenerateTransition
			/// call reads and then updates the shared counters and the previous-replay reference.
			/// </summary>
			Action GenerateFlashesAction()
			{
				// A placeholder label with zero scale, so it renders at no size; transitions that
				// need no visible quote or source pass it in.
				textInfoDummy = new TextInfo();
				textInfoDummy.textPosition = Vector3.zero;
				textInfoDummy.textScale = Vector3.zero;
				textInfoDummy.showDelay = 0f;
				textInfoDummy.inDir = Vector3.zero;
				// Quote lines with their anchor-local position, scale, entry direction and show
				// delay in seconds. Entries 1 to 4 are handed to specific transitions further
				// down, and the opening shot reads the entry at index numeplays.
				TextInfo[] arrayA = {
					new TextInfo {text = "\"Flat Heroes turns elegance into a deadly weapon\"", textPosition = new Vector3(2.01f, -1.01f, -0.71f), textScale = Vector3.one*0.011f, inDir = new Vector3(0,-0.01f,0), showDelay =0.5f},
					new TextInfo {text = "\"An essay on gamefeel\"", textPosition = new Vector3(1.05f, 0.06f, -0.71f), textScale = Vector3.one*0.02f, inDir = new Vector3(0,-0.01f,0), showDelay =4.8f},
					new TextInfo {text = "\"This is the best game.\"", textPosition = new Vector3(-0.4f, -2.93f, -0.6f), textScale = Vector3.one*0.022f, inDir = new Vector3(0,-0.01f,0), showDelay =2.5f},
					new TextInfo {text = "Will you help us to make it...", textPosition = new Vector3(0f, -1.46f, -0.71f), textScale = Vector3.one*0.02f, inDir = new Vector3(0,-0.01f,0), showDelay =1.5f},
					new TextInfo {text = "...even bigger?", textPosition = new Vector3(-0.31f, -1.72f, -3.7f), textScale = Vector3.one*0.05f, inDir = new Vector3(0,-0.01f,0), showDelay =2.8f}
				};
				// Source labels placed next to the quotes; the opening shot pairs the entry at
				// index numeplays with its quote.
				TextInfo[] arrayB = {
					new TextInfo {text = "Kill Screen", textPosition = new Vector3(4.02f, -1.24f, -0.71f), textScale = Vector3.one*0.008f, inDir = new Vector3(0,-0.01f,0), showDelay =2f},
					new TextInfo {text = "AnaitGames", textPosition = new Vector3(2.35f, -0.32f, -0.71f), textScale = Vector3.one*(8f/5.5f) * 0.01f, inDir = new Vector3(0,-0.01f,0), showDelay =4.8f},
					new TextInfo {text = "Dana Holloway", textPosition = new Vector3(1.31f, -3.33f, -0.6f), textScale = Vector3.one*0.016f, inDir = new Vector3(0,-0.01f,0), showDelay =2.5f}
				};

				// Palette for each scene, read as paletteNames[numeplays] when each transition is
				// built. After numeplays is set to 1, the first transition gets index 1 (Minimal),
				// the next index 2 (Erwin3), and so on up to index 10 (Minimal) for the bombers
				// scene.
				PaletteName[] paletteNames = {
					PaletteName.Imperial,
					PaletteName.Minimal,
					
					PaletteName.Erwin3,
					PaletteName.Prototype5,
					PaletteName.The80s,
					PaletteName.NeonPunk,
					PaletteName.FastFlow,
					PaletteName.Yumi,
					PaletteName.Steampunk,
					PaletteName.Neat,
					PaletteName.Minimal,
				};
				PaletteName[] palettesPerPlay = paletteNames;

				Vector3 firstPosition = new Vector3(2.8f,0f,6.4f);
				Palette firstPalette = StyleManager.palettesList[(int)PaletteName.Imperial];
				Vector3 inDir = Vector3.down;

				TextObject textObject = CreateText(arrayA[numeplays].text, "word "+(numeplays), FontType.CorbertMedium);
				textObject.transform.parent = firstStuffNode;
				textObject.transform.localPosition = arrayA[numeplays].textPosition;
				textObject.textMesh.anchor = TextAnchor.MiddleCenter;
				textObject.textMesh.fontSize = 180;
				textObject.transform.localScale = arrayA[numeplays].textScale;
				// Alpha starts at 0 so the text stays invisible until its Show action fades it in.
				textObject.color = new Color(firstPalette.special.r,firstPalette.special.g,firstPalette.special.b,0f);
				textObject.GenerateFadeMovementShow3(0.6f, 0f, Ease.OutQuad, Ease.OutCubic, arrayA[numeplays].inDir);
				// The wrapped Show starts 0.5 s after the delayed action begins, counted in real
				// time.
				DelayedAction wordShowDelayedAction = new DelayedAction(textObject.Show(), 0.5f);
				// Real time keeps the label timing unaffected by the slow-motion multipliers used
				// later, and disabling overrides stops a parent list from changing that.
				wordShowDelayedAction.timeMode = TimeMode.Real;				
				wordShowDelayedAction.timeOptionsCanBeOverriden = false;

				TextObject textObject2 = CreateText(arrayB[numeplays].text, FontType.CorbertMedium);
				textObject2.transform.parent = firstStuffNode;
				textObject2.transform.localPosition = arrayB[numeplays].textPosition;
				textObject2.textMesh.anchor = TextAnchor.MiddleCenter;
				textObject2.textMesh.fontSize = 180;
				textObject2.transform.localScale = arrayB[numeplays].textScale;
				textObject2.color = new Color(firstPalette.special.r,firstPalette.special.g,firstPalette.special.b,0f);
				textObject2.GenerateFadeMovementShow3(0.6f, 0f, Ease.OutQuad, Ease.OutCubic, arrayB[numeplays].inDir);
				DelayedAction sourceShowDelayedAction = new DelayedAction(textObject2.Show(), 0.5f);
				sourceShowDelayedAction.timeMode = TimeMode.Real;				
				sourceShowDelayedAction.timeOptionsCanBeOverriden = false;

				// The opening replay is built by hand rather than by GenerateTransition, so it
				// does not advance numeplays and has no background swap or stop-previous step.
				ReplayScenario.ReplayInfo replayInfo = new ReplayScenario.ReplayInfo();
				replayInfo.levelPath = "waves/trailer/TrailerBigSwappers";
				replayInfo.replayPath = "/Trailer/TrailerBigSwappers2";
				replayInfo.startTime = 5.15f;
				ReplayScenario scenarioReplay = ReplayScenario.GenerateGameObject(replayInfo);
				scenarioReplay.name = "replayer";
				scenarioReplay.transform.SetParentAndReset(firstStuffNode);

				// Replay sound is muted so only the trailer's own audio is heard.
				scenarioReplay.replayGameSet.soundEffectPlayer.volume = 0f;

				scenarioReplay.ApplyPalette(firstPalette);
				// Gives the first player the palette's player2 colour instead of the default
				// assignment.
				scenarioReplay.playerManager.allPlayers[0].SetColor(firstPalette.player2, false);

				// Slides firstStuffNode 5 units along x over 3.5 s of real time, easing in and
				// out.
				PositionInterpolation slideStuffInterpolation = new PositionInterpolation(firstStuffNode, firstPosition, new Vector3(-2.2f,0f,6.4f), 3.5f, Ease.InOutQuad);
				slideStuffInterpolation.timeMode = TimeMode.Real;				
				slideStuffInterpolation.timeOptionsCanBeOverriden = false;

				// Shows the source label after arrayB[0].showDelay, which is 2 s.
				DelayedAction delayedSourceShow = new DelayedAction(textObject2.Show(), arrayB[0].showDelay);
				delayedSourceShow.timeMode = TimeMode.Real;				
				delayedSourceShow.timeOptionsCanBeOverriden = false;

				// The opening shot: activate the replay, play it, slide its node and show the
				// labels, all at once.
				ActionParallelList parallelListResumingPresentation = new ActionParallelList();
				parallelListResumingPresentation.Add(new ActivateGameObject(scenarioReplay.gameObject));
				parallelListResumingPresentation.Add(scenarioReplay.PlayAction());
				parallelListResumingPresentation.Add(slideStuffInterpolation);
				parallelListResumingPresentation.Add(wordShowDelayedAction);
				parallelListResumingPresentation.Add(wordShowDelayedAction);
				parallelListResumingPresentation.Add(delayedSourceShow);

				// Prewarm runs now, while the timeline is being built, not when the action plays.
				scenarioReplay.Prewarm().Execute();

				// Seeds the shared state that GenerateTransition reads: the next anchor offset and
				// palette index, the palette to fade the background from, and the replay the next
				// scene must stop.
				numeplays = 1;
				previousPalette = PaletteName.Imperial;
				previuosReplayObject = scenarioReplay;

				ReplayScenario.ReplayInfo replayInfoTransition = new ReplayScenario.ReplayInfo();
				replayInfoTransition.levelPath = "waves/trailer/TrailerBigMissLas";
				replayInfoTransition.replayPath = "/Trailer/TrailerBigMissLas2";
				replayInfoTransition.startTime = 10.2f;
				// Arguments are evaluated before the call increments numeplays, so paletteNames[1]
				// is used here and the anchor sits at x = 1 * 30 = 30 relative to the camera.
				Action missileInmortalTransition = GenerateTransition(
					replayInfoTransition, 
					new Vector3(-1.63f, 0.28f, 7.5f), new Vector3(-0.17f, 0.28f, 7.5f), 3f, 
					Ease.InOutQuad,
					textInfoDummy, textInfoDummy,
					paletteNames[numeplays],
					true
				);

				// Delay 0, player colour offset 3 and scenario colour offset 1; shows the second
				// quote and its source.
				Action ghostsTransitionDelayed = GenerateTransition(
					new ReplayScenario.ReplayInfo {levelPath = "waves/trailer/TrailerBigGhostTrace", replayPath = "/Trailer/TrailerBigGhostsTracers2", startTime = 4.8f}, 
					new Vector3(-1.05f, 2.22f, 7.4f), new Vector3(-1.05f, -1.68f, 9.24f), 6.2f, 
					Ease.InOutQuad,
					0f,
					arrayA[1], arrayB[1],
					paletteNames[numeplays], 3, 1, false
				);

				Action tracersTransition = GenerateTransition(
					new ReplayScenario.ReplayInfo {levelPath = "waves/trailer/TrailerBigTracers", replayPath = "/Trailer/TrailerBigTracers2", startTime = 4.14f}, 
					new Vector3(-0.24f, -0.2f, 6.24f), new Vector3(-0.24f, -0.5f, 8.66f), 3f, 
					Ease.InOutQuad,
					0f,
					textInfoDummy, textInfoDummy,
					paletteNames[numeplays], 0, 3, false
				);

				Action warpersTransition = GenerateTransition(
					new ReplayScenario.ReplayInfo {levelPath = "waves/trailer/TrailerBigFlockers2", replayPath = "/Trailer/TrailerBigFlockers22", startTime = 2.5f}, 
					new Vector3(-0.92f, 0.25f, 13.63f), new Vector3(0.19f, 2.93f, 14.82f), 3f, 
					Ease.InOutQuad,
					textInfoDummy, textInfoDummy,
					paletteNames[numeplays], true
				);

				// previuosReplayObject now refers to the warpers replay created just above, so
				// this hides that replay's whole scenario area right away, at build time.
				previuosReplayObject.scenarioArea.gameObject.SetActive(false);

				// Uses InQuad instead of InOutQuad, so the camera slide speeds up and ends at full
				// speed.
				Action suddenWarpsTransition = GenerateTransition(
					new ReplayScenario.ReplayInfo {levelPath = "waves/trailer/TrailerBigSudden", replayPath = "/Trailer/TrailerBigSudden", startTime = 6.26f}, 
					new Vector3(0.69f, 1.24f, 6.34f), new Vector3(0.69f, 1.68f, 9.03f), 5.5f, 
					Ease.InQuad,
					0f,
					arrayA[2], arrayB[2],
					paletteNames[numeplays], 0, 1, true
				);

				// Here previuosReplayObject refers to the sudden-warps replay, so its four walls
				// are hidden while the rest of the scenario stays visible.
				previuosReplayObject.scenarioArea.GetWall(0).gameObject.SetActive(false);
				previuosReplayObject.scenarioArea.GetWall(1).gameObject.SetActive(false);
				previuosReplayObject.scenarioArea.GetWall(2).gameObject.SetActive(false);
				previuosReplayObject.scenarioArea.GetWall(3).gameObject.SetActive(false);

				ActionParallelList missilesTransition = GenerateTransition(
					new ReplayScenario.ReplayInfo {levelPath = "waves/trailer/TrailerBWFMissile", replayPath = "/Trailer/TrailerBWFMissile2", startTime = 8.33f}, 
					new Vector3(-3.58f, -0.5f, 7.56f), new Vector3(-1.19f, -0.5f, 7.56f), 3.2f, 
					Ease.InOutQuad,
					0f,
					textInfoDummy, textInfoDummy,
					paletteNames[numeplays], 1, 0, true
				);
				// When this scene starts, it ends any slow motion that a death in the previous
				// scene started under the slowMoDummy key.
				missilesTransition.Add(new FinishTimeMultiplierAction(slowMoDummy));

				ActionParallelList missilesSlowMoAction = GenerateTransition(
					new ReplayScenario.ReplayInfo {levelPath = "waves/trailer/TrailerBigMiniMeteo", replayPath = "/Trailer/TrailerBigMiniMeteo2", startTime = 3.78f}, 
					new Vector3(-2.92f, 1.6f, 12.16f), new Vector3(0.18f, 1.6f, 12.16f), 3f, 
					Ease.InOutQuad,
					0f,
					textInfoDummy, textInfoDummy,
					paletteNames[numeplays], 0, 1, false
				);
				missilesSlowMoAction.Add(new FinishTimeMultiplierAction(slowMoDummy));

				// The shorter overload fixes delay at 0, player colour offset at 0 and scenario
				// colour offset at 1.
				ActionParallelList lasersTransition = GenerateTransition(
					new ReplayScenario.ReplayInfo {levelPath = "waves/trailer/TrailerBigLaserDie2", replayPath = "/Trailer/TrailerBigLaserDie3", startTime = 12.87f}, 
					new Vector3(0.01f, -0.42f, 8.28f), new Vector3(0.01f, -1.3f, 12.93f), 3.1f, 
					Ease.InOutQuad,
					arrayA[3],
					textInfoDummy,
					paletteNames[numeplays], false
				);
				lasersTransition.Add(new FinishTimeMultiplierAction(slowMoDummy));
				// Ends a second multiplier kept under a separate key as well as the first one.
				lasersTransition.Add(new FinishTimeMultiplierAction(slowMoDummy2));


				ActionParallelList sbsTransition = GenerateTransition(
					new ReplayScenario.ReplayInfo {levelPath = "waves/trailer/TrailerBigSBDie", replayPath = "/Trailer/TrailerBigSBDie", startTime = 24.48f}, 
					new Vector3(0.77f, 2.04f, 5.9f), new Vector3(0.77f, 2.04f, 7.56f), 1.15f, 
					Ease.InOutQuad,
					textInfoDummy, textInfoDummy,
					paletteNames[numeplays], false
				);
				sbsTransition.Add(new FinishTimeMultiplierAction(slowMoDummy));

				// A long move from depth 9.43 to 38.15 over 8.2 s pulls the camera far back while
				// the last quote appears.
				ActionParallelList bombersTransition = GenerateTransition(
					new ReplayScenario.ReplayInfo {levelPath = "waves/trailer/TrailerBigBomber", replayPath = "/Trailer/TrailerBigBomber", startTime = 8.14f}, 
					new Vector3(4.2f, -3.1f, 9.43f), new Vector3(0f, 0f, 38.15f), 8.2f, 
					Ease.InOutQuad,
					arrayA[4],
					textInfoDummy,
					paletteNames[numeplays], true
				);
				// FinishSlowMoOnDies has already run before this scene, so this only clears a
				// multiplier left running by a death in the previous scene.
				bombersTransition.Add(new FinishTimeMultiplierAction(slowMoDummy));


				// Runs its entries one after another; each entry is a parallel list that finishes
				// before the next scene starts.
				ActionList mainListAction = new ActionList();

				// Applies a 0.2 time multiplier tied to the opening replay's GameObject before
				// that replay starts.
				mainListAction.Add(new MultiplyTimeAction(scenarioReplay.gameObject, 0.2f));
				mainListAction.Add(parallelListResumingPresentation);
				mainListAction.Add(missileInmortalTransition);
				mainListAction.Add(ghostsTransitionDelayed);
				mainListAction.Add(tracersTransition);

				mainListAction.Add(warpersTransition);
				mainListAction.Add(suddenWarpsTransition);

				mainListAction.Add(new DelegateAction(StartSlowMoOnDies));
				mainListAction.Add(missilesTransition);
				mainListAction.Add(missilesSlowMoAction);
				mainListAction.Add(lasersTransition);
				mainListAction.Add(sbsTransition);
				mainListAction.Add(new DelegateAction(FinishSlowMoOnDies));					

				mainListAction.Add(bombersTransition);
				return mainListAction;

			}

			/// <summary>
			/// Shorter form that passes delay 0, colour player index 0 and scenario offset 1 to the
			/// full overload.
			/// </summary>
			ActionParallelList GenerateTransition(ReplayScenario.ReplayInfo replayInfo, Vector3 startPosition, Vector3 endPosition, float time, 
				Ease ease, TextInfo textInfo, TextInfo textSourceInfo, PaletteName paletteName, bool deactivate)
			{
				return GenerateTransition(replayInfo, startPosition, endPosition, time, ease, 0, textInfo, textSourceInfo, paletteName, 0, 1, deactivate);
			}

			/// <summary>
			/// Builds one scene: a new anchor under the camera holding a replay and two labels,
			/// plus a parallel list that starts the scene, stops the previous replay, swaps
			/// palettes and slides the anchor. It then advances numeplays, previousPalette and
			/// previuosReplayObject, so calls must follow play order.
			/// </summary>
			ActionParallelList GenerateTransition(ReplayScenario.ReplayInfo replayInfo, Vector3 startPosition, Vector3 endPosition, float time, 
				Ease ease, float delay, TextInfo textInfo, TextInfo textSourceInfo, PaletteName paletteName, int colorPlayerIndex, int scenarioOffset, bool deactivate)
			{
				GameObject stuffAnchor = new GameObject();
				stuffAnchor.transform.SetParentAndReset(Camera.main.transform);
				// Each anchor gets its own 30-unit slot along the camera's x axis so replays never
				// overlap; with numeplays = 2 the anchor sits at x = 60 until the interpolation
				// moves it.
				stuffAnchor.transform.localPosition = Vector3.right * (numeplays * 30f);
				Palette palette = StyleManager.palettesList[(int)paletteName];

				TextObject textObject = CreateText(textInfo.text, "text "+(numeplays), FontType.CorbertMedium);
				textObject.transform.parent = stuffAnchor.transform;
				textObject.transform.localPosition = textInfo.textPosition;
				textObject.textMesh.anchor = TextAnchor.MiddleCenter;
				textObject.textMesh.fontSize = 180;
				textObject.transform.localScale = textInfo.textScale;
				textObject.color = new Color(palette.special.r,palette.special.g,palette.special.b,0f);
				// Unlike the source label, the quote gets a 0.4 value and a second, downward
				// direction for its animation.
				textObject.GenerateFadeMovementShow3(0.6f, 0.4f, Ease.OutQuad, Ease.OutCubic, textInfo.inDir, Vector3.down);
				DelayedAction wordShowDelayedAction = new DelayedAction(textObject.Show(), textInfo.showDelay);
				wordShowDelayedAction.timeMode = TimeMode.Real;				
				wordShowDelayedAction.timeOptionsCanBeOverriden = false;

				TextObject textObject2 = CreateText(textSourceInfo.text, "source "+(numeplays), FontType.CorbertMedium);
				textObject2.transform.parent = stuffAnchor.transform;
				textObject2.transform.localPosition = textSourceInfo.textPosition;
				textObject2.textMesh.anchor = TextAnchor.MiddleCenter;
				textObject2.textMesh.fontSize = 180;
				textObject2.transform.localScale = textSourceInfo.textScale;
				textObject2.color = new Color(palette.special.r,palette.special.g,palette.special.b,0f);
				textObject2.GenerateFadeMovementShow3(0.6f, 0f, Ease.OutQuad, Ease.OutCubic, textSourceInfo.inDir);
				DelayedAction sourceShowDelayedAction = new DelayedAction(textObject2.Show(), textSourceInfo.showDelay);
				sourceShowDelayedAction.timeMode = TimeMode.Real;				
				sourceShowDelayedAction.timeOptionsCanBeOverriden = false;

				ReplayScenario scenarioReplay = ReplayScenario.GenerateGameObject(replayInfo);
				// Gives the replay a numbered name, for example "replayer 3", which makes each
				// scene's object easy to tell apart in the hierarchy.
				scenarioReplay.name = "replayer "+numeplays;
				scenarioReplay.transform.SetParentAndReset(stuffAnchor.transform);

				scenarioReplay.replayGameSet.soundEffectPlayer.volume = 0f;

				// Shifts which palette colours the players and scenario pick, so consecutive
				// scenes with similar palettes can still look different.
				scenarioReplay.playerManager.colorPaletteIndexOffset = colorPlayerIndex;
				scenarioReplay.scenarioArea.colorOffset = scenarioOffset;
				scenarioReplay.ApplyPalette(palette);
				// Deactivating scenes queue an action in resetFlashes that turns their anchor off
				// again.
				if(deactivate)
				{
					resetFlashes.Add(new ActivateGameObject(stuffAnchor.gameObject, false));
				}

				PositionInterpolation trailerPositionInterpolation = new PositionInterpolation(stuffAnchor.transform,
					startPosition, endPosition, time, ease);
				trailerPositionInterpolation.timeMode = TimeMode.Real;				
				trailerPositionInterpolation.timeOptionsCanBeOverriden = false;
				// The shared palette-change action is set to real time here as well, so palette
				// changes keep pace with the other real-time actions.
				ChangeColorPaletteAction.Get().timeMode = TimeMode.Real;
				ChangeColorPaletteAction.Get().timeOptionsCanBeOverriden = false;

				SwapBackgroundColor swapBackgroundColor = new SwapBackgroundColor();
				swapBackgroundColor.timeOptionsCanBeOverriden = false;
				swapBackgroundColor.timeMode = TimeMode.Real;
				// previousPalette still holds the last scene's palette at this point because it is
				// only updated further down, so the background fades from the old palette to the
				// new one.
				swapBackgroundColor.paletteA = StyleManager.palettesList[(int)previousPalette];
				swapBackgroundColor.paletteB = palette;

				DelayedAction delayedTrailerTransition = new DelayedAction(trailerPositionInterpolation, delay);
				delayedTrailerTransition.timeMode = TimeMode.Real;				
				delayedTrailerTransition.timeOptionsCanBeOverriden = false;

				ActionParallelList parallelList = new ActionParallelList();

				// Comes first so the death counter resets and the scene counter advances when the
				// scene begins, before any death in the new replay.
				parallelList.Add(new DelegateAction(OnSceneStarts));
				parallelList.Add(new ReplayScenario.ApplyPaletteAction(scenarioReplay, palette));
				parallelList.Add(swapBackgroundColor);
				// Built before the shared fields are updated, so it captures the replay of the
				// preceding scene (or the opening one) and stops that replay, not the new one.
				parallelList.Add(GenerateStopReplay());
				parallelList.Add(new ActivateGameObject(stuffAnchor, true));
				// With a delay the interpolation waits, so the anchor is placed at the start
				// position at once instead of staying at its build-time offset.
				if(delay != 0)
				{
					parallelList.Add(new SetPositionAction(stuffAnchor.transform, startPosition));
				}
				parallelList.Add(scenarioReplay.PlayAction());
				parallelList.Add(delayedTrailerTransition);
				parallelList.Add(wordShowDelayedAction);
				parallelList.Add(sourceShowDelayedAction);

				// These updates make the next call place its anchor one slot further along, fade
				// from this palette and stop this replay.
				numeplays++;
				previousPalette = paletteName;
				previuosReplayObject = scenarioReplay;
				// As with the opening replay, prewarming happens while the timeline is being
				// built.
				scenarioReplay.Prewarm().Execute();

				return parallelList;
			}

			/// <summary>
			/// Returns a sequence that moves the previous replay's parent well off to the left (for
			/// example x = -60 when numeplays is 3), deactivates it and stops the replay. The
			/// reference is read when this is called, not when it plays.
			/// </summary>
			Action GenerateStopReplay()
			{
				ActionList listAction = new ActionList();

				listAction.Add(new SetPositionAction(previuosReplayObject.transform.parent, Vector3.left * 20f * numeplays));
				listAction.Add(new ActivateGameObject(previuosReplayObject.transform.parent.gameObject, false));

				listAction.Add(new ActivateGameObject(previuosReplayObject.transform.parent.gameObject, false));

				listAction.Add(previuosReplayObject.StopAction());

				return listAction;
			}

			/// <summary>
			/// Turns on death slow motion; it is called through a DelegateAction at its place in
			/// the main list.
			/// </summary>
			void StartSlowMoOnDies()
			{
				slowMoOnDie = true;
			}

			/// <summary>
			/// Turns off death slow motion; earlier multipliers keep running until a
			/// FinishTimeMultiplierAction ends them.
			/// </summary>
			void FinishSlowMoOnDies()
			{
				slowMoOnDie = false;
			}

			/// <summary>
			/// Counts deaths in the current scene and, while the slow-motion window is open, slows
			/// time under the slowMoDummy key on the first death only. The counter is reset by
			/// OnSceneStarts, so each scene gets one slowdown at most.
			/// </summary>
			void OnPlayerDie(lemon.Event gameEvent)
			{
				if(slowMoOnDie)
				{
					// Scene 7 gets a mild 0.78 slowdown; every other scene nearly freezes at 0.02.
					float factor = (numScene==7)? 0.78f : 0.02f;
					if(numSceneDies==0)
					{
						TimeManager.Get().MultiplyTime(slowMoDummy, factor);
					}
				}

				numSceneDies++;
			}

			/// <summary>
			/// Builds the closing shot: a final transition to an empty level on the Black palette,
			/// a logo effect driven by that replay's first player, two text lines and four platform
			/// logos, scheduled at growing real-time delays inside one parallel list.
			/// </summary>
			Action GenerateCreditsAction()
			{
				// The credits colours come from the Imperial palette with alpha 0, so every
				// element starts invisible and fades in.
				Palette palette = StyleManager.palettesList[(int)PaletteName.Imperial];
				Color c = new Color(palette.special.r,palette.special.g,palette.special.b,0f);

				SwapBackgroundColor swapBackgroundColor = new SwapBackgroundColor();
				swapBackgroundColor.timeOptionsCanBeOverriden = false;
				swapBackgroundColor.timeMode = TimeMode.Real;
				swapBackgroundColor.paletteA = StyleManager.palettesList[(int)previousPalette];
				swapBackgroundColor.paletteB = palette;

				ReplayScenario.ReplayInfo replayInfo = new ReplayScenario.ReplayInfo();
				replayInfo.levelPath = "waves/trailer/Empty";
				replayInfo.replayPath = "/Trailer/EmptyLogo";
				replayInfo.startTime = 1.53f;
				// Start and end positions are the same, so the anchor stays still for the 8.1 s
				// the interpolation runs.
				ActionParallelList trailerTransition = GenerateTransition(
					replayInfo, 
					new Vector3(2.5f, -0.7f, 19.67f), new Vector3(2.5f, -0.7f, 19.67f), 8.1f, 
					Ease.InOutQuad,
					textInfoDummy, textInfoDummy,
					PaletteName.Black,
					true
				);

				trailerTransition.Add(new FinishTimeMultiplierAction(slowMoDummy));

				// previuosReplayObject is the credits replay that was just generated, so these
				// settings apply to its first player: no spawn circles, and the god-mode flag set.
				previuosReplayObject.playerManager.allPlayers[0].c_playerMovement.spawnCircles = false;
				previuosReplayObject.playerManager.allPlayers[0].m_hackGodMode = true;

				GameObject logoAnchorGameObject = new GameObject("logoAnchor");
				// The anchor is parented to the replay, so the logo follows the replay's
				// transform.
				logoAnchorGameObject.transform.parent = previuosReplayObject.transform;
				logoAnchorGameObject.transform.localPosition = new Vector3(-0.28f, 1.505f, 0f);
				LogoEffect logoEffect = new LogoEffect(previuosReplayObject.playerManager.allPlayers[0], false);
				logoEffect.m_anchor = logoAnchorGameObject.transform;
				logoEffect.color = c;
				logoEffect.useCurrentPaletteColor = true;
				logoEffect.timeFactor = 0.07f;

				Vector3 textDirA = Vector3.up*0.1f;
				Vector3 textDirB = Vector3.up*0.1f;
				float time = 1.2f;
				bool devMode = false;
				bool caidaBandera = true;
				TextObject textObject = CreateText("Early Access", FontType.CorbertMedium);
				textObject.transform.localPosition = new Vector3(0f, -0.41f, 0f);
				textObject.textMesh.anchor = TextAnchor.MiddleCenter;
				textObject.textMesh.fontSize = 100;
				textObject.transform.localScale = Vector3.one*0.04f;
				textObject.color = c;
				textObject.GenerateFadeMovementShow3(time, 0.4f, Ease.OutQuad, Ease.OutQuad, textDirA, textDirB);
				
				TextObject textObject2 = CreateText("September 8 - 2016", FontType.CorbertMedium);
				textObject2.transform.localPosition = new Vector3(0f, -1.32f, 0f);
				textObject2.textMesh.anchor = TextAnchor.MiddleCenter;
				textObject2.textMesh.fontSize = 100;
				textObject2.transform.localScale = Vector3.one*0.034f;
				textObject2.color = new Color(palette.attack.r,palette.attack.g,palette.attack.b,0f);
				textObject2.GenerateFadeMovementShow3(time, 0.4f, Ease.OutQuad, Ease.OutQuad, textDirA, textDirB);
				
				if(devMode)
				{
					textObject.transform.localPosition = new Vector3(-1f, -0.78f, 0f);
					textObject.textMesh.anchor = TextAnchor.UpperLeft;
					
					textObject2.transform.localPosition = new Vector3(1.41f, -0.78f, 0f);
					textObject2.textMesh.anchor = TextAnchor.UpperLeft;
				}
				// caidaBandera is set to true above, so this block runs: both lines switch to
				// upper-left anchoring and are placed side by side at about the same height.
				if(caidaBandera)
				{
					textObject.transform.localPosition = new Vector3(-1.6f, -0.78f, 0f);
					textObject.textMesh.anchor = TextAnchor.UpperLeft;
					
					textObject2.transform.localPosition = new Vector3(1.56f, -0.75f, 0f);
					textObject2.textMesh.anchor = TextAnchor.UpperLeft;
				}

				// The logos use a smaller upward entry offset than the texts.
				textDirA = Vector3.up*0.06f;
				TextureFrame steamLogo = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/steam_white");
				steamLogo.transform.localPosition = new Vector3(-0.6f, -0.54f, -5f);
				steamLogo.transform.localScale = Vector3.one*0.2f;
				steamLogo.GenerateFadeMovementShow3(0.4f, 0.2f, Ease.OutQuad, Ease.Explosion, textDirA);
				steamLogo.color = c;
				
				TextureFrame windowsLogo = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/windowsLogo_white");
				windowsLogo.transform.localPosition = new Vector3(-0.2f, -0.54f, -5);
				windowsLogo.transform.localScale = Vector3.one*0.18f;
				windowsLogo.GenerateFadeMovementShow3(0.4f, 0.2f, Ease.OutQuad, Ease.OutQuad, textDirA);
				windowsLogo.color = c;

				TextureFrame appleLogo = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/OsxMavericksLogo_black");
				appleLogo.transform.localPosition = new Vector3(0.21f, -0.54f, -5);
				appleLogo.transform.localScale = Vector3.one*0.2f;
				appleLogo.GenerateFadeMovementShow3(0.4f, 0.2f, Ease.OutQuad, Ease.OutQuad, textDirA);
				// This logo starts as transparent white instead of the palette colour, unlike the
				// other three.
				appleLogo.color = new Color(1f, 1f, 1f, 0f);

				TextureFrame ubuntuLogo = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/ubuntuLogo_white");
				ubuntuLogo.transform.localPosition = new Vector3(0.62f, -0.54f, -5);
				ubuntuLogo.GenerateFadeMovementShow3(0.5f, 0.2f, Ease.OutQuad, Ease.OutQuad, textDirA);
				ubuntuLogo.transform.localScale = Vector3.one*0.2f;
				ubuntuLogo.color = c;

				ActionParallelList parallelList = new ActionParallelList();
				// The credits list runs in real time, and its children inherit no different time
				// settings.
				parallelList.timeOptionsCanBeOverriden = false;
				parallelList.timeMode = TimeMode.Real;

				// Delays add up, so start times are 0, 0.04, 0.42, 1.72, 2.42, 3.42, 3.62, 3.82
				// and 4.02 s after the list starts.
				float delay = 0f;
				parallelList.AddWithDelay(trailerTransition, delay);
				delay +=0.04f;
				parallelList.AddWithDelay(logoEffect, delay);
				delay +=0.38f;

				// The 0.7 multiplier is tied to a fresh, empty GameObject created only for that
				// purpose.
				parallelList.AddWithDelay(new MultiplyTimeAction(new GameObject(), 0.7f), delay);

				delay +=1.3f;
				parallelList.AddWithDelay(textObject.Show(), delay);

				delay +=0.7f;
				parallelList.AddWithDelay(textObject2.Show(), delay);

				delay +=1.0f;
				parallelList.AddWithDelay(steamLogo.Show(), delay);

				delay +=0.2f;
				parallelList.AddWithDelay(windowsLogo.Show(), delay);

				delay +=0.2f;
				parallelList.AddWithDelay(appleLogo.Show(), delay);

				delay +=0.2f;
				parallelList.AddWithDelay(ubuntuLogo.Show(), delay);

				return parallelList;
			}

			/// <summary>
			/// Runs first in each transition's parallel list, so deaths are counted per scene and
			/// the scene number matches the transition now playing.
			/// </summary>
			void OnSceneStarts()
			{
				numSceneDies = 0;
				numScene++;
			}

			/// <summary>
			/// Puts the title into text-label mode and moves its label to a fixed world position.
			/// </summary>
			void HackStuffTitle()
			{
				title.SetMode(FlatHeroesTitle.Mode.TextLabel);
				title.textLabel.transform.position = new Vector3(1.327003f, -2.71f, -0.1147036f);
			}

			/// <summary>
			/// Prepares the shared scene for capture: the camera is placed at z = -9.55, music and
			/// sound are muted, gravity is turned off and the wall renderers are hidden. Players
			/// are then frozen in icon mode in a row.
			/// </summary>
			void HackStuff()
			{
				CameraManager.Get().SetCameraPosition(Vector3.back*9.55f);
				Camera.main.transform.position = new Vector3(Camera.main.transform.position.x,Camera.main.transform.position.y,-9.55f);
				MusicManager.Get().userVolume = 0f;
				SoundEffectPlayer.main.volume=0f;

				Physics.gravity = Vector3.zero;

				ScenarioArea scenarioArea = Game.Get().GetScenarioArea();
				scenarioArea.GetWall(0).ActivateRenderer(false);
				scenarioArea.GetWall(1).ActivateRenderer(false);
				scenarioArea.GetWall(2).ActivateRenderer(false);
				scenarioArea.GetWall(3).ActivateRenderer(false);
			
				// Players are spaced 0.6 apart starting at -0.9, so with four players x runs -0.9,
				// -0.3, 0.3, 0.9 at height 9.147 - 2 = 7.147.
				float offset = 0.6f;
				float px = offset*-1.5f;
				float height = 9.147f;
				float pz = 0f;

				for(int i=0; i<PlayerManager.numPlayers; i++)
				{
					PlayerManager.main.allPlayers[i].transform.position = new Vector3(px, height, pz) + Vector3.down*2;
					PlayerManager.main.allPlayers[i].transform.rotation = Quaternion.identity;
					PlayerManager.main.allPlayers[i].Freeze();
					PlayerManager.main.allPlayers[i].SetMode(PlayerStats.Mode.Icon);
					px +=offset;
				}
			}

			/// <summary>
			/// Raises the scenario area, players and enemies together by 0.248 so they keep their
			/// positions relative to each other.
			/// </summary>
			void HackStuff2()
			{
				Vector3 desp = Vector3.up*0.248f;

				Game.Get().GetScenarioArea().transform.position = desp;
				PlayerManager.main.transform.position = desp;
				EnemyManager.main.transform.position = desp;
			}

			/// <summary>
			/// Starts the intro clip's audio source.
			/// </summary>
			void PlayIntroClip()
			{
				introClipAudioSource.Play();
			}

			/// <summary>
			/// Hides the title's winner square immediately instead of queuing the hide.
			/// </summary>
			void HackStuff3()
			{
				title.winnerSquare.Hide().Execute();
			}

			/// <summary>
			/// Sets up the game for the trailer (fixed scenario, no add-on icons or HUD, quick
			/// restart start, coop mode, no shields) before the base start runs the action list.
			/// </summary>
			protected override void OnStart()
			{
				GameMode.current.randomScenario = false;
				Game.Get().showAddOnIcons = false;
				Game.Get().quickStart = true;
				Game.Get().showHud = false;
				Game.Get().startMode = Game.StartMode.Restart;
				Game.Get().SetMode(Game.Mode.Coop);
				Game.versusBattles.shieldMode = Shield.Mode.NoShield;

				base.OnStart();
			}
		}
	}
}
