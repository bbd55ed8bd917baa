/*
 * Builds the scripted "beat them all, even better with friends" segment of a trailer as one timed
 * tree of parallel and sequential actions, then tweaks game and camera state around it.
 * GenerateBeatThemUpAction makes the text, circle, replay and logo objects up front and schedules
 * each group by absolute delays inside a single ActionParallelList it returns. OnNextStep, SetLogo
 * and the Hack helpers run as delegate actions or setup steps and change shared fields such as
 * currentStep, m_moveUpLogo and the replay carrousel. Step moves the selection arrow each frame
 * toward selectedArrowTargetPos, which SetArrowFollowTargetX updates.
 */
using lemon;
using System.IO;
using UnityEngine;
using lemon.flat;
using lemon.graphic;

namespace flatHeroes {
	public partial class Trailer : ActionList {
		partial class BetterWithFriendsTrailer : ActionParallelList {
			#region main
			enum BreakTimeMode { Pizza, SwitchDetach }
			/// <summary>
			/// Chooses which branch of the switch in GenerateBeatThemUpAction fills logoTime and
			/// stopAll; only the Switch branch adds anything to stopAll.
			/// </summary>
			enum Logos { EasrlyAccess, Switch }

			/// <summary>
			/// Returns the segment's root action. Every object and sub-list is created when this
			/// method runs, and only the delays decide when each one plays. Main timeline in
			/// seconds: stepAp and parallels at 0, pause bar and pizza cleanup at 0.2, boss replay
			/// at 0.8, unpause at 1.1, time multiplier at 10.1, clear screen at 13.5, sound fade at
			/// 13.9, hide at 14.9, friend words at 16.1, hops and logos at 17.9, stopAll at 22.9.
			/// </summary>
			Action GenerateBeatThemUpAction() {
				// These three locals are reassigned later for the second text group. They are
				// value types, so calls made before the reassignment keep the values they were
				// given.
				Vector3 scaleUpVector = Vector3.zero;
				float showFromAbove = 0;
				
				Vector3 moveAppearDir = Vector3.down * 0.4f;

				Transform textP = new GameObject("Beat them up!").transform;
				textP.parent = textParent;
				textP.ResetLocal();
				textP.transform.localPosition = new Vector3(-2.9f, -5.84f, 4.68f);

				// line1 is set up here and then passed as the source to CopyTextProperties for
				// each single-word object. The words sit at x 0, 1.934 and 4.088 in textP's local
				// space.
				TextObject line1 = CreateText("Beat them all!", FontType.CorbertRegular);
				line1.transform.parent = textP;
				line1.transform.localPosition = new Vector3(0f, 0, 0);
				line1.textMesh.anchor = TextAnchor.MiddleLeft;
				line1.textMesh.fontSize = 100;
				line1.transform.localScale = Vector3.one * 0.25f * 0.3f;

				line1.GenerateFadeMovementShow(showFromAbove, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleUpVector, moveAppearDir);

				TextObject line2 = CreateText("Beat", FontType.CorbertRegular);
				CopyTextProperties(line1, line2);
				line2.transform.localPosition = new Vector3(0, 0, 0);
				line2.GenerateFadeMovementShow(showFromAbove, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleUpVector, moveAppearDir);

				TextObject line3 = CreateText("them", FontType.CorbertRegular);
				CopyTextProperties(line1, line3);
				line3.transform.localPosition = new Vector3(1.934f, 0, 0);
				line3.GenerateFadeMovementShow(showFromAbove, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleUpVector, moveAppearDir);

				TextObject line4 = CreateText("all!", FontType.CorbertRegular);
				CopyTextProperties(line1, line4);
				line4.transform.localPosition = new Vector3(4.088f, 0, 0);
				line4.GenerateFadeMovementShow(showFromAbove, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleUpVector, moveAppearDir);
				
				// Reveals the words one at a time: "Beat" at 5.16, "them" at 8.92 and "all!" at
				// 12.92 after this list starts. Because the list starts at 1.1 on the main
				// timeline, they appear at 6.26, 10.02 and 14.02.
				float time = 0f;
				ActionParallelList line2MovementAp = new ActionParallelList();

				time += 5.16f;

				line2MovementAp.AddWithDelay(line2.Show(), time);
				
				time += 3.76f;
				line2MovementAp.AddWithDelay(line3.Show(), time);
				
				time += 4f;
				line2MovementAp.AddWithDelay(line4.Show(), time);

				// The order matters here. OnNextStep replaces the action inside
				// updateCountDownAction, so the wrapper runs the new countdown rather than the old
				// one.
				ActionList parallels = new ActionList();
				parallels.Add(new DelegateAction(OnNextStep));
				parallels.Add(updateCountDownAction);

				ActionParallelList stepApHide = new ActionParallelList();
				stepApHide.Add(line2.Hide());
				stepApHide.Add(line3.Hide());
				stepApHide.Add(line4.Hide());
				// Flashes the step circle's border out to 1.4 times its current outer radius while
				// the circle's alpha fades to 0 over 0.2 seconds.
				stepApHide.Add(new Circle.ExpandCircleAction(
					stepsCircle.borderCircle,
					stepsCircle.borderCircle.inRadius,
					stepsCircle.borderCircle.outRadius, 
					stepsCircle.borderCircle.outRadius * 1.4f,
					stepsCircle.borderCircle.outRadius * 1.4f,
					0.2f,
					1f,
					0f,
					Ease.Explosion
				));
				stepApHide.Add(new LemonObject.ColorAlphaObjectInterpolation(stepsCircle, 0f, 0.2f, Ease.OutQuad));

				ActionParallelList stepAp = new lemon.ActionParallelList();
				
				time = 0;
				
				// Slides the circle, text and pizza group to their new Y positions together over
				// 0.8 seconds. The scenario area and carrousel follow 0.2 seconds later to y
				// 0.248, the same offset HackStuff2 applies.
				stepAp.Add(new PositionYInterpolation(stepsCircle.transform, -2.98f, 0.8f, Ease.OutQuad));
				stepAp.Add(new PositionYInterpolation(textParent.transform, 0.222f, 0.8f, Ease.OutQuad));
				stepAp.Add(new PositionYInterpolation(m_pizzaAndFriendsParent.transform, -3.65f, 0.8f, Ease.OutQuad));
				
				stepAp.Add(m_playersJoinIn);
				
				time += 0.2f;
				stepAp.AddWithDelay(new PositionYInterpolation(Game.Get().GetScenarioArea().transform, 0.248f, 0.8f, Ease.OutQuad), time);
				stepAp.AddWithDelay(new PositionYInterpolation(m_replaysCarrousel.transform, 0.248f, 0.8f, Ease.OutQuad), time);
				
				// multTimeWork ties the two multiplier actions together. A 0.22 multiplier is
				// applied, kept for a 0.2 second wait, and then finished through the same
				// GameObject.
				GameObject multTimeWork = new GameObject();
				ActionList intervalMultiplyAction = new lemon.ActionList();
				intervalMultiplyAction.Add(new MultiplyTimeAction(multTimeWork, 0.22f));
				intervalMultiplyAction.Add(new WaitAction(0.2f));
				intervalMultiplyAction.Add(new FinishTimeMultiplierAction(multTimeWork));

				time = 0;

				// Set while the timeline is built, before CoopClearScreen.Create is called, so the
				// setting is already in place when the clear screen is created.
				TestSettings.Get().finishWaveWithLogo = true;

				coopClearScreen = CoopClearScreen.Create(CoopClearScreen.Mode.ShowLogo, m_replaysCarrousel.GetReplayScenario(4).replayGameSet);
				coopClearScreen.logoScaleFactor = 0.9f;
				coopClearScreen.logoUpFactor = 0.51f;

				// ycomp shifts every word of the second line right by the same amount, and
				// zaCompText sets their depth. For example, "even" ends up at x = -1.534 + 0.724 =
				// -0.81.
				float ycomp = 0.724f;
				float textY = -0.69f;
				float zaCompText = 5.91f;

				scaleUpVector = Vector3.down * 0.1f;
				showFromAbove = 0.4f;

				moveAppearDir = Vector3.up * 0.3f;

				// ppline1 is configured only as the template for the separate words. showFromAbove
				// is raised to 0.6 just for "friends".
				TextObject ppline1 = CreateText("Even better with friends", FontType.CorbertRegular);
				ppline1.transform.localPosition = new Vector3(0, textY, 0);
				ppline1.textMesh.anchor = TextAnchor.MiddleCenter;
				ppline1.textMesh.fontSize = 100;
				ppline1.transform.localScale = Vector3.one * 0.033f;
				ppline1.GenerateFadeMovementShow(showFromAbove, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleUpVector, moveAppearDir);
				
				TextObject ppline2 = CreateText("even", FontType.CorbertRegular);
				CopyTextProperties(ppline1, ppline2);
				ppline2.transform.localPosition = new Vector3(-1.534f + ycomp, textY, zaCompText);
				ppline2.GenerateFadeMovementShow(showFromAbove, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleUpVector, moveAppearDir);
				
				TextObject ppline3 = CreateText("better", FontType.CorbertRegular);
				CopyTextProperties(ppline1, ppline3);
				ppline3.transform.localPosition = new Vector3(-0.559f + ycomp, textY, zaCompText);
				ppline3.GenerateFadeMovementShow(showFromAbove, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleUpVector, moveAppearDir);
				
				TextObject ppline4 = CreateText("with", FontType.CorbertRegular);
				CopyTextProperties(ppline1, ppline4);
				ppline4.transform.localPosition = new Vector3(0.377f + ycomp, textY, zaCompText);
				ppline4.GenerateFadeMovementShow(showFromAbove, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleUpVector, moveAppearDir);

				showFromAbove = 0.6f;

				TextObject ppline5 = CreateText("friends", FontType.CorbertRegular);
				CopyTextProperties(ppline1, ppline5);
				ppline5.transform.localPosition = new Vector3(1.373f + ycomp, textY, zaCompText);
				ppline5.GenerateFadeMovementShow(showFromAbove, 0.4f, Ease.OutCubic, Ease.OutCubic, scaleUpVector, moveAppearDir);
				
				time = 0;

				// The word offsets are 0, 0.12, 0.92 and 1.10 seconds, so "better" follows "even"
				// almost at once and "with" / "friends" come after a pause.
				ActionParallelList friendsAndBetter = new lemon.ActionParallelList();

				friendsAndBetter.AddWithDelay(ppline2.Show(), time);
				time += 0.12f;
				friendsAndBetter.AddWithDelay(ppline3.Show(), time);

				time += 0.8f;
				friendsAndBetter.AddWithDelay(ppline4.Show(), time);

				time += 0.18f;
				friendsAndBetter.AddWithDelay(ppline5.Show(), time);


				ActionParallelList friends = new lemon.ActionParallelList();

				// Each replay player hops up 0.085 and back down, 0.18 seconds each way, with
				// starts staggered by 0.06 seconds. With four players, the hops start at 0, 0.06,
				// 0.12 and 0.18.
				Vector3 toFriend = Vector3.up * 0.085f;
				time = 0;
				for(int i = 0; i < m_replaysCarrousel.killBossReplay.playerManager.numPlayers2; i++) {
					Transform player = m_replaysCarrousel.GetReplayScenario(4).playerManager.allPlayers[i].transform;
					
					ActionList movement = new lemon.ActionList();
					movement.Add(new PositionInterpolationRelative(player, toFriend, 0.18f, Ease.OutCubic));
					movement.Add(new PositionInterpolationRelative(player, -toFriend, 0.18f, Ease.InQuad));

					friends.AddWithDelay(movement, time);

					time += 0.06f;
				}

				ActionParallelList logoTime = new lemon.ActionParallelList();
				ActionParallelList stopAll = new lemon.ActionParallelList();

				switch(logos) {
				case Logos.EasrlyAccess: {
					scaleUpVector = Vector3.up * 0.06f;

					// Same colour as the palette's special colour but with alpha 0, so each logo
					// stays invisible until its Show fades it in.
					Color notFade = new Color(StyleManager.currentPalette.special.r, StyleManager.currentPalette.special.g, StyleManager.currentPalette.special.b, 0f);

					TextureFrame steam = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/steam_white");
					steam.transform.localPosition = new Vector3(-0.6f, -0.97f, -5f);
					steam.transform.localScale = Vector3.one * 0.2f;
					steam.GenerateFadeMovementShow3(0.4f, 0.2f, Ease.OutQuad, Ease.Explosion, scaleUpVector);
					steam.color = notFade;

					TextureFrame windows = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/windowsLogo_white");
					windows.transform.localPosition = new Vector3(-0.2f, -0.97f, -5f);
					windows.transform.localScale = Vector3.one * 0.18f;
					windows.GenerateFadeMovementShow3(0.4f, 0.2f, Ease.OutQuad, Ease.OutQuad, scaleUpVector);
					windows.color = notFade;

					TextureFrame ox = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/OsxMavericksLogo_white2");
					ox.transform.localPosition = new Vector3(0.21f, -0.97f, -5f);
					ox.transform.localScale = Vector3.one * 0.2f;
					ox.GenerateFadeMovementShow3(0.4f, 0.2f, Ease.OutQuad, Ease.OutQuad, scaleUpVector);
					ox.color = notFade;

					TextureFrame ubuntu = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/ubuntuLogo_white");
					ubuntu.transform.localPosition = new Vector3(0.62f, -0.97f, -5f);
					ubuntu.GenerateFadeMovementShow3(0.5f, 0.2f, Ease.OutQuad, Ease.OutQuad, scaleUpVector);
					ubuntu.transform.localScale = Vector3.one * 0.2f;
					ubuntu.color = notFade;

					// The logos appear one after another at 1.0, 1.2, 1.4 and 1.6 seconds after
					// logoTime starts.
					time = 1f;
					
					logoTime.AddWithDelay(steam.Show(), time);
					time += 0.2f;
					logoTime.AddWithDelay(windows.Show(), time);
					time += 0.2f;
					logoTime.AddWithDelay(ox.Show(), time);
					time += 0.2f;
					logoTime.AddWithDelay(ubuntu.Show(), time);
				} break;
				
				case Logos.Switch: {
					NintendoSwitchIcon nintendoSwitchIcon = NintendoSwitchIcon.GenerateGameObject(NintendoSwitchIcon.Version.Landscape, NintendoSwitchIcon.ClickAnimationMode.OnShow);
					nintendoSwitchIcon.color = new Color(StyleManager.currentPalette.special.r, StyleManager.currentPalette.special.g, StyleManager.currentPalette.special.b, 0f);
					nintendoSwitchIcon.transform.localPosition = new Vector3(0.28f, -2.94f, 7.63f);

					TextObject copyright = TextObject.GenerateObject(FontType.CorbertRegular);
					copyright.text = "© 2017 Nintendo. Nintendo Switch and joy-Con are trademarks of Nintendo";
					copyright.textMesh.anchor = TextAnchor.MiddleCenter;
					copyright.GenerateFadeMovementShow3(0.2f, 0.4f, Ease.OutQuad, Ease.OutQuad, Vector3.up * 0.04f);
					copyright.transform.localPosition = new Vector3(0, -2.54f, 0.93f);
					copyright.color = new Color(StyleManager.currentPalette.special.r, StyleManager.currentPalette.special.g, StyleManager.currentPalette.special.b, 0f);

					logoTime.AddWithDelay(nintendoSwitchIcon.Show(), 0.6f);
					logoTime.AddWithDelay(copyright.Show(), 1.8f);

					time = 0;

					// SetLogo runs first in stopAll. It gives m_moveUpLogo its target, reading
					// coopClearScreen.m_logo at this moment rather than while the timeline is
					// built, 0.9 seconds before the move starts.
					stopAll.Add(new DelegateAction(SetLogo));

					stopAll.Add(copyright.Hide());
					time += 0.2f;
					stopAll.AddWithDelay(ppline2.Hide(), time);
					time += 0.1f;
					stopAll.AddWithDelay(ppline3.Hide(), time);
					time += 0.1f;
					stopAll.AddWithDelay(ppline4.Hide(), time);
					time += 0.1f;
					stopAll.AddWithDelay(ppline5.Hide(), time);

					Vector3 moveAppearDirFinal = Vector3.up * 4f;
					float moveSpeed = 0.6f;
					
					time += 0.4f;
					
					m_moveUpLogo = new PositionInterpolationRelative(null, moveAppearDirFinal, moveSpeed, Ease.OutQuad);
					stopAll.AddWithDelay(m_moveUpLogo, time);

					// Each player's movement is switched off at the same moment it starts moving
					// up 4 units, staggered by 0.06 seconds. With four players, the moves start at
					// 0.96, 1.02, 1.08 and 1.14, and the icon rises 8.5 units at 1.22.
					time += 0.06f;
					for(int i = 0; i < m_replaysCarrousel.killBossReplay.playerManager.numPlayers2; i++) {
						PlayerStats pl = m_replaysCarrousel.GetReplayScenario(4).playerManager.allPlayers[i];
						
						Transform player = m_replaysCarrousel.GetReplayScenario(4).playerManager.allPlayers[i].transform;
						
						stopAll.AddWithDelay(new PlayerMovement.SetModeAction(pl.c_playerMovement, PlayerMovement.Mode.Off), time);
						stopAll.AddWithDelay(new PositionInterpolationRelative(player, moveAppearDirFinal, moveSpeed, Ease.OutQuad), time);
						
						time += 0.06f;
					}
					time += 0.02f;
					stopAll.AddWithDelay(new PositionInterpolationRelative(nintendoSwitchIcon.transform, Vector3.up * 8.5f, moveSpeed, Ease.OutQuad), time);
				} break;
				}

				// Brings both the replay's sound effect player and the main one to volume 0 over
				// 0.2 seconds.
				SoundEffectPlayer.PlayerVolumeInterpolation sp1 = new SoundEffectPlayer.PlayerVolumeInterpolation(m_replaysCarrousel.GetReplayScenario(4).replayGameSet.soundEffectPlayer, 0f, 0.2f, Ease.OutQuad);
				SoundEffectPlayer.PlayerVolumeInterpolation sp2 = new SoundEffectPlayer.PlayerVolumeInterpolation(SoundEffectPlayer.main, 0f, 0.2f, Ease.OutQuad);
				
				time = 0;

				ActionParallelList mainLogic = new lemon.ActionParallelList();

				mainLogic.Add(stepAp);
				mainLogic.Add(parallels);

				time += 0.2f;
				mainLogic.AddWithDelay(m_moveInPauseBar, time);
				mainLogic.AddWithDelay(m_cleanUpPizzaStuff, time);

				time += 0.6f;
				mainLogic.AddWithDelay(m_replaysCarrousel.killBossReplay.PlayAction(), time);

				time += 0.3f;
				mainLogic.AddWithDelay(m_unpauseEffect, time);
				// When suddenGif is set, the word animation is not scheduled. HackGif runs instead
				// at 1.1 and again at 10.1 seconds, snapping the carrousel back to the origin.
				if(!suddenGif) {
					mainLogic.AddWithDelay(line2MovementAp, time);
				} else {
					mainLogic.AddWithDelay(new DelegateAction(HackGif), time);
				}

				time += 9f;
				mainLogic.AddWithDelay(intervalMultiplyAction, time);
				if(suddenGif) {
					mainLogic.AddWithDelay(new DelegateAction(HackGif), time);
				}

				time += 3.4f;
				mainLogic.AddWithDelay(coopClearScreen, time);

				time += 0.4f;
				mainLogic.AddWithDelay(sp1, time);	//fade music
				mainLogic.AddWithDelay(sp2, time);

				time += 1f;
				mainLogic.AddWithDelay(stepApHide, time);
				mainLogic.AddWithDelay(m_replaysCarrousel.GetReplayScenario(4).StopAction(), time);
				
				time += 1.2f;
				mainLogic.AddWithDelay(friendsAndBetter, time);

				time += 1.8f;
				mainLogic.AddWithDelay(friends, time);
				mainLogic.AddWithDelay(logoTime, time);

				time += 5f;
				mainLogic.AddWithDelay(stopAll, time);
				
				return mainLogic;
			}

