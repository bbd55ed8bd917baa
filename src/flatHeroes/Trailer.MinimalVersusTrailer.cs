/*
 * Builds and runs a scripted versus-mode trailer as one parallel action list whose children start
 * at hand-tuned delays. The constructor loads the first arena, creates the platform flip actions,
 * floating text labels, camera moves, zone, pickup and per-player appear actions, then queues
 * everything against a running time offset. OnStart configures the game mode, pickup and zone just
 * before playback, and OnFinish sets a shield mode on the way out. The delegate callbacks
 * HackStuff and ShowZone run mid-timeline to place the players and reveal the zone.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;


namespace flatHeroes
{
	public partial class Trailer : lemon.ActionList
	{
		//------------------------------------------------------------------------------
		private partial class MinimalVersusTrailer : lemon.ActionParallelList
		{
            /// <summary>
            /// All children are queued here with AddWithDelay, so their offsets count from the
            /// start of this parallel list and not from each other.
            /// </summary>
            public MinimalVersusTrailer()
            {
                // The level is loaded here so that its ScenarioArea and platforms exist when the
                // rotation actions below capture their transforms; OnStart loads level 0 again
                // before playback.
                var scheduler = Game.versusBattles.levelSchedulerProgessiveArenas;
                scheduler.LoadLevel(0, GameManagersSet.main);
                ScenarioArea scenario = Object.FindObjectOfType<ScenarioArea>();
                // Platforms are created up front because GetPlatforms is read right away; indexes
                // 0 to 5 below need at least six platforms.
                scenario.c_scenarioPlatforms.PreCreatePlatforms(true);
                var plats = scenario.c_scenarioPlatforms.GetPlatforms();

                // Each platform flips 180 degrees around the x axis in 0.2 seconds, and all six
                // flips run together as one parallel action.
                float dt = .2f;
                var easeType = lemon.Ease.OutSin;

                var parallelRotations = new lemon.ActionParallelList();
                parallelRotations.Add(new lemon.RotationInterpolation(plats[0].twoSidedMesh.transform, Vector3.right * 180, dt, easeType));
                parallelRotations.Add(new lemon.RotationInterpolation(plats[1].twoSidedMesh.transform, Vector3.right * 180, dt, easeType));
                parallelRotations.Add(new lemon.RotationInterpolation(plats[2].twoSidedMesh.transform, Vector3.right * 180, dt, easeType));
                parallelRotations.Add(new lemon.RotationInterpolation(plats[3].twoSidedMesh.transform, Vector3.right * 180, dt, easeType));
                parallelRotations.Add(new lemon.RotationInterpolation(plats[4].twoSidedMesh.transform, Vector3.right * 180, dt, easeType));
                parallelRotations.Add(new lemon.RotationInterpolation(plats[5].twoSidedMesh.transform, Vector3.right * 180, dt, easeType));


                // Every label hangs under this parent, so its 0.55 scale multiplies into the
                // children: a big label at 0.25 * 0.3 = 0.075 ends up near 0.041 in world units.
                Transform textParent = new GameObject("text parent").transform;
                textParent.position = new Vector3(0, .30999997f, 1.12f);
                textParent.localScale = Vector3.one * 0.55f;

                // This offset is shared by most labels' show and hide motion; dominate and
                // outsmart use a stronger 0.4 downward offset instead.
                Vector3 textMovementDirection = Vector3.down * 0.3f;

                // Each group parent is reset and then offset, so the labels under it keep their
                // local offsets relative to one anchor point.
                Transform playParent = new GameObject("PlayParent").transform;
                playParent.parent = textParent;
                playParent.ResetLocal();
                playParent.localPosition = new Vector3(-3.3f, -10.6f);

                // play and smash share the same local position, so smash is shown only as play is
                // hidden.
                TextObject play = CreateText("play with", FontType.CorbertMedium);
                play.transform.parent = playParent;
                play.transform.localPosition = new Vector3(0, .644f, 0);
                play.textMesh.fontSize = 240;
                play.transform.localScale = Vector3.one * 0.25f * 0.3f;
                play.GenerateFadeMovementShow(.6f, .2f, lemon.Ease.OutCubic, lemon.Ease.OutQuintic, textMovementDirection, Vector3.down);
                
                TextObject smash = CreateText("smash", FontType.CorbertMedium);
                smash.transform.parent = playParent;
                smash.transform.localPosition = new Vector3(0, .644f, 0);
                smash.textMesh.fontSize = 240;
                smash.transform.localScale = Vector3.one * 0.25f * 0.3f;
                // Unlike play, smash uses Explosion easing on the first curve and Vector3.up as
                // the second direction.
                smash.GenerateFadeMovementShow(.3f, .2f, lemon.Ease.Explosion, lemon.Ease.OutCubic, textMovementDirection, Vector3.up);

                TextObject friends = CreateText("your friends", FontType.CorbertRegular);
                friends.transform.parent = playParent;
                friends.transform.localPosition = new Vector3(2.53f, -.6f, 0);
                friends.transform.localScale = Vector3.one * 0.1f;
                friends.textMesh.fontSize = 86;
                friends.GenerateFadeMovementShow(.6f, .4f, lemon.Ease.OutCubic, lemon.Ease.OutCubic, textMovementDirection, Vector3.up);


                // dominate and mechanics form a second group; within this constructor they are
                // only given hide actions, at the very end of the timeline.
                Transform dominateParent = new GameObject("dominateParent").transform;
                dominateParent.parent = textParent;
                dominateParent.ResetLocal();
                dominateParent.localPosition = new Vector3(8.9f, -3.32f);

                TextObject dominate = CreateText("dominate", FontType.CorbertMedium);
                dominate.transform.parent = dominateParent;
                dominate.transform.localPosition = new Vector3(0, .844f, 0);
                dominate.transform.localScale = Vector3.one * 0.25f * 0.3f;
                dominate.textMesh.fontSize = 240;
                dominate.GenerateFadeMovementShow(.6f, .6f, lemon.Ease.Explosion, lemon.Ease.Explosion, Vector3.down * 0.4f, Vector3.up);

                TextObject mechanics = CreateText("mechanics", FontType.CorbertRegular);
                mechanics.transform.parent = dominateParent;
                mechanics.transform.localPosition = new Vector3(.657f, -.6f, 0);
                mechanics.transform.localScale = Vector3.one * 0.1f;
                mechanics.textMesh.fontSize = 86;
                mechanics.GenerateFadeMovementShow(.6f, .4f, lemon.Ease.OutCubic, lemon.Ease.OutCubic, textMovementDirection, Vector3.up);


                // outsmart and game form a third group, also hidden at the end together with the
                // dominate group.
                Transform outsmartParent = new GameObject("outsmartParent").transform;
                outsmartParent.parent = textParent;
                outsmartParent.ResetLocal();
                outsmartParent.localPosition = new Vector3(-10.07f, 0);

                TextObject outsmart = CreateText("outsmart", FontType.CorbertMedium);
                outsmart.transform.parent = outsmartParent;
                outsmart.transform.localPosition = new Vector3(0, .844f, 0);
                outsmart.transform.localScale = Vector3.one * 0.25f * 0.3f;
                outsmart.textMesh.fontSize = 240;
                outsmart.GenerateFadeMovementShow(.6f, .6f, lemon.Ease.Explosion, lemon.Ease.Explosion, Vector3.down * 0.4f, Vector3.up);

                TextObject game = CreateText("game", FontType.CorbertRegular);
                game.transform.parent = outsmartParent;
                game.transform.localPosition = new Vector3(2.284f, -.226f, 0);
                game.transform.localScale = Vector3.one * 0.1f;
                game.textMesh.fontSize = 86;
                game.GenerateFadeMovementShow(.6f, .4f, lemon.Ease.OutCubic, lemon.Ease.OutCubic, textMovementDirection, Vector3.up);




                // The camera jumps to (-0.69, -5.9, -8); the relative moves then add to it in
                // turn: +4.82 x gives x 4.13, +3.5 y gives y -2.4, then (-8, +2) gives (-3.87,
                // -0.4), then +2 y gives y 1.6, assuming each move finishes before the next
                // begins.
                lemon.SetPositionAction camSetPos = new lemon.SetPositionAction(Camera.main.transform, new Vector3(-.69f, -5.9f, 0) - Vector3.forward * 8, false);
                lemon.PositionInterpolationRelative camLeftToTitle = new lemon.PositionInterpolationRelative(Camera.main.transform, Vector3.right * 4.82f, .8f, lemon.Ease.InOutQuad);
                lemon.PositionInterpolationRelative camBottom = new lemon.PositionInterpolationRelative(Camera.main.transform, Vector3.up * 3.5f, .8f, lemon.Ease.InOutQuad);
                lemon.PositionInterpolationRelative camGoLeft = new lemon.PositionInterpolationRelative(Camera.main.transform, Vector3.left * 8 + Vector3.up * 2, 2.5f, lemon.Ease.InOutQuad);
                lemon.PositionInterpolationRelative camGoUp = new lemon.PositionInterpolationRelative(Camera.main.transform, Vector3.up * 2, 1f, lemon.Ease.InOutQuad);

                // The zone is created hidden and inactive and then shown by ShowZone; its size,
                // timing and position are set in OnStart.
                m_zone = Zone.GenerateGameObject();
                m_zone.SetState(Zone.State.Deactive);
                m_zone.transform.localPosition = Vector3.forward * 0.01f;
                m_zone.gameObject.SetActive(false);

                // The pickup stays inactive until OnStart activates it and sets its appear time
                // from pickupAppear.
                pickUp = PickUp.GenerateObject();
                pickUp.gameObject.name = "pickup trailer";
                pickUp.gameObject.SetActive(false);

                m_powHandler = new GameObject("pow handler").transform;
                m_powHandler.localPosition = new Vector3(-17, 25.41f, -128);


                // The first child queued moves all players to the center, 1.65 apart, over 0.2
                // seconds.
                PlacePlayersOnCenter s = new PlacePlayersOnCenter();
                s.overrideSpaceBetweenPlayers = 1.65f;
                s.moveTime = .2f;


                // intervalAppear staggers the start of each later player's appear actions by 0.08
                // seconds; player 0 and player 1 both start with no extra delay.
                float intervalAppear = 0;
                float intervalAppearDif = 0.08f;

                float initTime = .2f;
                float initTimeAppear = .5f;

                // set1 turns off every player's speed lines at one moment, set2 brings in player
                // 0, and set3 brings in the other players a second later.
                var set1 = new lemon.ActionParallelList();
                var set2 = new lemon.ActionParallelList();

                set1.Add(PlayerManager.main.allPlayers[0].c_speedLines.TurnOff());
                // Starting from the current scale matters because HackStuff sets every player to
                // scale zero in the same frame that set1 runs, so the scale-up grows from nothing.
                var conf01 = new lemon.ScaleInterpolation(PlayerManager.main.allPlayers[0].transform, PlayerStats.defaultScale, initTime, lemon.Ease.OutQuad);
                conf01.useCurrentValueAsStart = true;
                set2.AddWithDelay(conf01, intervalAppear);
                set2.AddWithDelay(new lemon.PositionInterpolationRelative(PlayerManager.main.allPlayers[0].transform, Vector3.up * .2f, initTime, lemon.Ease.InOutBackLight), intervalAppear);
                // Speed lines come back and the player unfreezes only once the scale-up duration
                // has passed.
                set2.AddWithDelay(PlayerManager.main.allPlayers[0].c_speedLines.TurnOn(), initTime);
                set2.AddWithDelay(new UnFreezePlayerAction(PlayerManager.main.allPlayers[0]), initTime);

                var set3 = new lemon.ActionParallelList();

                // When there is only one player the loop body never runs, so the division by
                // numPlayers - 1 below is never reached with a zero divisor.
                for (int i = 1; i < PlayerManager.numPlayers; i++)
                {
                    set1.Add(PlayerManager.main.allPlayers[i].c_speedLines.TurnOff());

                    // Appear time is spread linearly from 0.2 to 0.5 seconds; with four players, i
                    // = 1, 2 and 3 gives t = 1/3, 2/3 and 1, so times are 0.3, 0.4 and 0.5.
                    var t = (float)i / (float)(PlayerManager.numPlayers - 1);
                    var time = Mathf.Lerp(initTime, initTimeAppear , t);

                    var conf1 = new lemon.ScaleInterpolation(PlayerManager.main.allPlayers[i].transform, PlayerStats.defaultScale, time, lemon.Ease.OutQuad);
                    conf1.useCurrentValueAsStart = true;
                    set3.AddWithDelay(conf1, intervalAppear);
                    set3.AddWithDelay(new lemon.PositionInterpolationRelative(PlayerManager.main.allPlayers[i].transform, Vector3.up * .2f, time, lemon.Ease.InOutBackLight), intervalAppear);
                    set3.AddWithDelay(PlayerManager.main.allPlayers[i].c_speedLines.TurnOn(), time);
                    set3.AddWithDelay(new UnFreezePlayerAction(PlayerManager.main.allPlayers[i]), time);
                    intervalAppear += intervalAppearDif;
                }

                // Players 1 and 3 get controller index -3 and have their AI brain removed, so the
                // scripted jump and shoot actions drive them through their AI interface; this
                // needs at least four players.
                PlayerManager.main.allPlayers[1].SetControllerIndex(-3);
                Object.Destroy(PlayerManager.main.allPlayers[1].gameObject.GetComponent<PlayerAIBrain>());
                var ai1 = PlayerManager.main.allPlayers[1].gameObject.GetComponent<PlayerAIInterface>();
                lemon.Action jump = new AIJumpAction(ai1, -6.5f, true);

                PlayerManager.main.allPlayers[3].SetControllerIndex(-3);
                Object.Destroy(PlayerManager.main.allPlayers[3].gameObject.GetComponent<PlayerAIBrain>());
                var ai3 = PlayerManager.main.allPlayers[3].gameObject.GetComponent<PlayerAIInterface>();
                lemon.Action attack = new AIShootAction(ai3, new Vector3(-2.53f, -1.24f));

                // acum is the running start time in seconds; for example, set2 starts at 2 + 1 +
                // 0.2 = 3.2 and the play label shows at 4.2.
                float acum = 0;

                Add(s); // move all player to center

                
                // StartGame is queued with zero delay, alongside the move to center.
                AddWithDelay(Game.Get().StartGame(), acum);
                acum += 2f; // the camera is moving to the first position

                // At 2 seconds set1, HackStuff and the camera jump all fire together, so players
                // are hidden and frozen before the camera cuts to the new shot.
                AddWithDelay(set1, acum);

                AddWithDelay(new lemon.DelegateAction(HackStuff), acum);

                AddWithDelay(camSetPos, acum);

                acum += 1; // wait next scene

                acum += .2f; // empieza a aparecer
                AddWithDelay(set2, acum);

                acum += 1;  // play with TEXT
                AddWithDelay(play.Show(), acum);

                // set3 starts together with the play label, one second after set2.
                AddWithDelay(set3, acum);

                acum += 1; // your friends TEXT
                AddWithDelay(friends.Show(), acum);

                acum += 1; // the camera says LOOK AT THIS
                // The jump starts at 6.2 seconds, and smash replaces play at 7.9.
                AddWithDelay(jump, acum);

                acum += 1.7f; // the ai does a jump

                AddWithDelay(play.Hide(), acum);
                AddWithDelay(smash.Show(), acum);

                acum += .7f;
                // The camera pans right at 8.6 seconds and takes 0.8 seconds, finishing before the
                // zone and platform flips at 9.8.
                AddWithDelay(camLeftToTitle, acum);

                acum += 1.2f; // TITLE UP
                AddWithDelay(smash.Hide(), acum);
                AddWithDelay(friends.Hide(), acum);

                AddWithDelay(new lemon.DelegateAction(ShowZone), acum);

                AddWithDelay(parallelRotations, acum);

                acum += 1; // look at this

                AddWithDelay(camBottom, acum); // camera look at the titles

                // These separate steps add 3.1 seconds with nothing scheduled, so camGoLeft starts
                // at 13.9 seconds.
                acum += .8f;
                acum += 0.8f;

                acum += .5f;

                acum += 1;

                AddWithDelay(camGoLeft, acum);

                acum += 1.5f;

                AddWithDelay(attack, acum);

                // Player 0 is slowed to 0.3 at 15.6 seconds and returns to normal at 15.9, shortly
                // after the shot at 15.4.
                acum += 0.2f; // slow down time a bit
                AddWithDelay(new lemon.MultiplyTimeAction(PlayerManager.main.allPlayers[0], 0.3f), acum);

                acum += .3f;
                AddWithDelay(new lemon.FinishTimeMultiplierAction(PlayerManager.main.allPlayers[0]), acum);

                acum++; // the powerup have time to appear
                // pickupAppear ends up at 16.9 seconds; OnStart copies it to both the pickup's
                // minimum and maximum appear times, so the pickup shows at that fixed moment.
                pickupAppear = acum;
                AddWithDelay(camGoUp, acum);
                AddWithDelay(new SetLogoMode(TestSettings.LogoMode.OnPlayerAttack), acum);

                // These four hides run at the final offset together with the last camera move and
                // the logo mode change.
                AddWithDelay(game.Hide(), acum);
                AddWithDelay(outsmart.Hide(), acum);
                AddWithDelay(dominate.Hide(), acum);
                AddWithDelay(mechanics.Hide(), acum);
            }

            /// <summary>
            /// Runs at the 2 second mark, placing each player at a fixed spot, resetting rotation,
            /// shrinking it to zero scale and freezing it so the set2 and set3 actions can grow and
            /// release it.
            /// </summary>
            void HackStuff() // I need the player to look this : (
            {
                // The camera manager is turned off at this point, and every camera move in the
                // timeline is queued at or after this moment.
                lemon.CameraManager.Get().enabled = false;

                // One position per player; the loop indexes this array up to numPlayers, so it
                // holds four entries for four players.
                var pos = new Vector3[]{
                    new Vector3(-1.55f, -7.1f),
                    new Vector3(1.36f, -7.1f),
                    new Vector3(1.29f, -3.12f),
                    new Vector3(-4.82f, -1.08f),
                };

                for (int i = 0; i < PlayerManager.numPlayers; i++)
				{
                    PlayerManager.main.allPlayers[i].transform.position = pos[i];
                    PlayerManager.main.allPlayers[i].transform.rotation = Quaternion.identity;
                    PlayerManager.main.allPlayers[i].transform.localScale = Vector3.zero;
                    PlayerManager.main.allPlayers[i].Freeze();

				}
                PlayerManager.main.allPlayers[3].YouAreAwesomeNow();
            }

            /// <summary>
            /// Called from the timeline at 9.8 seconds, in the same moment as the platform flips
            /// and the smash and friends hides.
            /// </summary>
            void ShowZone()
            {
                m_zone.SetState(Zone.State.Showing);
                m_zone.gameObject.SetActive(true);
            }

            /// <summary>
            /// Settings are applied here, right before base.OnStart starts the queued children, so
            /// the game begins with these flags in place.
            /// </summary>
            protected override void OnStart()
            {
                GameMode.current.randomScenario = false;

                Game.Get().showAddOnIcons = false;
                Game.Get().quickStart = true;
                Game.Get().showHud = false;
                Game.Get().startMode = Game.StartMode.Restart;
                Game.Get().SetMode(Game.Mode.DeathMatch);
                Game.versusBattles.shieldMode = Shield.Mode.NoShield;

                // The arena is loaded again after the mode and shield settings are changed.
                Game.versusBattles.levelSchedulerProgessiveArenas.LoadLevel(0, GameManagersSet.main);


                pickUp.SetColor(StyleManager.currentPalette.special);
                pickUp.gameObject.SetActive(true);
                pickUp.mode = PickUp.Mode.JustOnce;
                pickUp.nextPosition = new Vector3(-5.42f, 2.87f, 0);
                // Equal minimum and maximum make the appear time fixed rather than random.
                pickUp.appearTimeMin = pickupAppear;
                pickUp.appearTimeMax = pickupAppear;
                pickUp.SetStatus(PickUp.Status.Sleep);

                // Equal minimum and maximum radius keep the zone at 1.2 units, and its position is
                // copied to the transform right away so it already sits there when ShowZone
                // activates it.
                m_zone.minRadius = 1.2f;
                m_zone.maxRadius = 1.2f;
                m_zone.thickness = .07f;
                m_zone.activeTime = 4;
                m_zone.sleepTime = 12.345f;
                m_zone.nextPosition = new Vector3(1.92f, -3.11f);
                m_zone.transform.position = m_zone.nextPosition;
                m_zone.mode = Zone.Mode.Icon;

                // Background fill is turned off and automatic respawn disabled for the whole
                // trailer.
                BackgroundFill.Get().gameObject.SetActive(false);
                GameMode.current.automaticRespawn = false;

                base.OnStart();
            }

            /// <summary>
            /// Sets the coop waves shield mode to auto hide before the base finish logic runs.
            /// </summary>
            protected override void OnFinish()
            {
                Game.coopWaves.shieldMode = Shield.Mode.AutoHide;

                base.OnFinish();
            }
        }

        //------------------------------------------------------------------------------
        private partial class NeatTrailer : lemon.ActionParallelList
        {
            /// <summary>
            /// Pickup shown late in the trailer; it is created in the constructor and set up in
            /// OnStart.
            /// </summary>
            PickUp pickUp;

            /// <summary>
            /// Time offset in seconds computed at the end of the constructor timeline and used as
            /// the pickup's appear time.
            /// </summary>
            float pickupAppear;

            int m_preloadedDataIndex = 0;
            /// <summary>
            /// Empty transform created by the trailer and placed at (-17, 25.41, -128).
            /// </summary>
            Transform m_powHandler;

            List<NeatItem> m_words;
        }
    }
}
