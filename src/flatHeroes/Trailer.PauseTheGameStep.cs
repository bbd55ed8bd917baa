/*
 * Builds two steps of a trailer as composed action trees, along with the helpers those steps use.
 * GeneratePauseTheGameAction shows a "Pause the game" caption and slides two rounded bars together
 * into a pause symbol. It also stores the bar slide, its reverse and up/down moves of the bars'
 * parent in fields for later steps. GenerateSwitchDetachAction builds a three-stage countdown
 * circle, a real-time camera flight with console and controller animator cues, player entrances
 * and joins, and a three-word caption. Each of the two methods reads a field the other one assigns
 * (updateCountDownAction and hidePauseGameText), so their call order decides which one sees a
 * freshly built value.
 */
using lemon.flat;
using lemon;
using UnityEngine;

namespace flatHeroes
{
    public partial class Trailer : ActionList
    {
        partial class BetterWithFriendsTrailer : ActionParallelList
        {
            /// <summary>
            /// Returns a parallel list whose children start at fixed delays on a local clock
            /// (timeAcc). Besides the returned action, it fills m_pauseEffect, m_unpauseEffect,
            /// m_moveOutPauseBar, m_moveInPauseBar and hidePauseGameText, which other steps play
            /// later.
            /// </summary>
            Action GeneratePauseTheGameAction()
            {
                // Caption motion offsets and duration passed to GenerateFadeMovementShow3 below;
                // the second offset points down rather than sideways.
                Vector3 moveDirection = Vector3.left * 0.6f;
                float time = 0.4f;
                Vector3 moveDirection2 = (Vector3.down * 0.6f);


                // Anchor transform placed in textParent's space; the text itself sits at local
                // zero under it, so moving this anchor moves the caption.
                Transform t4 = new GameObject("Pause the game").transform;
                t4.parent = textParent;
                t4.ResetLocal();
                t4.transform.localPosition = new Vector3(-2.9f, -5.84f, 4.68f);

                TextObject text2 = CreateText("Pause the game", FontType.CorbertRegular);
                text2.transform.parent = t4;
                text2.transform.localPosition = new Vector3(0f, 0, 0);
                // With a MiddleLeft anchor the caption extends rightward from the anchor point;
                // the scale works out to 0.25 × 0.3 = 0.075.
                text2.textMesh.anchor = TextAnchor.MiddleLeft;
                text2.textMesh.fontSize = 100;
                text2.transform.localScale = Vector3.one * 0.25f * 0.3f;

                // Sets up the text's fade-and-move animation; the Show() and Hide() actions taken
                // from text2 further down are requested after this call.
                text2.GenerateFadeMovementShow3(time, 0.4f, Ease.OutCubic, Ease.OutCubic, moveDirection, moveDirection2);


                float timeAcc = 0;

                // Wrapped in its own parallel list so the caption show can be scheduled as one
                // child with a delay.
                ActionParallelList startPauseCharacter = new ActionParallelList();
                startPauseCharacter.Add(text2.Show());

                // pauseBarHeight is used as the final horizontal gap between the bar centres (each
                // ends 0.25 from the middle), pauseOffset as each bar's width, and x5 as how far
                // out each bar starts.
                float pauseBarHeight = 0.5f;
                float pauseBarZ = -1.2f;
                float pauseOffset = 0.3f;
                float x5 = 4.8f;
                // Both bars are parented here so m_moveOutPauseBar and m_moveInPauseBar move the
                // pair together.
                GameObject pauseBarParent = new GameObject();

                {

                    // Rounded 0.3 × 1 quad in the palette's special colour; the left bar starts
                    // far to the side at x = -4.8.
                    QuadRoundedCornersContour contour = new QuadRoundedCornersContour();
                    contour.height = 1;
                    contour.width = pauseOffset;
                    contour.cornerRadius = 0.032f;
                    Shape shape = Shape.GenerateGameObject();
                    shape.name = "pauseBarLeft";
                    shape.SetOutContour(contour);
                    shape.color = StyleManager.currentPalette.special;
                    shape.transform.SetParentAndReset(pauseBarParent.transform);
                    shape.transform.localPosition = new Vector3(-x5, 0, pauseBarZ);

                    // Mirror of the left bar, starting at x = +4.8.
                    QuadRoundedCornersContour contour2 = new QuadRoundedCornersContour();
                    contour2.height = 1;
                    contour2.width = pauseOffset;
                    contour2.cornerRadius = 0.032f;
                    Shape shape2 = Shape.GenerateGameObject();
                    shape2.name = "pauseBarRight";
                    shape2.SetOutContour(contour2);
                    shape2.color = StyleManager.currentPalette.special;
                    shape2.transform.SetParentAndReset(pauseBarParent.transform);
                    shape2.transform.localPosition = new Vector3(x5, 0, pauseBarZ);

                    // End points of the pause slide: the bars travel from ±4.8 to ±0.25 in 0.4 s
                    // with an ease-in, keeping the same z.
                    Vector3 targetPos1 = new Vector3(-pauseBarHeight * 0.5f, 0, pauseBarZ);
                    Vector3 targetPos2 = new Vector3(pauseBarHeight * 0.5f, 0, pauseBarZ);

                    PositionInterpolation action1 = new PositionInterpolation(shape.transform, targetPos1, 0.4f, Ease.InQuad);
                    PositionInterpolation action2 = new PositionInterpolation(shape2.transform, targetPos2, 0.4f, Ease.InQuad);

                    m_pauseEffect.Add(action1);
                    m_pauseEffect.Add(action2);

                    // The targets are read now, while the bars still sit at their starting
                    // offsets, so the unpause effect sends them back to x = ±4.8;
                    // useCurrentValueAsStart is set so it begins from wherever the bars are when
                    // it plays.
                    PositionInterpolation action3 = new PositionInterpolation(shape.transform, shape.transform.localPosition, 0.2f, Ease.InQuad);
                    PositionInterpolation action4 = new PositionInterpolation(shape2.transform, shape2.transform.localPosition, 0.2f, Ease.InQuad);
                    action3.useCurrentValueAsStart = true;
                    action4.useCurrentValueAsStart = true;

                    m_unpauseEffect.Add(action3);
                    m_unpauseEffect.Add(action4);

                    // The parent moves 3 units up in 0.4 s for the move-out and by the same 3
                    // units down over 0.8 s for the move-in, so playing one and then the other
                    // cancels out.
                    float time2 = 0.4f;
                    Vector3 moveUp = (Vector3.up * 3f);
                    m_moveOutPauseBar = new PositionInterpolationRelative(pauseBarParent.transform, moveUp, time2, Ease.OutQuad);
                    m_moveInPauseBar = new PositionInterpolationRelative(pauseBarParent.transform, -moveUp, 0.8f, Ease.OutQuad);
                }

                // Stored in a field so GenerateSwitchDetachAction's timeline can hide this
                // caption.
                hidePauseGameText = new ActionParallelList();
                hidePauseGameText.Add(text2.Hide());

                timeAcc = 0;

                // Runs OnNextStep and then the countdown update in sequence. updateCountDownAction
                // is read from its field at this moment, so the list gets whatever value
                // GenerateSwitchDetachAction last stored there.
                ActionList goToFriendsNextStep = new ActionList();
                goToFriendsNextStep.Add(new DelegateAction(OnNextStep));
                goToFriendsNextStep.Add(updateCountDownAction);

                // Timeline: hideSurviveAsManyLevels and the next-step list start at 0 s, the
                // caption at 0.3 s, and the bar slide at 0.32 s.
                ActionParallelList total = new ActionParallelList();
                total.AddWithDelay(hideSurviveAsManyLevels, timeAcc);
                total.Add(goToFriendsNextStep);
                timeAcc += 0.3f;
                total.AddWithDelay(startPauseCharacter, timeAcc);

                timeAcc += 0.02f;
                total.AddWithDelay(m_pauseEffect, timeAcc);


                // The wait starts together with the bar slide and only lengthens the timeline. In
                // SwitchDetach mode it ends at 0.72 s, the same moment the 0.4 s slide ends; in
                // Pizza mode it runs to 1.32 s. Other modes add nothing.
                if (breakTimeMode == BreakTimeMode.SwitchDetach)
                {
                    total.AddWithDelay(new WaitAction(0.4f), timeAcc);
                }
                else if (breakTimeMode == BreakTimeMode.Pizza)
                {
                    total.AddWithDelay(new WaitAction(1f), timeAcc);
                }


                return total;
            }