			/// <summary>
			/// Must run before m_moveUpLogo starts, because that action is built with a null
			/// transform.
			/// </summary>
			void SetLogo() {
				m_moveUpLogo.target = coopClearScreen.m_logo.transform;
			}

			void HackGif() {
				m_replaysCarrousel.transform.localPosition = Vector3.zero;
			}

			/// <summary>
			/// Switches the title to its text label, places and colours it, and mutes music by
			/// zeroing the user volume.
			/// </summary>
			void HackStuffTitle() {
				title.SetMode(FlatHeroesTitle.Mode.TextLabel);
				title.textLabel.transform.position = new Vector3(1.327003f, -2.71f, -0.1147036f);
				title.textLabel.color = StyleManager.currentPalette.special;
				
				MusicManager.Get().userVolume = 0f;
			}

			/// <summary>
			/// Puts the camera at z -9.55 both through CameraManager and on Camera.main directly,
			/// then hides all four walls. Players are lined up 0.6 apart from x -0.9 (for four
			/// players: -0.9, -0.3, 0.3, 0.9), moved 2 units below y -0.853, then frozen and set to
			/// icon mode.
			/// </summary>
			void HackStuff () {
				coopClearScreen.farPlayersLogoFromCamera = 7f;

				CameraManager.Get().SetCameraPosition(Vector3.back * 9.55f);
				Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, -9.55f);

