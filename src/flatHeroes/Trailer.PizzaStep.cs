/*
 * Builds one parallel animation for the pizza-and-friends step of the trailer. It creates a line
 * of words, a pizza icon with a cross, and three coloured frames into which player figures rise
 * and then fly off to their stat panels. A running delay `t` places each piece on the returned
 * `masterList`, and `WaitAction` holds the step open at the end. Some lists are stored on fields
 * rather than added to `masterList`: `hideGetSomePizza`, `m_cleanUpPizzaStuff`, `m_playersJoinIn`
 * and the `m_pizzaAndFriendsParent` root. They run only if other code schedules them.
 */
using System;
using UnityEngine;

using lemon;
using lemon.flat;
using lemon.graphic;


namespace flatHeroes
{
	public partial class Trailer : ActionList
	{
		private partial class BetterWithFriendsTrailer : ActionParallelList
		{
			/// <summary>
			/// Every object is created the moment this runs, and each animation is only queued.
			/// Calling it again would build a second set of objects and overwrite the four fields.
			/// </summary>
			private lemon.Action GeneratePizzaAction()
			{
				Vector3 showDif = Vector3.down * 0.6f;
				float easeIn = 0.4f;

				Vector3 goUp = Vector3.up * 0.3f;
				Vector3 goUpSmaller = Vector3.up * 0.3f;

				// The words share this parent, which sits under `textParent`, so `pauseBarExit`
				// later moves the whole line by moving `textParent`.
				Transform parent = new GameObject("Get some pizza and call friends!").transform;
				parent.parent = this.textParent;
				parent.ResetLocal();
				parent.transform.localPosition = new Vector3(-2.9f, -5.84f, 4.68f);

				TextObject firstPart = CreateText ("Get some pizza", FontType.CorbertRegular);
				firstPart.transform.parent = parent;
				firstPart.transform.localPosition = new Vector3 (0f, 0f, 0f);
				firstPart.textMesh.anchor = TextAnchor.LowerLeft;
				firstPart.textMesh.fontSize = 100;
				// Later words take their settings from `firstPart` through `CopyTextProperties`
				// and then set their own x offset along the line.
				firstPart.transform.localScale = Vector3.one * 0.25f * 0.3f;

				// The first three words use `showDif` and a 0.4 second second argument. The last
				// four use `goUpSmaller` and 0.2.
				firstPart.GenerateFadeMovementShow3 (easeIn, 0.4f, Ease.OutCubic, Ease.OutCubic, showDif, goUp);



				TextObject second = CreateText ("some", FontType.CorbertRegular);
				CopyTextProperties (firstPart, second);
				second.transform.localPosition = new Vector3 (2.866f, 0f, 0f);
				second.GenerateFadeMovementShow3 (easeIn, 0.4f, Ease.OutCubic, Ease.OutCubic, showDif, goUp);


				TextObject third = CreateText ("pizza", FontType.CorbertRegular);
				CopyTextProperties (firstPart, third);
				third.transform.localPosition = new Vector3 (3.898f, 0f, 0f);
				third.GenerateFadeMovementShow3 (easeIn, 0.4f, Ease.OutCubic, Ease.OutCubic, showDif, goUp);


				TextObject fourth = CreateText ("and", FontType.CorbertRegular);
				CopyTextProperties (firstPart, fourth);
				fourth.transform.localPosition = new Vector3 (5.819f, 0f, 0f);
				fourth.GenerateFadeMovementShow3 (easeIn, 0.2f, Ease.OutCubic, Ease.OutCubic, goUpSmaller, goUp);

				TextObject fith = CreateText ("call", FontType.CorbertRegular);
				CopyTextProperties (firstPart, fith);
				fith.transform.localPosition = new Vector3 (7.41f, 0f, 0f);
				fith.GenerateFadeMovementShow3 (easeIn, 0.2f, Ease.OutCubic, Ease.OutCubic, goUpSmaller, goUp);

				TextObject sixth = CreateText ("your", FontType.CorbertRegular);
				CopyTextProperties (firstPart, sixth);
				sixth.transform.localPosition = new Vector3 (8.97f, 0f, 0f);
				sixth.GenerateFadeMovementShow3 (easeIn, 0.2f, Ease.OutCubic, Ease.OutCubic, goUpSmaller, goUp);

				TextObject seventh = CreateText ("friends!", FontType.CorbertRegular);
				CopyTextProperties (firstPart, seventh);
				seventh.transform.localPosition = new Vector3 (10.814f, 0f, 0f);
				seventh.GenerateFadeMovementShow3 (easeIn, 0.2f, Ease.OutCubic, Ease.OutCubic, goUpSmaller, goUp);


				// Collects hide actions for the words that `masterList` shows. They are stored for
				// later steps, not run here.
				this.hideGetSomePizza = new ActionParallelList ();
				this.hideGetSomePizza.Add (firstPart.Hide ());
				this.hideGetSomePizza.Add (fourth.Hide ());
				this.hideGetSomePizza.Add (fith.Hide ());
				this.hideGetSomePizza.Add (sixth.Hide ());
				this.hideGetSomePizza.Add (seventh.Hide ());

				// Each object made below adds a deactivate action to this list, so the pizza, the
				// cross and all three frames can be switched off together.
				this.m_cleanUpPizzaStuff = new ActionParallelList ();
				this.m_pizzaAndFriendsParent = new GameObject ().transform;

				PizzaIcon icon = PizzaIcon.GenerateGameObject ();
				icon.generateRandomPeporni = false;
				icon.Init ();
				icon.color = StyleManager.currentPalette.special;
				icon.transform.SetParentAndReset (m_pizzaAndFriendsParent);
				m_cleanUpPizzaStuff.Add (new ActivateGameObject (icon.gameObject, false));


				CrossIcon cross = CrossIcon.GenerateObject (1f, 0.2f, 45f);
				cross.transform.SetParentAndReset (m_pizzaAndFriendsParent);
				cross.transform.Rotate (Vector3.forward * 45f);
				cross.transform.localPosition = new Vector3 (0f, -0.22f, 0f);
				cross.transform.localScale = Vector3.one * 0.35f;
				cross.color = StyleManager.currentPalette.special;

				m_cleanUpPizzaStuff.Add (new ActivateGameObject (cross.gameObject, false));


				ActionParallelList crossSwell = new ActionParallelList ();
				crossSwell.Add (cross.ShowInmediate ());
				crossSwell.Add (new SetScaleAction (cross.transform, 0f));
				// The scale target is read from `localScale` when this action is built, so it is
				// the 0.35 set above. Moving that scale line below this point would change how far
				// the cross grows.
				crossSwell.Add (new ScaleInterpolation (cross.transform, Vector3.zero, cross.transform.localScale, 0.4f, Ease.OutCubic));
			


				
				

				ActionParallelList pauseBarExit = new ActionParallelList ();


				// Start offsets inside `pauseBarExit` are 0, 0.1, 0.18 and 0.21 seconds, so the
				// scene slides away in a short stagger.
				float t = 0f;
				pauseBarExit.Add (new PositionYInterpolation(Game.Get().GetScenarioArea().transform, 5.1f, 0.8f, Ease.OutQuad));
				pauseBarExit.Add (new PositionYInterpolation (m_replaysCarrousel.transform, 5.1f, 0.8f, Ease.OutQuad));
				t += 0.1f;
				pauseBarExit.AddWithDelay (this.m_moveOutPauseBar, t);

				t += 0.08f;
				pauseBarExit.AddWithDelay (new PositionYInterpolation (stepsCircle. transform, 2.71f, 0.8f, Ease.OutQuad), t);
				pauseBarExit.AddWithDelay (new PositionYInterpolation (this.textParent.transform, 5.93f, 0.8f, Ease.OutQuad), t);
				t += 0.03f;
				// Moves the icon on its y axis between -2.4 and -0.215 over 0.8 seconds. This is
				// the overload with an explicit start value.
				pauseBarExit.AddWithDelay (new PositionYInterpolation (icon.transform, -2.4f, -0.215f, 0.8f, Ease.OutQuad), t);

				// Built here but scheduled later in `masterList`, at the same moment the word
				// "and" appears.
				PositionInterpolationRelative iconTranslation = new PositionInterpolationRelative (icon.transform, new Vector3(-1.926f, 0f, 0f), 0.4f, Ease.OutCubic);







				GameObject allFriendsParent = new GameObject ("different people");
				allFriendsParent.transform.SetParentAndReset (this.m_pizzaAndFriendsParent);
				allFriendsParent.transform.localPosition = new Vector3 (2.42f, -0.14f, 0f);
				allFriendsParent.transform.localScale = Vector3.one * 0.8f;



				ActionParallelList allFriends = new ActionParallelList ();
				// `Resources.Load` returns null if nothing is at that path, and `as Texture2D`
				// also yields null for another asset type.
				Texture tex = Resources.Load ("NotGameStuff/Textures/man", typeof(Texture2D)) as Texture2D;
			

				float delay = 0f;
				float delayDif = 0.15f;

				Vector3 showPreDif = new Vector3(0.1f, 0f, 0f) * -1f;
				Vector3 moveDif = new Vector3 (0.4f, 0f, -0.001f);

				Vector3 showPreStat = -Vector3.right * 1.5f;
				// With `showPreDif` at (-0.1,0,0), the first frame starts at (-1.4,0,0). Each
				// later frame adds `moveDif`, giving (-1.0,0,-0.001) and (-0.6,0,-0.002). The
				// small z step keeps the frames at slightly different depths.
				showPreStat = showPreStat - showPreDif;

				// These values index palette colours, live players and replay stats alike. Each of
				// those arrays needs at least four entries.
				int[] choicesFromPlayers = new int[]{ 0, 1, 3 };

				float localGuyHeigh = -1.62f;
				Vector3[] staticPositions = new Vector3[]{ new Vector3(0.3f, localGuyHeigh, 2.38f), new Vector3( 0.4f,  localGuyHeigh,  2.38f), new Vector3( 0.51f,   localGuyHeigh,  2.38f)};

				this.m_playersJoinIn = new ActionParallelList ();

				float initDelay = 0f;
				// Sets the stagger for `m_playersJoinIn`. Figure i starts at 0.4·i seconds (0,
				// 0.4, 0.8), while the frames in `allFriends` start at 0.15·i.
				float dl = 0.4f;

				Vector3[] falls = new Vector3[]{ new Vector3 (-1.22808f, -0.63f, 1.58f), new Vector3 (1.19808f, -0.63f, 1.58f), new Vector3 (0f, -1.012f, 1.58f)};
				float scl = 0.1728f;

				PlayerStats[] stats = this.m_replaysCarrousel.killBossReplay.replayGameSet.playerManager.GetAllPlayers ();

				for (int i = 0; i < 3; ++i) {
					int playerIndex = choicesFromPlayers [i];


					TextureFrame frame = TextureFrame.GenerateGameObject (tex);
					frame.transform.SetParentAndReset (allFriendsParent.transform);
					frame.transform.localPosition = showPreStat;
					frame.material.shader = ShaderUtils.transparentDiffuse;
					frame.color = StyleManager.currentPalette.players [playerIndex];
					frame.GenerateFadeMovementShow2 (0.2f, 0.2f, Ease.OutQuad, Ease.OutQuad, showPreDif);


					// Alpha is forced to zero after the show animation is built, so the frame
					// starts invisible until its `Show` runs.
					frame.color = new Color (frame.color.r, frame.color.g, frame.color.b, 0f);
					allFriends.AddWithDelay (frame.Show (), delay);

					// Uses the frame's world position. That is why the interpolations on this
					// player set `useLocalValues` to false.
					Vector3 refPos = frame.transform.position + showPreDif + staticPositions [i];
					Vector3 initPos = refPos + Vector3.down * 1.6f;
					float fromFadeInAndShowPlayerWait = 0.2f;
					// The player is activated 0.2 seconds after its frame starts to show. It then
					// rises from 1.6 units below `refPos` over 0.3 seconds.
					allFriends.AddWithDelay (new ActivateGameObject (PlayerManager.main.allPlayers [playerIndex].gameObject, true), delay + fromFadeInAndShowPlayerWait);


					PositionInterpolation riseIntoFrame = new PositionInterpolation (PlayerManager.main.allPlayers [playerIndex].transform, initPos, refPos, 0.3f, Ease.OutBackLight);
					riseIntoFrame.useLocalValues = false;
					allFriends.AddWithDelay (riseIntoFrame, delay + fromFadeInAndShowPlayerWait);



					float applyScaleMovementToCursorTime = 1.2f;

					float scaleAtPoint = 1f;
					float finishAt = 0.7f;

					float midpointBackOffset = 3f;

					Vector3 intoScaleMoveTowards = falls [i];

					Vector3 fullOffset = (intoScaleMoveTowards - refPos);

					// With `scaleAtPoint` at 1, `refPoint` equals `falls[i]` and the relative move
					// added after it is zero. The figure's path therefore ends exactly at
					// `falls[i]`.
					Vector3 refPoint = refPos + (fullOffset) * scaleAtPoint;

					// The midpoint lies 70% of the way to the target and pushed 3 units along
					// `Vector3.back`. The 1.2 second flight splits into 0.84 seconds out to this
					// point and 0.36 seconds into the target.
					Vector3 slow = refPos + (fullOffset) * scaleAtPoint * finishAt + Vector3.back * midpointBackOffset;



					PositionInterpolation scaleOutMovement = new PositionInterpolation (PlayerManager.main.allPlayers [playerIndex].transform, refPos, slow, applyScaleMovementToCursorTime * finishAt, Ease.OutCubic) ;
					scaleOutMovement.useLocalValues = false;

					PositionInterpolation scaleIn = new PositionInterpolation (PlayerManager.main.allPlayers [playerIndex].transform, slow, refPoint, applyScaleMovementToCursorTime * (1f - finishAt), Ease.OutCubic);
					scaleIn.useLocalValues = false;

					PositionInterpolationRelative scaleOutMovementAfter = new PositionInterpolationRelative (PlayerManager.main.allPlayers [playerIndex].transform, fullOffset * (1f - scaleAtPoint), applyScaleMovementToCursorTime, Ease.Linear);

					ScaleInterpolation iinScaleOutMovement = new ScaleInterpolation (PlayerManager.main.allPlayers [playerIndex].transform, scl, applyScaleMovementToCursorTime * (1f - finishAt), Ease.OutCubic);
					// Starts from whatever scale the player has when it begins, and ends at `scl`
					// (0.1728) together with the final position leg.
					iinScaleOutMovement.useCurrentValueAsStart = true;



				
					ActionParallelList parOut = new ActionParallelList ();
					parOut.Add (scaleIn);
					parOut.Add (iinScaleOutMovement);

					ActionParallelList show = new ActionParallelList ();
					// Stats come from the kill-boss replay's player manager, indexed by the same
					// player index as the live figure.
					PlayerStats statRef = stats [playerIndex];

					ActionParallelList showSpeedLines = new ActionParallelList ();
					showSpeedLines.Add (new ActivateScript (statRef.c_speedLines, true));
					showSpeedLines.Add (new ActivateGameObject(statRef.gameObject, true));
					showSpeedLines.AddWithDelay (statRef.c_speedLines.TurnOn(), 0.2f);
					show.Add (showSpeedLines);
					// The live figure is deactivated as its stat panel and speed lines switch on,
					// so only one of the two is visible after the flight.
					show.Add (new ActivateGameObject (PlayerManager.main.allPlayers [playerIndex].gameObject, false));




					ActionList figureSequence = new ActionList ();
		
					figureSequence.Add (scaleOutMovement);
					figureSequence.Add (parOut);
					// Runs the out leg, then position and scale together, then the handoff. The
					// handoff lands at 0.84 + 0.36 = 1.2 seconds.
					figureSequence.Add (show);

					ActionParallelList figureJoinIn = new ActionParallelList ();
					figureJoinIn.Add (figureSequence);
					figureJoinIn.Add (scaleOutMovementAfter);
					// Shakes the camera at 0.96 × 1.2 = 1.152 seconds, just before impact.
					// `HackChunksReact` follows at 1.2 seconds, when the figure arrives.
					figureJoinIn.AddWithDelay (new ShakeCameraAction (0.2f, 15f, 0.05f), applyScaleMovementToCursorTime * 0.96f);
					figureJoinIn.AddWithDelay (new DelegateAction (HackChunksReact), applyScaleMovementToCursorTime);

					m_playersJoinIn.AddWithDelay (figureJoinIn, initDelay);




					this.m_cleanUpPizzaStuff.Add (new ActivateGameObject (frame.gameObject, false));
					initDelay += dl;
					delay += delayDif;
					showPreStat += moveDif;
				}
			




				t = 0f;

				ActionList exit = new ActionList ();
				exit.Add (new DelegateAction(OnNextStep));
				// Added without delay, so it starts with `masterList` at time zero alongside
				// `pauseBarExit`.
				exit.Add (updateCountDownAction);

				ActionParallelList masterList = new ActionParallelList ();
				masterList.AddWithDelay (pauseBarExit, t);

				t += 0.3f;
				masterList.AddWithDelay (hidePauseGameText, t);
				masterList.Add (exit);

				t += 0.04f;
				// The running `t` gives these start times: `hidePauseGameText` at 0.3, the first
				// words at 0.34, the icon at 0.54, the slice at 1.44, "and" at 2.24, the cross at
				// 2.54, then the last three words at 2.94, 3.04 and 3.14 seconds.
				masterList.AddWithDelay (firstPart.Show (), t);


				t += 0.2f;
				masterList.AddWithDelay (icon.Show (), t);

				t += 0.9f;
				masterList.AddWithDelay (icon.GetSliceAction(), t);

				t += 0.8f;
				masterList.AddWithDelay (fourth.Show (), t);
				masterList.AddWithDelay (iconTranslation, t);


				t += 0.3f;
				masterList.AddWithDelay (crossSwell, t);




				t += 0.4f;
				masterList.AddWithDelay (fith.Show (), t);
				t += 0.1f;
				masterList.AddWithDelay (sixth.Show (), t);
				t += 0.1f;
				masterList.AddWithDelay (seventh.Show (), t);



				// The friend frames start at 3.14 seconds, together with "friends!".
				masterList.AddWithDelay (allFriends, t);

				// Assuming the wait lasts its 1.7 seconds, the list lasts at least until 4.84
				// seconds. This covers the three frames, the last of which starts 0.3 seconds in.
				masterList.AddWithDelay (new WaitAction (1.7f), t);

				return masterList;
			}
		}
	}
}
