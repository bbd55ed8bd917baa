/*
 * Builds two timed steps of a scripted trailer as trees of lemon actions. The first spells out a
 * three-word caption, highlights three players in turn with a triangle marker, then expands a wave
 * around the third while the title, the other players and the marker leave. The second shows a
 * caption, starts the game, plays a saved replay and then a carousel of further replays, and later
 * slides the scenario away. Scene objects are created and configured as soon as each method is
 * called, and the returned action only animates them. Both read enclosing-class members
 * (textParent, stepsCircle, title, updateCountDownAction) and store objects in fields such as
 * selectedArrow, selectedPlayer and m_replaysCarrousel.
 */
using System;
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public partial class Trailer : lemon.ActionList
	{
		partial class BetterWithFriendsTrailer : lemon.ActionParallelList
		{
      /// <summary>
      /// Returns a parallel list whose children start at offsets built up in a running total t.
      /// Trace: caption 0.3 s, first player 0.9 s, second 1.5 s, third 1.9 s, expansion 2.3 s,
      /// while OnNextStep, the stepsCircle move and updateCountDownAction start at 0. The code
      /// indexes PlayerManager.main.allPlayers at 0 to 3, so at least four players must exist when
      /// this is called.
      /// </summary>
      lemon.Action GeneratePickAHeroAction()
      {
        // Each caption word gets the same fade-movement settings. Words slide in from 0.6 units on
        // the left over 0.4 s and drop 0.3 units while fading out over 0.2 s.
        Vector3 insertDirection = Vector3.left * 0.6f;
        Vector3 removeDirection = Vector3.down * 0.3f;
        float insertTime = 0.4f;
        float removeTime = 0.2f;

        // The words share one parent so positionStepsDescriptionUp can move them as a group.
        // Because the parent sits under textParent, the later move of textParent carries the
        // caption along too.
        Transform parent = new GameObject("Pick a Hero").transform;
        parent.parent = textParent;
        // ResetLocal runs before the local position is assigned, so the position set on the next
        // line is the final one.
        parent.ResetLocal();
        parent.transform.localPosition = new Vector3(-2.77f, -3.27f, 4.68f);

        TextObject textObject1 = Trailer.CreateText("Pick", FontType.CorbertRegular);
        textObject1.transform.parent = parent;
        textObject1.transform.localPosition = new Vector3(0, 0, 0);
        textObject1.textMesh.anchor = TextAnchor.MiddleLeft;
        textObject1.textMesh.fontSize = 100;
        // Words are scaled to 0.25 * 0.3 = 0.075 of their mesh size; the x offsets of the other
        // words are in this parent's local units.
        textObject1.transform.localScale = Vector3.one * 0.25f * 0.3f;
        // The fade-movement show is generated for every word before its Show() and Hide() actions
        // are taken below.
        textObject1.GenerateFadeMovementShow(insertTime, removeTime, Ease.OutCubic, Ease.OutCubic, insertDirection, removeDirection);
        TextObject textObject2 = Trailer.CreateText("a", FontType.CorbertRegular);
        // textObject1 is fully set up before serving as the source for CopyTextProperties. Each
        // copy then gets its own x offset: "a" at 1.721 and "hero" at 2.385.
        Trailer.CopyTextProperties(textObject1, textObject2);
        textObject2.transform.localPosition = new Vector3(1.721f, 0, 0);
        textObject2.GenerateFadeMovementShow(insertTime, removeTime, Ease.OutCubic, Ease.OutCubic, insertDirection, removeDirection);
        TextObject textObject3 = Trailer.CreateText("hero", FontType.CorbertRegular);
        Trailer.CopyTextProperties(textObject1, textObject3);
        textObject3.transform.localPosition = new Vector3(2.385f, 0, 0);
        textObject3.GenerateFadeMovementShow(insertTime, removeTime, Ease.OutCubic, Ease.OutCubic, insertDirection, removeDirection);

        float t = 0;

        // The words appear in a quick stagger: "Pick" at 0 s, "a" at 0.1 s and "hero" at 0.12 s.
        // Here t only holds the delay value.
        ActionParallelList showText1 = new ActionParallelList();
        showText1.Add(textObject1.Show());
        t = 0.1f;
        showText1.AddWithDelay(textObject2.Show(), t);
        t = 0.12f;
        showText1.AddWithDelay(textObject3.Show(), t);
        
        // All three words hide together. This list runs 0.1 s after the expansion begins, inside
        // expandSelectedPlayer.
        ActionParallelList removeText1 = new ActionParallelList();
        removeText1.Add(textObject1.Hide());
        removeText1.Add(textObject2.Hide());
        removeText1.Add(textObject3.Hide());

        // The triangle prefab is loaded from Resources by name and cloned. The clone becomes the
        // selection marker kept in the selectedArrow field.
        Triangle triangleRef = Resources.Load("triangle", typeof(Triangle)) as Triangle;

        selectedArrow = (Triangle) Component.Instantiate(triangleRef);
        selectedArrow.Init();
        // The marker's start position is world-space. selectedArrowTargetPos is seeded from it on
        // the line after the shape settings.
        selectedArrow.transform.position = new Vector3(-1.309f, -0.742f, 0);
        // Initial scale is half the target size, with z at 0. showArrow1 grows it from (0.1, 0.05,
        // 0.5) to (0.2, 0.1, 1).
        selectedArrow.transform.localScale = new Vector3(0.2f, 0.1f, 0) * 0.5f;
        // topPos and downPos start at 0. MoveTop in showArrow1 and MoveDown in hideArrow1 then
        // animate them.
        selectedArrow.topPos = 0;
        selectedArrow.downPos = 0;
        selectedArrow.overture = Mathf.PI / 2;
        selectedArrowTargetPos = selectedArrow.transform.position;

        // Reading Renderer.material gives this renderer its own material instance, so the colour
        // change leaves the prefab's shared material untouched.
        selectedArrow.GetComponent<Renderer>().material.color = StyleManager.currentPalette.special;

        float showTime = 0.2f;

        // Over 0.2 s the marker's top grows to 1, its scale doubles, and it rises into place from
        // 0.6 units below. Both end positions are captured now from the position set above.
        ActionParallelList showArrow1 = new ActionParallelList();
        showArrow1.Add(selectedArrow.MoveTop(1, showTime, Ease.InCirc));
        showArrow1.Add(new lemon.ScaleInterpolation(selectedArrow.transform, new Vector3(0.2f, 0.1f, 1) * 0.5f, new Vector3(0.2f, 0.1f, 1), showTime, Ease.OutQuad));
        showArrow1.Add(new lemon.PositionInterpolation(selectedArrow.transform, selectedArrow.transform.position + Vector3.down * 0.6f, selectedArrow.transform.position, showTime, Ease.OutBackSuperLight));

        // The first player grows to scale 0.4 over 0.3 s with an overshooting ease.
        // useCurrentValueAsStart is set, so no start scale is fixed here.
        lemon.ScaleInterpolation scaleSelectedUpwards = new ScaleInterpolation ( PlayerManager.main.allPlayers[0].transform, 0.4f, 0.3f, Ease.OutBack);
        scaleSelectedUpwards.useCurrentValueAsStart = true;
		lemon.ActionParallelList selectFirstPlayer = new ActionParallelList ( );
        selectFirstPlayer.Add (scaleSelectedUpwards);
        selectFirstPlayer.Add (showArrow1);

        // The variable is reused, but the action already added to selectFirstPlayer is a separate
        // object and stays unchanged.
        scaleSelectedUpwards = new ScaleInterpolation ( PlayerManager.main.allPlayers[1].transform, 0.4f, 0.3f, Ease.OutBack);
        scaleSelectedUpwards.useCurrentValueAsStart = true;
        // The previously highlighted player returns to PlayerStats.defaultScale in 0.15 s, half
        // the 0.3 s used for growing the next one.
        lemon.ScaleInterpolation scaleDefault1 = new ScaleInterpolation ( PlayerManager.main.allPlayers[0].transform, PlayerStats.defaultScale, 0.15f, Ease.OutQuad);
        scaleDefault1.useCurrentValueAsStart = true;
		lemon.ActionParallelList selectSecondPlayer = new ActionParallelList ( );
        selectSecondPlayer.Add (scaleSelectedUpwards);
        selectSecondPlayer.Add (scaleDefault1);
        // The marker is pointed at the newly highlighted player's transform instead of getting a
        // new position animation.
        selectSecondPlayer.Add(new SetArrowFollowTargetX(this, PlayerManager.main.allPlayers[1].transform));

        // Player index 2 becomes the chosen hero, stored in the selectedPlayer field. It is the
        // only one of players 0 to 3 that stays on stage during the expansion.
        selectedPlayer = PlayerManager.main.allPlayers[2];

        scaleSelectedUpwards = new ScaleInterpolation ( selectedPlayer.transform, 0.4f, 0.3f, Ease.OutBack);
        scaleSelectedUpwards.useCurrentValueAsStart = true;
        scaleDefault1 = new ScaleInterpolation (PlayerManager.main.allPlayers[1].transform, PlayerStats.defaultScale, 0.15f, Ease.OutQuad);
        scaleDefault1.useCurrentValueAsStart = true;
        lemon.ActionParallelList selectThirdPlayer = new ActionParallelList ( );
        selectThirdPlayer.Add (scaleSelectedUpwards);
        selectThirdPlayer.Add (scaleDefault1);
		selectThirdPlayer.Add(new SetArrowFollowTargetX(this, selectedPlayer.transform));
        
        // The outer contour is a unit square with player-style rounded corners, using 8 segments
        // per corner.
        lemon.flat.QuadRoundedCornersContour outContour = new lemon.flat.QuadRoundedCornersContour ( );
        outContour.width = 1f;
        outContour.height = 1f;
        outContour.cornerRadius = StyleManager.Get().playerRoundness;
        outContour.numSegmentsPerCorner = 8;

        // The inner contour is 0.85 of the outer, leaving a rim of (1 - 0.85) / 2 = 0.075 units on
        // each side, with the corner radius scaled to match.
        float innerScale = 0.85f;

        lemon.flat.QuadRoundedCornersContour inContour = new lemon.flat.QuadRoundedCornersContour ( );
        inContour.width = outContour.width * innerScale;
        inContour.height = outContour.height * innerScale;
        inContour.cornerRadius = StyleManager.Get().playerRoundness * innerScale;
        inContour.numSegmentsPerCorner = 8;

        // The wave shape starts inactive. expandSelectedPlayer activates it and copies the
        // selected player's position onto it just when the wave plays.
        lemon.flat.Shape selectWaveShape = lemon.flat.Shape.GenerateGameObject ( );
        selectWaveShape.name = "select wave";
        selectWaveShape.SetOutContour ( outContour );
        selectWaveShape.SetInContour ( inContour );
        selectWaveShape.transform.ResetLocal ( );
        selectWaveShape.color = StyleManager.currentPalette.special;
        selectWaveShape.transform.localScale = Vector3.one * 0.42f;
        selectWaveShape.gameObject.SetActive ( false );

        // The wave animates both contours to a size of (11, 11) with player roundness over 0.8 s,
        // using the Explosion ease for both size and roundness.
        RoundedQuadrilateralExpand wave = new RoundedQuadrilateralExpand (
          outContour,
          inContour,
          new Vector2 (11f, 11f),
          new Vector2 (11f, 11f),
          StyleManager.Get ( ).playerRoundness,
          StyleManager.Get ( ).playerRoundness,
          time: 0.8f,
          delayIn: 0f,
          styleSize: Ease.Explosion,
          styleRoundness: Ease.Explosion
        );

        // When the expansion begins, the chosen player shrinks back to the default scale with an
        // InBack ease over 0.3 s.
        ScaleInterpolation scaleSelectedDown = new ScaleInterpolation ( selectedPlayer.transform, PlayerStats.defaultScale, 0.3f, Ease.InBack);
        scaleSelectedDown.useCurrentValueAsStart = true;

        // The caption group and stepsCircle shift by the same offset over 0.2 s. textParent moves
        // 1.69 units left, the same x amount.
        Vector3 interpDir = new Vector3 ( -1.69f, -1.4f, 0f );

        PositionInterpolationRelative positionStepsDescriptionUp = new PositionInterpolationRelative(parent.transform, interpDir, 0.2f, Ease.Explosion);
        PositionInterpolationRelative positionStepsCircleUp = new PositionInterpolationRelative(stepsCircle.transform, interpDir, 0.2f, Ease.Explosion);

        PositionInterpolationRelative positionUpGameplayLabel = new PositionInterpolationRelative(textParent.transform, Vector3.left * 1.69f, 0.2f, Ease.Explosion);
        
        float hideTitleTime = 0.2f;

		// The title leaves within 0.2 s: it rises 1.4 units and fades, including its player's
		// front material, while its attack circle widens using 1.4 and 1.2 times its outer radius,
		// and its text label fades out.
		ActionParallelList hideTitle = new ActionParallelList();
        hideTitle.Add(new PositionInterpolationRelative(title.transform, Vector3.up * 1.4f, hideTitleTime, Ease.Explosion));
        hideTitle.Add(new LemonObject.ColorAlphaObjectInterpolation(title, 0, hideTitleTime, Ease.Linear));
        hideTitle.Add(new ColorAlphaMaterialInterpolation(title.m_player.GetFrontRenderer ( ).material, 0, hideTitleTime, Ease.Linear));
        hideTitle.Add(new LemonObject.ColorAlphaObjectInterpolation(title, 0, hideTitleTime, Ease.Linear));
        hideTitle.Add(title.attackCircle.Expand(title.attackCircle.inRadius, title.attackCircle.outRadius, title.attackCircle.outRadius * 1.4f, title.attackCircle.outRadius * 1.2f, hideTitleTime, 1, 0, Ease.OutQuad));
        hideTitle.Add(new DelegateAction ( HackStuff3 ));
        hideTitle.Add(title.textLabel.GenerateFadeOutAction(0.2f, Ease.Explosion));

        // The unchosen players leave the frame. Player 0 moves 4.3 left, player 1 moves 5.3 left
        // 0.04 s later, and player 3 moves 4.3 right. Player 2 is not moved.
        ActionParallelList moveOutPlayers = new ActionParallelList ( );
        moveOutPlayers.Add(new PositionInterpolationRelative(PlayerManager.main.allPlayers[0].transform, Vector3.left * 4.3f, hideTitleTime, Ease.Explosion));
        moveOutPlayers.AddWithDelay(new PositionInterpolationRelative(PlayerManager.main.allPlayers[1].transform, Vector3.left * 5.3f, hideTitleTime, Ease.Explosion), 0.04f);
        moveOutPlayers.Add(new PositionInterpolationRelative(PlayerManager.main.allPlayers[3].transform, Vector3.right * 4.3f, hideTitleTime, Ease.Explosion));

        ActionParallelList changeModePlayers = new ActionParallelList ( );
        changeModePlayers.Add(new SetPlayerModeAction(PlayerManager.main.allPlayers[0], PlayerStats.Mode.Off));
        changeModePlayers.Add(new SetPlayerModeAction(PlayerManager.main.allPlayers[1], PlayerStats.Mode.Off));
        changeModePlayers.Add(new SetPlayerModeAction(PlayerManager.main.allPlayers[3], PlayerStats.Mode.Off));
        changeModePlayers.Add(new ActivateGameObject(PlayerManager.main.allPlayers[0].gameObject, false));
        changeModePlayers.Add(new ActivateGameObject(PlayerManager.main.allPlayers[1].gameObject, false));
        changeModePlayers.Add(new ActivateGameObject(PlayerManager.main.allPlayers[3].gameObject, false));

        ActionParallelList moveAreaOut = new ActionParallelList();
        moveAreaOut.Add(moveOutPlayers);

        // StopMovingArrow is added first in the list. At the same time the marker drops 1.3 units
        // and collapses through MoveDown.
        ActionParallelList hideArrow1 = new ActionParallelList();
        hideArrow1.Add(new DelegateAction ( StopMovingArrow ));
        hideArrow1.Add(new PositionInterpolationRelative(selectedArrow.transform, Vector3.down * 1.3f, hideTitleTime, Ease.Explosion));
        hideArrow1.Add(selectedArrow.MoveDown(1, hideTitleTime, Ease.InCirc));

        // Everything here starts together at 2.3 s in the step, except the caption removal, which
        // is delayed by 0.1 s.
        ActionParallelList expandSelectedPlayer = new ActionParallelList();
        expandSelectedPlayer.Add(scaleSelectedDown);
        expandSelectedPlayer.Add(new ActivateGameObject(selectWaveShape.gameObject, true));
        expandSelectedPlayer.Add(new CopyPositionAction(selectWaveShape.transform, selectedPlayer.transform, false));
        expandSelectedPlayer.Add(wave);
        expandSelectedPlayer.Add(hideTitle);
        expandSelectedPlayer.Add(moveAreaOut);
        expandSelectedPlayer.Add(hideArrow1);
        expandSelectedPlayer.Add(positionStepsDescriptionUp);
        expandSelectedPlayer.Add(positionStepsCircleUp);
        expandSelectedPlayer.Add(positionUpGameplayLabel);
        expandSelectedPlayer.AddWithDelay(removeText1, 0.1f);

        t = 0;

        // stepsCircle goes to a fixed position over 0.4 s from wherever it is when the step
        // starts. At 2.3 s positionStepsCircleUp shifts it again by interpDir.
        PositionInterpolation positionStepsCircleLevel = new PositionInterpolation(stepsCircle.transform, new Vector3(-1.9147f, -1.5129f, 3.694f), 0.4f, Ease.OutCubic);
        positionStepsCircleLevel.useCurrentValueAsStart = true;

        ActionParallelList level1StepAction = new ActionParallelList();
        level1StepAction.Add(new DelegateAction ( OnNextStep ));
        level1StepAction.Add(positionStepsCircleLevel);
        level1StepAction.Add(updateCountDownAction);

        t += 0.3f;
		level1StepAction.AddWithDelay(showText1, t);
        t += 0.6f;
        level1StepAction.AddWithDelay(selectFirstPlayer, t);
        t += 0.6f;
        level1StepAction.AddWithDelay(selectSecondPlayer, t);
        t += 0.4f;
        level1StepAction.AddWithDelay(selectThirdPlayer, t);
        t += 0.4f;
        level1StepAction.AddWithDelay(expandSelectedPlayer, t);

        return level1StepAction;
      }

      /// <summary>
      /// Returns a parallel list timed by the running total t. Caption, game state and StartGame at
      /// 0.14 s, HackStuff2 at 0.24 s, replay at 0.64 s, countdown at 0.84 s, carousel at 5.34 s,
      /// scenario slide at 5.74 s, time multiplier at 10.64 s, caption restore at 13.44 s. Loading
      /// the level and replay, blocking enemies, creating the carousel and prewarming it all happen
      /// during this call.
      /// </summary>
      lemon.Action GenerateSurviveAction()
      {
        // Survive as many levels
        Vector3 insertDirection = Vector3.left * 0.6f;
        float insertTime = 0.4f;
        float removeTime = insertTime;
        Vector3 removeDirection = Vector3.down * 0.6f;

        // The caption group is parented under textParent like the pick-a-hero caption, with its
        // own local offset.
        Transform parent = new GameObject("Survive as many levels as you can").transform;
        parent.parent = textParent;
        parent.ResetLocal();
        parent.transform.localPosition = new Vector3(-2.9f, -5.84f, 4.68f);

        TextObject textObject1 = Trailer.CreateText("Survive as many levels", FontType.CorbertRegular);
        textObject1.transform.parent = parent;
        textObject1.transform.localPosition = new Vector3(0, 0, 0);
        textObject1.textMesh.anchor = TextAnchor.MiddleLeft;
        textObject1.textMesh.fontSize = 100;
        textObject1.transform.localScale = Vector3.one * 0.25f * 0.3f;
        // GenerateFadeMovementShow3 receives the same shape of arguments as the pick-a-hero words,
        // but here the removal distance is 0.6 and removeTime equals insertTime.
        textObject1.GenerateFadeMovementShow3(insertTime, removeTime, Ease.OutCubic, Ease.OutCubic, insertDirection, removeDirection);
        TextObject textObject2 = Trailer.CreateText("as you can", FontType.CorbertRegular);
        Trailer.CopyTextProperties(textObject1, textObject2);
        textObject2.transform.localPosition = new Vector3(8.55f, 0, 0);
        textObject2.GenerateFadeMovementShow3(insertTime, removeTime, Ease.OutCubic, Ease.OutCubic, insertDirection, removeDirection);
        TextObject textObject3 = Trailer.CreateText("as", FontType.CorbertRegular);
        Trailer.CopyTextProperties(textObject1, textObject3);
        textObject3.transform.localPosition = new Vector3(2.866f, 0, 0);
        textObject3.GenerateFadeMovementShow3(insertTime, removeTime, Ease.OutCubic, Ease.OutCubic, insertDirection, removeDirection);
        TextObject textObject4 = Trailer.CreateText("far", FontType.CorbertRegular);
        Trailer.CopyTextProperties(textObject1, textObject4);
        textObject4.transform.localPosition = new Vector3(3.898f, 0, 0);
        textObject4.GenerateFadeMovementShow3(insertTime, removeTime, Ease.OutCubic, Ease.OutCubic, insertDirection, removeDirection);
        // This CreateText overload takes a second string; the shown text is "as".
        TextObject textObject5 = Trailer.CreateText("as", "as2", FontType.CorbertRegular);
        Trailer.CopyTextProperties(textObject1, textObject5);
        textObject5.transform.localPosition = new Vector3(8.652f, 0, 0);
        textObject5.GenerateFadeMovementShow3(insertTime, removeTime, Ease.OutCubic, Ease.OutCubic, insertDirection, removeDirection);
        TextObject textObject6 = Trailer.CreateText("you", FontType.CorbertRegular);
        Trailer.CopyTextProperties(textObject1, textObject6);
        textObject6.transform.localPosition = new Vector3(9.684f, 0, 0);
        textObject6.GenerateFadeMovementShow3(insertTime, removeTime, Ease.OutCubic, Ease.OutCubic, insertDirection, removeDirection);
        TextObject textObject7 = Trailer.CreateText("can", FontType.CorbertRegular);
        Trailer.CopyTextProperties(textObject1, textObject7);
        textObject7.transform.localPosition = new Vector3(11.268f, 0, 0);
        textObject7.GenerateFadeMovementShow3(insertTime, removeTime, Ease.OutCubic, Ease.OutCubic, insertDirection, removeDirection);

        // The footnote uses a smaller scale (0.032 against 0.075) and sits 0.88 units below the
        // caption line. Its show is given only an upward offset of 0.1.
        TextObject asterisk = Trailer.CreateText("*Over 300 beautifully challenging handcrafted levels + epic bosses", FontType.CorbertRegular);
        asterisk.transform.parent = parent;
        asterisk.transform.localPosition = new Vector3(0.58f, -0.88f, 0);
        asterisk.textMesh.anchor = TextAnchor.MiddleLeft;
        asterisk.textMesh.fontSize = 100;
        asterisk.transform.localScale = Vector3.one * 0.032f;
        asterisk.GenerateFadeMovementShow3(insertTime, removeTime, Ease.OutCubic, Ease.OutCubic, Vector3.up * 0.1f);

        // "as you can" slides from x 8.55 to 8.8 to make room for the asterisk that is appended to
        // the first part 0.15 s later.
        PositionInterpolation posFar = new PositionInterpolation(textObject2.transform, new Vector3(8.8f, 0, 0), 0.2f, Ease.OutQuad);
        posFar.useCurrentValueAsStart = true;

        ActionParallelList changeTheSameLetters = new ActionParallelList();
        changeTheSameLetters.Add(posFar);
        changeTheSameLetters.AddWithDelay(new TextMeshSetText(textObject1.textMesh, "Survive as many levels*"), 0.15f);

        // The text change runs first, then a 0.1 s pause, then the footnote appears. insert1
        // starts this 8.2 s after it begins, which is 8.34 s into the step.
        ActionList changeSurvive = new ActionList();
        changeSurvive.Add(changeTheSameLetters);
        changeSurvive.Add(new WaitAction(0.1f));
        changeSurvive.Add(asterisk.Show());

        PositionInterpolation posFar2 = new PositionInterpolation(textObject2.transform, new Vector3(8.55f, 0, 0), 0.2f, Ease.OutQuad);
        posFar2.useCurrentValueAsStart = true;

        // The caption text and the 8.55 position are restored together, and after that the
        // footnote hides.
        ActionParallelList changeTheSameLettersBack = new ActionParallelList();
        changeTheSameLettersBack.Add(new TextMeshSetText(textObject1.textMesh, "Survive as many levels"));
        changeTheSameLettersBack.Add(posFar2);
        
        ActionList restoreSurvive = new ActionList();
        restoreSurvive.Add(changeTheSameLettersBack);
        restoreSurvive.Add(asterisk.Hide());

        float t = 0;

        ActionParallelList insert1 = new ActionParallelList();
        insert1.Add(textObject1.Show());
        insert1.Add(textObject2.Show());

        insert1.AddWithDelay(changeSurvive, 8.2f);

        // hideSurviveAsManyLevels is stored in a field and not scheduled here; it hides both
        // caption parts together.
        hideSurviveAsManyLevels = new ActionParallelList();
        hideSurviveAsManyLevels.Add(textObject1.Hide());
        hideSurviveAsManyLevels.Add(textObject2.Hide());

        // The scenario area, the players and the enemies slide 12 units left over 0.8 s. When the
        // slide ends, the scenario area is placed 200 units left.
        Vector3 moveOut = Vector3.left * 12f;
        ActionParallelList changeScenario = new ActionParallelList ( );
        changeScenario.name = "moveOutScenario";
        changeScenario.Add(new PositionInterpolationRelative(Game.Get().GetScenarioArea ( ).transform, moveOut, 0.8f, Ease.OutQuad));
        changeScenario.Add(new PositionInterpolationRelative(PlayerManager.main.transform, moveOut, 0.8f, Ease.OutQuad));
        changeScenario.Add(new PositionInterpolationRelative(EnemyManager.main.transform, moveOut, 0.8f, Ease.OutQuad));
        changeScenario.AddWithDelay(new SetPositionAction(Game.Get().GetScenarioArea ( ).transform, Vector3.left * 200f, false), 0.8f);

        // Replay stuf

        const string saveFile = "Trailer/TrailerBWFSwappersS4";
        // PreloadData returns a handle. playReplay passes that handle back before replaying from
        // time 0, so the loaded data is used when the action runs.
        int loadReplay = ReplayManager.main.PreloadData(saveFile);

        ActionList playReplay = new ActionList();
        playReplay.Add(ReplayManager.main.GenerateUsePreloadDataAction(loadReplay));
        playReplay.Add(ReplayManager.main.GenerateReplayFromSaveAction(0f));

        var scenarioArea = Game.Get().GetScenarioArea();
        // Enemy blocking is set and the level is loaded now. LoadWorldLevel takes the last world
        // (count - 1) and the value 10. The scenario size then comes from the loaded level's
        // squareSize.
        EnemyManager.main.block = true;
        var saveLevel = SaveLoadLevel.LoadLevel ( "waves/trailer/TrailerBWFSwappersS" );
        Game.coopWaves.levelSchedulerListWorlds.LoadWorldLevel ( Game.coopWaves.levelSchedulerListWorlds.GetNumWorlds ( ) - 1, 10, GameManagersSet.main );
        scenarioArea.DetermineNextSize ( saveLevel.squareSize );

        int numReplays = 5;
        
        // Five replay entries, each with a level path, replay path and start time. Every pitch
        // entry ends up 0, since new float arrays start at zero.
        ReplayScenario.ReplayInfo[] replays = new ReplayScenario.ReplayInfo[numReplays];

        float[] repPitch = new float[numReplays];
        float[] wavePitch = new float[numReplays];
      replays[0] = new ReplayScenario.ReplayInfo ( );
      replays[0].levelPath = "waves/trailer/TrailerBWFTracers";
      replays[0].replayPath = "/Trailer/TrailerBWFTracers";
      replays[0].startTime = 4.5f;
      repPitch[0] = 0f;
      wavePitch[0] = 0f;
      replays[1] = new ReplayScenario.ReplayInfo ( );
      replays[1].levelPath = "waves/trailer/TrailerBWFMissile";
      replays[1].replayPath = "/Trailer/TrailerBWFMissiles";
      replays[1].startTime = 5.7f;
      repPitch[1] = 0f;
      wavePitch[1] = 0f;
      replays[2] = new ReplayScenario.ReplayInfo ( );
      replays[2].levelPath = "waves/trailer/FollowerTrailBoss";
      replays[2].replayPath = "/Trailer/TrailerBWFShadowSnake";
      replays[2].startTime = 6.7f;
      repPitch[1] = 0f;
      wavePitch[2] = 0f;
      replays[3] = new ReplayScenario.ReplayInfo ( );
      replays[3].levelPath = "waves/trailer/ghostInvasion";
      replays[3].replayPath = "/Trailer/TrailerBWFGhost4pPlan";
      replays[3].startTime = 2.7f;
      repPitch[3] = 0f;
      wavePitch[3] = 0f;
      replays[4] = new ReplayScenario.ReplayInfo ( );
      replays[4].levelPath = "waves/trailer/SuddenBombBoss";
      replays[4].replayPath = "/Trailer/TrailerBWFSuddenBomb4p7";
      replays[4].startTime = 1.2f;
      repPitch[3] = 0f;
      wavePitch[4] = 0f;
      // suddenGif selects carousel scale 7 and a zero local position, instead of scale 6 and a
      // small 0.2469 upward offset.
      float scale = suddenGif ? 7 : 6;

		  // The carousel settings are assigned before Init receives the replay list. Prewarm is
		  // executed right away during this call, while Show is scheduled later through
		  // ExecuteAction.
		  m_replaysCarrousel = ReplaysCarrousel.GenerateObject();
      m_replaysCarrousel.showMode = ReplaysCarrousel.ShowMode.Expose;
      m_replaysCarrousel.showTime = 3.2f;
      m_replaysCarrousel.timeBetweenReplaysFactor = 0.8f;
      m_replaysCarrousel.scaleTarget = scale;
      m_replaysCarrousel.mandangaLoca = true;
		  m_replaysCarrousel.Init(replays, repPitch, wavePitch);
      m_replaysCarrousel.transform.localScale = Vector3.one * 0.672f;
      m_replaysCarrousel.transform.localPosition = Vector3.up * 0.2469f;
      if (suddenGif)
      {
        m_replaysCarrousel.transform.localPosition = Vector3.zero;
      }
		  m_replaysCarrousel.Prewarm().Execute();

        // The countdown is parented to the main camera, 8 units in front and 0.15 up. Its show
        // runs with timeFactor 1.8.
        PlayCountDown playCountDown = (Component.Instantiate(GamePrefabs.Get().playCountDown) as PlayCountDown);
        playCountDown.transform.SetParentAndReset ( Camera.main.transform );
        playCountDown.transform.localPosition = new Vector3 ( 0f, 0.15f, 8f );
        playCountDown.Init ( );

        ActionParallelList showPlayCountDown = new ActionParallelList();
        showPlayCountDown.timeFactor = 1.8f;
        showPlayCountDown.Add(playCountDown.Show ( ));

        // The palette's special colour is kept but its alpha is replaced with the background-info
        // alpha.
        Color c = StyleManager.currentPalette.special;
        c = new Color(c.r, c.g, c.b, StyleManager.Get( ).GetBackgroundInfoAlpha ( ));

        Triangle triangleRef = Resources.Load("triangle", typeof(Triangle)) as Triangle;

        // A second triangle is cloned from the same prefab, rotated 270 degrees about z and tinted
        // with that colour.
        Triangle arrow2 = (Triangle) Component.Instantiate(triangleRef);
        arrow2.Init();
        arrow2.transform.position = new Vector3(-0.5f, 0f, 0.2f) + Vector3.up;

        arrow2.transform.Rotate(Vector3.forward * 270f);
        arrow2.GetComponent<Renderer>().material.color = c;
        arrow2.topPos = 0;
        arrow2.downPos = 0;
        arrow2.overture = Mathf.PI * 0.3f;

        ActionParallelList hidedArrow2 = new ActionParallelList();
        hidedArrow2.Add(new Triangle.SetEdgeAction(arrow2, Vertical.Top, 0f));
        hidedArrow2.Add(new Triangle.SetEdgeAction(arrow2, Vertical.Down, 0f));

        ActionParallelList showArrow2 = new ActionParallelList();
        showArrow2.Add(hidedArrow2);
        showArrow2.Add(arrow2.MoveTop(1.2f, 0.3f, Ease.OutBack));
        showArrow2.Add(new DelayedAction(arrow2.MoveDown(1.2f, 0.2f, Ease.InCirc), 0.4f));

        // The pause effect pushes the carousel 1.58 units along z over 0.4 s, and the unpause
        // effect moves it back by the same amount over 0.2 s. Pairing them returns it to its
        // start. Both are kept in fields.
        Vector3 back = Vector3.forward * 1.58f;
        m_pauseEffect = new ActionParallelList ( );
        m_pauseEffect.Add(m_replaysCarrousel.GeneratePauseAction ( ));
        m_pauseEffect.Add(new PositionInterpolationRelative(m_replaysCarrousel.transform, back, 0.4f, Ease.OutCubic));   

        m_unpauseEffect = new ActionParallelList();
        m_unpauseEffect.Add(m_replaysCarrousel.GenerateResumeAction());
        m_unpauseEffect.Add(new PositionInterpolationRelative(m_replaysCarrousel.transform, -back, 0.2f, Ease.OutCubic));

        t = 0f;

        // OnNextStep runs before the countdown update.
        ActionList feedbackShortButPreserveCountDown = new ActionList();
        feedbackShortButPreserveCountDown.Add(new DelegateAction ( OnNextStep ));
        feedbackShortButPreserveCountDown.Add(updateCountDownAction);

        // A fresh GameObject serves as the handle shared by the multiply and finish actions. The
        // factor 0.2 brackets a 0.04 s wait.
        GameObject dummyGameObject = new GameObject ( );
        ActionList delayedClockMultiplier = new ActionList();
        delayedClockMultiplier.Add(new MultiplyTimeAction(dummyGameObject, 0.2f));
        delayedClockMultiplier.Add(new WaitAction(0.04f));
        delayedClockMultiplier.Add(new FinishTimeMultiplierAction(dummyGameObject));

        ActionParallelList delayStart = new ActionParallelList();
        delayStart.Add ( feedbackShortButPreserveCountDown );
        t += 0.14f;
        delayStart.AddWithDelay(insert1, t);
        // The caption, the InGame state and StartGame share the 0.14 s offset, so they begin
        // together.
        delayStart.AddWithDelay ( new Game.SetStateAction ( Game.State.InGame ), t );
        delayStart.AddWithDelay(Game.Get().StartGame(), t);

        t += 0.1f;

        delayStart.AddWithDelay(new DelegateAction ( HackStuff2 ), t);
        t += 0.4f;
        delayStart.AddWithDelay(playReplay, t);
        t += 0.2f;
        delayStart.AddWithDelay(showPlayCountDown, t);
        t += 4.5f;
        delayStart.AddWithDelay(new ExecuteAction(m_replaysCarrousel.Show()), t);
        t += 0.4f;
        delayStart.AddWithDelay(changeScenario, t);
        // The 4.9 s wait starting at 5.74 s ends at 10.64 s, where the time multiplier is
        // scheduled.
        delayStart.AddWithDelay(new WaitAction(4.9f), t);
        t += 4.9f;
        delayStart.AddWithDelay(delayedClockMultiplier, t);
        t += 2.8f;
        delayStart.AddWithDelay(restoreSurvive, t);
        // The 8.4 s wait added at 13.44 s runs until 21.84 s.
        delayStart.AddWithDelay(new WaitAction(8.4f), t);

        return delayStart;
      }

      /// <summary>
      /// Mutes sound effects by setting the shared player's volume to 0.
      /// </summary>
      void HackStuffFinal()
      {
        SoundEffectPlayer.main.volume = 0f;
      }
		}
	}
}