				MusicManager.Get().userVolume = 0f;

				ScenarioArea scenarioArea = Game.Get().GetScenarioArea();

				scenarioArea.DeactiveWallsRenderers().Execute();
				scenarioArea.GetWall(0).ActivateRenderer(false);
				scenarioArea.GetWall(1).ActivateRenderer(false);
				scenarioArea.GetWall(2).ActivateRenderer(false);
				scenarioArea.GetWall(3).ActivateRenderer(false);

				float spaceX = 0.6f;
				float startX = spaceX * -1.5f;
				float startY = -0.853f;
				float startZ = 0f;

				for(int i = 0; i < PlayerManager.numPlayers; i++) {
					PlayerManager.main.allPlayers[i].transform.position = new Vector3(startX, startY, startZ);
					PlayerManager.main.allPlayers[i].transform.position += Vector3.down * 2f;
					PlayerManager.main.allPlayers[i].transform.rotation = Quaternion.identity;
					PlayerManager.main.allPlayers[i].Freeze();
					PlayerManager.main.allPlayers[i].SetMode(PlayerStats.Mode.Icon);
					
					startX += spaceX;
				}
			}

			/// <summary>
			/// Applies the same 0.248 upward offset to the scenario, player and enemy managers.
			/// With suddenGif set, it also turns the step circle off.
			/// </summary>
			void HackStuff2 () {
				Vector3 applyOffset = Vector3.up * 0.248f;

				Game.Get().GetScenarioArea().transform.position = applyOffset;
				PlayerManager.main.transform.position = applyOffset;
				EnemyManager.main.transform.position = applyOffset;

				if(suddenGif) {
					stepsCircle.gameObject.SetActive(false);
				}
			}

