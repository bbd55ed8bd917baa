/*
 * Builds a scripted sequence of captions, camera moves, replays and gameplay as one timeline, and
 * plays it. The constructor prepares the scene, the intro text, the title and the step circle. It
 * then calls one generator per segment and chains the returned actions in a sequential list.
 * Several generators leave actions or objects in fields that later generators read, such as hide
 * actions, the replay carousels, the timer swaps and the "Also!" text, so the generators must be
 * called in the constructor's order. Step advances a stopwatch each frame before passing control
 * to the base timeline, and OnNextStep moves the shared step circle to the next stage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using lemon;
using lemon.flat;
using lemon.graphic;

namespace flatHeroes
{
    using transform = UnityEngine.Transform;

    /// <summary>
    /// The constructor queues every action on this object with Add and AddWithDelay. Each
    /// AddWithDelay offset is the running total of the times that precede it.
    /// </summary>
    public class ImpossibleIsNothingTrailer : TrailerBase
    {
        /// <summary>
        /// OnNextStep copies this value into stepsCircle.currentStage and then increments it, so
        /// its first call shows stage 1, its second stage 2, and so on.
        /// </summary>
        int currentStep = 1;
        float pickupAppear = 0.0f;

        int m_preloadedDataIndex = 0;
        /// <summary>
        /// The five-stage circle shown through every segment. The constructor creates it in world
        /// space; later segments move it, parent it to the camera, detach it again and drop it
        /// down.
        /// </summary>
        CountDownCircle stepsCircle;
        /// <summary>
        /// One wrapper object is queued by every segment that advances the step. OnNextStep
        /// replaces the action inside it with a fresh UpdateCountDown, so the same queued wrapper
        /// plays the new stage each time.
        /// </summary>
        WrapAction updateCountDownAction;

        /// <summary>
        /// The formatted stopwatch string. Step rewrites it while the stopwatch runs. The
        /// TextMeshSetText actions in the swap lists receive the string value the field holds when
        /// they are built, which is the zero-seconds text set in GenerateStartTheGameAction. Later
        /// changes to the field do not reach them.
        /// </summary>
        private string m_stopwatchText = string.Empty;

        /// <summary>
        /// Set to the main game's player at index 1 in GenerateStartTheGameAction; the selection
        /// ring is copied onto its position.
        /// </summary>
        PlayerStats selectedPlayer = null;
        Triangle selectedArrow;
        /// <summary>
        /// Only the nested SetArrowFollowTargetX writes this, and it changes only the x component.
        /// </summary>
        Vector3 selectedArrowTargetPos;

        /// <summary>
        /// Camera distance used in gameplay shots: the camera goes to z = -cameraFar. Caption
        /// anchors put their z at -cameraFar + 11.68, which is -3.12 with the default 14.8, so
        /// changing this value moves the camera depth and the caption depth together.
        /// </summary>
        public float cameraFar = 14.8f;

        /// <summary>
        /// Parent of every caption group. It is scaled to 0.55, moved 1.69 left in the first
        /// segment, parented to the camera in the maps segment and raised in the final segment, and
        /// each of these changes carries all captions with it.
        /// </summary>
        transform textParent;
        FlatHeroesTitle title;
        /// <summary>
        /// Built by GenerateDieInACoolWayAction. GenerateBringFriendsAction reads its scenario 4
        /// and HackStuffBecauseTooLongToExplain reads its scenario count. BeatYourRecord reads its
        /// scenario 2 to aim the winning square, so it must be built first.
        /// </summary>
        ReplaysCarrousel m_replaysCarrousel;
        /// <summary>
        /// Built by GenerateUnlockAllMaps and read by GenerateBecomeAHero, which stops its
        /// scenarios and takes the last one as the final replay.
        /// </summary>
        ReplaysCarrousel m_replaysCarrouselUnlockThem;
        /// <summary>
        /// The last scenario of m_replaysCarrouselUnlockThem. The closing clear screen, the player
        /// hops and the sound fade in the final segment all target it.
        /// </summary>
        ReplayScenario m_finalReplay;

        transform m_powHandler;

        /// <summary>
        /// The two timer texts take turns. One slides and fades out while the other slides in, and
        /// m_selectedTimeText names the one that Step writes to.
        /// </summary>
        TextObject m_timerTextA;
        TextObject m_timerTextB;
        TextObject m_selectedTimeText;

        ActionParallelList m_resetStopWatch;
        /// <summary>
        /// The swap actions are built once in GenerateStartTheGameAction and queued in several
        /// later segments. Each begins with a delegate that restarts the stopwatch on the incoming
        /// text.
        /// </summary>
        ActionParallelList m_swapStopWatchToB;
        ActionParallelList m_swapStopWatchToA;

        /// <summary>
        /// This is the only stopwatch time that Step advances. UpdateStopwatchTime sets it,
        /// together with the B value, to a preset each time a text starts.
        /// </summary>
        float m_stopwatchTimeA = 0.0f;
        /// <summary>
        /// Counts stopwatch starts. UpdateStopwatchTime reads the count to pick the preset start
        /// time and then increments it.
        /// </summary>
        int m_numStopwatchRestarts = 0;
        float m_stopwatchTimeB = 0.0f;
        /// <summary>
        /// Step advances the time only while this is true. The start delegates set it, and
        /// StopStopWatch clears it during slow-motion beats.
        /// </summary>
        bool m_runningStopwatch = false;

        /// <summary>
        /// Each hide field is filled by the generator that creates the words and then queued by the
        /// next segment, which clears the previous caption while showing its own.
        /// </summary>
        ActionParallelList hideDieCool;
        ActionParallelList hideSurviviveUntilThingsGetIntense;
        ActionParallelList hideRepeatText;
        ActionParallelList hideBeatYourRecord;

        ActionParallelList hideTwitchIntegration;
        ActionParallelList hideBringYourFriends;
        ActionParallelList hideUnlockAllTheMaps;

        /// <summary>
        /// Created and shown at the end of BeatYourRecord. The maps segment then parents it to the
        /// first carousel so that it scrolls away with it.
        /// </summary>
        TextObject alsoText;

        /// <summary>
        /// Filled by GenerateBringFriendsAction. It first reactivates players 1 to 3 of the main
        /// game, then hides the replay's own copies and queues each player's flight.
        /// </summary>
        ActionParallelList m_playersJoinIn;

        /// <summary>
        /// Created in GenerateBecomeAHero, which runs inside the constructor. By the time the
        /// timeline calls HackStuff it already holds the clear screen, and HackStuff still checks
        /// for null.
        /// </summary>
        CoopClearScreen coopClearScreen;

        /// <summary>
        /// Index into HackChunksReact's three-entry target list, incremented on each call, so only
        /// three calls have a target.
        /// </summary>
        int playerIndex;

        /// <summary>
        /// Sets up the scene and builds the whole timeline at construction time. Nothing here waits
        /// for play; only the queued actions run later. A ScenarioArea must already exist in the
        /// scene, because the result of FindObjectOfType is used without a null check.
        /// </summary>
        public ImpossibleIsNothingTrailer() : base()
        {
            // A standalone object carries the audio source; its clip starts through a
            // SoundPlayAction queued at 2.87 s.
            GameObject gameObject = new GameObject();
            AudioSource audioSource = gameObject.AddComponent<AudioSource>();

            AudioClip mainAudioClip = Resources.Load("NotGameStuff/promotion/trailer/FH_trailer_audio") as AudioClip;
            audioSource.clip = mainAudioClip;

            ScenarioArea scenarioArea = GameObject.FindObjectOfType<ScenarioArea>();

            // BackgroundFill is switched to fit the scenario before fitCamera is turned off, so
            // the camera can be driven by HackStuff and the camera interpolations instead of the
            // area.
            BackgroundFill.Get().mode = BackgroundFill.Mode.FitSceneario;

            scenarioArea.fitCamera = false;
            scenarioArea.c_scenarioPlatforms.PreCreatePlatforms(true);
            // Coop mode is set here and again in OnStart.
            Game.Get().SetMode(Game.Mode.Coop);

            // This clears the enemy block only for part of the build: GenerateStartTheGameAction,
            // called later in this constructor, sets it back to true at build time.
            EnemyManager.main.block = false;

            // Caption root at (0, 0.31, 1.12) with a uniform scale of 0.55. Every caption group
            // below is placed in its local space.
            textParent = new GameObject("text parent").transform;
            textParent.position = new Vector3(0.0f, 0.31f, 1.12f);
            textParent.localScale = Vector3.one * 0.55f;

            float totalTime = 0.0f;

            // upOffset is Vector3.down * 0.3 and downOffset is Vector3.up * 0.3. Both are passed
            // as the start and end offsets of the intro words' show animation.
            float appearTime = 0.6f;
            Vector3 upOffset = Vector3.down * 0.3f;
            Vector3 downOffset = Vector3.up * 0.3f;

            //<how to play> foreach(word)
            transform howToPlayParent = new GameObject("howToPlayParent").transform;
            // The "How to play the new" group. Its words are placed relative to this object at
            // local (-4.29, 1.54, 5.64) under textParent.
            howToPlayParent.parent = textParent;
            howToPlayParent.ResetLocal();
            howToPlayParent.localPosition = new Vector3(-4.29f, 1.54f, 5.64f);

            // "How" is the reference word for its sentence. Its anchor, font size and scale are
            // set before the next words are passed with it to CopyTextPropertiesAndSetPosition,
            // and SetStartSentence marks it as the first word.
            TextObject how = CreateText("How", FontType.CorbertRegular);
            how.transform.parent = howToPlayParent;
            how.transform.localPosition = new Vector3(0.0f, 0.644f, 0.0f);

            how.textMesh.anchor = TextAnchor.MiddleLeft;

            how.textMesh.fontSize = 100;
            // 0.25 * 0.3 gives a uniform scale of 0.075, the caption word scale used throughout
            // this class.
            how.transform.localScale = Vector3.one * 0.25f * 0.3f;

            // The show and hide animations must be generated before Show and Hide are queued. Here
            // the appear time is 0.6, the second argument is 0.4, both eases are OutCubic, and the
            // start and end offsets are 0.3 units apart in opposite directions.
            how.GenerateFadeMovementShow(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, upOffset, downOffset);
            SetStartSentence(how);

            TextObject to = CreateText("to", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(how, to);
            to.GenerateFadeMovementShow(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, upOffset, downOffset);

            TextObject play = CreateText("play", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(how, play);
            play.GenerateFadeMovementShow(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, upOffset, downOffset);

            TextObject the = CreateText("the", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(how, the);
            the.GenerateFadeMovementShow(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, upOffset, downOffset);

            TextObject new_ = CreateText("new", FontType.CorbertMedium);
            CopyTextPropertiesAndSetPosition(how, new_);
            new_.GenerateFadeMovementShow(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, upOffset, downOffset);

            //<in 5 steps> foreach(word)
            transform in5StepsParent = new GameObject("in5StepsParent").transform;
            // The "in 5 steps" group at local (0.38, -3.94, 4.68). Its words get explicit x
            // positions (0, 1.078, 1.951) instead of the chained placement used for "How to play".
            in5StepsParent.parent = textParent;
            in5StepsParent.ResetLocal();
            in5StepsParent.localPosition = new Vector3(0.38f, -3.94f, 4.68f);

            TextObject in_ = CreateText("in", FontType.CorbertRegular);
            in_.transform.parent = in5StepsParent;
            in_.transform.localPosition = new Vector3(0.0f, 0.644f, 0.0f);

            in_.textMesh.anchor = TextAnchor.MiddleLeft;

            in_.textMesh.fontSize = 100;
            in_.transform.localScale = Vector3.one * 0.25f * 0.3f;

            in_.GenerateFadeMovementShow(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, upOffset, downOffset);

            TextObject fiveSteps = CreateText("5", FontType.CorbertRegular);
            // CopyTextProperties is followed by an explicit localPosition, unlike
            // CopyTextPropertiesAndSetPosition, because these words sit at fixed x offsets on the
            // line y = 0.644.
            CopyTextProperties(in_,fiveSteps);
            fiveSteps.transform.localPosition = new Vector3(1.078f, 0.644f, 0.0f);
            fiveSteps.GenerateFadeMovementShow(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, upOffset, downOffset);

            TextObject steps = CreateText("steps", FontType.CorbertRegular);
            CopyTextProperties(in_, steps);
            steps.transform.localPosition = new Vector3(1.951f, 0.644f, 0.0f);
            steps.GenerateFadeMovementShow(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, upOffset, downOffset);

            // The step circle is placed in world space at (0.9147, -1.5129, 3.694) with a scale of
            // 6. It has five stages in the special palette color, and its border empties as stages
            // pass.
            stepsCircle = CountDownCircle.GenerateObject();
            stepsCircle.name = "Steps Circle";
            stepsCircle.borderMode = CountDownCircle.BorderMode.ToEmpty;
            stepsCircle.transform.position = new Vector3(0.9147f, -1.5129f, 3.694f);
            stepsCircle.transform.localScale = Vector3.one * 6.0f;
            stepsCircle.SetColor(StyleManager.Get().GetSpecialColor());
            stepsCircle.SetNumStages(5);
            stepsCircle.UpdateForegroundText();
            // The first UpdateCountDown is wrapped here. Later calls to OnNextStep swap the
            // wrapped action, not the wrapper.
            updateCountDownAction = new WrapAction(stepsCircle.UpdateCountDown());
            // The border circle is switched on now so that the FillCircleAction in appearActions0
            // can animate it.
            stepsCircle.borderCircle.transform.gameObject.SetActive(true);

            // Intro appearance of the circle: Show runs next to a counter-clockwise border fill
            // that takes 0.31 as its numeric argument.
            ActionParallelList appearActions0 = new ActionParallelList();
            appearActions0.Add(stepsCircle.Show());
            appearActions0.Add(new Circle.FillCircleAction(stepsCircle.borderCircle, 0.31f, RotationDirection.CounterClockWise));

            ActionParallelList hideHowToPlay = new ActionParallelList();
            hideHowToPlay.Add(how.Hide());
            hideHowToPlay.Add(to.Hide());
            hideHowToPlay.Add(play.Hide());
            hideHowToPlay.Add(the.Hide());
            hideHowToPlay.Add(new_.Hide());

            // Hides "in" and "steps". The "5" text is not included.
            ActionParallelList hideIn50Steps = new ActionParallelList();
            hideIn50Steps.Add(in_.Hide());
            hideIn50Steps.Add(steps.Hide());

            m_powHandler = new GameObject("pow handler").transform;
            m_powHandler.localPosition = new Vector3(-17.0f, 25.41f, -128.0f);

            //<transitions>
            PlacePlayersOnCenter placePlayersOnCenter = new PlacePlayersOnCenter();
            // Players are spaced 1.65 apart when centered, and the move takes 0.2 s. This is the
            // first action added to the timeline.
            placePlayersOnCenter.overrideSpaceBetweenPlayers = 1.65f;
            placePlayersOnCenter.moveTime = 0.2f;

            //4 players
            ActionParallelList movePlayerActions = new ActionParallelList();

            // Delay before each player starts to rise. It begins at 0 and grows by 0.12 for each
            // player.
            float deltaTimePerPlayerToAppearStart = 0.0f;
            float deltaTimePerPlayerToAppear = 0.12f;

            // Minimum and maximum move times are equal, so the Lerp below always returns 0.6 s
            // whatever the player order.
            float minTotalMovePlayerTime = 0.6f;
            float maxTotalMovePlayerTime = 0.6f;

            // The row is laid out for four players: the start x is -1.5 steps, which gives -1.305,
            // -0.435, 0.435 and 1.305 with a step of 0.87.
            float step = 0.87f;
            float startPosX = step * -1.5f;
            float posY = -0.4f;
            float posZ = 0.0f;

            for (int i = 0; i < PlayerManager.numPlayers; i++)
            {
                // Each player rises 2 units from below its final slot on y = -0.4.
                Vector3 endPos = new Vector3(startPosX, posY, posZ);
                Vector3 startPos = endPos + Vector3.down * 2.0f;

                startPosX += step;

                // The player's order mapped to the range 0 to 1 (0, 1/3, 2/3, 1 for four players).
                // It only feeds the Lerp above.
                float playerOrder01 = (float)i / (float)(PlayerManager.numPlayers - 1);
                float playerMoveTime = Mathf.Lerp(minTotalMovePlayerTime, maxTotalMovePlayerTime, playerOrder01);
                // Each rise uses a light OutBack ease. Delays are 0, 0.12, 0.24 and 0.36 s inside
                // movePlayerActions, which itself starts 0.5 s into titleShow.
                movePlayerActions.AddWithDelay(new PositionInterpolation(PlayerManager.main.allPlayers[i].transform, startPos, endPos, playerMoveTime, Ease.OutBackSuperLight), deltaTimePerPlayerToAppearStart);
                deltaTimePerPlayerToAppearStart += deltaTimePerPlayerToAppear;
            }


            // The title is built with the survival label and scaled 3×. Its winner square is shown
            // at once through Execute rather than queued, and the title then waits 5 units below
            // the origin until titleShow raises it.
            title = FlatHeroesTitle.GenerateGameObject(StyleManager.titleStyle, false, FlatHeroesTitle.LabelText.SurvivalMode);
            title.transform.localScale = Vector3.one * 3.0f;
            title.winnerSquare.SetScale(1.0f);
            title.winnerSquare.Show().Execute();
            title.transform.position = Vector3.down * 5.0f;
            title.labelPositionOffset = new Vector3(0.256f, -0.33f, 0.0f);
            // The label's pointer box gets its own transparent-diffuse material so that the
            // special color can be applied to it alone.
            title.textLabel.m_pointToBox.SetMaterial(new Material(ShaderUtils.transparentDiffuse));
            title.textLabel.m_pointToBox.GetComponent<Renderer>().material.color = StyleManager.currentPalette.special;
            // The label avoids player index 3 within a radius of 0.27, so at least four players
            // must exist when this runs.
            title.objectToDodge = PlayerManager.main.allPlayers[3].transform;
            title.dodgeRadius = 0.27f;
            title.labelFollowFactor = 16.4f;

            // A rounded frame behind the title label, 4.16322 by 0.66 outside. The inside is 0.1
            // narrower and the same height, so the rim is 0.05 on each side and none at top or
            // bottom.
            RoundedQuad outterRoundedQuad = RoundedQuad.GenerateGameObject();
            outterRoundedQuad.outWidth = 4.16322f;
            outterRoundedQuad.outHeight = 0.66f;
            outterRoundedQuad.inWidth = outterRoundedQuad.outWidth - 0.1f;
            outterRoundedQuad.inHeight = outterRoundedQuad.outHeight;
            outterRoundedQuad.outCornerRadius = 0.1f;
            outterRoundedQuad.MakeInsideRadiusRelativeToOutside();
            outterRoundedQuad.Init();

            outterRoundedQuad.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse; ;
            outterRoundedQuad.GetComponent<Renderer>().material.color = StyleManager.currentPalette.special;
            // The frame is a child of the label at local (-0.5, 0, -0.1), so it follows the label.
            // It stays inactive until titleMovement activates it.
            outterRoundedQuad.transform.SetParentAndReset(title.textLabel.transform);
            outterRoundedQuad.transform.localPosition = new Vector3(-0.5f, 0.0f, -0.1f);
            outterRoundedQuad.gameObject.SetActive(false);

            //move player actions parallel
            Color startColor = StyleManager.currentPalette.enemy;
            // The title's highlight color fades from special to the palette's enemy color. The
            // frame fades from special to the same color with zero alpha, so the frame disappears
            // while the label keeps an opaque tint.
            Ease easeOutTitle = Ease.OutQuad;

            ActionParallelList titleMovement = new ActionParallelList();
            // The frame's x-scale animation runs alongside its activation and its 0.2 s fade.
            titleMovement.Add(new ScaleXInterpolation(outterRoundedQuad.transform, 2.0f, 0.2f, Ease.OutQuadCubic));
            titleMovement.Add(new ActivateGameObject(outterRoundedQuad.gameObject, enable: true));

            titleMovement.Add(new LemonObject.ColorObjectInterpolation(outterRoundedQuad, StyleManager.currentPalette.special, new Color(startColor.r, startColor.g, startColor.b, 0.0f), 0.2f, Ease.Linear));
            titleMovement.Add(new LemonObject.ColorObjectInterpolation(title.textLabel, StyleManager.currentPalette.special, startColor, 0.6f, easeOutTitle));

            ActionParallelList titleShow = new ActionParallelList();
            // The title rises from y = -2.5 to y = 0.26 over 0.6 s while it shows. The players'
            // rise is added 0.5 s after the start of this list.
            titleShow.Add(new PositionInterpolation(title.transform, Vector3.down * 2.5f, Vector3.up * 0.26f, 0.6f, Ease.OutQuad));
            titleShow.Add(title.Show());
            titleShow.AddWithDelay(movePlayerActions, 0.5f);

            ActionParallelList startTheGameHackBecauseILoveLemonActions = new ActionParallelList();
            // HackStuffTitle switches the title to its text-label mode, places the label and mutes
            // music. The label expands 0.2 s later.
            startTheGameHackBecauseILoveLemonActions.Add(new DelegateAction(HackStuffTitle));
            startTheGameHackBecauseILoveLemonActions.AddWithDelay(title.textLabel.SetState(MenuLabel.State.Expanded), 0.2f);

            // Executed immediately, so the game is already in the InGame state while the rest of
            // the constructor builds actions.
            new Game.SetStateAction(Game.State.InGame).Execute();

            totalTime = 0.0f;

            // Player placement and StartGame are both at time 0. HackStuff follows at 2.0 s, which
            // places the camera, hides the walls and HUD, and parks the players as frozen icons.
            Add(placePlayersOnCenter);
            AddWithDelay(Game.Get().StartGame(), totalTime);

            totalTime += 2.0f;
            AddWithDelay(new DelegateAction(HackStuff), totalTime);

            totalTime += 0.9f;

            // Audio starts at 2.87 s, 0.03 s before the first caption word at 3.0 s.
            AddWithDelay(new SoundPlayAction(audioSource), totalTime - 0.03f);

            //</transitions>

            //how to play
            totalTime += 0.1f;
            // The intro words appear 0.12 s apart: How at 3.00, to at 3.12, play at 3.24, the at
            // 3.36 and new at 3.48.
            AddWithDelay(how.Show(), totalTime);

            totalTime += 0.12f;
            AddWithDelay(to.Show(), totalTime);

            totalTime += 0.12f;
            AddWithDelay(play.Show(), totalTime);

            totalTime += 0.12f;
            AddWithDelay(the.Show(), totalTime);

            totalTime += 0.12f;
            AddWithDelay(new_.Show(), totalTime);

            totalTime += 0.32f;
            // Timeline from here: titleShow at 3.80, the label hack at 4.30, titleMovement at
            // 5.10, "in" at 5.40, the circle at 5.72, "steps" at 5.86, the how-to-play hide at
            // 6.66, the in-steps hide at 6.78, and the replay list at 6.90.
            AddWithDelay(titleShow, totalTime);

            totalTime += 0.5f;
            AddWithDelay(startTheGameHackBecauseILoveLemonActions, totalTime);

            totalTime += 0.8f;
            AddWithDelay(titleMovement, totalTime);

            totalTime += 0.3f;
            AddWithDelay(in_.Show(), totalTime);

            totalTime += 0.32f;
            AddWithDelay(appearActions0, totalTime);

            totalTime += 0.14f;
            AddWithDelay(steps.Show(), totalTime);

            totalTime += 0.8f;
            AddWithDelay(hideHowToPlay, totalTime);
            totalTime += 0.12f;
            AddWithDelay(hideIn50Steps, totalTime);
            totalTime += 0.12f;

            //caroussel
            Action startTheGameAction = GenerateStartTheGameAction();



            // The generator calls, including the one just above, must stay in this order because
            // each fills fields that a later one reads. StartTheGame fills startTheGameHide and
            // the timer swaps, UntilThingsGetIntense fills its hide, DieInACoolWay fills
            // hideDieCool and the first carousel, Repeat fills hideRepeatText, BeatYourRecord
            // creates alsoText, TwitchIntegration and BringFriends fill their hides, and
            // UnlockAllMaps fills the second carousel and the final replay. Running a reader first
            // would capture nulls.
            Action untilThingsGetIntense = GenerateUntilThingsGetIntenseAction();
            Action untilThingsGetIntense2 = GenerateDieInACoolWayAction();

            Action repeatAction = GenerateRepeatAction();

            Action beatYourRecordAction = BeatYourRecord();

            Action twitchIntegrationAction = GenerateTwitchIntegrationAction();

            Action bringFrinedsAction = GenerateBringFriendsAction();

            Action unlockAllTheMapsAction = GenerateUnlockAllMaps();

            Action becomeAHeroAction = GenerateBecomeAHero();


            // The segments run one after another, with WaitActions as the gaps between them. The
            // whole list starts at 6.90 s on the main timeline.
            ActionList replaysActionsList = new ActionList();

            replaysActionsList.Add(startTheGameAction);

            // This 4.3 s wait leaves room for the first segment's countdown, replay and stopwatch
            // before the next caption arrives.
            replaysActionsList.Add(new WaitAction(4.3f));

            replaysActionsList.Add(untilThingsGetIntense);
            replaysActionsList.Add(new WaitAction(2.8f));

            replaysActionsList.Add(untilThingsGetIntense2);

            replaysActionsList.Add(repeatAction);

            replaysActionsList.Add(new WaitAction(2.08f));

            replaysActionsList.Add(beatYourRecordAction);




            replaysActionsList.Add(new WaitAction(0.08f));


            replaysActionsList.Add(twitchIntegrationAction);
            replaysActionsList.Add(new WaitAction(0.2f));

            replaysActionsList.Add(bringFrinedsAction);
            replaysActionsList.Add(new WaitAction(0.4f));

            replaysActionsList.Add(unlockAllTheMapsAction);
            replaysActionsList.Add(new WaitAction(0.2f));

            replaysActionsList.Add(becomeAHeroAction);

            AddWithDelay(replaysActionsList, totalTime);
        }

        /// <summary>
        /// Builds the first gameplay segment. It shows the "Start the game" caption, pulls the
        /// camera back, throws the other players aside while a ring marks the chosen one, starts
        /// the countdown and the first replay, and starts the stopwatch. It also builds both timer
        /// texts and the two swap actions that later segments queue.
        /// </summary>
        private Action GenerateStartTheGameAction()
        {
            Vector3 startOffset = Vector3.left * 0.6f;
            Vector3 downOffset = Vector3.down * 0.3f;
            float appearTime = 0.4f;
            float delayPerLetter = 0.2f;

            //start the game
            transform t_startTheGame = new GameObject("Start the game").transform;
            // Caption group under textParent at local (-2.77, -3.27, 4.68). It is parented to the
            // camera when this segment starts.
            t_startTheGame.parent = textParent;
            t_startTheGame.ResetLocal();
            t_startTheGame.localPosition = new Vector3(-2.77f, -3.27f, 4.68f);

            TextObject startStheGame = CreateText("Start the game", FontType.CorbertRegular);
            startStheGame.transform.parent = t_startTheGame;
            startStheGame.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            startStheGame.textMesh.anchor = TextAnchor.MiddleLeft;

            startStheGame.textMesh.fontSize = 100;
            startStheGame.transform.localScale = Vector3.one * 0.25f * 0.3f;

            // The words slide in from 0.6 units to the left (startOffset) and leave 0.3 units
            // downward (downOffset), each over 0.4 s with a second argument of 0.2.
            startStheGame.GenerateFadeMovementShow(appearTime, delayPerLetter, Ease.OutCubic, Ease.OutCubic, startOffset, downOffset);

            TextObject the = CreateText("the", FontType.CorbertRegular);
            CopyTextProperties(startStheGame, the);
            the.transform.localPosition = new Vector3(1.721f, 0.0f, 0.0f);
            the.GenerateFadeMovementShow(appearTime, delayPerLetter, Ease.OutCubic, Ease.OutCubic, startOffset, downOffset);

            TextObject game = CreateText("game", FontType.CorbertRegular);
            CopyTextProperties(startStheGame, game);
            game.transform.localPosition = new Vector3(2.385f, 0.0f, 0.0f);
            game.GenerateFadeMovementShow(appearTime, delayPerLetter, Ease.OutCubic, Ease.OutCubic, startOffset, downOffset);


            //slow-mo + zoom into player (narrator says start the game
            float totalTime = 0.0f;

            // Only the combined "Start the game" text object is shown by this list.
            ActionParallelList appearTheGame = new ActionParallelList();

            appearTheGame.Add(startStheGame.Show());
            totalTime = 0.1f;

            totalTime = 0.12f;

            // Stored in a field because GenerateUntilThingsGetIntenseAction queues it to clear
            // this caption.
            startTheGameHide = new ActionParallelList();
            startTheGameHide.Add(startStheGame.Hide());

            // Scales player 0 to 0.4 over 0.3 s with an OutBack ease, starting from its current
            // scale instead of a fixed start value.
            ScaleInterpolation playerScaleInterpol = new ScaleInterpolation(PlayerManager.main.allPlayers[0].transform, 0.4f, 0.3f, Ease.OutBack);
            playerScaleInterpol.useCurrentValueAsStart = true;

            ActionParallelList zoomIn = new ActionParallelList();
            zoomIn.Add(playerScaleInterpol);

            selectedPlayer = PlayerManager.main.allPlayers[1];

            // Outer contour of the selection ring: a 1 by 1 rounded square with the style's player
            // roundness and 8 segments per corner.
            QuadRoundedCornersContour outerContour = new QuadRoundedCornersContour();
            outerContour.width = 1.0f;
            outerContour.height = 1.0f;
            outerContour.cornerRadius = StyleManager.Get().playerRoundness;
            outerContour.numSegmentsPerCorner = 8;

            // The inner contour is 85% of the outer one (0.85 by 0.85, with the corner radius
            // scaled the same way), which leaves a rim of 0.075 on each side before the 0.42
            // scale.
            float scalePerc = 0.85f;

            QuadRoundedCornersContour innerContour = new QuadRoundedCornersContour();
            innerContour.width = outerContour.width * scalePerc;
            innerContour.height = outerContour.height * scalePerc;
            innerContour.cornerRadius = StyleManager.Get().playerRoundness * scalePerc;
            innerContour.numSegmentsPerCorner = 8;

            // A ring shape built from the two contours, tinted special and scaled to 0.42. It
            // stays inactive until zoomDown activates it on the selected player.
            Shape roundedQuad = Shape.GenerateGameObject();
            roundedQuad.name = "select wave";
            roundedQuad.SetOutContour(outerContour);
            roundedQuad.SetInContour(innerContour);
            roundedQuad.transform.ResetLocal();

            roundedQuad.color = StyleManager.currentPalette.special;
            roundedQuad.transform.localScale = Vector3.one * 0.42f;

            roundedQuad.gameObject.SetActive(false);


            // Animates the ring's contours outward toward 11 by 11, keeping the player roundness,
            // with 0.8 as the duration-like argument and Explosion eases. This is the ring's
            // expanding pulse.
            RoundedQuadrilateralExpand expandReveal = new RoundedQuadrilateralExpand(outerContour, innerContour, new Vector2(11.0f, 11.0f), new Vector2(11.0f, 11.0f),
           StyleManager.Get().playerRoundness, StyleManager.Get().playerRoundness, 0.8f, 0.0f, Ease.Explosion, Ease.Explosion);

            // The caption group and the step circle shift by the same (-1.5165, -1.5815) over 0.2
            // s. textParent shifts 1.69 left, which moves every caption created under it.
            Vector3 posOffsetA = new Vector3(-1.5165f, -1.5814999f, 0.0f);
            PositionInterpolationRelative pos = new PositionInterpolationRelative(t_startTheGame, posOffsetA, 0.2f, Ease.Explosion);
            PositionInterpolationRelative pos2 = new PositionInterpolationRelative(stepsCircle.transform, posOffsetA, 0.2f, Ease.Explosion);

            PositionInterpolationRelative pos3 = new PositionInterpolationRelative(textParent, Vector3.left * 1.69f, 0.2f, Ease.Explosion);

            float titleAnimTime = 0.2f;

            // The title leaves the screen in 0.2 s. It rises 1.4 units, fades its own alpha and
            // its player's front material to zero, expands its attack circle to 1.4× and 1.2× of
            // the outer radius, hides its winner square through HackStuff3, and fades its label.
            ActionParallelList titleOutScreen = new ActionParallelList();
            titleOutScreen.Add(new PositionInterpolationRelative(title.transform, Vector3.up * 1.4f, titleAnimTime, Ease.Explosion));
            titleOutScreen.Add(new LemonObject.ColorAlphaObjectInterpolation(title, 0.0f, titleAnimTime, Ease.Linear));
            titleOutScreen.Add(new ColorAlphaMaterialInterpolation(title.m_player.GetFrontRenderer().material, 0.0f, titleAnimTime, Ease.Linear));
            titleOutScreen.Add(new LemonObject.ColorAlphaObjectInterpolation(title, 0.0f, titleAnimTime, Ease.Linear));

            titleOutScreen.Add(title.attackCircle.Expand(title.attackCircle.inRadius, title.attackCircle.outRadius, title.attackCircle.outRadius * 1.4f, title.attackCircle.outRadius * 1.2f, titleAnimTime, 1.0f, 0.0f, Ease.OutQuad));
            titleOutScreen.Add(new DelegateAction(HackStuff3));
            titleOutScreen.Add(title.textLabel.GenerateFadeOutAction(0.2f, Ease.Explosion));

            // Player 1 stays as the selected player. Players 0, 2 and 3 are thrown off screen: 0
            // by 10.3 to the left, 2 by 12.3 to the right 0.04 s later, and 3 by 10.3 to the
            // right.
            ActionParallelList expandOtherPlayers = new ActionParallelList();
            expandOtherPlayers.Add(new PositionInterpolationRelative(PlayerManager.main.allPlayers[0].transform, Vector3.left * 10.3f, 0.2f, Ease.Explosion));
            expandOtherPlayers.AddWithDelay(new PositionInterpolationRelative(PlayerManager.main.allPlayers[2].transform, Vector3.right * 12.3f, 0.2f, Ease.Explosion), 0.04f);
            expandOtherPlayers.Add(new PositionInterpolationRelative(PlayerManager.main.allPlayers[3].transform, Vector3.right * 10.3f, 0.2f, Ease.Explosion));

            // The core of the zoom, where everything starts together. The ring is activated and
            // snapped onto the selected player, then pulses. The title and the other players
            // leave, the camera moves to z = -cameraFar in 0.3 s, and the captions and circle
            // shift; the caption group's shift starts 0.09 s late.
            ActionParallelList zoomDown = new ActionParallelList();
            zoomDown.Add(playerScaleInterpol);
            zoomDown.Add(new ActivateGameObject(roundedQuad.gameObject, enable: true));
            zoomDown.Add(new CopyPositionAction(roundedQuad.transform, selectedPlayer.transform));
            zoomDown.Add(expandReveal);
            zoomDown.Add(titleOutScreen);
            zoomDown.Add(expandOtherPlayers);

            zoomDown.AddWithDelay(new CameraPositionInterpolation(Vector3.back * cameraFar, 0.3f, Ease.Explosion), 0.0f);
            zoomDown.Add(pos2);
            zoomDown.AddWithDelay(pos, 0.09f);
            zoomDown.Add(pos3);


            // The countdown prefab is a child of the camera at local (0, 0.15, 8), so it keeps its
            // place on screen whatever the camera does.
            PlayCountDown playCountDown = GameObject.Instantiate(GamePrefabs.Get().playCountDown);
            playCountDown.transform.SetParentAndReset(Camera.main.transform);
            playCountDown.transform.localPosition = new Vector3(0.0f, 0.15f, 8.0f);
            playCountDown.Init();

            ActionParallelList showCountDown = new ActionParallelList();
            // A time factor of 1.8 is applied to the list that shows the countdown.
            showCountDown.timeFactor = 1.8f;
            showCountDown.Add(playCountDown.Show());

            // Special color with the style's background-info alpha, used for the triangle effect.
            Color colorBackp = StyleManager.currentPalette.special;
            colorBackp = new Color(colorBackp.r, colorBackp.g, colorBackp.b, StyleManager.Get().GetBackgroundInfoAlpha());

            // A triangle loaded from the Resources folder and instantiated, turned 270° around z,
            // with both edges collapsed to 0 and a 54° opening converted to radians.
            Triangle originalTInGame = Resources.Load("triangle", typeof(Triangle)) as Triangle;
            Triangle effectTInGame = GameObject.Instantiate(originalTInGame);
            effectTInGame.Init();
            effectTInGame.transform.position = new Vector3(-0.5f, 0.0f, 0.2f) + Vector3.up * 0.248f;
            effectTInGame.transform.Rotate(Vector3.forward * 270.0f);
            effectTInGame.GetComponent<Renderer>().material.color = colorBackp;
            effectTInGame.topPos = 0.0f;
            effectTInGame.downPos = 0.0f;
            effectTInGame.overture = 54.0f * Mathf.Deg2Rad;

            ActionParallelList resetTriangle = new ActionParallelList();
            resetTriangle.Add(new Triangle.SetEdgeAction(effectTInGame, Vertical.Top, 0.0f));
            resetTriangle.Add(new Triangle.SetEdgeAction(effectTInGame, Vertical.Down, 0.0f));

            ActionParallelList effectTInGameActions = new ActionParallelList();
            effectTInGameActions.Add(resetTriangle);
            effectTInGameActions.Add(effectTInGame.MoveTop(1.2f, 0.3f, Ease.OutBack));
            effectTInGameActions.Add(new DelayedAction(effectTInGame.MoveDown(1.2f, 0.2f, Ease.InCirc), 0.4f));


            // The timer anchor is computed now from the camera's current pose: the screen point at
            // 80% of the width and 93.5% of the height, 15 units in front of the camera, converted
            // to world space.
            Camera cam = Camera.main;
            Vector3 topLeftPos = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth * 0.8f, cam.pixelHeight * (1.0f - 0.065f), 15.0f));


            // Starts the shared text at the formatted zero time, before either timer or any
            // set-text action copies it.
            StringUtils.SecondsToStopwatchResult(0.0f,out m_stopwatchText);

            // Timer A starts fully transparent with an opaque color of special. It is registered
            // with the palette-change action under the Attack color type and stays inactive until
            // startStopWatch activates and shows it.
            m_timerTextA = TextObject.GenerateObject(FontType.CorbertRegular);
            m_timerTextA.name = "timer text A";
            m_timerTextA.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

            m_timerTextA.SetOpaqueColor(StyleManager.currentPalette.special);
            m_timerTextA.textMesh.text = m_stopwatchText;
            m_timerTextA.transform.localScale = Vector3.one * 0.04f;

            m_timerTextA.transform.localPosition = topLeftPos;
            Vector3 pickupTextAnimOffsetUp = Vector3.up * 6.0f;
            Vector3 pickupTextAnimOffsetDown = Vector3.up * 0.6f;
            // Show animation for timer A: 0.6 s with a second argument of 0.2, starting 6 units up
            // and ending 0.6 units up.
            m_timerTextA.GenerateFadeMovementShow3(
               0.6f, 0.2f
              , Ease.OutCubic, Ease.OutQuad, pickupTextAnimOffsetUp, pickupTextAnimOffsetDown);

            ChangeColorPaletteAction.Get().AddLemonObject(m_timerTextA,Palette.ColorType.Attack);

            m_timerTextA.gameObject.SetActive(false);


            // Timer B is built like A but stays active and keeps its default color. The first swap
            // to B fades its alpha in.
            m_timerTextB = TextObject.GenerateObject(FontType.CorbertRegular);
            m_timerTextB.name = "timer text B";

            m_timerTextB.SetOpaqueColor(StyleManager.currentPalette.special);
            m_timerTextB.textMesh.text = m_stopwatchText;
            m_timerTextB.transform.localScale = Vector3.one * 0.04f;

            m_timerTextB.transform.position = topLeftPos;

            // Step writes to timer A until the first swap.
            m_selectedTimeText = m_timerTextA;

            ChangeColorPaletteAction.Get().AddLemonObject(m_timerTextB, Palette.ColorType.Attack);

            m_timerTextB.gameObject.SetActive(true);


            // Fades timer A toward the Special palette color over 0.3 s, starting from whatever
            // color it has at that moment.
            LemonObject.ColorObjectInterpolation timerReset = new StyleManager.ColorFHObjectInterpolation(m_timerTextA, Palette.ColorType.Special, 0.3f, Ease.InOutSin);
            timerReset.useCurrentValueAsStart = true;

            m_resetStopWatch = new ActionParallelList();
            m_resetStopWatch.Add(new ChallengeMode.StopWatchInterpolation(m_timerTextA,0.0f,0.0f,0.3f,Ease.OutQuad));
            m_resetStopWatch.Add(timerReset);

            // Both swaps take 0.6 s with an OutQuad ease, and the outgoing text slides 1.2 units
            // to the left.
            float timeSwapper = 0.6f;
            Ease easeSwapper = Ease.OutQuad;
            Vector3 moveOutSidePos = Vector3.left * 1.2f;

            // Swap to B. The delegate restarts the stopwatch on B, B fades to alpha 1 and A to
            // alpha 0. Two sequences run alongside: B gets the text, jumps 1.2 to the right and
            // slides back; A slides 1.2 to the left and then jumps back. With a rest x of x0, B
            // goes x0+1.2 → x0 and A goes x0 → x0-1.2 → x0, so both end at their rest positions.
            m_swapStopWatchToB = new ActionParallelList();
            m_swapStopWatchToB.Add(new DelegateAction(OnStopWatchBStarts));
            m_swapStopWatchToB.Add(new LemonObject.ColorAlphaObjectInterpolation(m_timerTextB, 1.0f, timeSwapper, easeSwapper));
            m_swapStopWatchToB.Add(new LemonObject.ColorAlphaObjectInterpolation(m_timerTextA, 0.0f, timeSwapper, easeSwapper));
            SetPositionRelativeAction setPosA0 = new SetPositionRelativeAction(m_timerTextB.transform, -moveOutSidePos);
            PositionInterpolationRelative posA0 = new PositionInterpolationRelative(m_timerTextB.transform, moveOutSidePos, timeSwapper, easeSwapper);
            // The slide uses local coordinates, like the jump set just above.
            posA0.useLocalValues = true;

            ActionList moveInSequence = new ActionList();
            moveInSequence.name = "move in sequence";
            // Sets B to the zero-time string captured at build time. The delegate at the head of
            // this swap then restarts the clock, and Step overwrites the text on the next frame.
            moveInSequence.Add(new TextMeshSetText(m_timerTextB.textMesh,m_stopwatchText));
            moveInSequence.Add(setPosA0);
            moveInSequence.Add( posA0);

            m_swapStopWatchToB.Add(moveInSequence);

            PositionInterpolationRelative posA1 = new PositionInterpolationRelative(m_timerTextA.transform, moveOutSidePos, timeSwapper, easeSwapper);
            posA1.useLocalValues = true;
            SetPositionRelativeAction setPosA1 = new SetPositionRelativeAction(m_timerTextA.transform, -moveOutSidePos);

            ActionList moveOutSequence = new ActionList();
            moveOutSequence.name = "move out sequence";
            // Slide first, then jump back, so A is invisible and returned to its rest position for
            // the next swap to A.
            moveOutSequence.Add(posA1);
            moveOutSequence.Add(setPosA1);

            m_swapStopWatchToB.Add(moveOutSequence);


            // Mirror of the swap to B, with the roles of A and B exchanged, including the restart
            // delegate and the two slide sequences.
            m_swapStopWatchToA = new ActionParallelList();
            m_swapStopWatchToA.Add(new DelegateAction(OnStopWatchAStarts));
            m_swapStopWatchToA.Add(new LemonObject.ColorAlphaObjectInterpolation(m_timerTextA, 1.0f, timeSwapper, easeSwapper));
            m_swapStopWatchToA.Add(new LemonObject.ColorAlphaObjectInterpolation(m_timerTextB, 0.0f, timeSwapper, easeSwapper));
            SetPositionRelativeAction setPosAb0 = new SetPositionRelativeAction(m_timerTextA.transform, -moveOutSidePos);
            PositionInterpolationRelative posAb0 = new PositionInterpolationRelative(m_timerTextA.transform, moveOutSidePos, timeSwapper, easeSwapper);
            posAb0.useLocalValues = true;

            ActionList moveInSequence1 = new ActionList();
            moveInSequence1.name = "move in sequence";
            moveInSequence1.Add(new TextMeshSetText(m_timerTextA.textMesh, m_stopwatchText));
            moveInSequence1.Add(setPosAb0);
            moveInSequence1.Add(posAb0);

            m_swapStopWatchToA.Add(moveInSequence1);

            PositionInterpolationRelative posAb1 = new PositionInterpolationRelative(m_timerTextB.transform, moveOutSidePos, timeSwapper, easeSwapper);
            posAb1.useLocalValues = true;
            SetPositionRelativeAction setPosAb1 = new SetPositionRelativeAction(m_timerTextB.transform, -moveOutSidePos);

            ActionList moveOutSequence2 = new ActionList();
            moveOutSequence2.name = "move out sequence";
            moveOutSequence2.Add(posAb1);
            moveOutSequence2.Add(setPosAb1);
            m_swapStopWatchToA.Add(moveOutSequence2);



            // Starts the clock on timer A. This is the first start, so UpdateStopwatchTime uses
            // the zero preset.
            ActionParallelList startStopWatch = new ActionParallelList();
            startStopWatch.Add(new ActivateGameObject(m_timerTextA.gameObject,true));
            startStopWatch.Add(m_timerTextA.Show());
            startStopWatch.Add(new DelegateAction(OnStopWatchAStarts));

            totalTime = 0.0f;

            // Moves the step circle from its current position to (-1.9147, -1.5129, 3.694), 2.83
            // units left of where the constructor placed it, over 0.4 s.
            PositionInterpolation circlePos = new PositionInterpolation(stepsCircle.transform,
                new Vector3(-1.9147f, -1.5129f, 3.694f), 0.4f, Ease.OutCubic);

            circlePos.useCurrentValueAsStart = true;

            //switch on enemies
            EnemyManager.main.block = true;

            // The enemy block set just above, the level load and the replay preload all run now,
            // inside the constructor, not when this segment plays. The level is therefore loaded
            // and the data preloaded before the timeline starts.
            ScenarioArea scenarioArea = Game.Get().GetScenarioArea();
            Game.coopWaves.levelSchedulerListWorlds.LoadLevel("waves/trailer/TrailerIINMainDie1", GameManagersSet.main);

            // Preloads the replay data and keeps the returned index. The list below switches to
            // that data and then replays it from time 0.
            int replayIData = ReplayManager.main.PreloadData("/TrailerIIN/MainDie1");
            ActionList cameraShot0 = new ActionList();
            cameraShot0.Add(ReplayManager.main.GenerateUsePreloadDataAction(replayIData));
            cameraShot0.Add(ReplayManager.main.GenerateReplayFromSaveAction(0.0f));

            // Segment schedule. At 0: step 1, the caption parented to the camera, the circle move
            // and the countdown update. At 0.3 the caption shows, at 0.7 the circle is parented to
            // the camera, at 0.8 the zoom starts, and at 1.0 players 1 to 3 are deactivated. At
            // 1.3 come the positions hack, InGame, StartGame, the countdown and the replay; the
            // stopwatch starts at 1.9.
            ActionParallelList cameraShot0Parallel = new ActionParallelList();
            cameraShot0Parallel.Add(new DelegateAction(OnNextStep));
            // Parenting the caption to the camera at time 0 makes it follow the camera move that
            // zoomDown starts at 0.8 s.
            cameraShot0Parallel.Add(new SetParentAction(t_startTheGame, Camera.main.transform));
            cameraShot0Parallel.Add(circlePos);
            cameraShot0Parallel.Add(updateCountDownAction);

            totalTime += 0.3f;
            cameraShot0Parallel.AddWithDelay(appearTheGame, totalTime);

            totalTime += 0.4f;
            // The circle is parented to the camera just before the zoom, so the pull-back keeps it
            // fixed on screen. The next segment detaches it again.
            cameraShot0Parallel.AddWithDelay(new SetParentAction(stepsCircle.transform, Camera.main.transform), totalTime);

            totalTime += 0.1f;
            cameraShot0Parallel.AddWithDelay(zoomDown, totalTime);

            totalTime += 0.2f;
            // Runs 1.0 s in, after the 0.2 s throws that zoomDown started at 0.8 s.
            cameraShot0Parallel.AddWithDelay(new DelegateAction(RemoveOtherPlayersHack), totalTime);


            totalTime += 0.3f;
            // HackStuff2 resets the scenario, player and enemy roots before StartGame and the
            // replay begin at the same moment.
            cameraShot0Parallel.AddWithDelay(new DelegateAction(HackStuff2), totalTime );
            cameraShot0Parallel.AddWithDelay(new Game.SetStateAction(Game.State.InGame), totalTime);

            cameraShot0Parallel.AddWithDelay(Game.Get().StartGame(), totalTime);
            cameraShot0Parallel.AddWithDelay(showCountDown, totalTime);
            cameraShot0Parallel.AddWithDelay(cameraShot0, totalTime);

            totalTime += 0.6f;
            cameraShot0Parallel.AddWithDelay(startStopWatch, totalTime);

            return cameraShot0Parallel;
        }

        ActionParallelList startTheGameHide;

        /// <summary>
        /// Builds the second segment, "Survive until things get intense". It hides the first
        /// caption, detaches the step circle from the camera, advances to step 2 and shows the
        /// words one by one. It stores the real-time hide list that the next segment queues.
        /// </summary>
        private Action GenerateUntilThingsGetIntenseAction()
        {
            //survive until things get intense 
            Vector3 startOffset = Vector3.left * 0.6f;
            // This downOffset has twice the magnitude of the one in the intro. "intense" starts
            // from it instead of from the left offset.
            Vector3 downOffset = Vector3.down * 0.6f;

            float appearTime = 0.4f;

            Vector3 moveDown = Vector3.down * 0.6f;

            // Per-step offset added to the common anchor. With cameraFar = 14.8 the group sits at
            // (-3.43 + 0.58, -7.13 + 0.52, -3.12) = (-2.85, -6.61, -3.12) in textParent space.
            Vector3 initialOffectPerStep = new Vector3(0.58f, 0.52f, 0.0f);

            transform t_survive = new GameObject("Survive until things get intense").transform;
            t_survive.parent = textParent;
            t_survive.ResetLocal();
            t_survive.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
            t_survive.localPosition += initialOffectPerStep;

            TextObject survive = CreateText("Survive", FontType.CorbertRegular);
            survive.transform.parent = t_survive;
            survive.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            survive.textMesh.fontSize = 100;
            survive.transform.localScale = Vector3.one * 0.25f * 0.3f;

            survive.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);
            // "Survive" is the reference word. The following words take its properties and chained
            // positions and are shown left to right.
            SetStartSentence(survive);


            TextObject until = CreateText("until", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(survive, until);
            until.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            TextObject thingsTO = CreateText("things", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(survive, thingsTO);
            thingsTO.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            TextObject get = CreateText("get", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(survive, get);
            get.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);


            //"intense"*
            TextObject intense = CreateText("\"intense\"", "as2", FontType.CorbertMedium);
            // The quoted "intense" uses the medium font and a 0.6 second argument where the other
            // words use 0.4.
            CopyTextPropertiesAndSetPosition(survive, intense);
            intense.GenerateFadeMovementShow3(appearTime, 0.6f, Ease.OutCubic, Ease.OutCubic, downOffset, moveDown);

            // A footnote line at a much smaller scale (0.032), placed 0.88 below and 0.58 right of
            // the group's origin.
            TextObject overX50levels = CreateText("*Over 100 beautifully challenging handcrafted levels + epic bosses", FontType.CorbertRegular);
            overX50levels.transform.parent = t_survive;
            overX50levels.transform.localPosition = new Vector3(0.58f, -0.88f, 0.0f);

            overX50levels.textMesh.anchor = TextAnchor.MiddleLeft;
            overX50levels.textMesh.fontSize = 100;
            overX50levels.transform.localScale = Vector3.one * 0.032f;

            overX50levels.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, Vector3.up * 0.1f);


            // Moves "until" to local x = 8.8 over 0.2 s from its current position. The parallel
            // list then rewrites the "Survive" text 0.15 s later.
            PositionInterpolation intenseBtoB = new PositionInterpolation(until.transform,
                new Vector3(8.8f, 0.0f, 0.0f), 0.2f, Ease.OutQuad);
            intenseBtoB.useCurrentValueAsStart = true;

            ActionParallelList intenseTxtB = new ActionParallelList();
            intenseTxtB.Add(intenseBtoB);
            intenseTxtB.AddWithDelay(new TextMeshSetText(survive.textMesh,"Survive as many levels*"), 0.15f);

            ActionList sequenceShow = new ActionList();
            sequenceShow.Add(intenseTxtB);
            sequenceShow.Add(new WaitAction(0.1f));
            sequenceShow.Add(overX50levels.Show());

            PositionInterpolation intenseAtoA = new PositionInterpolation(until.transform,
                new Vector3(8.55f, 0.0f, 0.0f), 0.2f, Ease.OutQuad);
            intenseAtoA.useCurrentValueAsStart = true;
            ActionParallelList intenseTxtA = new ActionParallelList();
            intenseTxtA.Add(new TextMeshSetText(survive.textMesh, "Survive as many levels"));
            intenseTxtA.Add(intenseAtoA);

            ActionList seqHide = new ActionList();
            seqHide.Add(intenseTxtA);
            seqHide.Add(overX50levels.Hide());

            // Word delays: Survive at 0, until at 0.09, things at 0.18, get at 0.27 and "intense"
            // at 1.07.
            ActionParallelList actions0 = new ActionParallelList();
            actions0.Add(survive.Show());

            float totalTime = 0.0f;

            totalTime += 0.09f;
            actions0.AddWithDelay(until.Show(), totalTime);

            totalTime += 0.09f;
            actions0.AddWithDelay(thingsTO.Show(), totalTime);

            totalTime += 0.09f;
            actions0.AddWithDelay(get.Show(), totalTime);

            totalTime += 0.8f;
            actions0.AddWithDelay(intense.Show(), totalTime);
            totalTime = 0.0f;

            ActionParallelList appearText = new ActionParallelList();
            appearText.Add(actions0);

            // The hide list runs in real time and its time options are locked. DieInACoolWay
            // queues it alongside a time multiplier of 0.12.
            hideSurviviveUntilThingsGetIntense = new ActionParallelList();
            hideSurviviveUntilThingsGetIntense.timeMode = TimeMode.Real;
            hideSurviviveUntilThingsGetIntense.timeOptionsCanBeOverriden = false;
            hideSurviviveUntilThingsGetIntense.Add(survive.Hide());
            hideSurviviveUntilThingsGetIntense.Add(until.Hide());
            hideSurviviveUntilThingsGetIntense.Add(thingsTO.Hide());
            hideSurviviveUntilThingsGetIntense.Add(get.Hide());
            hideSurviviveUntilThingsGetIntense.Add(intense.Hide());

            totalTime = 0.0f;


            // A sequential list, so OnNextStep puts a fresh UpdateCountDown into the wrapper
            // before the wrapper runs, which shows step 2.
            ActionList cameraStuff0 = new ActionList();
            cameraStuff0.Add(new DelegateAction(OnNextStep));
            cameraStuff0.Add(updateCountDownAction);

            ActionParallelList showNextText1 = new ActionParallelList();
            // Detaching the circle from the camera (parent null) stops it from following the
            // camera from here on.
            showNextText1.Add(new SetParentAction(stepsCircle.transform, null));
            showNextText1.AddWithDelay(startTheGameHide, totalTime);

            showNextText1.AddWithDelay(cameraStuff0, totalTime);
            showNextText1.AddWithDelay(appearText, totalTime);

            return showNextText1;
        }

        /// <summary>
        /// Deactivates players 1, 2 and 3 of the main game, leaving player 0. Segment one queues
        /// this after its throws; ActivateOtherPlayersHack brings them back.
        /// </summary>
        private void RemoveOtherPlayersHack()
        {
            Game.playerManager.DeactivatePlayer(1);
            Game.playerManager.DeactivatePlayer(2);
            Game.playerManager.DeactivatePlayer(3);
        }

        /// <summary>
        /// Reactivates players 1 to 3 and puts them in Icon mode. This is the first action of
        /// m_playersJoinIn.
        /// </summary>
        private void ActivateOtherPlayersHack()
        {
            Game.playerManager.ActivatePlayer(1);
            Game.playerManager.ActivatePlayer(2);
            Game.playerManager.ActivatePlayer(3);

            Game.playerManager.allPlayers[1].SetMode(PlayerStats.Mode.Icon);
            Game.playerManager.allPlayers[2].SetMode(PlayerStats.Mode.Icon);
            Game.playerManager.allPlayers[3].SetMode(PlayerStats.Mode.Icon);
        }

        /// <summary>
        /// Enables both the object and the component of winning square 0. GetWinningSquares must
        /// return at least one square.
        /// </summary>
        private void HackPow()
        {
            Game.Get().GetWinningSquares()[0].gameObject.SetActive(true);
            Game.Get().GetWinningSquares()[0].enabled = true;
        }


        /// <summary>
        /// Builds the third segment, "Die in a cool dramatic slow-mo way". It hides the previous
        /// caption, advances to step 3, slows time briefly and stops the stopwatch. It then shows
        /// the first replay carousel, pushes the live scenario off screen and swaps the timer to B.
        /// The hide list and m_replaysCarrousel are stored for later segments.
        /// </summary>
        private Action GenerateDieInACoolWayAction()
        {
            Vector3 startOffset = Vector3.left * 0.4f;
            Vector3 moveUP = Vector3.up * 0.6f;
            float appearTime = 0.4f;

            Vector3 moveDown = Vector3.down * 0.6f;

            Ease shortInBack = Ease.OutBackLight;

            Vector3 initialOffectPerStep = new Vector3(0.58f, 0.52f, 0.0f);

            transform t_dieCool = new GameObject("DieCool").transform;
            t_dieCool.parent = textParent;
            t_dieCool.ResetLocal();
            // The same anchor as the other segment captions: (-2.85, -6.61, -3.12) after the
            // per-step offset, with the default cameraFar.
            t_dieCool.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
            t_dieCool.localPosition += initialOffectPerStep;

            TextObject die = CreateText("Die", FontType.CorbertRegular);
            die.transform.parent = t_dieCool;
            die.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            die.textMesh.anchor = TextAnchor.MiddleLeft;
            die.textMesh.fontSize = 100;
            die.transform.localScale = Vector3.one * 0.25f * 0.3f;

            // "Die" enters from 0.6 below the end offset's opposite side, with a second argument
            // of 1.0 instead of 0.4.
            die.GenerateFadeMovementShow3(appearTime, 1.0f, Ease.OutCubic, Ease.OutCubic, moveUP, moveDown);


            TextObject in_ = CreateText("in", "in2", FontType.CorbertRegular);
            CopyTextProperties(die, in_);
            in_.transform.localPosition = new Vector3(1.41f, 0.0f, 0.0f);
            in_.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            TextObject a = CreateText("a", FontType.CorbertRegular);
            CopyTextProperties(die, a);
            a.transform.localPosition = new Vector3(2.276f, 0.0f, 0.0f);
            a.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            TextObject cool = CreateText("cool", FontType.CorbertRegular);

            CopyTextProperties(die, cool);
            cool.transform.localPosition = new Vector3(2.94f, 0.0f, 0.0f);
            // "cool" and "dramatic" use the light OutBack ease for their entry, so they overshoot
            // slightly where the other words do not.
            cool.GenerateFadeMovementShow3(appearTime, 0.4f, shortInBack, Ease.OutCubic, moveUP, moveDown);

            TextObject dramatic = CreateText("dramatic", FontType.CorbertRegular);
            CopyTextProperties(die, dramatic);
            dramatic.transform.localPosition = new Vector3(4.77f, 0.0f, 0.0f);
            dramatic.GenerateFadeMovementShow3(appearTime, 0.4f, shortInBack, Ease.OutCubic, moveUP, moveDown);

            TextObject slowMo = CreateText("slow-mo", FontType.CorbertRegular);
            CopyTextProperties(die, slowMo);
            slowMo.transform.localPosition = new Vector3(8.18f, 0.0f, 0.0f);
            slowMo.GenerateFadeMovementShow3(appearTime, 0.6f, shortInBack, Ease.OutCubic, moveUP, moveDown);

            TextObject way = CreateText("way", FontType.CorbertRegular);
            CopyTextProperties(die, way);
            way.transform.localPosition = new Vector3(11.67f, 0.0f, 0.0f);
            way.GenerateFadeMovementShow3(appearTime, 0.2f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);


            float totalTime = 0.0f;

            // Word delays in real time: Die at 0, in at 0.6, a at 0.68, cool at 1.02, dramatic at
            // 1.36, slow-mo at 1.70 and way at 2.10.
            ActionParallelList actions0 = new ActionParallelList();
            actions0.timeMode = TimeMode.Real;
            actions0.timeOptionsCanBeOverriden = false;
            actions0.Add(die.Show());

            totalTime += 0.6f;
            actions0.AddWithDelay(in_.Show(), totalTime);

            totalTime += 0.08f;
            actions0.AddWithDelay(a.Show(), totalTime);

            totalTime += 0.34f;
            actions0.AddWithDelay(cool.Show(), totalTime);

            totalTime += 0.34f;
            actions0.AddWithDelay(dramatic.Show(), totalTime);

            totalTime += 0.34f;
            actions0.AddWithDelay(slowMo.Show(), totalTime);

            totalTime += 0.4f;
            actions0.AddWithDelay(way.Show(), totalTime);

            hideDieCool = new ActionParallelList();
            hideDieCool.Add(die.Hide());
            hideDieCool.Add(in_.Hide());
            hideDieCool.Add(a.Hide());
            hideDieCool.Add(cool.Hide());
            hideDieCool.Add(dramatic.Hide());
            hideDieCool.Add(slowMo.Hide());
            hideDieCool.Add(way.Hide());

            // The scenario, player and enemy roots slide 20 units left over 0.8 s. At 0.8 s, when
            // the slide ends, the scenario root is snapped to x = -200.
            Vector3 moveOutsideOfScreen = Vector3.left * 20.0f;

            float tranzitionTime = 0.8f;

            Ease ease = Ease.OutQuadCubic;

            ActionParallelList moveOut = new ActionParallelList();
            moveOut.name = "moveOutScenario";
            moveOut.Add(new PositionInterpolationRelative(Game.Get().GetScenarioArea().transform, moveOutsideOfScreen, tranzitionTime, ease));
            moveOut.Add(new PositionInterpolationRelative(PlayerManager.main.transform, moveOutsideOfScreen, tranzitionTime, ease));
            moveOut.Add(new PositionInterpolationRelative(EnemyManager.main.transform, moveOutsideOfScreen, tranzitionTime, ease));
            moveOut.AddWithDelay(new SetPositionAction(Game.Get().GetScenarioArea().transform, Vector3.left * 200.0f), 0.8f);


            ScenarioArea scenarioArea = Game.Get().GetScenarioArea();

            // Five replays, each a level path, a replay path and a start time, with matching delay
            // and start-time arrays. delays ends as {0, 0, 2, 4.4, 100}. Every startTimes write
            // targets index 0, so Init receives {8, 0, 0, 0, 0}.
            int numReplays = 5;
            ReplayScenario.ReplayInfo[] replayInfos = new ReplayScenario.ReplayInfo[numReplays];
            float[] delays = new float[numReplays];
            float[] startTimes = new float[numReplays];

            replayInfos[0] = new ReplayScenario.ReplayInfo();
            replayInfos[0].levelPath = "waves/trailer/TrailerIINMainDie1";
            replayInfos[0].replayPath = "/TrailerIIN/Die2New";
            replayInfos[0].startTime = 5f;
            delays[0] = 0.0f;
            startTimes[0] = 8.0f;

            replayInfos[1] = new ReplayScenario.ReplayInfo();
            replayInfos[1].levelPath = "waves/trailer/TrailerIINMainDie1";
            replayInfos[1].replayPath = "/TrailerIIN/Die3New";
            replayInfos[1].startTime = 2.7f;
            delays[1] = 0.0f;
            startTimes[0] = 8.0f;

            replayInfos[2] = new ReplayScenario.ReplayInfo();
            replayInfos[2].levelPath = "waves/trailer/TrailerIINMainDie1";
            replayInfos[2].replayPath = "/TrailerIIN/Beat";
            replayInfos[2].startTime = 0.7f;
            delays[2] = 2f;
            startTimes[0] = 2f;

            replayInfos[3] = new ReplayScenario.ReplayInfo();
            replayInfos[3].levelPath = "waves/trailer/TrailerIINTwitch";
            replayInfos[3].replayPath = "/TrailerIIN/twitch5";
            replayInfos[3].startTime = 4.5f;
            delays[3] = 4.4f;
            startTimes[0] = 2f;

            replayInfos[4] = new ReplayScenario.ReplayInfo();
            replayInfos[4].levelPath = "waves/trailer/TrailerIINMulti2";
            replayInfos[4].replayPath = "/TrailerIIN/Friends5";
            replayInfos[4].startTime = 4.5f;
            delays[4] = 100.0f;
            startTimes[0] = 8.0f;

            // Card-style carousel. Each card shows for 2.2 s, moves in over 1.0 s with InQuadCubic
            // and out over 0.8 s with OutQuadCubic; the spacing factor is 0.62 and the target
            // scale 6.6.
            m_replaysCarrousel = ReplaysCarrousel.GenerateObject();

            m_replaysCarrousel.showMode = ReplaysCarrousel.ShowMode.Cards;
            m_replaysCarrousel.showTime = 2.2f;
            m_replaysCarrousel.easeStyleIn = Ease.InQuadCubic;
            m_replaysCarrousel.moveInTime = 1.0f;

            m_replaysCarrousel.easeStyleOut = Ease.OutQuadCubic;
            m_replaysCarrousel.moveOutTime =  0.8f;
            m_replaysCarrousel.timeBetweenReplaysFactor =0.62f;
            m_replaysCarrousel.scaleTarget = 6.6f;
            m_replaysCarrousel.mandangaLoca = false;

            // Init receives the three arrays built above. The prewarm is executed immediately, so
            // the replay scenarios exist before BeatYourRecord and BringFriends read scenarios 2
            // and 4 from this carousel.
            m_replaysCarrousel.Init(replayInfos, delays, startTimes);
            m_replaysCarrousel.transform.localScale = Vector3.one * 1.0f;
            m_replaysCarrousel.transform.localPosition = Vector3.up *  0.41f;

            m_replaysCarrousel.Prewarm().Execute();

            Color colorBackp = StyleManager.currentPalette.special;
            colorBackp = new Color(colorBackp.r, colorBackp.g, colorBackp.b, StyleManager.Get().GetBackgroundInfoAlpha());

            Triangle originalTInGame = Resources.Load("triangle", typeof(Triangle)) as Triangle;
            Triangle effectTInGame = GameObject.Instantiate(originalTInGame);
            effectTInGame.Init();
            effectTInGame.transform.position = new Vector3(-0.5f, 0.0f, 0.2f) + Vector3.up * 0.248f;
            effectTInGame.transform.Rotate(Vector3.forward * 270.0f);
            effectTInGame.GetComponent<Renderer>().material.color = colorBackp;
            effectTInGame.topPos = 0.0f;
            effectTInGame.downPos = 0.0f;
            effectTInGame.overture = 54.0f * Mathf.Deg2Rad;

            ActionParallelList resetTriangle = new ActionParallelList();
            resetTriangle.Add(new Triangle.SetEdgeAction(effectTInGame, Vertical.Top, 0.0f));
            resetTriangle.Add(new Triangle.SetEdgeAction(effectTInGame, Vertical.Down, 0.0f));

            ActionParallelList effectTInGameActions = new ActionParallelList();
            effectTInGameActions.Add(resetTriangle);
            effectTInGameActions.Add(effectTInGame.MoveTop(1.2f, 0.3f, Ease.OutBack));
            effectTInGameActions.Add(new DelayedAction(effectTInGame.MoveDown(1.2f, 0.2f, Ease.InCirc), 0.4f));


            Vector3 triangleOpenPosOffset = Vector3.forward * 1.58f;

            totalTime = 0.0f;

            // Sequential: OnNextStep prepares step 3, then the wrapper plays it.
            ActionList actListCameraStuff = new ActionList();
            actListCameraStuff.Add(new DelegateAction(OnNextStep));
            actListCameraStuff.Add(updateCountDownAction);

            // An empty object serves as the handle that pairs MultiplyTimeAction with
            // FinishTimeMultiplierAction. The multiplier is 0.12 for a 0.4 wait, with the
            // stopwatch stopped at the start of the wait.
            GameObject temp = new GameObject();

            ActionList timeMultiTransition = new ActionList();
            timeMultiTransition.Add(new MultiplyTimeAction(temp, 0.12f));
            timeMultiTransition.Add(new DelegateAction(StopStopWatch));
            timeMultiTransition.Add(new WaitAction(0.4f));
            timeMultiTransition.Add(new FinishTimeMultiplierAction(temp));

            // Schedule: step, hide, the new caption and the slowdown at 0. The carousel is shown
            // at 0.18, the scenario moves out at 0.38 and the timer swaps to B at 0.48.
            ActionParallelList tmpRefOut = new ActionParallelList();

            tmpRefOut.AddWithDelay(actListCameraStuff, totalTime);
            tmpRefOut.AddWithDelay(hideSurviviveUntilThingsGetIntense, totalTime);
            tmpRefOut.AddWithDelay(actions0, totalTime);

            tmpRefOut.AddWithDelay(timeMultiTransition, totalTime);

            totalTime += 0.18f;

            // ExecuteAction wraps the carousel's Show.
            tmpRefOut.AddWithDelay(new ExecuteAction(m_replaysCarrousel.Show()), totalTime);

            totalTime += 0.2f;
            tmpRefOut.AddWithDelay(moveOut, totalTime);

            totalTime += 0.1f;
            tmpRefOut.AddWithDelay(m_swapStopWatchToB, totalTime);

            return tmpRefOut;
        }


        /// <summary>
        /// Builds the fourth segment, "Repeat" shown three times. Each repetition spins the step
        /// circle's border, briefly slows time with the stopwatch stopped, and replaces one copy of
        /// the word with the next. It stores hideRepeatText for BeatYourRecord.
        /// </summary>
        private Action GenerateRepeatAction()
        {
            Vector3 startOffset = Vector3.left * 0.6f;
            Vector3 downOffset = Vector3.down * 0.6f;
            float appearTime = 0.4f;
            Vector3 moveDown = Vector3.down * 0.6f;
            Vector3 initialOffectPerStep = new Vector3(0.58f, 0.52f, 0.0f);

            transform t_repeat = new GameObject("Repeat x3").transform;
            t_repeat.parent = textParent;
            t_repeat.ResetLocal();
            t_repeat.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
            t_repeat.localPosition += initialOffectPerStep;

            TextObject repeatFine = CreateText("Repeat", FontType.CorbertRegular);
            repeatFine.transform.parent = t_repeat;
            repeatFine.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            repeatFine.textMesh.anchor = TextAnchor.MiddleLeft;
            repeatFine.textMesh.fontSize = 100;
            repeatFine.transform.localScale = Vector3.one * 0.25f * 0.3f;

            repeatFine.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffset, moveDown);

            // The three copies share one position. Each later copy enters from downOffset while
            // the previous one hides, so the word appears to be re-stamped in place.
            TextObject repeat1 = CreateText("Repeat", "Repeat2", FontType.CorbertRegular);
            CopyTextProperties(repeatFine, repeat1);
            repeat1.transform.localPosition = repeatFine.transform.localPosition;
            repeat1.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutQuad, Ease.OutQuad, downOffset, moveDown);

            TextObject repeat2 = CreateText("Repeat", "Repeat3", FontType.CorbertRegular);
            CopyTextProperties(repeatFine, repeat2);
            repeat2.transform.localPosition = repeatFine.transform.localPosition;
            repeat2.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutQuad, Ease.OutQuad, downOffset, moveDown);

            hideRepeatText = new ActionParallelList();
            hideRepeatText.Add(repeatFine.Hide());
            hideRepeatText.Add(repeat1.Hide());
            hideRepeatText.Add(repeat2.Hide());

            float loopingTime = 0.8f;
            // The default gap between stages is a full turn divided by the stage count, 2π / 5 ≈
            // 1.257 rad for five stages. The widened gap is 3.5× that, ≈ 4.398 rad.
            float defSpaceBetweenStages = (Mathf.PI * 2.0f / stepsCircle.numStages) * 1.0f;
            float spaceBetweenStages = defSpaceBetweenStages * 3.5f;

            // The gaps widen over 0.32 s (0.8 × 0.4) and shrink back over another 0.32 s, during
            // the 0.8 s spin.
            ActionList lineSpaceExpand = new ActionList();
            lineSpaceExpand.Add(new Circle.SpaceInterpolation(stepsCircle.borderCircle, defSpaceBetweenStages, spaceBetweenStages, loopingTime * 0.4f, Ease.OutQuad));
            lineSpaceExpand.Add(new Circle.SpaceInterpolation(stepsCircle.borderCircle, spaceBetweenStages, defSpaceBetweenStages, loopingTime * 0.4f, Ease.OutQuad));

            ActionParallelList circleFast = new ActionParallelList();
            // The border rotates from 0° to 355° around z over 0.8 s. The sequence below then sets
            // its rotation back to zero.
            circleFast.Add(new RotationInterpolationEuler(stepsCircle.borderCircle.transform, Vector3.zero, Vector3.forward * 355f, loopingTime, Ease.OutQuad));
            circleFast.Add(lineSpaceExpand);

            ActionList show = new ActionList();
            // The spin runs in real time with locked time options, so the slowdowns queued in this
            // segment are not meant to stretch it.
            circleFast.timeOptionsCanBeOverriden = false;
            circleFast.timeMode = TimeMode.Real;
            show.Add(circleFast);
            show.Add(new SetRotationAction(stepsCircle.borderCircle.transform, Vector3.zero, true));

            float totalTime = 0.0f;

            ActionList cameraStuff0 = new ActionList();
            cameraStuff0.Add(new DelegateAction(OnNextStep));
            cameraStuff0.Add(updateCountDownAction);

            // Two separate handle objects give each slowdown its own multiplier. Both use 0.18,
            // with waits of 0.12 and 0.1 and the stopwatch stopped.
            GameObject local_timeSpeed = new GameObject();
            ActionList timeMultiTransition = new ActionList();
            timeMultiTransition.Add(new MultiplyTimeAction(local_timeSpeed, 0.18f));
            timeMultiTransition.Add(new DelegateAction(StopStopWatch));
            timeMultiTransition.Add(new WaitAction(0.12f));
            timeMultiTransition.Add(new FinishTimeMultiplierAction(local_timeSpeed));

            GameObject local_timeSpeed2 = new GameObject();
            ActionList timeMultiTransition2 = new ActionList();
            timeMultiTransition2.Add(new MultiplyTimeAction(local_timeSpeed2, 0.18f));
            timeMultiTransition2.Add(new DelegateAction(StopStopWatch));
            timeMultiTransition2.Add(new WaitAction(0.1f));
            timeMultiTransition2.Add(new FinishTimeMultiplierAction(local_timeSpeed2));

            // Schedule: step 4, the DieCool hide, the first spin and the first "Repeat" at 0. The
            // first slowdown comes at 2.08 and the second spin at 2.42; at 2.62 Repeat → copy 2.
            // The second slowdown is at 4.31, the third spin at 4.91, and at 5.11 copy 2 → copy 3.
            ActionParallelList showNextText1 = new ActionParallelList();
            showNextText1.AddWithDelay(cameraStuff0, totalTime);
            showNextText1.AddWithDelay(hideDieCool, totalTime);
            // The same spin sequence object is queued three times in this list, at 0, 2.42 and
            // 4.91.
            showNextText1.Add(show);

            showNextText1.AddWithDelay(repeatFine.Show(), totalTime);

            totalTime += 2.08f;
            showNextText1.AddWithDelay(timeMultiTransition, totalTime);



            totalTime += 0.34f;
            showNextText1.AddWithDelay(show, totalTime);

            totalTime += 0.2f;
            showNextText1.AddWithDelay(repeatFine.Hide(), totalTime);
            showNextText1.AddWithDelay(repeat1.Show(), totalTime);

            totalTime += 1.69f;
            showNextText1.AddWithDelay(timeMultiTransition2, totalTime);

            totalTime += 0.6f;
            showNextText1.AddWithDelay(show, totalTime);

            totalTime += 0.2f;
            showNextText1.AddWithDelay(repeat1.Hide(), totalTime);
            showNextText1.AddWithDelay(repeat2.Show(), totalTime);

            totalTime += 2.0f;

            return showNextText1;
        }

        /// <summary>
        /// Builds the fifth segment, "Beat your record". A scrolling panel shows an animated image
        /// with its caption, then a leaderboard whose bottom row jumps to the top. The timer turns
        /// the attack color while the winning square flies to a player in the third replay. The
        /// segment ends by swapping the timer to A and showing "Also!".
        /// </summary>
        private Action BeatYourRecord()
        {
            Vector3 startOffset = Vector3.forward * 0.6f;
            Vector3 rightOffset = Vector3.right * 0.7f;
            float appearTime = 0.4f;
            Vector3 initialOffectPerStep = new Vector3(0.58f, 0.52f, 0.0f);

            transform t_beat = new GameObject("Beat your Record").transform;
            t_beat.parent = textParent;
            t_beat.ResetLocal();
            t_beat.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
            t_beat.localPosition += initialOffectPerStep;

            // Words at local x 0, 1.927 and 3.775. Each enters from 0.6 forward (startOffset) and
            // ends 0.7 to the right (rightOffset).
            TextObject beat = CreateText("Beat", FontType.CorbertRegular);
            beat.transform.parent = t_beat;
            beat.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            beat.textMesh.anchor = TextAnchor.MiddleLeft;
            beat.textMesh.fontSize = 100;
            beat.transform.localScale = Vector3.one * 0.25f * 0.3f;

            beat.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffset, rightOffset);


            TextObject your = CreateText("your", FontType.CorbertRegular);
            CopyTextProperties(beat, your);
            your.transform.localPosition = new Vector3(1.927f, 0.0f, 0.0f);
            your.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffset, rightOffset);

            TextObject record = CreateText("record", FontType.CorbertRegular);
            CopyTextProperties(beat, record);
            record.transform.localPosition = new Vector3(3.775f, 0.0f, 0.0f);
            record.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffset, rightOffset);

            float totalTime = 0.0f;

            // Real-time word delays: Beat at 0, your at 0.5 and record at 1.0.
            ActionParallelList actions0 = new ActionParallelList();
            actions0.timeMode = TimeMode.Real;
            actions0.timeOptionsCanBeOverriden = false;
            actions0.Add(beat.Show());

            totalTime += 0.5f;
            actions0.AddWithDelay(your.Show(), totalTime);

            totalTime += 0.5f;
            actions0.AddWithDelay(record.Show(), totalTime);

            hideBeatYourRecord = new ActionParallelList();
            hideBeatYourRecord.timeMode = TimeMode.Real;
            hideBeatYourRecord.timeOptionsCanBeOverriden = false;
            hideBeatYourRecord.Add(beat.Hide());
            hideBeatYourRecord.Add(your.Hide());
            hideBeatYourRecord.Add(record.Hide());

            // Player 0 of the first carousel's scenario 2, the replay listed third. The winning
            // square is sent to this player.
            PlayerStats playerT = m_replaysCarrousel.GetReplayScenario(2).playerManager.allPlayers[0];
            // Reward beat: timer B tints to the attack color over 0.4 s, the winning square is
            // enabled and aimed at that player, and the gain-square sound plays.
            ActionParallelList anim = new ActionParallelList();
            anim.Add(new LemonObject.ColorObjectInterpolation(m_timerTextB, StyleManager.currentPalette.attack, 0.4f, Ease.Explosion));
            anim.Add(new DelegateAction(HackPow));
            anim.Add(new WinnerSquareSetTargetAction(Game.Get().GetWinningSquares()[0], playerT.transform));
            anim.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.GainWinnerSquare));

            // The panel's four vertices give a top edge from x = -2 to 12 and a bottom edge from x
            // = -1 to 12, with a height of 2.7 (±1.35).
            QuadContour quad = new QuadContour();
            float h = 1.35f;
            quad.quadVertices[0] = new Vector3(-2.0f, h, 0.0f);
            quad.quadVertices[1] = new Vector3(12.0f, h, 0.0f);
            quad.quadVertices[2] = new Vector3(-1.0f, -h, 0.0f);
            quad.quadVertices[3] = new Vector3(12.0f, -h, 0.0f);

            float per = 0.98f;
            // Color.Lerp at 0.98 puts the panel color 98% of the way from special to the
            // background color, just off the background.
            Color backCol = Color.Lerp(StyleManager.currentPalette.special, StyleManager.currentPalette.background, per);
            Shape quad0 = Shape.GenerateGameObject();
            quad0.SetOutContour(quad);
            quad0.color = backCol;
            quad0.transform.localPosition = new Vector3(10.0f, 0.0f, -4.0f);
            quad0.transform.localScale = new Vector3(1.0f, 1f, 1.0f);

            float animTimeFastForward = 0.4f;
            Ease animEaseFastForward = Ease.Explosion;
            float playerPosZ = -0.95f;

            float distCam = 2.8f;
            float gifPlayTime = 0.8f;

            float aD = 0.55f;

            // The panel slides from x = 8.4 to x = -5 at z = -4 in 0.4 s with the Explosion ease.
            PositionInterpolation fastForwardAnimIn = new PositionInterpolation(quad0.transform, new Vector3(8.4f, 0.0f, -4.0f), new Vector3(-5.0f, 0.0f, -4.0f), animTimeFastForward, animEaseFastForward);

            // A movie frame inside the panel at local (6.43, 0, -0.84) with a scale of 1.8. It
            // uses the unlit shader, starts white with zero alpha, has its audio disabled, and
            // stays inactive until ActivateAndShowAction turns it on.
            MovieTexture mov = PromotionPrefabs.Get().gifMovie;
            MovieTextureFrame movieTexture = MovieTextureFrame.GenerateGameObject(mov);
            movieTexture.transform.SetParentAndReset(quad0.transform);
            movieTexture.transform.transform.localPosition = new Vector3(6.43f, 0.0f, -0.84f);
            movieTexture.transform.localScale = Vector3.one * 1.8f;

            movieTexture.material.shader = ShaderUtils.unlit;
            movieTexture.GenerateFadeMovementShow3(0.2f, 0.2f, Ease.Explosion, Ease.Explosion, Vector3.forward);
            movieTexture.color = new Color(1f, 1f, 1f, 0f);
            movieTexture.audioSource.enabled = false;
            movieTexture.gameObject.SetActive(false);

            Vector3 startOffsetGIF = Vector3.forward;

            float appearTimeGIF = 0.0f;

            // Caption for the image, a child of the panel at a scale of 0.54. Its words sit on two
            // lines, y = +0.55 and y = -0.55 (aD).
            transform t_getAGIF = new GameObject("And get an awesome GIF").transform;
            t_getAGIF.parent = quad0.transform;
            t_getAGIF.ResetLocal();
            t_getAGIF.localPosition = new Vector3(4.6f, 0.4111111f, -0.28f);
            t_getAGIF.localScale = new Vector3(0.54f, 0.54f, 0.54f);

            TextObject get = CreateText("Get", FontType.CorbertMedium);
            get.transform.parent = t_getAGIF;
            get.transform.localPosition = new Vector3(-1.119f, aD, 0.0f);

            // Right-anchored and right-aligned, so each word ends at its x position. appearTimeGIF
            // is 0 for these words.
            get.textMesh.anchor = TextAnchor.MiddleRight;
            get.textMesh.alignment = TextAlignment.Right;
            get.textMesh.fontSize = 100;
            get.transform.localScale = Vector3.one * 0.25f * 0.3f;

            get.GenerateFadeMovementShow3(appearTimeGIF, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffsetGIF, rightOffset);

            TextObject an = CreateText("an", FontType.CorbertMedium);
            CopyTextProperties(get, an);
            an.transform.localPosition = new Vector3(0.0f, aD, 0.0f);
            an.GenerateFadeMovementShow3(appearTimeGIF, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffsetGIF, rightOffset);

            TextObject awesome = CreateText("awesome", FontType.CorbertMedium);
            CopyTextProperties(get, awesome);
            awesome.transform.localPosition = new Vector3(-1.45f, -aD, 0.0f);
            awesome.GenerateFadeMovementShow3(appearTimeGIF, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffsetGIF, rightOffset);

            TextObject GIF = CreateText("GIF", FontType.CorbertMedium);
            CopyTextProperties(get, GIF);
            GIF.transform.localPosition = new Vector3(0.0f, -aD, 0.0f);
            GIF.GenerateFadeMovementShow3(appearTimeGIF, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffsetGIF, rightOffset);

            totalTime = 0.0f;

            // Words 0.22 s apart: 0, 0.22, 0.44 and 0.66.
            ActionParallelList appearText5 = new ActionParallelList();
            appearText5.Add(get.Show());

            totalTime += 0.22f;
            appearText5.AddWithDelay(an.Show(), totalTime);

            totalTime += 0.22f;
            appearText5.AddWithDelay(awesome.Show(), totalTime);

            totalTime += 0.22f;
            appearText5.AddWithDelay(GIF.Show(), totalTime);



            // Leaderboard caption group inside the panel at a scale of 0.4.
            transform t_leaderboards = new GameObject("Climb in the leaderboards").transform;
            t_leaderboards.parent = quad0.transform;
            t_leaderboards.ResetLocal();
            t_leaderboards.localPosition = new Vector3(5.07f, 0.28f*1.0f, -2.77f);
            t_leaderboards.localScale = new Vector3(0.4f, 0.4f, 0.4f);

            // "and" is the reference for the words placed after it and carries the sentence-start
            // mark. The copy "and2", placed at the same spot, is the one that showText shows.
            TextObject and = CreateText("And", "And4", FontType.CorbertMedium);
            and.transform.parent = t_leaderboards;
            and.transform.localPosition = new Vector3(-3.158f, aD, 0.0f);

            and.textMesh.anchor = TextAnchor.MiddleLeft;
            and.textMesh.alignment = TextAlignment.Right;
            and.textMesh.fontSize = 100;
            and.transform.localScale = Vector3.one * 0.25f * 0.3f;

            and.GenerateFadeMovementShow3(appearTimeGIF, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffsetGIF, rightOffset);
            SetStartSentence(and);


            TextObject and2 = CreateText("And", FontType.CorbertMedium);
            CopyTextProperties(and, and2);
            and2.transform.localPosition = and.transform.localPosition;
            and2.GenerateFadeMovementShow3(appearTimeGIF, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffsetGIF, rightOffset);

            TextObject be = CreateText("be", FontType.CorbertMedium);
            CopyTextPropertiesAndSetPosition(and, be);
            be.GenerateFadeMovementShow3(appearTimeGIF, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffsetGIF, rightOffset);

            TextObject the = CreateText("the", FontType.CorbertMedium);
            CopyTextPropertiesAndSetPosition(and, the);
            the.GenerateFadeMovementShow3(appearTimeGIF, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffsetGIF, rightOffset);

            // "first" is tinted with the attack color, scaled to 0.12 instead of 0.075 and pulled
            // 0.71 toward the camera, so it stands out from the rest of the line.
            TextObject first = CreateText("first", FontType.CorbertMedium);
            CopyTextProperties(and, first);
            first.SetOpaqueColor(StyleManager.currentPalette.attack);
            first.transform.localPosition = new Vector3(-3.06f, -0.59f, -0.71f);
            first.transform.localScale = Vector3.one * 0.12f;
            first.GenerateFadeMovementShow3(appearTimeGIF, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffsetGIF, rightOffset);

            TextObject on = CreateText("on", FontType.CorbertMedium);
            CopyTextProperties(and, on);
            on.transform.localPosition = new Vector3(-0.034f, -0.203f, 0.0f);
            on.GenerateFadeMovementShow3(appearTimeGIF, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffsetGIF, rightOffset);

            TextObject the2 = CreateText("the", FontType.CorbertMedium);
            CopyTextProperties(and, the2);
            // "the2" takes the first "the"'s x and moves to y = -0.987 on a lower line.
            the2.transform.localPosition = the.transform.localPosition;
            the2.transform.localPosition = new Vector3(the2.transform.localPosition.x, -0.987f, 0.0f);
            the2.GenerateFadeMovementShow3(appearTimeGIF, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffsetGIF, rightOffset);

            TextObject leaderboards = CreateText("leaderboards", FontType.CorbertMedium);
            CopyTextProperties(and, leaderboards);
            leaderboards.transform.localPosition = new Vector3(-4.01f, -1.761f, 0.0f);
            leaderboards.GenerateFadeMovementShow3(appearTimeGIF, 0.4f, Ease.OutQuad, Ease.OutQuad, startOffsetGIF, rightOffset);

            //leaderboards

            transform t_iconLeaderboard = new GameObject("Leaderboard Icon").transform;
            // Root of the leaderboard bars inside the panel at local (6.75, 0.66, -1.141).
            t_iconLeaderboard.SetParentAndReset(quad0.transform);
            t_iconLeaderboard.localPosition = new Vector3(6.75f, 0.66f, -1.141f);

            // jumprealTime carries the bars sliding down and the last bar's jump.
            // actionsAppearLeaderBoards carries the fade-ins, and actionSoundLeaderBoards the
            // small push-back of each bar when the last one lands.
            ActionParallelList jumprealTime = new ActionParallelList();
            ActionParallelList actionsAppearLeaderBoards = new ActionParallelList();
            ActionParallelList actionSoundLeaderBoards = new ActionParallelList();

            Vector3 offsetYLeaderboard = Vector3.down * 0.2f;
            Vector3 posLBoard = Vector3.zero;

            // Each bar's slide-down starts 0.048 s earlier than the previous bar's. totalTime
            // enters the loop at 0.66, so bar k starts at 0.66 - 0.048k: 0.66, 0.612, … 0.372 for
            // bar 6.
            float lineHeight = 0.048f;

            float appearTimeb = 0.08f;
            // Fade-ins start at 0.56 (0.08 × 7) and step by 0.08 for each bar: 0.56, 0.64, … 1.12.
            float totalWaitTime = appearTimeb * 7.0f;

            float deltaBtwObjectsApear = 0.034f;
            float waitAppearTotalAdditional = 0.0f;

            // Eight bars, each 0.2 below the previous one (0, -0.2, … -1.4). Bar 7 is handled as
            // the special last bar.
            for (int kk = 0; kk < 8; kk++)
            {
                // A solid rounded bar, 1.13 by 0.0408, with an empty inside and corners of 0.01.
                // It starts in the special color with zero alpha and enters from 0.3 to the left.
                RoundedQuad leaderboard = RoundedQuad.GenerateGameObject();
                leaderboard.outWidth = 1.13f;
                leaderboard.outHeight = 1.02f * 0.04f;
                leaderboard.inWidth = 0.0f;
                leaderboard.inHeight = 0.0f;
                leaderboard.outCornerRadius = 0.01f;
                leaderboard.inCornerRadius = 0;

                leaderboard.Init();
                leaderboard.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
                leaderboard.color = StyleManager.currentPalette.special;
                leaderboard.color = new Color(leaderboard.color.r, leaderboard.color.g, leaderboard.color.b, 0.0f);
                leaderboard.transform.SetParentAndReset(t_iconLeaderboard.transform);
                leaderboard.transform.localPosition = posLBoard;
                leaderboard.GenerateFadeMovementShow3(0.24f, 0.4f, Ease.OutQuad, Ease.OutSin, Vector3.left * 0.3f);

                actionsAppearLeaderBoards.AddWithDelay(leaderboard.Show(), totalWaitTime);

                if (kk != 7)
                {
                    // Bars 0 to 6 each slide down one slot (0.2) over 0.2 s, freeing the top slot.
                    jumprealTime.AddWithDelay(new PositionInterpolationRelative(leaderboard.transform, offsetYLeaderboard, 0.2f, Ease.OutQuad), totalTime);
                    totalTime -= lineHeight;
                    // The push depth eases from 0.34 for bar 0 to 0.32 for bar 6 (k / 7). Each bar
                    // moves back, then returns, starting 0.034 s after the previous bar.
                    Vector3 posOffsetB = Vector3.back * Mathf.Lerp(0.34f, 0.32f, kk / 7f);
                    ActionList tempAct = new ActionList();
                    tempAct.Add(new PositionInterpolationRelative(leaderboard.transform, posOffsetB, 0.14f, Ease.Explosion));
                    tempAct.Add(new PositionInterpolationRelative(leaderboard.transform, -posOffsetB, 0.12f, Ease.InQuad));
                    actionSoundLeaderBoards.AddWithDelay(tempAct, waitAppearTotalAdditional);
                }



                if (kk == 7) //last one special
                {
                    // The last bar rises by 7 slots, -(-0.2) × 7 = 1.4, over 0.9 s, from y = -1.4
                    // into the top slot at y = 0 that bar 0 vacated. It tints to the attack color
                    // and lunges 1.2 back in z for 0.63 s, then returns in 0.27 s.
                    float timeMove = 0.9f;
                    float distMove = 1.2f;
                    ActionList moveLastLeaderBoard = new ActionList();
                    moveLastLeaderBoard.Add(new PositionInterpolationRelative(leaderboard.transform, Vector3.back * distMove, timeMove * 0.70f, Ease.OutQuad));
                    moveLastLeaderBoard.Add(new PositionInterpolationRelative(leaderboard.transform, Vector3.forward * distMove, timeMove * 0.3f, Ease.InCubic));

                    // A highlight frame is built on the last bar, inset 0.03 in width and 0.0075
                    // in height, using the bar's top-right corner radius. It starts in the attack
                    // color with zero alpha.
                    RoundedQuad highLight = RoundedQuad.GenerateGameObject();
                    highLight.outWidth = leaderboard.outWidth;
                    highLight.outHeight = leaderboard.outHeight;

                    highLight.inWidth = highLight.outWidth - 0.03f;
                    highLight.inHeight = highLight.outHeight - 0.0075f;
                    highLight.outCornerRadius = leaderboard.outTopRightCornerRadius;
                    highLight.MakeInsideRadiusRelativeToOutside();
                    highLight.Init();
                    highLight.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
                    highLight.color = StyleManager.currentPalette.attack;
                    highLight.color = new Color(highLight.color.r, highLight.color.g, highLight.color.b, 0.0f);
                    highLight.transform.SetParentAndReset(leaderboard.transform);

                    Ease appearEase = Ease.OutQuad;

                    //scale
                    ActionParallelList scaleHighlight = new ActionParallelList();
                    // The highlight scales to (1.4, 5.6, 1) over 0.2 s while its alpha fades from
                    // 1 to 0, a flash that spreads from the bar.
                    scaleHighlight.Add(new ScaleInterpolation(highLight.transform, new Vector3(1.4f, 5.6f, 1f), 0.2f, Ease.OutQuadCubic));
                    scaleHighlight.Add(new ActivateGameObject(highLight.gameObject, enable: true));
                    scaleHighlight.Add(new LemonObject.ColorAlphaObjectInterpolation(highLight, 1.0f, 0.0f, 0.2f, Ease.Linear));

                    jumprealTime.Add(new PositionInterpolationRelative(leaderboard.transform, -offsetYLeaderboard * 7.0f, timeMove, Ease.OutQuad));
                    jumprealTime.Add(new LemonObject.ColorObjectInterpolation(leaderboard, StyleManager.currentPalette.attack, 0.2f, Ease.Explosion));
                    jumprealTime.Add(moveLastLeaderBoard);
                    // The camera shakes at 0.891 s, just before the 0.9 s landing. The other bars'
                    // push-back and the highlight flash start exactly at 0.9 s.
                    jumprealTime.AddWithDelay(new ShakeCameraAction(0.05f, 18.0f, 0.06f), timeMove * 0.99f);
                    jumprealTime.AddWithDelay(actionSoundLeaderBoards, timeMove);
                    jumprealTime.AddWithDelay(scaleHighlight, timeMove);
                }

                posLBoard += offsetYLeaderboard;
                totalWaitTime += appearTimeb;
                waitAppearTotalAdditional += deltaBtwObjectsApear;
            }

            totalTime = 0.0f;
            // Leaderboard words every 0.22 s: And at 0, be at 0.22, the at 0.44, first at 0.66, on
            // at 0.88, the at 1.10 and leaderboards at 1.32.
            ActionParallelList showText = new ActionParallelList();
            showText.AddWithDelay(and2.Show(), totalTime);

            totalTime += 0.22f;
            showText.AddWithDelay(be.Show(), totalTime);

            totalTime += 0.22f;
            showText.AddWithDelay(the.Show(), totalTime);

            totalTime += 0.22f;
            showText.AddWithDelay(first.Show(), totalTime);

            totalTime += 0.22f;
            showText.AddWithDelay(on.Show(), totalTime);

            totalTime += 0.22f;
            showText.AddWithDelay(the2.Show(), totalTime);

            totalTime += 0.22f;
            showText.AddWithDelay(leaderboards.Show(), totalTime);


            totalTime = 0.0f;
            // Panel schedule. The panel slides in and the camera moves to z = -(14.8 - 0.95) =
            // -13.85 over 2.8 s. The caption comes at 0.4 and the movie starts at 1.6. The caption
            // and the movie move 9 left at 3.6, the leaderboard text comes at 3.8, the bars at 4.2
            // and the jump at 5.6.
            ActionParallelList showAnims = new ActionParallelList();
            showAnims.Add(fastForwardAnimIn);
            showAnims.Add(new CameraPositionInterpolation(Vector3.back * (cameraFar + playerPosZ), distCam, Ease.Explosion));

            totalTime += 0.4f;
            showAnims.AddWithDelay(appearText5, totalTime);

            totalTime += 1.2f;
            showAnims.AddWithDelay(new ActivateAndShowAction(movieTexture), totalTime);
            showAnims.AddWithDelay(movieTexture.GetPlayAction(), totalTime);
            totalTime += 2.0f;

            showAnims.AddWithDelay(new PositionInterpolationRelative(t_getAGIF, Vector3.left * 9.0f, 0.4f, Ease.OutQuad), totalTime);
            showAnims.AddWithDelay(new PositionInterpolationRelative(movieTexture.transform, Vector3.left * 9.0f, 0.4f, Ease.OutQuad), totalTime);
            totalTime += 0.2f;
            showAnims.AddWithDelay(showText, totalTime);

            totalTime += 0.4f;
            showAnims.AddWithDelay(actionsAppearLeaderBoards, totalTime);

            totalTime += 1.4f;
            showAnims.AddWithDelay(jumprealTime, totalTime);


            // Exit: the panel slides 13.5 left, the camera eases to z = -(14.8 + 0.95) = -15.75
            // over 0.8 s, the caption hides and the step circle drops 1 unit.
            ActionParallelList out_ = new ActionParallelList();
            out_.Add(new PositionInterpolationRelative(quad0.transform, new Vector3(-13.5f, 0.0f, 0.0f), animTimeFastForward, animEaseFastForward));
            out_.Add(new CameraPositionInterpolation(Vector3.back * (cameraFar - playerPosZ), gifPlayTime, Ease.OutQuad));

            out_.Add(hideBeatYourRecord);
            out_.Add(new PositionInterpolationRelative(stepsCircle.transform, Vector3.down, 0.2f, Ease.OutQuad));

            // Runs in real time with locked time options: the panel sequence, a 0.9 s hold, then
            // the exit.
            ActionList actionList0 = new ActionList();
            actionList0.timeMode = TimeMode.Real;
            actionList0.timeOptionsCanBeOverriden = false;
            actionList0.Add(showAnims);
            actionList0.Add(new WaitAction(0.9f));
            actionList0.Add(out_);

            // "Also!" sits directly under textParent at (-5.21, -6.61, -3.12) and slides in from 4
            // units to the left. It is shown at the end of this segment and reused by the maps
            // segment.
            alsoText = CreateText("Also!", FontType.CorbertRegular);
            alsoText.transform.parent = textParent;
            alsoText.transform.localPosition = new Vector3(-5.21f, -6.61f, -cameraFar + 11.68f);

            alsoText.textMesh.fontSize = 100;
            alsoText.transform.localScale = Vector3.one * 0.25f * 0.3f;

            alsoText.GenerateFadeMovementShow3(0.8f, 0.4f, Ease.CenterQuartic, Ease.OutCubic, Vector3.left * 4.0f, Vector3.left * 2.0f);
            SetStartSentence(alsoText);

            totalTime = 0.0f;

            ActionList actListCameraStuff2 = new ActionList();
            actListCameraStuff2.Add(new DelegateAction(OnNextStep));
            actListCameraStuff2.Add(updateCountDownAction);

            // A time multiplier of 0.14 held across a 1.3 s wait. Unlike the earlier slowdowns,
            // this one does not stop the stopwatch.
            GameObject local_timeSpeed0 = new GameObject();
            ActionList timeMultiTransition0 = new ActionList();
            timeMultiTransition0.Add(new MultiplyTimeAction(local_timeSpeed0, 0.14f));

            timeMultiTransition0.Add(new WaitAction(1.3f));
            timeMultiTransition0.Add(new FinishTimeMultiplierAction(local_timeSpeed0));

            // Schedule: step 5, the Repeat hide and the reward beat at 0. The slowdown and this
            // caption start at 0.2, the panel sequence at 0.5, and the swap to timer A together
            // with "Also!" at 1.6.
            ActionParallelList tmpRef = new ActionParallelList();

            tmpRef.AddWithDelay(actListCameraStuff2, totalTime);
            tmpRef.AddWithDelay(hideRepeatText, totalTime);
            totalTime = totalTime;
            tmpRef.AddWithDelay(anim, totalTime);
            totalTime += 0.2f;
            tmpRef.AddWithDelay(timeMultiTransition0, totalTime);

            tmpRef.AddWithDelay(actions0, totalTime);

            totalTime += 0.3f;
            tmpRef.AddWithDelay(actionList0, totalTime);

            totalTime += 1.1f;
            tmpRef.AddWithDelay(m_swapStopWatchToA, totalTime);
            tmpRef.AddWithDelay(new ExecuteAction(alsoText.Show()), totalTime);

            return tmpRef;
        }
        /// <summary>
        /// Builds the streaming-chat segment, which has no step change. It shows a two-word
        /// caption, then a scripted chat feed and a run of scripted crowd votes, then swaps the
        /// timer to B, slides the chat away and hides the caption. It stores hideTwitchIntegration,
        /// which BringFriends queues again.
        /// </summary>
        private Action GenerateTwitchIntegrationAction()
        {
            Vector3 startOffset = Vector3.left * 0.6f;
            Vector3 downOffset = Vector3.down * 0.6f;
            float appearTime = 0.4f;

            Vector3 moveDown = Vector3.down * 0.6f;

            Vector3 initialOffectPerStep = new Vector3(0.58f, 0.52f, 0.0f);

            transform t_twitchIntegration = new GameObject("Twitch integration").transform;
            t_twitchIntegration.parent = textParent;
            t_twitchIntegration.ResetLocal();
            t_twitchIntegration.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
            t_twitchIntegration.localPosition += initialOffectPerStep;

            TextObject twitch = CreateText("Twitch", FontType.CorbertRegular);
            twitch.transform.parent = t_twitchIntegration;
            twitch.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            twitch.textMesh.fontSize = 100;
            twitch.transform.localScale = Vector3.one * 0.25f * 0.3f;

            twitch.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);
            SetStartSentence(twitch);


            TextObject integration = CreateText("integration", FontType.CorbertRegular);

            CopyTextPropertiesAndSetPosition(twitch, integration);
            integration.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            //<twitch>
            InGameMessageManager messageManager = new GameObject("twitchChat").AddComponent<InGameMessageManager>();
            // The message manager sits at (-6.23, 9.41, 0) and runs in real time. It holds at most
            // 24 messages, each shown for 10 s at a text size of 0.033 within a width of 1.3, and
            // they enter from 100 units to the left. Init is called after every field is set.
            messageManager.transform.position = new Vector3(-6.23f, 9.41f, 0.0f);
            messageManager.timeMode = TimeMode.Real;

            messageManager.initPosX = 0.05f;
            messageManager.initPosY = 0.8f;
            messageManager.anchorTransform = messageManager.transform;
            messageManager.messagesCanPush = true;

            messageManager.maxWidth = 1.3f;
            messageManager.maxMessages = 24;
            messageManager.textSize = 0.033f;
            messageManager.fontType = FontType.OpenSansRegular;

            messageManager.appearOffset = new Vector3(-100.0f, 0.0f, 0.0f);

            messageManager.timePerMessage = 10.0f;

            messageManager.Init();

            ActionParallelList chatStuff = new ActionParallelList();

            // Messages follow each other 0.1 s apart. A few pairs share a delay because the
            // counter is not advanced between them, so fourteen messages span 0 to 1.1 s and
            // deltaPerMessage ends at 1.1.
            float deltaPerMessage = 0.0f;
            float chatDistancePerMessage = 0.1f;

            // Each entry is a rich-text line: a bold sender name at size 40, a colon, and the
            // message text.
            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>PixelFan788</size></b>: there's no way you can survive this!"), deltaPerMessage);
            deltaPerMessage += chatDistancePerMessage;

            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>StarGazer</size></b>: LOL!"), deltaPerMessage);
            deltaPerMessage += chatDistancePerMessage;

            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>PixelFan788</size></b>: close one!"), deltaPerMessage);
            deltaPerMessage += chatDistancePerMessage;

            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>SuchViewer</size></b>: this is game is the best!"), deltaPerMessage);

            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>PixelFan788</size></b>: noob!!"), deltaPerMessage);
            deltaPerMessage += chatDistancePerMessage;

            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>MrHonk</size></b>: Always the hardest option!"), deltaPerMessage);
            deltaPerMessage += chatDistancePerMessage;

            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>_Mentor_</size></b>: Did you ever hear the tragedy of Darth Plagueis The Wise?"), deltaPerMessage);
            deltaPerMessage += chatDistancePerMessage;

            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>PixelFan788</size></b>: stop trolling pls!"), deltaPerMessage);
            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>_Mentor_</size></b>: I thought not"), deltaPerMessage);
            deltaPerMessage += chatDistancePerMessage;

            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>SquareCrew</size></b>: We made this"), deltaPerMessage);
            deltaPerMessage += chatDistancePerMessage;

            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>DetectiveHoot</size></b>: Cuac!"), deltaPerMessage);
            deltaPerMessage += chatDistancePerMessage;

            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>MuchViewer</size></b>: Oooh, that's Flat Heroes!"), deltaPerMessage);
            deltaPerMessage += chatDistancePerMessage;

            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>CatsAndFrogs</size></b>: Send n***s"), deltaPerMessage);
            deltaPerMessage += chatDistancePerMessage;

            chatStuff.AddWithDelay(new InGameMessageManager.ShowMessageAction(messageManager, "<b><size=40>SuchViewer</size></b>: is it up to 4 players? yay!"), deltaPerMessage);

            //</twitch>

            Action moveChatScreenOut = new PositionInterpolationRelative(messageManager.transform, new Vector3(-5.0f, 0.0f, 0.0f), 0.5f, Ease.InBackLight);

            // The crowd-vote spawner starts inactive. It is activated and its level start is
            // called at 0 inside a_towerAttack.
            CrowdSpawning crowdSpawner = new GameObject("crowdSpawning").AddComponent<CrowdSpawning>();
            crowdSpawner.gameObject.SetActive(false);

            ActionParallelList a_towerAttack = new ActionParallelList();

            float defDeltaTime = 0.0f;

            a_towerAttack.AddWithDelay(new ActivateGameObject(crowdSpawner.gameObject, enable: true), defDeltaTime);
            a_towerAttack.AddWithDelay(new DelegateAction(crowdSpawner.OnLevelStart), defDeltaTime);

            // Fake votes for options 0 to 2 arrive at 2.0, 2.3, 2.8, 3.3, 3.5, 3.7, 3.9 and 4.2 s,
            // so defDeltaTime ends at 4.2.
            defDeltaTime += 2.0f;

            a_towerAttack.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawner, "Robin", 2), defDeltaTime);
            defDeltaTime += 0.3f;

            a_towerAttack.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawner, "_Mentor_", 1), defDeltaTime);

            defDeltaTime += 0.5f;
            a_towerAttack.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawner, "SquareCrew", 2), defDeltaTime);

            defDeltaTime += 0.5f;
            a_towerAttack.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawner, "DetectiveHoot", 2), defDeltaTime);

            defDeltaTime += 0.2f;
            a_towerAttack.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawner, "MaxWhat?", 0), defDeltaTime);

            defDeltaTime += 0.2f;
            a_towerAttack.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawner, "Daniel", 1), defDeltaTime);

            defDeltaTime += 0.2f;
            a_towerAttack.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawner, "CatsAndFrogs", 0), defDeltaTime);

            defDeltaTime += 0.3f;
            a_towerAttack.AddWithDelay(new CrowdSpawning.AddFakeVoteToOptionAction(crowdSpawner, "Zorblax", 2), defDeltaTime);


            Action disableTA = new ActivateGameObject(crowdSpawner.gameObject, enable: false);

            float totalTime = 0.0f;

            // twitch at 0 and integration at 0.09.
            ActionParallelList appearText0 = new ActionParallelList();
            appearText0.Add(twitch.Show());
            totalTime += 0.09f;
            appearText0.AddWithDelay(integration.Show(), totalTime);

            totalTime += 0.09f;

            totalTime = 0.0f;
            ActionParallelList appearText = new ActionParallelList();
            appearText.Add(appearText0);

            // Also queued at the start of BringFriends, so the same hide list appears in two
            // segments.
            hideTwitchIntegration = new ActionParallelList();
            hideTwitchIntegration.timeMode = TimeMode.Real;
            hideTwitchIntegration.timeOptionsCanBeOverriden = false;
            hideTwitchIntegration.Add(twitch.Hide());
            hideTwitchIntegration.Add(integration.Hide());
            totalTime = 0.0f;

            // Schedule: the caption at 0.8 and the chat at 1.0. The votes start at 1.0 + 1.1 - 0.5
            // = 1.6, the swap to B at 1.6 + 4.2 - 0.2 = 5.6, the chat slide-out and spawner
            // shutdown at 5.8, and the caption hide at 6.0.
            ActionParallelList twitchIntegration = new ActionParallelList();

            totalTime += 0.8f;
            twitchIntegration.AddWithDelay(appearText, totalTime);

            totalTime += 0.2f;
            twitchIntegration.AddWithDelay(chatStuff, totalTime);

            totalTime += deltaPerMessage - 0.5f;
            twitchIntegration.AddWithDelay(a_towerAttack, totalTime);

            totalTime += defDeltaTime-0.2f;
            twitchIntegration.AddWithDelay(m_swapStopWatchToB, totalTime);

            totalTime += 0.2f;
            twitchIntegration.AddWithDelay(moveChatScreenOut, totalTime);
            twitchIntegration.AddWithDelay(disableTA, totalTime);

            totalTime += 0.2f;
            twitchIntegration.AddWithDelay(hideTwitchIntegration, totalTime);
            return twitchIntegration;
        }

        /// <summary>
        /// Builds the "Bring your friends and help each other" segment. Main-game players 1 to 3
        /// rise into view and fly toward the multiplayer replay, and on arrival the replay's
        /// matching players appear with speed lines. The caption's first half and second half are
        /// more than 7 s apart. It stores m_playersJoinIn and hideBringYourFriends.
        /// </summary>
        private Action GenerateBringFriendsAction()
        {
            Vector3 startOffset = Vector3.left * 0.6f;
            float appearTime = 0.4f;
            Vector3 moveDown = Vector3.down * 0.6f;
            Vector3 initialOffectPerStep = new Vector3(0.58f, 0.52f, 0.0f);

            transform t_alsoT = new GameObject("Also...").transform;
            t_alsoT.parent = textParent;
            t_alsoT.ResetLocal();
            t_alsoT.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
            t_alsoT.localPosition += initialOffectPerStep;

            TextObject bring = CreateText("Bring", FontType.CorbertRegular);
            bring.transform.parent = t_alsoT;
            bring.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            bring.textMesh.fontSize = 100;
            bring.transform.localScale = Vector3.one * 0.25f * 0.3f;

            bring.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);
            SetStartSentence(bring);

            TextObject your = CreateText("your", "your2", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(bring, your);
            your.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            TextObject friends = CreateText("friends", "friends2", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(bring, friends);
            friends.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            TextObject and = CreateText("and", "and2", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(bring, and);
            and.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            TextObject help = CreateText("help", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(bring, help);
            help.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            TextObject each = CreateText("each", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(bring, each);
            each.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            TextObject other = CreateText("other", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(bring, other);
            other.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            TextObject overX50levels = CreateText("*Over 100 beautifully challenging handcrafted levels + epic bosses", FontType.CorbertRegular);
            overX50levels.transform.parent = t_alsoT;
            overX50levels.transform.localPosition = new Vector3(0.58f, -0.88f, 0.0f);

            overX50levels.textMesh.anchor = TextAnchor.MiddleLeft;
            overX50levels.textMesh.fontSize = 100;
            overX50levels.transform.localScale = Vector3.one * 0.032f;

            overX50levels.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, Vector3.up * 0.1f);


            PositionInterpolation intenseBtoB = new PositionInterpolation(your.transform,
                new Vector3(8.8f, 0.0f, 0.0f), 0.2f, Ease.OutQuad);
            intenseBtoB.useCurrentValueAsStart = true;
            ActionParallelList intenseTxtB = new ActionParallelList();
            intenseTxtB.Add(intenseBtoB);
            intenseTxtB.AddWithDelay(new TextMeshSetText(bring.textMesh, "Survive as many levels*"), 0.15f);

            ActionList sequenceShow = new ActionList();
            sequenceShow.Add(intenseTxtB);
            sequenceShow.Add(new WaitAction(0.1f));
            sequenceShow.Add(overX50levels.Show());

            PositionInterpolation intenseAtoA = new PositionInterpolation(your.transform,
                new Vector3(8.55f, 0.0f, 0.0f), 0.2f, Ease.OutQuad);
            intenseAtoA.useCurrentValueAsStart = true;
            ActionParallelList intenseTxtA = new ActionParallelList();
            intenseTxtA.Add(new TextMeshSetText(bring.textMesh, "Survive as many levels"));
            intenseTxtA.Add(intenseAtoA);

            ActionList seqHide = new ActionList();
            seqHide.Add(intenseTxtA);
            seqHide.Add(overX50levels.Hide());

            //<friends>
            PlayerStats[] friendlyPlayers = m_replaysCarrousel.GetReplayScenario(4).replayGameSet.playerManager.GetAllPlayers();
            // The players taken from carousel scenario 4 serve as arrival targets. Offsets per
            // friend: (20.612, -1.502), (20, 1.864) and (19.3, -1.514).
            Vector3 posOffsetFriends = new Vector3(20.0f, -0.34f, 0.0f);
            Vector3[] posOffsetPerFriendlyPlayer = new Vector3[]
            {
                 posOffsetFriends +new Vector3(0.612f,-1.162f,0.0f),
                 posOffsetFriends + new Vector3(0.0f,2.204f,0.0f),
                 posOffsetFriends + new Vector3(-0.7f,-1.174f,0.0f)
            };

            // Rise points for the main players: local (19.5, -1.63, -7.04), shifted 0.5 to the
            // right for each player, so x is 19.5, 20.0 and 20.5.
            Vector3 enemyPlayerPos = new Vector3(19.5f, -1.63f, -7.04f);

            Vector3 enemyPlayerMultPosVerify = enemyPlayerPos;
            Vector3 enemyPlayerMultPos = Vector3.right * 0.5f;
            m_playersJoinIn = new ActionParallelList();

            m_playersJoinIn.Add(new DelegateAction(ActivateOtherPlayersHack));

            // Main-game players 1, 2 and 3 pair with replay players of the same index. Their
            // flights start at 0.81, 0.93 and 1.20 s.
            int[] indices = new int[] { 1, 2, 3 };
            float enemyFinalScale = 0.2f;

            float[] soundDelays = new float[] {0.81f,0.93f,1.20f };

            for (int i = 0; i < 3; i++)
            {
                int friendlyIndex = indices[i];
                Vector3 targetForEnemy = posOffsetPerFriendlyPlayer[i];
                Vector3 belowPlayerFake = new Vector3(0.5f,1.0f,0.0f);
                float upwardsDistanceReal = 0.2f;
                // Each player rises 2.2 units into its rise point over 0.4 s with a light OutBack
                // ease, in local coordinates.
                PositionInterpolation moveIn = new PositionInterpolation(PlayerManager.main.allPlayers[friendlyIndex].transform,
                    enemyPlayerMultPosVerify + Vector3.down * 2.2f, enemyPlayerMultPosVerify, 0.4f, Ease.OutBackLight);
                moveIn.useLocalValues = true;

                float deltaTimeA = 0.4f;
                float dena = 1.0f;
                float deltaTime = 0.7f;

                float myAnimTime = 3.0f;
                Vector3 toMove = posOffsetPerFriendlyPlayer[i];

                Vector3 diff = (toMove - targetForEnemy);

                Vector3 realFinalPos = targetForEnemy + diff * dena;

                // After a 0.6 s hold the player dives to its friend offset over 0.4 s with a light
                // InBack ease, starting from wherever the rise left it.
                PositionInterpolation movePlayer = new PositionInterpolation(PlayerManager.main.allPlayers[friendlyIndex].transform
      , posOffsetPerFriendlyPlayer[i], deltaTimeA, Ease.InBackLight);
                  
                movePlayer.useCurrentValueAsStart = true;

                ScaleInterpolation actions = new ScaleInterpolation(PlayerManager.main.allPlayers[friendlyIndex].transform, enemyFinalScale, deltaTimeA * (1.0f - deltaTime), Ease.OutCubic);

                actions.useCurrentValueAsStart = true;

                ActionParallelList actionParallel = new ActionParallelList();
                actionParallel.Add(movePlayer);

                ActionParallelList actionsThings = new ActionParallelList();

                PlayerStats friendPlayer = friendlyPlayers[friendlyIndex];
                // These run now, at build time: the replay player's speed lines are turned off and
                // disabled and its object is deactivated, so it is hidden until its main-game
                // counterpart arrives.
                friendPlayer.c_speedLines.TurnOff().Execute();

                friendPlayer.c_speedLines.enabled = false;
                friendPlayer.gameObject.SetActive(false);

                // On arrival the replay player and its speed-line script are switched on, the
                // speed lines turn on 0.2 s later, and the main-game player is deactivated,
                // handing the role over to the replay copy.
                ActionParallelList turnOnSpeedEffect = new ActionParallelList();
                turnOnSpeedEffect.Add(new ActivateScript(friendPlayer.c_speedLines,true));
                turnOnSpeedEffect.Add(new ActivateGameObject(friendPlayer.gameObject, enable: true));
                turnOnSpeedEffect.AddWithDelay(friendPlayer.c_speedLines.TurnOn(), 0.2f);
                actionsThings.Add(turnOnSpeedEffect);
                actionsThings.Add(new ActivateGameObject(PlayerManager.main.allPlayers[friendlyIndex].gameObject, enable: false));

                // Per-player order: rise, hold 0.6 s, dive, hand-over. The camera shake runs next
                // to it at 0.384 s (0.4 × 0.96).
                ActionList sequence = new ActionList();
                sequence.Add(moveIn);
                sequence.Add(new WaitAction(0.6f));
                sequence.Add(actionParallel);
                sequence.Add(actionsThings);

                ActionParallelList actionParallel0 = new ActionParallelList();
                actionParallel0.Add(sequence);
                actionParallel0.AddWithDelay(new ShakeCameraAction(0.2f, 15f, 0.05f), deltaTimeA * 0.96f);

                // At time 0 in m_playersJoinIn the replay players are hidden again through the
                // timeline, repeating the build-time setup before each flight starts.
                m_playersJoinIn.Add(friendPlayer.c_speedLines.TurnOff());
                m_playersJoinIn.Add(new ActivateScript(friendPlayer.c_speedLines,false));
                m_playersJoinIn.Add(new ActivateGameObject(friendlyPlayers[friendlyIndex].gameObject, false));

                m_playersJoinIn.AddWithDelay(actionParallel0, soundDelays[i]);

                enemyPlayerMultPosVerify += enemyPlayerMultPos;
            }

            //</friends>

            float totalTime = 0.0f;

            // Real-time word delays: Bring at 0, your at 0.08, friends at 0.16, then and at 7.44,
            // help at 7.52, each at 7.60 and other at 7.68.
            ActionParallelList appearText = new ActionParallelList();
            appearText.timeMode = TimeMode.Real;
            appearText.timeOptionsCanBeOverriden = false;
            appearText.Add(bring.Show());
            totalTime += 0.08f;
            appearText.AddWithDelay(your.Show(), totalTime);

            totalTime += 0.08f;
            appearText.AddWithDelay(friends.Show(), totalTime);

            totalTime += 7.28f;
            appearText.AddWithDelay(and.Show(), totalTime);

            totalTime += 0.08f;
            appearText.AddWithDelay(help.Show(), totalTime);

            totalTime += 0.08f;
            appearText.AddWithDelay(each.Show(), totalTime);

            totalTime += 0.08f;
            appearText.AddWithDelay(other.Show(), totalTime);

            totalTime = 0.0f;

            hideBringYourFriends = new ActionParallelList();
            hideBringYourFriends.timeMode = TimeMode.Real;
            hideBringYourFriends.timeOptionsCanBeOverriden = false;
            hideBringYourFriends.Add(bring.Hide());
            hideBringYourFriends.Add(your.Hide());
            hideBringYourFriends.Add(friends.Hide());
            hideBringYourFriends.Add(and.Hide());
            hideBringYourFriends.Add(help.Hide());
            hideBringYourFriends.Add(each.Hide());
            hideBringYourFriends.Add(other.Hide());

            totalTime = 0.0f;

            ActionList cameraStuff7 = new ActionList();
            cameraStuff7.Add(new DelegateAction(OnNextStep));
            cameraStuff7.Add(updateCountDownAction);

            // A time multiplier of 0.16 for 0.06, queued at 6.87 s, just before the second half of
            // the caption.
            GameObject local_timeSpeedBafriends = new GameObject();
            ActionList timeMultiTransitionbafriends = new ActionList();
            timeMultiTransitionbafriends.Add(new MultiplyTimeAction(local_timeSpeedBafriends, 0.16f));
            timeMultiTransitionbafriends.Add(new WaitAction(0.06f));
            timeMultiTransitionbafriends.Add(new FinishTimeMultiplierAction(local_timeSpeedBafriends));

            // Schedule: the chat caption hide at 0, this caption and the players' arrival at 0.2,
            // and the slowdown at 6.87.
            ActionParallelList displayTexts = new ActionParallelList();
            displayTexts.AddWithDelay(hideTwitchIntegration, totalTime);

            totalTime += 0.2f;
            displayTexts.AddWithDelay(appearText, totalTime);
            displayTexts.AddWithDelay(m_playersJoinIn, totalTime);

            totalTime = 6.87f;
            displayTexts.AddWithDelay(timeMultiTransitionbafriends, totalTime);

            return displayTexts;
        }

        /// <summary>
        /// Builds the "Unlock all the maps" segment, step 6. It builds a second carousel of five
        /// replays stacked 11.5 apart and slides both carousels down together while the live
        /// scenario moves out. It stores the carousel, the last replay as m_finalReplay, and
        /// hideUnlockAllTheMaps for the final segment.
        /// </summary>
        private Action GenerateUnlockAllMaps()
        {
            Vector3 startOffset = Vector3.left * 0.4f;
            Vector3 moveUP = Vector3.up * 0.6f;
            float appearTime = 0.4f;

            Vector3 moveDown = Vector3.down * 0.6f;

            Ease shortInBack = Ease.OutBackLight;

            Vector3 initialOffectPerStep = new Vector3(0.58f, 0.52f, 0.0f);

            transform t_unlockAllTheMaps = new GameObject("UnlockAllTheMaps").transform;
            t_unlockAllTheMaps.parent = textParent;
            t_unlockAllTheMaps.ResetLocal();
            t_unlockAllTheMaps.localPosition = new Vector3(-3.43f, -7.13f, -cameraFar + 11.68f);
            t_unlockAllTheMaps.localPosition += initialOffectPerStep;

            TextObject unlock = CreateText("Unlock", FontType.CorbertRegular);
            unlock.transform.parent = t_unlockAllTheMaps;
            unlock.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            unlock.textMesh.fontSize = 100;
            unlock.transform.localScale = Vector3.one * 0.25f * 0.3f;

            unlock.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);
            SetStartSentence(unlock);

            TextObject all = CreateText("all", "all2", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(unlock, all);
            all.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            TextObject the = CreateText("the", "the2", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(unlock, the);
            the.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            TextObject maps = CreateText("maps", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(unlock, maps);
            maps.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, moveDown);

            TextObject intenseIntense = CreateText("*They could get really intense...", FontType.CorbertRegular);
            intenseIntense.transform.parent = t_unlockAllTheMaps;
            intenseIntense.transform.localPosition = new Vector3(0.58f, -0.88f, 0.0f);
            intenseIntense.textMesh.anchor = TextAnchor.MiddleLeft;
            intenseIntense.textMesh.fontSize = 100;
            intenseIntense.transform.localScale = Vector3.one*0.032f;
            intenseIntense.GenerateFadeMovementShow3(appearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, Vector3.up * 0.1f);


            PositionInterpolation intenseBtoB = new PositionInterpolation(all.transform,
                new Vector3(8.8f,0.0f,0.0f), 0.2f, Ease.OutQuad);
            intenseBtoB.useCurrentValueAsStart = true;
            ActionParallelList intenseTxtB = new ActionParallelList();
            intenseTxtB.Add(intenseBtoB);
            intenseTxtB.AddWithDelay(new TextMeshSetText(unlock.textMesh, "*"), 0.15f);

            ActionList sequenceShow = new ActionList();
            sequenceShow.Add(intenseTxtB);
            sequenceShow.Add(new WaitAction(0.1f));
            sequenceShow.Add(intenseIntense.Show());

            PositionInterpolation intenseAtoA = new PositionInterpolation(all.transform,
                new Vector3(8.55f, 0.0f, 0.0f), 0.2f, Ease.OutQuad);
            intenseAtoA.useCurrentValueAsStart = true;
            ActionParallelList intenseTxtA = new ActionParallelList();
            intenseTxtA.Add(new TextMeshSetText(unlock.textMesh, "Survive as many levels"));
            intenseTxtA.Add(intenseAtoA);

            ActionList seqHide = new ActionList();
            seqHide.Add(intenseTxtA);
            seqHide.Add(intenseIntense.Hide());

            float totalTime = 0.0f;

            // Word delays: Unlock at 0, all at 0.08, the at 0.16 and maps at 0.56.
            ActionParallelList actions0 = new ActionParallelList();
            actions0.Add(unlock.Show());

            totalTime += 0.08f;
            actions0.AddWithDelay(all.Show(), totalTime);

            totalTime += 0.08f;
            actions0.AddWithDelay(the.Show(), totalTime);

            totalTime += 0.4f;
            actions0.AddWithDelay(maps.Show(), totalTime);
            totalTime = 0.0f;

            hideUnlockAllTheMaps = new ActionParallelList();
            hideUnlockAllTheMaps.timeMode = TimeMode.Real;
            hideUnlockAllTheMaps.timeOptionsCanBeOverriden = false;
            hideUnlockAllTheMaps.Add(unlock.Hide());
            hideUnlockAllTheMaps.Add(all.Hide());
            hideUnlockAllTheMaps.Add(the.Hide());
            hideUnlockAllTheMaps.Add(maps.Hide());


            // The roots slide 20 units left over 1.2 s. The scenario root is snapped to x = -200
            // at 0.8 s, before the slide ends.
            Vector3 moveOutsideOfScreen = Vector3.left * 20.0f;

            float tranzitionTime = 1.2f;

            Ease ease = Ease.OutQuadCubic;

            ActionParallelList moveOut = new ActionParallelList();
            moveOut.name = "moveOutScenario";
            moveOut.Add(new PositionInterpolationRelative(Game.Get().GetScenarioArea().transform, moveOutsideOfScreen, tranzitionTime, ease));
            moveOut.Add(new PositionInterpolationRelative(PlayerManager.main.transform, moveOutsideOfScreen, tranzitionTime, ease));
            moveOut.Add(new PositionInterpolationRelative(EnemyManager.main.transform, moveOutsideOfScreen, tranzitionTime, ease));
            moveOut.AddWithDelay(new SetPositionAction(Game.Get().GetScenarioArea().transform, Vector3.left * 200.0f), 0.8f);


            ScenarioArea scenarioArea = Game.Get().GetScenarioArea();

            // Five replays. Only index 3 has a delay (5.4), and no start-time array is passed to
            // Init.
            int numReplays = 5;
            ReplayScenario.ReplayInfo[] replayInfos = new ReplayScenario.ReplayInfo[numReplays];
            float[] delays = new float[numReplays];

            replayInfos[0] = new ReplayScenario.ReplayInfo();
            replayInfos[0].levelPath = "waves/trailer/TrailerIINMulti2C";
            replayInfos[0].replayPath = "/TrailerIIN/TrailerIINMulti2C";
            replayInfos[0].startTime = 4.05f;
            delays[0] = 0.0f;

            replayInfos[1] = new ReplayScenario.ReplayInfo();
            replayInfos[1].levelPath = "waves/trailer/TrailerIINMulti2B";
            replayInfos[1].replayPath = "/TrailerIIN/TrailerIINMulti2B";
            replayInfos[1].startTime = 2f;
            delays[1] = 0.0f;

            replayInfos[2] = new ReplayScenario.ReplayInfo();
            replayInfos[2].levelPath = "waves/trailer/TrailerIINMulti2D";
            replayInfos[2].replayPath = "/TrailerIIN/TrailerIINMulti2D";
            replayInfos[2].startTime = 4.7f;
            delays[2] = 0.0f;

            replayInfos[3] = new ReplayScenario.ReplayInfo();
            replayInfos[3].levelPath = "waves/trailer/TrailerIINTwitch";
            replayInfos[3].replayPath = "/TrailerIIN/twitch2";
            replayInfos[3].startTime = 7.3f;
            delays[3] = 5.4f;

            replayInfos[4] = new ReplayScenario.ReplayInfo();
            replayInfos[4].levelPath = "waves/trailer/TrailerINNArrowEnd";
            replayInfos[4].replayPath = "/TrailerIIN/MissileFinal";
            replayInfos[4].startTime = 17.2f;
            delays[4] = 0.0f;

            m_replaysCarrouselUnlockThem = ReplaysCarrousel.GenerateObject();

            // JustPlace mode with replays placed (0, 11.5, 0) apart at a target scale of 6.6.
            m_replaysCarrouselUnlockThem.showMode = ReplaysCarrousel.ShowMode.JustPlace;
            m_replaysCarrouselUnlockThem.offsetBetweenReplays = new Vector3(0.0f, 11.5f, 0.0f);
            m_replaysCarrouselUnlockThem.scaleTarget = 6.6f;
            m_replaysCarrouselUnlockThem.mandangaLoca = false;

            m_replaysCarrouselUnlockThem.Init(replayInfos, delays);
            m_replaysCarrouselUnlockThem.transform.localScale = Vector3.one * 1.0f;
            m_replaysCarrouselUnlockThem.transform.localPosition = Vector3.up * 0.41f;

            // Prewarmed at build time so the scenarios exist when m_finalReplay is read on the
            // next line and when the final segment builds.
            m_replaysCarrouselUnlockThem.Prewarm().Execute();
            // numReplays - 1 = 4 selects the last replay.
            m_finalReplay = m_replaysCarrouselUnlockThem.GetReplayScenario(numReplays - 1);

            Color colorBackp = StyleManager.currentPalette.special;
            colorBackp = new Color(colorBackp.r, colorBackp.g, colorBackp.b, StyleManager.Get().GetBackgroundInfoAlpha());

            Triangle originalTInGame = Resources.Load("triangle", typeof(Triangle)) as Triangle;
            Triangle effectTInGame = GameObject.Instantiate(originalTInGame);
            effectTInGame.Init();
            effectTInGame.transform.position = new Vector3(-0.5f, 0.0f, 0.2f) + Vector3.up * 0.248f;
            effectTInGame.transform.Rotate(Vector3.forward * 270.0f);
            effectTInGame.GetComponent<Renderer>().material.color = colorBackp;
            effectTInGame.topPos = 0.0f;
            effectTInGame.downPos = 0.0f;
            effectTInGame.overture = 54.0f * Mathf.Deg2Rad;

            ActionParallelList resetTriangle = new ActionParallelList();
            resetTriangle.Add(new Triangle.SetEdgeAction(effectTInGame, Vertical.Top, 0.0f));
            resetTriangle.Add(new Triangle.SetEdgeAction(effectTInGame, Vertical.Down, 0.0f));

            ActionParallelList effectTInGameActions = new ActionParallelList();
            effectTInGameActions.Add(resetTriangle);
            effectTInGameActions.Add(effectTInGame.MoveTop(1.2f, 0.3f, Ease.OutBack));
            effectTInGameActions.Add(new DelayedAction(effectTInGame.MoveDown(1.2f, 0.2f, Ease.InCirc), 0.4f));

            Vector3 triangleOpenPosOffset = Vector3.forward * 1.58f;

            totalTime = 0.0f;

            Ease carrouselEase = Ease.InBackOutQuad;

            // Sequential: OnNextStep sets step 6 before the wrapper plays it.
            ActionList cameraShot0 = new ActionList();
            cameraShot0.Add(new DelegateAction(OnNextStep));
            cameraShot0.Add(updateCountDownAction);

            ActionParallelList parallel0 = new ActionParallelList();

            ActionList timeMultiTransition0 = new ActionList();

            GameObject local_timeSpeed0 = new GameObject();
            timeMultiTransition0.Add(new MultiplyTimeAction(local_timeSpeed0, 0.12f));
            timeMultiTransition0.Add(new WaitAction(0.4f));
            timeMultiTransition0.Add(new FinishTimeMultiplierAction(local_timeSpeed0));

            // Parenting "Also!" to the first carousel makes it scroll away with that carousel.
            parallel0.AddWithDelay(new SetParentAction(alsoText.transform, m_replaysCarrousel.transform), totalTime);
            parallel0.AddWithDelay(cameraShot0, totalTime);
            parallel0.AddWithDelay(hideBringYourFriends, totalTime);
            parallel0.AddWithDelay(actions0, totalTime);
            // The circle and the caption root are parented to the camera, so they stay on screen
            // while the carousels scroll.
            parallel0.AddWithDelay(new SetParentAction(stepsCircle.transform, Camera.main.transform), totalTime);
            parallel0.AddWithDelay(new SetParentAction(textParent, Camera.main.transform), totalTime);
            parallel0.AddWithDelay(new ExecuteAction(m_replaysCarrouselUnlockThem.Show()), totalTime);

            totalTime += 0.2f;
            // At 0.2 the platforms of the new carousel are recolored. Both carousels slide by -5 ×
            // (0, 11.5, 0) = (0, -57.5, 0) over 2.6 s with the InBackOutQuad ease, and the live
            // scenario moves out at 0.6.
            parallel0.AddWithDelay(new DelegateAction(HackStuffBecauseTooLongToExplain), totalTime);
            parallel0.AddWithDelay(new PositionInterpolationRelative(m_replaysCarrouselUnlockThem.transform, m_replaysCarrouselUnlockThem.offsetBetweenReplays * -5.0f, 2.6f, carrouselEase), totalTime);
            parallel0.AddWithDelay(new PositionInterpolationRelative(m_replaysCarrousel.transform, m_replaysCarrouselUnlockThem.offsetBetweenReplays * -5.0f, 2.6f, carrouselEase), totalTime);
            totalTime += 0.2f;
            totalTime += 0.2f;
            parallel0.AddWithDelay(moveOut, totalTime);
            return parallel0;
        }

        private void HackStuffFinal()
        {
            SoundEffectPlayer.main.volume = 0.0f;
        }

        /// <summary>
        /// Builds the closing segment. The "And become a hero (or heroes)" caption appears while
        /// the other replays stop, and the clear screen with the logo covers the final replay while
        /// sounds fade. Then come the slogan, a hop of the final replay's players, the "Get the
        /// demo now!" line and three badges.
        /// </summary>
        private Action GenerateBecomeAHero()
        {
            Vector3 startOffset = Vector3.zero;
            Vector3 upOffset = Vector3.up * 0.4f;
            float wordAppearTime = 0.0f;
            float bracketAppearTime = 0.4f;
            Vector3 endOffset = Vector3.down * 0.4f;

            transform t_beAHero = new GameObject("BeAHero").transform;
            t_beAHero.parent = textParent;
            t_beAHero.ResetLocal();
            // Closing caption at (-2.75, -6.59, -3.12) in textParent space, without the per-step
            // offset the other segments add.
            t_beAHero.localPosition = new Vector3(-2.75f, -6.59f, -cameraFar + 11.68f);

            TextObject and = CreateText("And", FontType.CorbertRegular);
            and.transform.parent = t_beAHero;
            and.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            and.textMesh.anchor = TextAnchor.MiddleLeft;
            and.textMesh.fontSize = 100;
            and.transform.localScale = Vector3.one * 0.25f * 0.3f;
            and.GenerateFadeMovementShow(0.4f, 0.4f, Ease.OutCubic, Ease.OutCubic, upOffset, endOffset);
            SetStartSentence(and);

            // "become", "a" and "hero" appear with an appear time of 0 and no start offset. The
            // bracket words use 0.4 and upOffset.
            TextObject become = CreateText("become", "a2", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(and, become);
            become.GenerateFadeMovementShow(wordAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, endOffset);

            TextObject a = CreateText("a", "a2", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(and, a);
            a.GenerateFadeMovementShow(wordAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, endOffset);

            TextObject hero = CreateText("hero", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(and, hero);
            hero.GenerateFadeMovementShow(wordAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, endOffset);

            TextObject openBracket = CreateText("(", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(and, openBracket);
            openBracket.GenerateFadeMovementShow(bracketAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, upOffset, endOffset);

            TextObject orText = CreateText("or", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(and, orText);
            orText.GenerateFadeMovementShow(bracketAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, upOffset, endOffset);

            TextObject heroes = CreateText("heroes", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(and, heroes);
            heroes.GenerateFadeMovementShow(bracketAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, upOffset, endOffset);

            TextObject closeBracket = CreateText(")", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(and, closeBracket);
            closeBracket.GenerateFadeMovementShow(bracketAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, upOffset, endOffset);

            float totalTime = 0.0f;

            // Real-time delays: And at 0, become at 0.8, a at 1.1, hero at 1.4, then "(" at 2.7,
            // or at 2.78, heroes at 2.86 and ")" at 2.94.
            ActionParallelList showBecomeAHero = new ActionParallelList();
            showBecomeAHero.timeMode = TimeMode.Real;
            showBecomeAHero.timeOptionsCanBeOverriden = false;
            showBecomeAHero.Add(and.Show());

            totalTime += 0.8f;
            showBecomeAHero.AddWithDelay(become.Show(), totalTime);

            totalTime += 0.3f;
            showBecomeAHero.AddWithDelay(a.Show(), totalTime);

            totalTime += 0.3f;
            showBecomeAHero.AddWithDelay(hero.Show(), totalTime);

            totalTime += 1.3f;
            showBecomeAHero.AddWithDelay(openBracket.Show(), totalTime);

            totalTime += 0.08f;
            showBecomeAHero.AddWithDelay(orText.Show(), totalTime);

            totalTime += 0.08f;
            showBecomeAHero.AddWithDelay(heroes.Show(), totalTime);

            totalTime += 0.08f;
            showBecomeAHero.AddWithDelay(closeBracket.Show(), totalTime);

            ActionParallelList hideBecomeAHero = new ActionParallelList();
            hideBecomeAHero.timeMode = TimeMode.Real;
            hideBecomeAHero.timeOptionsCanBeOverriden = false;
            hideBecomeAHero.Add(and.Hide());
            hideBecomeAHero.Add(become.Hide());
            hideBecomeAHero.Add(a.Hide());
            hideBecomeAHero.Add(hero.Hide());
            hideBecomeAHero.Add(openBracket.Hide());
            hideBecomeAHero.Add(orText.Hide());
            hideBecomeAHero.Add(heroes.Hide());
            hideBecomeAHero.Add(closeBracket.Hide());

            //slogan
            float sloganPosY = 0.72f;
            // The slogan words get no parent here, unlike the earlier captions. They are smaller
            // (0.028) and "action" enters with no offset. Delays are 0, 0.1, 0.2 and 0.3.
            startOffset = Vector3.down * 0.12f;
            Vector3 noOffset = Vector3.zero;
            wordAppearTime = 0.4f;
            endOffset = Vector3.up * 0.3f;

            TextObject sloganA = CreateText("A", FontType.CorbertRegular);
            sloganA.transform.localPosition = new Vector3(-1.12f, sloganPosY, 0.0f);
            sloganA.textMesh.anchor = TextAnchor.MiddleLeft;
            sloganA.textMesh.fontSize = 100;
            sloganA.transform.localScale = Vector3.one * 0.028f;
            sloganA.GenerateFadeMovementShow(wordAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, endOffset);
            SetStartSentence(sloganA);

            TextObject minimalistic = CreateText("minimalistic", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(sloganA, minimalistic);
            minimalistic.GenerateFadeMovementShow(wordAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, endOffset);

            TextObject action = CreateText("action", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(sloganA, action);
            action.GenerateFadeMovementShow(wordAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, noOffset, endOffset);

            TextObject game = CreateText("game", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(sloganA, game);
            game.GenerateFadeMovementShow(wordAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, endOffset);

            totalTime = 0.0f;

            ActionParallelList showSlogan = new ActionParallelList();
            showSlogan.AddWithDelay(sloganA.Show(), totalTime);

            totalTime += 0.1f;
            showSlogan.AddWithDelay(minimalistic.Show(), totalTime);

            totalTime += 0.1f;
            showSlogan.AddWithDelay(action.Show(), totalTime);

            totalTime += 0.1f;
            showSlogan.AddWithDelay(game.Show(), totalTime);

            //get the demo
            TextObject getThe = CreateText("Get the", FontType.CorbertRegular);
            // The demo line has a font size of 80 and a scale of 0.06, with "demo" in the attack
            // color. All three words show together.
            getThe.transform.localPosition = new Vector3(-2.66f, -2.01f, -0.02999973f);
            getThe.textMesh.anchor = TextAnchor.MiddleLeft;
            getThe.textMesh.fontSize = 80;
            getThe.transform.localScale = Vector3.one * 0.06f;
            getThe.GenerateFadeMovementShow(wordAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, endOffset);
            SetStartSentence(getThe);

            TextObject demo = CreateText("demo", "a2", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(getThe, demo);
            demo.SetOpaqueColor(StyleManager.currentPalette.attack);
            demo.GenerateFadeMovementShow(wordAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, endOffset);

            TextObject now = CreateText("now!", "a2", FontType.CorbertRegular);
            CopyTextPropertiesAndSetPosition(getThe, now);
            now.GenerateFadeMovementShow(wordAppearTime, 0.4f, Ease.OutCubic, Ease.OutCubic, startOffset, endOffset);

            ActionParallelList showGetTheDemo = new ActionParallelList();
            showGetTheDemo.Add(getThe.Show());
            showGetTheDemo.Add(demo.Show());
            showGetTheDemo.Add(now.Show());

            ActionParallelList moveTextUp = new ActionParallelList();
            totalTime = 0.0f;
            // Raises the caption root to y = 0.222 over 0.8 s, clearing room for the slogan and
            // badges.
            moveTextUp.Add(new PositionYInterpolation(textParent.transform, 0.222f, 0.8f, Ease.OutQuad));

            GameObject local_timeSpeedHero = new GameObject();
            ActionList timeMultiTransitionHero = new ActionList();
            timeMultiTransitionHero.Add(new MultiplyTimeAction(local_timeSpeedHero, 0.22f));
            timeMultiTransitionHero.Add(new WaitAction(0.2f));
            timeMultiTransitionHero.Add(new FinishTimeMultiplierAction(local_timeSpeedHero));

            totalTime = 0.0f;

            // Set at build time, before the clear screen is created on the next line from the
            // final replay's game set in logo mode.
            TestSettings.Get().finishWaveWithLogo = true;
            coopClearScreen = CoopClearScreen.Create(CoopClearScreen.Mode.ShowLogo, m_finalReplay.replayGameSet);
            coopClearScreen.logoScaleFactor = 1.3f;
            coopClearScreen.logoUpFactor = 0.568f;

            ActionParallelList playersJump = new ActionParallelList();
            Vector3 jumpOffset = Vector3.up * 0.085f;

            totalTime = 0.0f;
            // Each player of the final replay hops 0.085 up in 0.18 s and back in 0.18 s, with
            // starts 0.06 s apart (0, 0.06, 0.12, …).
            for (int i = 0; i < m_finalReplay.playerManager.numPlayers2; i++)
            {
                transform player = m_finalReplay.playerManager.allPlayers[i].transform;
                ActionList jump = new ActionList();
                jump.Add(new PositionInterpolationRelative(player, jumpOffset, 0.18f, Ease.OutCubic));
                jump.Add(new PositionInterpolationRelative(player, -jumpOffset, 0.18f, Ease.InQuad));
                playersJump.AddWithDelay(jump, totalTime);
                totalTime += 0.06f;
            }

            //badges
            startOffset = Vector3.up * 0.06f;
            // The badges start in the special color with zero alpha. They sit at y = -1.84, z = -5
            // and x = -1.34, -0.27 and 0.8, 1.07 apart, each at a scale of 0.36.
            Color badgeColor = new Color(StyleManager.currentPalette.special.r, StyleManager.currentPalette.special.g, StyleManager.currentPalette.special.b, 0.0f);

            TextureFrame steamBadge = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/SteamBadge");
            steamBadge.transform.localPosition = new Vector3(-1.34f, -1.84f, -5.0f);
            steamBadge.transform.localScale = Vector3.one * 0.36f;
            steamBadge.GenerateFadeMovementShow3(0.4f, 0.2f, Ease.OutQuad, Ease.Explosion, startOffset);
            steamBadge.color = badgeColor;

            TextureFrame itchBadge = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/availableOnItchIOBadge");
            itchBadge.transform.localPosition = new Vector3(-0.27f, -1.84f, -5.0f);
            itchBadge.GenerateFadeMovementShow3(0.5f, 0.2f, Ease.OutQuad, Ease.OutQuad, startOffset);
            itchBadge.transform.localScale = Vector3.one * 0.36f;
            itchBadge.color = badgeColor;

            TextureFrame gameJoltBadge = TextureFrame.GenerateGameObject("NotGameStuff/promotion/Trailer/GameJoltBadge");
            gameJoltBadge.transform.localPosition = new Vector3(0.8f, -1.84f, -5.0f);
            gameJoltBadge.transform.localScale = Vector3.one * 0.36f;
            gameJoltBadge.GenerateFadeMovementShow3(0.4f, 0.2f, Ease.OutQuad, Ease.OutQuad, startOffset);
            gameJoltBadge.color = badgeColor;

            // Both fades bring effect volume to 0 over 0.2 s, one on the final replay's player and
            // one on the main player.
            SoundEffectPlayer.PlayerVolumeInterpolation muteFinalReplay = new SoundEffectPlayer.PlayerVolumeInterpolation(m_finalReplay.replayGameSet.soundEffectPlayer, 0.0f, 0.2f, Ease.OutQuad);
            SoundEffectPlayer.PlayerVolumeInterpolation muteMain = new SoundEffectPlayer.PlayerVolumeInterpolation(SoundEffectPlayer.main, 0.0f, 0.2f, Ease.OutQuad);

            totalTime = 0.0f;

            // Every second-carousel scenario except the last is deactivated and stopped, so only
            // the final replay keeps running.
            ActionParallelList stopOtherReplays = new ActionParallelList();
            for (int i = 0; i < m_replaysCarrouselUnlockThem.NumReplayScenarios() - 1; i++)
            {
                stopOtherReplays.Add(new ActivateGameObject(m_replaysCarrouselUnlockThem.GetReplayScenario(i).gameObject, false));
                stopOtherReplays.Add(m_replaysCarrouselUnlockThem.GetReplayScenario(i).StopAction());
            }

            // Inside the clear-screen list the final replay stops at 1.7, timer B flies 2.4 up at
            // 0.3 and the caption hides at 1.2.
            ActionParallelList clearScreen = new ActionParallelList();
            clearScreen.Add(coopClearScreen);
            clearScreen.AddWithDelay(m_finalReplay.StopAction(), 1.7f);
            clearScreen.AddWithDelay(new PositionInterpolationRelative(m_timerTextB.transform, Vector3.up * 2.4f, 0.4f, Ease.Explosion), 0.3f);
            clearScreen.AddWithDelay(hideBecomeAHero, 1.2f);

            // Schedule: the text rise, the maps hide and the replay stop at 0, the caption at 0.2
            // and the clear screen at 1.18. The mutes come at 1.28, the slogan at 3.28 and the hop
            // at 4.08; the demo line and the replays' stop are at 4.88, and the badges at 5.38,
            // 5.58 and 5.78.
            ActionParallelList becomeAHero = new ActionParallelList();
            becomeAHero.Add(moveTextUp);
            becomeAHero.Add(hideUnlockAllTheMaps);

            totalTime += 0.2f;
            becomeAHero.Add(stopOtherReplays);
            becomeAHero.AddWithDelay(showBecomeAHero, totalTime);

            totalTime += 0.4f;
            totalTime += 0.58f;
            becomeAHero.AddWithDelay(clearScreen, totalTime);

            totalTime += 0.1f;
            becomeAHero.AddWithDelay(muteFinalReplay, totalTime);
            becomeAHero.AddWithDelay(muteMain, totalTime);

            totalTime += 2.0f;
            becomeAHero.AddWithDelay(showSlogan, totalTime);

            totalTime += 0.8f;
            becomeAHero.AddWithDelay(playersJump, totalTime);

            totalTime += 0.8f;
            becomeAHero.AddWithDelay(showGetTheDemo, totalTime);
            becomeAHero.AddWithDelay(m_replaysCarrouselUnlockThem.StopReplaysAction(), totalTime);

            totalTime += 0.5f;
            becomeAHero.AddWithDelay(steamBadge.Show(), totalTime);

            totalTime += 0.2f;
            becomeAHero.AddWithDelay(itchBadge.Show(), totalTime);

            totalTime += 0.2f;
            becomeAHero.AddWithDelay(gameJoltBadge.Show(), totalTime);

            return becomeAHero;
        }


        /// <summary>
        /// Runs each frame. While the stopwatch runs it adds Time.deltaTime, which Unity scales by
        /// Time.timeScale, to the A time, reformats the text and writes it to whichever timer is
        /// selected, then lets the base timeline step. The A time is the one that advances even
        /// when timer B is selected.
        /// </summary>
        protected override ActionStatus Step()
        {
            if (m_runningStopwatch)
            {
                m_stopwatchTimeA += Time.deltaTime;
                StringUtils.SecondsToStopwatchResult(m_stopwatchTimeA, out m_stopwatchText);

                m_selectedTimeText.text = m_stopwatchText;
            }

            return base.Step();
        }

        /// <summary>
        /// Snaps the first carousel back to local origin.
        /// </summary>
        private void HackGif()
        {
            m_replaysCarrousel.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Switches the title to its text-label mode and places the label. The second position
        /// assignment is the one that remains, (1.034, -0.08, -0.1147). Music volume is set to 0.
        /// </summary>
        private void HackStuffTitle()
        {
            title.SetMode(FlatHeroesTitle.Mode.TextLabel);
            title.textLabel.transform.position = new Vector3(1.327003f, -2.71f, -0.1147036f);

            title.textLabel.transform.position = new Vector3(1.034f, -0.08f, -0.1147036f);

            MusicManager.Get().userVolume = 0.0f;
        }
        /// <summary>
        /// Called at 2.0 s. It sets up the trailer view: clear-screen logo distance, no
        /// fast-forward icon, camera at z = -9.55, music muted, HUD off, a wider background fill
        /// and hidden scenario walls. It also parks the players in a row as frozen icons.
        /// </summary>
        private void HackStuff()
        {
            if (coopClearScreen != null)
            {
                coopClearScreen.farPlayersLogoFromCamera = 7.0f;
            }

            FastForwardIconManager.Get().gameObject.SetActive(false);

            // The camera manager's target and the camera's own z are both set to -9.55.
            CameraManager.Get().SetCameraPosition(Vector3.back * 9.55f);
            Camera.main.transform.position = new Vector3(Camera.main.transform.position.x,
                Camera.main.transform.position.y,
                -9.55f);
            MusicManager.Get().userVolume = 0.0f;

            Game.gameHUD.enabled = false;

            BackgroundFill.Get().outMargin = 8.0f;
            BackgroundFill.Get().zPos = -0.02f;

            ScenarioArea scenarioArea = Game.Get().GetScenarioArea();
            // Walls 0 to 3 keep existing with their renderers turned off.
            scenarioArea.GetWall(0).ActivateRenderer(false);
            scenarioArea.GetWall(1).ActivateRenderer(false);
            scenarioArea.GetWall(2).ActivateRenderer(false);
            scenarioArea.GetWall(3).ActivateRenderer(false);

            // Players start at x = -0.9, -0.3, 0.3 and 0.9 (0.6 apart, centered for four), at y =
            // -0.853 - 2 = -2.853, upright, frozen and in Icon mode.
            float offsetPerPlayer = 0.6f;
            float startPosX = offsetPerPlayer * -1.5f;
            float posY = -0.853f;
            float posZ = 0.0f;

            for (int i = 0; i < PlayerManager.numPlayers; i++)
            {
                PlayerManager.main.allPlayers[i].transform.position = new Vector3(startPosX, posY, posZ) + Vector3.down * 2.0f;
                PlayerManager.main.allPlayers[i].transform.rotation = Quaternion.identity;
                PlayerManager.main.allPlayers[i].Freeze();

                PlayerManager.main.allPlayers[i].SetMode(PlayerStats.Mode.Icon);
                startPosX += offsetPerPlayer;
            }
        }

        /// <summary>
        /// Recolors the second carousel's platforms: each is renamed, flipped 180° around x, and
        /// given the palette's player2 color on both faces. The loop bound comes from the first
        /// carousel's scenario count; both carousels hold five scenarios as built in this class.
        /// </summary>
        private void HackStuffBecauseTooLongToExplain()
        {
            Color colorPlayer1 = StyleManager.currentPalette.player2;

            for (int i = 0; i < m_replaysCarrousel.NumReplayScenarios(); i++)
            {
                List<Platform> platforms = m_replaysCarrouselUnlockThem.GetReplayScenario(i).replayGameSet.scenarioArea.c_scenarioPlatforms.GetPlatforms();
                for (int j = 0; j < platforms.Count; j++)
                {
                    platforms[j].name = "touched!";
                    platforms[j].twoSidedMesh.transform.Rotate(Vector3.right * 180.0f);
                    platforms[j].twoSidedMesh.SetFrontColor(colorPlayer1);
                    platforms[j].twoSidedMesh.SetRearColorNow(colorPlayer1);
                }
            }

        }
        /// <summary>
        /// Puts the scenario, player and enemy roots at (0, 0.34, 0). This also clears any x shift
        /// from earlier moves.
        /// </summary>
        private void HackStuff2()
        {
            Vector3 newPosition = Vector3.up * 0.34f;
            Game.Get().GetScenarioArea().transform.position = newPosition;
            PlayerManager.main.transform.position = newPosition;
            EnemyManager.main.transform.position = newPosition;
        }
        /// <summary>
        /// Pushes the death chunks of player 2 in the first carousel's second replay away from one
        /// main-game player. The player is chosen by playerIndex from {0, 1, 3}.
        /// </summary>
        private void HackChunksReact()
        {
            int[] indices = new int[]{ 0,1,3 };
            int target = indices[playerIndex++];

            GameObject[] chunks = m_replaysCarrousel.secondReplay.playerManager.allPlayers[2].c_dieAndRespawn.chunks;

            Vector3 posplayer = PlayerManager.main.allPlayers[target].transform.position;

            for (int i = 0; i < chunks.Length; i++)
            {
                Rigidbody rg = chunks[i].GetComponent<Rigidbody>();

                // Each chunk gains 0.4 times its offset from that player as velocity. A chunk 2
                // units to the right gains 0.8 units per second to the right.
                Vector3 disvec = (rg.transform.position - posplayer);
                rg.velocity += disvec * 0.4f;
            }

        }


        /// <summary>
        /// Stops Step's accumulation. The timer keeps showing its last value until a start delegate
        /// runs.
        /// </summary>
        private void StopStopWatch()
        {
            m_runningStopwatch = false;
        }
        /// <summary>
        /// Picks the start value for each stopwatch start from the restart count: 0 for the first
        /// start, then 26.4, 14.6, 48.1, 18.3 and 4.1, and 0 beyond the sixth. The timeline starts
        /// A in segment one and then swaps to B, A and B, so the values used are 0, 26.4, 14.6 and
        /// 48.1.
        /// </summary>
        private void UpdateStopwatchTime()
        {
            float timeToAdd = 0.0f;

            if (m_numStopwatchRestarts == 1)
            {
                timeToAdd = 26.4f;
            }
            else if (m_numStopwatchRestarts == 2)
            {
                timeToAdd = 14.6f;
            }
            else if (m_numStopwatchRestarts == 3)
            {
                timeToAdd = 48.1f;
            }
            else if (m_numStopwatchRestarts == 4)
            {
                timeToAdd = 18.3f;
            }
            else if (m_numStopwatchRestarts == 5)
            {
                timeToAdd = 4.1f;
            }

            // Both times take the preset, but only the A time is advanced by Step.
            m_stopwatchTimeA = timeToAdd;
            m_stopwatchTimeB = timeToAdd;

            m_numStopwatchRestarts++;
        }

        /// <summary>
        /// Restarts the clock on timer A and makes A the text that Step writes to. Resetting its
        /// opaque color to special undoes any earlier attack tint.
        /// </summary>
        private void OnStopWatchAStarts()
        {
            UpdateStopwatchTime();

            m_runningStopwatch = true;
            m_selectedTimeText = m_timerTextA;
            m_selectedTimeText.SetOpaqueColor(StyleManager.currentPalette.special);
        }
        /// <summary>
        /// Restarts the clock on timer B. Its opaque color goes back to special, replacing the
        /// attack tint that BeatYourRecord gave it before the chat segment swaps back to B.
        /// </summary>
        private void OnStopWatchBStarts()
        {
            UpdateStopwatchTime();

            m_runningStopwatch = true;
            m_selectedTimeText = m_timerTextB;
            m_selectedTimeText.SetOpaqueColor(StyleManager.currentPalette.special);
        }

        /// <summary>
        /// Hides the title's winner square immediately through Execute when the title leaves.
        /// </summary>
        private void HackStuff3()
        {
            title.winnerSquare.Hide().Execute();
        }

        /// <summary>
        /// Called by the step actions of six segments, so the stage runs 1 to 6. Steps 4 and 5 also
        /// set the circle's appear direction (down, then up). The wrapped countdown action is
        /// replaced after the increment, so the wrapper queued next plays this stage.
        /// </summary>
        private void OnNextStep()
        {
            stepsCircle.currentStage = currentStep;

            switch (currentStep)
            {
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    stepsCircle.appearDirection = Vector3.down;
                    break;
                case 5:
                    stepsCircle.appearDirection = Vector3.up;
                    break;
                default:
                    break;
            }

            currentStep++;

            updateCountDownAction.action = stepsCircle.UpdateCountDown();
        }

        /// <summary>
        /// Configures the game for the scripted run before the base start: a fixed scenario, quick
        /// start, no add-on icons and no HUD, restart mode, coop with no shields, and a solid-color
        /// camera clear with a large background quad.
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

            Camera.main.clearFlags = CameraClearFlags.SolidColor;

            // A 100-unit quad with the background shader and palette color, parented to the camera
            // 45 units ahead, so it fills the view behind everything.
            GameObject background = GameObject.CreatePrimitive(PrimitiveType.Quad);
            background.GetComponent<Renderer>().material.shader = ShaderUtils.background;
            background.GetComponent<Renderer>().material.color = StyleManager.currentPalette.background;
            background.transform.localScale = Vector3.one * 100.0f;
            background.transform.parent = Camera.main.transform;
            background.transform.localPosition = Vector3.forward * 45.0f;


            background.gameObject.name = "estas o que?";
            // Called last so the settings above are in place when the base start runs.
            base.OnStart();
        }
        /// <summary>
        /// Restores the coop-wave shield mode to AutoHide, then calls the base OnStop.
        /// </summary>
        protected override void OnFinish()
        {
            Game.coopWaves.shieldMode = Shield.Mode.AutoHide;
            base.OnStop();
        }

        /// <summary>
        /// An action that, each time it steps, copies its target's x into the trailer's
        /// selectedArrowTargetPos and keeps the y and z already stored. The base Step supplies the
        /// returned status.
        /// </summary>
        class SetArrowFollowTargetX : Action
        {
            transform target;
            ImpossibleIsNothingTrailer trailer;
            public SetArrowFollowTargetX(ImpossibleIsNothingTrailer trailer, transform target)
            {
                this.target = target;
                this.trailer = trailer;
            }

            protected override ActionStatus Step()
            {
                trailer.selectedArrowTargetPos = new Vector3(target.position.x, trailer.selectedArrowTargetPos.y, trailer.selectedArrowTargetPos.z);
                return base.Step();
            }
        }
    }
}