            /// <summary>
            /// Returns one parallel list that hides the pause caption, flies the camera through the
            /// console scene, then shows the countdown circle and the three caption words in turn.
            /// While building it, the method also sets hideGetSomePizza and updateCountDownAction
            /// for other steps.
            /// </summary>
            Action GenerateSwitchDetachAction()
            {
                //text
                Vector3 moveDirection = (Vector3.up) * 0.6f;
                float time = 0.4f;
                Vector3 moveDirection2 = (Vector3.up * 0.3f);
                Vector3 moveDirection3 = (Vector3.up * 0.3f);

                // Scaling white by 0.1 gives (0.1, 0.1, 0.1, 0.1); c2 keeps those RGB values with
                // alpha 0, so each word starts invisible until its fade-in.
                Color c = Color.white * 0.1f;
                Color c2 = new Color(c.r, c.g, c.b, 0);
                TextObject text = CreateText("Bring", FontType.CorbertRegular);
                text.transform.parent = textParentOutside;
                text.color = c2;
                text.transform.localPosition = new Vector3(0f, 0, 0);
                text.textMesh.fontSize = 100;
                text.textMesh.anchor = TextAnchor.MiddleLeft;
                text.transform.localScale = Vector3.one * 0.25f * 0.3f;

                text.GenerateFadeMovementShow3(time, 0.4f, Ease.OutCubic, Ease.OutCubic, moveDirection, moveDirection2);

                // "Bring" is the reference word; text2 and text3 take their properties and
                // positions from it through CopyTextPropertiesAndSetPosition.
                SetStartSentence(text);

                // A quad drawn with the background shader, parented to the presentation camera
                // 152.2 units ahead and scaled 311.8 × 175.5, so it travels with the camera during
                // the flights below.
                GameObject fakeBackground = GameObject.CreatePrimitive(PrimitiveType.Quad);
                fakeBackground.GetComponent<Renderer>().material.shader = ShaderUtils.background;
                fakeBackground.transform.parent = presentationCamera.transform;
                fakeBackground.transform.localPosition = new Vector3(0, 0, 152.2f);
                fakeBackground.transform.localScale = new Vector3(311.8f, 175.5f, 1f);


                TextObject text2 = CreateText("your", "your2", FontType.CorbertRegular);
                text2.color = c2;
                CopyTextPropertiesAndSetPosition(text, text2);

                text2.GenerateFadeMovementShow3(time, 0.4f, Ease.OutCubic, Ease.OutCubic, moveDirection, moveDirection2);

                TextObject text3 = CreateText("friends", "friends2", FontType.CorbertRegular);
                text3.color = c2;
                CopyTextPropertiesAndSetPosition(text, text3);

                text3.GenerateFadeMovementShow3(time, 0.4f, Ease.OutCubic, Ease.OutCubic, moveDirection, moveDirection2);

                // Lets a later step hide all three words together through this one field.
                hideGetSomePizza = new ActionParallelList();
                hideGetSomePizza.Add(text.Hide());
                hideGetSomePizza.Add(text2.Hide());
                hideGetSomePizza.Add(text3.Hide());

                // A three-stage countdown circle placed in the camera's space at 6× scale, in the
                // palette's special colour.
                CountDownCircle myStepsCircle = CountDownCircle.GenerateObject();
                myStepsCircle.name = "Steps Circle";
                myStepsCircle.borderMode = CountDownCircle.BorderMode.ToEmpty;
                myStepsCircle.transform.parent = presentationCamera.transform;
                myStepsCircle.transform.localPosition = new Vector3(-5f, -2.599f, 5.34f);
                myStepsCircle.transform.localScale = Vector3.one * 6f;
                myStepsCircle.SetColor(StyleManager.Get().GetSpecialColor());
                myStepsCircle.SetNumStages(3);
                myStepsCircle.UpdateForegroundText();

                // Wrapped as an action so GeneratePauseTheGameAction's next-step list can append
                // the circle's countdown update; the field is assigned here and read there.
                updateCountDownAction = new WrapAction(myStepsCircle.UpdateCountDown());

                myStepsCircle.borderCircle.gameObject.SetActive(true);

                // The circle's part of the outer timeline: show it and animate its border with
                // FillCircleAction in parallel.
                ActionParallelList total = new ActionParallelList();
                total.Add(myStepsCircle.Show());
                total.Add(new Circle.FillCircleAction(myStepsCircle.borderCircle, 0.31f, 0, 0.6f * Mathf.PI * 2, Ease.OutCubic));

                m_cleanUpPizzaStuff = new ActionParallelList();

                Transform switchConsoleTransform = PromotionPrefabs.Get().switchConsole;

                m_pizzaAndFriendsParent = new GameObject().transform;


                float timeAcc = 0;
                float moveInDown = 1f;
                float moveInUp = 0.1f;
                float moveInUpTween = 0.2f;
                float stayInUp = 0.5f;
                float moveInCenterTime = 0.3f;
                float useExplosion = 2.8f;

                float animTime = 1f;

                Vector3 originalPosition = new Vector3(0, 0, -66.72f);
                Vector3 distance1 = new Vector3(0, 2, 0);
                Vector3 distance2 = new Vector3(0, 2, 0);
                Vector3 distance3 = new Vector3(0, 10, 0);
                Vector3 fromCenter = new Vector3(0, -33, 0);

                // Player 0 is activated and rises over 0.45 s from 1.88 units below to (-200.03,
                // -19.57, -53.64); useLocalValues is turned off for this interpolation.
                Vector3 cocoIniPos = new Vector3(-200.03f, -19.57f, -53.64f);
                Vector3 cocoInitialPos = cocoIniPos + Vector3.down * 1.88f;
                timeAcc = 0;
                ActionParallelList playerAppear1 = new ActionParallelList();
                playerAppear1.AddWithDelay(new ActivateGameObject(PlayerManager.main.allPlayers[0].gameObject, true), timeAcc);
                PositionInterpolation playerPos1 = new PositionInterpolation(PlayerManager.main.allPlayers[0].transform, cocoInitialPos, cocoIniPos, 0.45f, Ease.OutBackLight);
                playerPos1.useLocalValues = false;
                playerAppear1.AddWithDelay(playerPos1, timeAcc);

                // Vector3 is a struct, so reusing cocoIniPos leaves playerPos1's stored positions
                // unchanged; player 1 rises 3.8 units to x = -192.
                cocoIniPos = new Vector3(-192, -19.57f, -53.64f);
                cocoInitialPos = cocoIniPos + Vector3.down * 3.8f;
                timeAcc = 0;
                ActionParallelList playerAppear2 = new ActionParallelList();
                playerAppear2.AddWithDelay(new ActivateGameObject(PlayerManager.main.allPlayers[1].gameObject, true), timeAcc);
                PositionInterpolation playerPos2 = new PositionInterpolation(PlayerManager.main.allPlayers[1].transform, cocoInitialPos, cocoIniPos, 0.45f, Ease.OutBackLight);
                playerPos2.useLocalValues = false;
                playerAppear2.AddWithDelay(playerPos2, timeAcc);

                Vector3 leftJoyconPos = new Vector3(0.0773f, -0.15f, 0.0669f);
                Vector3 rightJoyconPos = new Vector3(-0.0773f, -0.15f, 0.0669f);
                Vector3 leftJoyconPosOriginal = new Vector3(0.1538f, -0.15f, 0.0669f);
                Vector3 rightJoyconPosOriginal = new Vector3(-0.1538f, -0.15f, 0.0669f);


                // If a child named here is missing, Find returns null and the following
                // .gameObject access throws, so the console prefab must contain JoyConLeft,
                // JoyConRight and screen.
                Transform leftJoycon = switchConsoleTransform.Find("JoyConLeft");
                Animator leftJoyconAnimator = leftJoycon.gameObject.GetComponent<Animator>();

                Transform rightJoycon = switchConsoleTransform.Find("JoyConRight");
                Animator rightJoyconAnimator = rightJoycon.gameObject.GetComponent<Animator>();

                Transform switchConsoleScreen = switchConsoleTransform.Find("screen");
                Animator switchScreenAnimator = switchConsoleScreen.gameObject.GetComponent<Animator>();

                Transform switchConsolePro = PromotionPrefabs.Get().switchProControllerConsole;
                Animator switchControllerAnimator = switchConsolePro.gameObject.GetComponent<Animator>();

                ActionParallelList whileScreenOnFirstTime = new ActionParallelList();
                whileScreenOnFirstTime.Add(new PositionInterpolationRelative(switchConsoleScreen, Vector3.up * 0.01f, 0.4f, Ease.InBackLight));
                whileScreenOnFirstTime.Add(new RotationInterpolation(switchConsoleScreen, new Vector3(-5.85f, 0, 0), 0.4f, Ease.OutQuad));

                PositionInterpolationCurved l2Anim = new PositionInterpolationCurved(leftJoycon, leftJoyconPos, 0.9f, Ease.InOutBackSuperSuperLight, -0.2f, Vector3.forward);
                l2Anim.useLocalValues = true;
                l2Anim.useCurrentValueAsStart = true;

                ActionParallelList leftJoyconMoveOut = new ActionParallelList();
                leftJoyconMoveOut.Add(l2Anim);
                leftJoyconMoveOut.Add(new RotationInterpolation(leftJoycon, new Vector3(21, 0, -90), 0.4f, Ease.InSin));

                RotationInterpolation r2Anim = new RotationInterpolation(leftJoycon, new Vector3(-16.82f, 0, -90), 0.6f, Ease.OutQuad);
                r2Anim.useCurrentValueAsStart = true;
                leftJoyconMoveOut.AddWithDelay(r2Anim, 0.5f);

                ActionList leftJoyconAnim = new ActionList();
                leftJoyconAnim.Add(new AnimatorSetBoolAction(leftJoyconAnimator, "comeForwards", true));

                PositionInterpolationCurved r1Anim = new PositionInterpolationCurved(rightJoycon, rightJoyconPos, 0.9f, Ease.InOutBackSuperSuperLight, 0.2f, Vector3.forward);
                r1Anim.useLocalValues = true;
                r1Anim.useCurrentValueAsStart = true;

                ActionParallelList rightJoyconMoveOut = new ActionParallelList();
                rightJoyconMoveOut.Add(r1Anim);
                rightJoyconMoveOut.Add(new RotationInterpolation(rightJoycon, new Vector3(21, 0, 90), 0.4f, Ease.InSin));

                RotationInterpolation r3Anim = new RotationInterpolation(rightJoycon, new Vector3(-16.82f, 0, 90), 0.6f, Ease.OutQuad);
                r3Anim.useCurrentValueAsStart = true;
                rightJoyconMoveOut.AddWithDelay(r3Anim, 0.5f);

                ActionList rightJoyconAnim = new ActionList();
                rightJoyconAnim.Add(new AnimatorSetBoolAction(rightJoyconAnimator, "comeForwards", true));

                Action anim1 = new AnimatorSetBoolAction(rightJoyconAnimator, "moveToSide", true);
                Action anim2 = new AnimatorSetBoolAction(leftJoyconAnimator, "moveToSide", true);

                // Controller sequence on its own clock: moveUp at 0 s, both joycons' moveToSide at
                // 0.15 s, player 0 appearing at 0.7 s and player 1 at 0.8 s.
                ActionParallelList switchControllerAddAnimation = new ActionParallelList();
                switchControllerAddAnimation.Add(new AnimatorSetBoolAction(switchControllerAnimator, "moveUp", true));


                timeAcc += 0.15f;
                switchControllerAddAnimation.AddWithDelay(anim1, timeAcc);
                switchControllerAddAnimation.AddWithDelay(anim2, timeAcc);

                timeAcc += 0.05f;

                timeAcc += 0.5f;
                switchControllerAddAnimation.AddWithDelay(playerAppear1, timeAcc);
                timeAcc += 0.1f;
                switchControllerAddAnimation.AddWithDelay(playerAppear2, timeAcc);

                // The clock restarts here: left joycon comeForwards at 0 s, right joycon at 0.2 s,
                // and the controller sequence at 0.2 + 1.6 = 1.8 s.
                timeAcc = 0;
                ActionParallelList leftWhileZeldaOut = new ActionParallelList();
                {
                    leftWhileZeldaOut.Add(leftJoyconAnim);
                    timeAcc += 0.2f;
                }

                leftWhileZeldaOut.AddWithDelay(rightJoyconAnim, timeAcc);

                timeAcc += 1.6f;

                leftWhileZeldaOut.AddWithDelay(switchControllerAddAnimation, timeAcc);
                timeAcc = 0;
                // Runs HackOutsideStuff again, turns the screen animator's useLeg off, and starts
                // the two player joins 0.2 s apart.
                ActionParallelList zeldaWhileMoneyAdded = new ActionParallelList();
                zeldaWhileMoneyAdded.Add(new DelegateAction(HackOutsideStuff));
                zeldaWhileMoneyAdded.AddWithDelay(new AnimatorSetBoolAction(switchScreenAnimator, "useLeg", false), timeAcc);

                zeldaWhileMoneyAdded.AddWithDelay(GeneratePlayerJoinAction(new Vector3(-204.731f, -2.446f, 19.962f), animTime, 0, switchConsoleScreen), timeAcc);
                timeAcc += 0.2f;
                zeldaWhileMoneyAdded.AddWithDelay(GeneratePlayerJoinAction(new Vector3(-195.371f, -2.441f, 19.962f), animTime, 1, switchConsoleScreen), timeAcc);
                timeAcc += 0.2f;

                // Moves the camera back by the total of the offsets cleanUpBackToBase applied.
                // That total is originalPosition plus 2 + 2 + 10 − 33 in y, i.e. (0, −19, −66.72).
                // So this move is (0, 19, 66.72) over 0.6 s, starting 0.4 s into this list.
                zeldaWhileMoneyAdded.AddWithDelay(new PositionInterpolationRelative(presentationCamera.transform, -originalPosition - distance1 - distance2 - distance3 - fromCenter, animTime * 0.6f, Ease.InBackSuperSuperLight), timeAcc);


                timeAcc = 0;
                // Camera flight, run in real time. It dives by originalPosition over 1 s from 0 s,
                // starts the joycon list at 0.7 s, and rises 2, 2 and 10 units at 0.8, 1.0 and 1.2
                // s. At 1.75 s come the 33-unit drop and useLeg on, and the join list follows at
                // 1.75 + 2.8 = 4.55 s.
                ActionParallelList cleanUpBackToBase = new ActionParallelList();
                cleanUpBackToBase.timeOptionsCanBeOverriden = false;
                cleanUpBackToBase.timeMode = TimeMode.Real;
                cleanUpBackToBase.Add(new PositionInterpolationRelative(presentationCamera.transform, originalPosition, moveInDown, Ease.Explosion));

                timeAcc += 0.7f;
                cleanUpBackToBase.AddWithDelay(leftWhileZeldaOut, timeAcc);

                timeAcc += 0.1f;
                cleanUpBackToBase.AddWithDelay(new PositionInterpolationRelative(presentationCamera.transform, distance1, moveInUp, Ease.OutBackLight), timeAcc);
                timeAcc += 0.2f;
                cleanUpBackToBase.AddWithDelay(new PositionInterpolationRelative(presentationCamera.transform, distance2, moveInUpTween, Ease.InOutBackStrong), timeAcc);
                timeAcc += 0.2f;
                cleanUpBackToBase.AddWithDelay(new PositionInterpolationRelative(presentationCamera.transform, distance3, stayInUp, Ease.OutSin), timeAcc);


                timeAcc += 0.55f;
                cleanUpBackToBase.AddWithDelay(new PositionInterpolationRelative(presentationCamera.transform, fromCenter, moveInCenterTime, Ease.InQuad), timeAcc);
                cleanUpBackToBase.AddWithDelay(new AnimatorSetBoolAction(switchScreenAnimator, "useLeg", true), timeAcc);

                timeAcc += useExplosion;

                cleanUpBackToBase.AddWithDelay(zeldaWhileMoneyAdded, timeAcc);
                timeAcc += 1f;

                m_playersJoinIn = new ActionParallelList();


                timeAcc = 0;
                ActionList goToFriendsNextStep = new ActionList();
                goToFriendsNextStep.Add(new DelegateAction(OnNextStep));
                goToFriendsNextStep.Add(updateCountDownAction);

                // Outer timeline: HackOutsideStuff at 0 s, the pause caption hide and the camera
                // flight at 0.3 s, and the countdown circle at 1.9 s. The words "Bring", "your"
                // and "friends" follow at 2.7, 2.9 and 3.1 s.
                ActionParallelList totalAction = new ActionParallelList();
                totalAction.AddWithDelay(new DelegateAction(HackOutsideStuff), timeAcc);
                timeAcc += 0.3f;
                totalAction.AddWithDelay(hidePauseGameText, timeAcc);
                totalAction.AddWithDelay(cleanUpBackToBase, timeAcc);

                timeAcc += 1.6f;
                totalAction.AddWithDelay(total, timeAcc);

                timeAcc += 0.8f;
                totalAction.AddWithDelay(text.Show(), timeAcc);
                timeAcc += 0.2f;
                totalAction.AddWithDelay(text2.Show(), timeAcc);
                timeAcc += 0.2f;
                totalAction.AddWithDelay(text3.Show(), timeAcc);

                timeAcc += 0.2f;

                return totalAction;
            }