			/// <summary>
			/// Each call reads the next entry of neededData to pick a live player: the first call
			/// uses player 0, the second player 1, the third player 3. Each chunk of replay player
			/// 2 is then pushed away from that player by 0.4 times its offset. For example, a chunk
			/// 1 unit to the right gains 0.4 of rightward velocity.
			/// </summary>
			void HackChunksReact() {	
				int[] neededData = { 0, 1, 3 };
				
				int chunksNum = neededData[playerIndex++];
				GameObject[] chunks = m_replaysCarrousel.secondReplay.playerManager.allPlayers[2].c_dieAndRespawn.chunks;
				Vector3 originPos = PlayerManager.main.allPlayers[chunksNum].transform.position;

				for(int i = 0; i < chunks.Length; i++) {
					Rigidbody rbody = chunks[i].GetComponent<Rigidbody>();
					Vector3 movement = chunks[i].transform.position - originPos;
					rbody.velocity += movement * 0.4f;
				}
			}

			void HackStuff3() {
				title.winnerSquare.Hide().Execute();
			}

			/// <summary>
			/// Syncs the circle's stage to currentStep before incrementing it, and flips the appear
			/// direction at steps 4 and 5. It then loads a fresh countdown into
			/// updateCountDownAction, so the next run of that wrapper uses the new stage.
			/// </summary>
			void OnNextStep() {
				stepsCircle.currentStage = currentStep;

				switch(currentStep) {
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
				updateCountDownAction.action = stepsCircle.UpdateCountDown();
			}
			#endregion

			/// <summary>
			/// Game settings are written before base.OnStart, so they are in place before any child
			/// action starts.
			/// </summary>
			protected override void OnStart() {
				GameMode.current.randomScenario = false;
				Game.Get().showAddOnIcons = false;
				Game.Get().quickStart = true;
				Game.Get().showHud = false;
				Game.Get().startMode = Game.StartMode.Restart;
				Game.Get().SetMode(Game.Mode.Coop);
				Game.versusBattles.shieldMode = Shield.Mode.NoShield;
				base.OnStart();
			}

			/// <summary>
			/// Each time it steps, copies only the target's current x into selectedArrowTargetPos
			/// and keeps the stored y and z.
			/// </summary>
			class SetArrowFollowTargetX : Action {
				Transform target;
				BetterWithFriendsTrailer trailer;
				
				public SetArrowFollowTargetX(BetterWithFriendsTrailer trailer, Transform target) {
					this.target = target;
					this.trailer = trailer;
				}

				protected override ActionStatus Step () {
					trailer.selectedArrowTargetPos = new Vector3(target.position.x, trailer.selectedArrowTargetPos.y, trailer.selectedArrowTargetPos.z);
					return base.Step ();
				}
			}

			protected void StopMovingArrow() {
				moveArrow = false;
			}
			/// <summary>
			/// While moveArrow is set, the arrow eases toward its target by a fraction of
			/// Time.deltaTime × 12 of the remaining distance each frame. For example, at 60 frames
			/// per second about 0.2 of the gap closes per frame.
			/// </summary>
			protected override ActionStatus Step () {
				if(moveArrow) {
					selectedArrow.transform.position = Vector3.Lerp(selectedArrow.transform.position, selectedArrowTargetPos, Time.deltaTime * 12f);
				}

				return base.Step ();
			}

			/// <summary>
			/// Sets the coop waves shield mode to AutoHide before the base finish runs.
			/// </summary>
			protected override void OnFinish() {
				Game.coopWaves.shieldMode = Shield.Mode.AutoHide;
				base.OnFinish ();
			}
		}

		partial class FeelLikeThisTrailer : ActionParallelList {
			#region main
			/// <summary>
			/// State for this trailer. The action-list fields hold prebuilt groups, and
			/// updateCountDownAction is a WrapAction whose inner action can be swapped.
			/// </summary>
			CountDownCircle stepsCircle = null;
			WrapAction updateCountDownAction;
			PlayerStats selectedPlayer;
			Triangle selectedArrow;
			Vector3 selectedArrowTargetPos;
			Transform textParent;
			FlatHeroesTitle title;
			ReplaysCarrousel m_replaysCarrousel;
			Transform m_pizzaAndFriendsParent;
			Transform m_powHandler;
			ActionParallelList hideSurviveAsManyLevels;
			ActionParallelList hidePauseGameText;
			ActionParallelList hideGetSomePizza;
			ActionParallelList m_cleanUpPizzaStuff;
			ActionParallelList m_pauseEffect;
			ActionParallelList m_unpauseEffect;
			PositionInterpolationRelative m_moveOutPauseBar;
			PositionInterpolationRelative m_moveInPauseBar;
			ActionParallelList m_playersJoinIn;
			
			#endregion

			float pickupAppear = 0;
			int m_preloadedDataIndex = 0;
		}
	}
}