            /// <summary>
            /// Flies live player playerIndex from its current position to playerFinalPosition over
            /// animationTime, then swaps it for the matching player of the kill-boss replay. A
            /// camera shake starts at 96% of the flight (0.96 s for the 1 s used above), and
            /// HackChunksReact runs when the flight ends. playerIndex must be valid in both the
            /// replay's player array and allPlayers.
            /// </summary>
            Action GeneratePlayerJoinAction(Vector3 playerFinalPosition, float animationTime, int playerIndex, Transform transform)
            {
                ActionParallelList totalAction = new ActionParallelList();

                PlayerStats[] playerStatsArray = m_replaysCarrousel.killBossReplay.replayGameSet.playerManager.GetAllPlayers();
                Vector3[] initialJoinAnimationPositions = new Vector3[] { new Vector3(-1.10808f, -0.6f, 1.58f), new Vector3(1.10808f, -0.59f, 1.58f), new Vector3(0f, -0.88f, 1.58f) };

                PlayerStats fakePlayerStats = playerStatsArray[playerIndex];
                PlayerStats myPlayerStats = PlayerManager.main.allPlayers[playerIndex];
                // Renames the live player to "playersito " plus its index, e.g. "playersito 1".
                myPlayerStats.name = "playersito " + playerIndex;


                ActionParallelList deActivateFakePlayer = new ActionParallelList();

                {

                    // The replay copy and its speed lines are switched on, with the lines turned
                    // on 0.2 s later, while the live player is deactivated at the same time.
                    ActionParallelList activateOld = new ActionParallelList();
                    activateOld.Add(new ActivateScript(fakePlayerStats.c_speedLines, true));
                    activateOld.Add(new ActivateGameObject(fakePlayerStats.gameObject, true));
                    activateOld.AddWithDelay(fakePlayerStats.c_speedLines.TurnOn(), 0.2f);

                    ActionParallelList deActiveMe = new ActionParallelList();
                    deActiveMe.Add(activateOld);
                    deActiveMe.Add(new ActivateGameObject(myPlayerStats.gameObject, false));
                    deActivateFakePlayer.Add(deActiveMe);
                }

                // Sequential list, so the swap to the replay copy starts only after the flight has
                // finished.
                ActionList makePositionFlyIn = new ActionList();

                PositionInterpolation positionInterpolation = new PositionInterpolation(myPlayerStats.transform, playerFinalPosition, animationTime, Ease.OutCubic);
                positionInterpolation.useLocalValues = false;
                // With useCurrentValueAsStart set, the flight starts from wherever the player
                // stands when the join begins.
                positionInterpolation.useCurrentValueAsStart = true;
                makePositionFlyIn.Add(positionInterpolation);

                makePositionFlyIn.Add(deActivateFakePlayer);

                ActionParallelList totalMovementAction = new ActionParallelList();
                totalMovementAction.Add(makePositionFlyIn);

                totalMovementAction.AddWithDelay(new ShakeCameraAction(0.2f, 15, 0.05f), animationTime * 0.96f);
                totalMovementAction.AddWithDelay(new DelegateAction(HackChunksReact), animationTime);

                return totalMovementAction;
            }

            /// <summary>
            /// Sets the background fill to Innactive and deactivates the scenario's
            /// "BackgroundFill" child and then the scenario area itself. It then shrinks the first
            /// two live players to 0.65 scale. If that child is missing, Find returns null and
            /// SetActive throws; allPlayers needs at least two entries.
            /// </summary>
            void HackOutsideStuff()
            {
                BackgroundFill.Get().mode = BackgroundFill.Mode.Innactive;
                Transform scenarioback = Game.Get().GetScenarioArea().transform.Find("BackgroundFill");
                scenarioback.gameObject.SetActive(false);


                Game.Get().GetScenarioArea().gameObject.SetActive(false);

                PlayerManager.main.allPlayers[0].transform.localScale = Vector3.one * 0.65f;
                PlayerManager.main.allPlayers[1].transform.localScale = Vector3.one * 0.65f;
            }
        }
    }
}
