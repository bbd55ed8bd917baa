/*
 * Builds the hero and enemy introduction segments of the trailer as timed action lists, plus a
 * helper that slides the players up into a row. Each constructor creates text objects and
 * schedules show, hide, move and platform-flip actions as DelayedActions at growing offsets inside
 * a parallel list, while OnStart configures the game and OnFinish restores the shield mode. The
 * hero screen preloads replay data in its constructor and plays it back partway through its
 * timeline. It passes the pickup's appearance time through a field filled in the constructor and
 * read in OnStart. It ends by sliding the whole scenario sideways while a snapshot replica slides
 * in.
 */
using UnityEngine;
using System.Collections.Generic;

namespace flatHeroes
{
    public partial class Trailer : lemon.ActionList
    {
        private partial class IntroduceHerosScreen : lemon.ActionParallelList
        {

            /// <summary>
            /// Selects which word set the constructor creates, reparents and reveals; each
            /// word-dependent switch below branches on this value.
            /// </summary>
            enum Mode
            {
                ThatRunJumpAndSmash,
                WhoAreFastFluidAndPowefull,
            }

            private Mode mode
            {
                get; set;
            }

            public IntroduceHerosScreen()
            {
                // Set before any switch reads it, so this one assignment decides the wording and
                // timing of the whole screen.
                mode = Mode.WhoAreFastFluidAndPowefull;


				// Preloads replay slot 1 and keeps the returned index, which the timeline hands
				// back to the replay manager at 2.6 s so that recording plays.
				m_preloadedDataIndex = ReplayManager.main.PreloadData( 1 );

				// Loads level 1 of the last world (GetNumWorlds() - 1); OnStart later loads world
				// 5 level 1 when the screen starts.
				Game.coopWaves.levelSchedulerListWorlds.LoadWorldLevel( Game.coopWaves.levelSchedulerListWorlds.GetNumWorlds() - 1, 1, GameManagersSet.main );

                // Platforms are created up front so the list can be indexed; the code below reads
                // indices 0 to 3, so the scenario needs at least four platforms.
                ScenarioArea scenarioArea = Object.FindObjectOfType<ScenarioArea>();
				scenarioArea.c_scenarioPlatforms.PreCreatePlatforms( true );
				List<Platform> platforms = scenarioArea.c_scenarioPlatforms.GetPlatforms();

                // The four flips are built here but scheduled later; each turns a platform's
                // two-sided mesh 180 degrees about the x axis in 0.2 s with OutSin easing.
                float rotationTime = 0.2f;

                lemon.Ease rotationEase = lemon.Ease.OutSin;
                lemon.RotationInterpolation rotationP1 =
                    new lemon.RotationInterpolation(platforms[0].twoSidedMesh.transform,Vector3.right * 180.0f,rotationTime,rotationEase);
                lemon.RotationInterpolation rotationP2 = new lemon.RotationInterpolation(platforms[1].twoSidedMesh.transform, Vector3.right * 180.0f,rotationTime,rotationEase);
                lemon.RotationInterpolation rotationP3 = new lemon.RotationInterpolation(platforms[2].twoSidedMesh.transform, Vector3.right * 180.0f, rotationTime, rotationEase);
                lemon.RotationInterpolation rotationP4 = new lemon.RotationInterpolation(platforms[3].twoSidedMesh.transform, Vector3.right * 180.0f, rotationTime, rotationEase);

                // The title is fetched with GetText rather than created, then moved to the start
                // of the first new word row at 2.4 s.
                TextObject title = Trailer.GetText("Flat-Cubes");

                switch (mode)
                {
                    // Words sit on three rows at y -3.2, -0.44 and 2.92, all scaled to 0.08; the
                    // final word gets an InQuartic/Explosion show with a 0.6 leftward offset
                    // instead of the 0.2 drop.
                    case Mode.ThatRunJumpAndSmash:
                        {
                            TextObject that = Trailer.CreateText("that", FontType.CorbertRegular);
                            that.transform.position = new Vector3(0.78f, -3.2f, 0);
                            that.transform.localScale = Vector3.one * 0.08f;
                            that.GenerateFadeMovementShow(0.6f, 0.4f, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, Vector3.right);

                            TextObject run = Trailer.CreateText("run", FontType.CorbertRegular);
                            run.transform.position = new Vector3(2.28f, -3.2f, 0);
                            run.transform.localScale = Vector3.one * 0.08f;
                            run.GenerateFadeMovementShow(0.6f, 0.4f, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, Vector3.right);

                            TextObject jump = Trailer.CreateText("jump", FontType.CorbertRegular);
                            jump.transform.position = new Vector3(0.0f, -0.44f, 0);
                            jump.transform.localScale = Vector3.one * 0.08f;
                            jump.GenerateFadeMovementShow(0.4f, 0.4f, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, Vector3.right);

                            TextObject and = Trailer.CreateText("and", FontType.CorbertRegular);
                            and.transform.position = new Vector3(-2.88f, 2.92f, 0);
                            and.transform.localScale = Vector3.one * 0.08f;
                            and.GenerateFadeMovementShow(0.4f, 0.4f, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, Vector3.right);

                            TextObject smash = Trailer.CreateText("smash!", FontType.CorbertRegular);
                            smash.transform.position = new Vector3(-0.4f, 2.92f, 0);
                            smash.transform.localScale = Vector3.one * 0.08f;
                            smash.GenerateFadeMovementShow(0.17f, 0.4f, lemon.Ease.InQuartic, lemon.Ease.Explosion, Vector3.left * 0.6f, Vector3.right);

                        } break;

                    // This branch puts "who are fast" on the bottom row, "fluid" in the middle and
                    // "and powerful!" on top; words sharing a row differ only in x.
                    case Mode.WhoAreFastFluidAndPowefull:
                        {
                            TextObject that = Trailer.CreateText("who", FontType.CorbertRegular);
                            that.transform.position = new Vector3(0.441f, -3.2f, 0);
                            that.transform.localScale = Vector3.one * 0.08f;
                            that.GenerateFadeMovementShow(0.6f, 0.4f, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, Vector3.right);

                            TextObject run = Trailer.CreateText("are", FontType.CorbertRegular);
                            run.transform.position = new Vector3(1.793f, -3.2f, 0);
                            run.transform.localScale = Vector3.one * 0.08f;
                            run.GenerateFadeMovementShow(0.6f, 0.4f, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, Vector3.right);

                            TextObject jump = Trailer.CreateText("fast", FontType.CorbertRegular);
                            jump.transform.position = new Vector3(3.063f, -3.2f, 0);
                            jump.transform.localScale = Vector3.one * 0.08f;
                            jump.GenerateFadeMovementShow(0.6f, 0.4f, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, Vector3.right);

                            TextObject and = Trailer.CreateText("fluid", FontType.CorbertRegular);
                            and.transform.position = new Vector3(0.0f, -0.44f, 0);
                            and.transform.localScale = Vector3.one * 0.08f;
                            and.GenerateFadeMovementShow(0.4f, 0.4f, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, Vector3.right);

                            TextObject smash = Trailer.CreateText("and", FontType.CorbertRegular);
                            smash.transform.position = new Vector3(-2.88f, 2.92f, 0);
                            smash.transform.localScale = Vector3.one * 0.08f;
                            smash.GenerateFadeMovementShow(0.4f, 0.4f, lemon.Ease.InCubic, lemon.Ease.InCubic, Vector3.down * 0.2f, Vector3.right);

                            TextObject title2 = Trailer.CreateText("powerful!", FontType.CorbertRegular);
                            title2.transform.position = new Vector3(-0.150f, 2.92f, 0);
                            title2.transform.localScale = Vector3.one * 0.08f;
                            title2.GenerateFadeMovementShow(0.17f, 0.4f, lemon.Ease.InQuartic, lemon.Ease.Explosion, Vector3.left * 0.6f, Vector3.right);

                        } break;
                }

                // Clears the previous sentence: four words hide at once, "with" 0.1 s later, and
                // the gamepad icon's material alpha is interpolated (0.0, 0.4 s, OutQuad) after
                // 0.2 s; the whole group starts at 0.6 s.
                lemon.ActionParallelList word = new lemon.ActionParallelList();
                word.Add(new lemon.DelayedAction(Trailer.GetText("have").Hide(), 0.0f));
                word.Add(new lemon.DelayedAction(Trailer.GetText("created").Hide(), 0.0f));
                word.Add(new lemon.DelayedAction(Trailer.GetText("a").Hide(), 0.0f));
                word.Add(new lemon.DelayedAction(Trailer.GetText("Game").Hide(), 0.0f));
                word.Add(new lemon.DelayedAction(Trailer.GetText("with").Hide(), 0.1f));
				word.AddWithDelay( new lemon.ColorAlphaMaterialInterpolation( Trailer.gamePadIcon.GetComponent<Renderer>().material, 0.0f, 0.4f, lemon.Ease.OutQuad ), 0.2f );

                // Generated inactive here and only activated and configured in OnStart, so it
                // stays out of the scene until the screen starts.
                pickUp = PickUp.GenerateObject();
                pickUp.gameObject.name = "pickup trailer";
                pickUp.gameObject.SetActive(false);

                // delay only grows and each DelayedAction takes its current value, so the Add
                // calls form one timeline: 0.6 game start, 2.4 title move, 2.6 replay, 3.2 to 7.5
                // words and flips, 7.6 slow-down and replica swap, 7.8 slide, 8.0 cleanup.
                float delay = 0.0f;

                delay += 0.6f;

				Add( new lemon.DelayedAction( Game.Get().StartGame(), delay ) );
                Add(new lemon.DelayedAction(word, delay));


                // Leaves 1.8 s for the game start and the hide group before the title moves at 2.4
                // s.
                delay += 1.8f;

                // The old scene leaves 15 units to the left while the new replica arrives from 15
                // units to the right, with the same 0.8 s and InOutCubic ease, so the two move in
                // step.
                float width = 15.0f;
                Vector3 delta = Vector3.left * width;
                float time = 0.8f;
                lemon.Ease ease = lemon.Ease.InOutCubic;

                lemon.ActionParallelList parallel = new lemon.ActionParallelList();
                // Real time mode matters here because this slide starts at 7.8 s, while the 0.18
                // time multiplier started on the pickup at 7.6 s stays active until 8.0 s.
                parallel.timeMode = lemon.TimeMode.Real;
				// useCurrentValueAsStart makes the move start wherever the replica is at that
				// moment and end 15 units further left.
				lemon.PositionInterpolation move = new lemon.PositionInterpolation( scenarioArea.replica.transform, delta, time, ease );
                move.useCurrentValueAsStart = true;

                // Parenting the title, the words, three players and four platform meshes under the
                // replica makes them slide out together with it.
                parallel.Add(new lemon.SetParentAction(title.transform, scenarioArea.replica.transform));
                switch (mode) {
                    case Mode.ThatRunJumpAndSmash:
                        {
                            parallel.Add(new lemon.SetParentAction(Trailer.GetText("that").transform, scenarioArea.replica.transform));
                            parallel.Add(new lemon.SetParentAction(Trailer.GetText("run").transform, scenarioArea.replica.transform));
                            parallel.Add(new lemon.SetParentAction(Trailer.GetText("jump").transform, scenarioArea.replica.transform));
                            parallel.Add(new lemon.SetParentAction(Trailer.GetText("and").transform, scenarioArea.replica.transform));
                            parallel.Add(new lemon.SetParentAction(Trailer.GetText("smash!").transform, scenarioArea.replica.transform));
                        }
                        break;

                    case Mode.WhoAreFastFluidAndPowefull:
                        {
                            parallel.Add(new lemon.SetParentAction(Trailer.GetText("who").transform, scenarioArea.replica.transform));
                            parallel.Add(new lemon.SetParentAction(Trailer.GetText("are").transform, scenarioArea.replica.transform));
                            parallel.Add(new lemon.SetParentAction(Trailer.GetText("fast").transform, scenarioArea.replica.transform));
                            parallel.Add(new lemon.SetParentAction(Trailer.GetText("fluid").transform, scenarioArea.replica.transform));
                            parallel.Add(new lemon.SetParentAction(Trailer.GetText("and").transform, scenarioArea.replica.transform));
                            parallel.Add(new lemon.SetParentAction(Trailer.GetText("powerful!").transform, scenarioArea.replica.transform));
                        }
                        break;
                }

                // Only players 0 to 2 are handled; they switch to icon mode and follow the
                // replica, and OnFinish unparents the same three.
                for (int i = 0; i < 3; ++i)
                {
                    parallel.Add(new SetPlayerModeAction(PlayerManager.main.allPlayers[i], PlayerStats.Mode.Icon));
                    parallel.Add(new lemon.SetParentAction(PlayerManager.main.allPlayers[i].transform, scenarioArea.replica.transform));
                }

                for (int i = 0; i < 4; ++i)
                {
                    parallel.Add(new lemon.SetParentAction(platforms[i].twoSidedMesh.transform, scenarioArea.replica.transform));
                }

                parallel.Add(move);

                // A second replica, created inactive so it stays hidden until parallel2 activates
                // it, takes a snapshot and slides from x = 15 to x = 0.
                ScenarioReplica replica2 = ScenarioReplica.GenerateObject(5.0f, Game.Get().GetScenarioArea());
                replica2.gameObject.SetActive(false);
                lemon.ActionParallelList parallel2 = new lemon.ActionParallelList();
                parallel2.Add(new lemon.ActivateGameObject(replica2.gameObject, true));
                parallel2.Add( replica2.GenerateSnapshotAction() );

                parallel2.Add(new lemon.PositionInterpolation(replica2.transform, Vector3.right * width, Vector3.zero, time, ease));

				// simpleTrailer is a local false constant, so both replay blocks below are
				// scheduled.
				bool simpleTrailer = false;
                // pu is the 0.3 s duration of the title's move onto its row.
                float pu = 0.3f;
                switch ( mode )
                {
                    case Mode.ThatRunJumpAndSmash:
                        {
                            // The target is computed when this interpolation is built, from the
                            // position "that" was given above: 0.78 - 2.67 gives (-1.89, -3.2, 0).
                            lemon.PositionInterpolation titleAppear =
                                new lemon.PositionInterpolation(title.transform, Trailer.GetText("that").transform.position + Vector3.left * 2.67f, pu, lemon.Ease.OutSin);
                            titleAppear.useCurrentValueAsStart = true;

                            Add(new lemon.DelayedAction(titleAppear, delay));
                        }
                        break;

                    case Mode.WhoAreFastFluidAndPowefull:
                        {
                            // Moves the title from its current position to the left end of the
                            // "who are fast" row at 2.4 s.
                            lemon.PositionInterpolation titleAppear =
                                new lemon.PositionInterpolation(title.transform, new Vector3( -2.122f, -3.2f, 0 ), pu, lemon.Ease.OutSin);
                            titleAppear.useCurrentValueAsStart = true;

                            Add(new lemon.DelayedAction(titleAppear, delay));
                        }
                        break;
                }

                // Replay starts 0.2 s after the title begins moving, at 2.6 s; the preload
                // selection and the replay-from-save action share this offset, with the selection
                // added first.
                delay += 0.2f;

                if( !simpleTrailer )
				{
					Add( new lemon.DelayedAction( ReplayManager.main.GenerateUsePreloadDataAction( m_preloadedDataIndex ), delay ) );
					Add( new lemon.DelayedAction( ReplayManager.main.GenerateReplayFromSaveAction(), delay ) );
				}

                // Word reveals and flips alternate; in the default mode who 3.2, are 3.4, fast
                // 3.6, flips 4.5 and 4.9, fluid 5.5, flips 6.1 and 6.7 s.
                switch ( mode )
                {
                    case Mode.ThatRunJumpAndSmash:
                        {
                            delay += 0.8f;
                            Add( new lemon.DelayedAction( Trailer.GetText( "that" ).Show(), delay ) );
                            delay += 0.5f;
                            Add( new lemon.DelayedAction( Trailer.GetText( "run" ).Show(), delay ) );
                            delay += 0.8f;
                            Add( new lemon.DelayedAction( rotationP1, delay ) );
                            delay += 0.4f;
                            Add( new lemon.DelayedAction( rotationP2, delay ) );
                            delay += 0.6f;
                            Add( new lemon.DelayedAction( Trailer.GetText( "jump" ).Show(), delay ) );
                            delay += 0.4f;
                            Add( new lemon.DelayedAction( rotationP3, delay ) );
                            delay += 0.6f;
                            Add( new lemon.DelayedAction( rotationP4, delay ) );
                            delay += 0.2f;
                            // pickupAppear is when the last flip ends: it starts at 6.7 s and
                            // lasts rotationTime 0.2 s, giving 6.9 s; OnStart copies it into the
                            // pickup.
                            pickupAppear = delay;
                            delay += 0.4f;
                            Add( new lemon.DelayedAction( Trailer.GetText( "and" ).Show(), delay ) );
                            delay += 0.2f;
                            Add( new lemon.DelayedAction( Trailer.GetText( "smash!" ).Show(), delay ) );
                            delay += 0.1f;

                            // At 7.6 s the pickup's 0.18 time multiplier starts together with the
                            // swap of the scenario area for its replica;
                            // FinishTimeMultiplierAction ends the multiplier at 8.0 s.
                            Add( new lemon.DelayedAction( new lemon.MultiplyTimeAction( pickUp, 0.18f ), delay ) );
							Add( new lemon.DelayedAction( scenarioArea.GetReplaceByReplicaAction(), delay ) );

                            delay += 0.1f;
                        }
                        break;
                    case Mode.WhoAreFastFluidAndPowefull:
                        {
                            delay += 0.6f;
                            Add( new lemon.DelayedAction( Trailer.GetText( "who" ).Show(), delay ) );
                            delay += 0.2f;
                            Add( new lemon.DelayedAction( Trailer.GetText( "are" ).Show(), delay ) );
                            delay += 0.2f;
                            Add( new lemon.DelayedAction( Trailer.GetText( "fast" ).Show(), delay ) );
                            delay += 0.9f;
                            Add( new lemon.DelayedAction( rotationP1, delay ) );
                            delay += 0.4f;
                            Add( new lemon.DelayedAction( rotationP2, delay ) );
                            delay += 0.6f;
                            Add( new lemon.DelayedAction( Trailer.GetText( "fluid" ).Show(), delay ) );
                            delay += 0.6f;
                            Add( new lemon.DelayedAction( rotationP3, delay ) );
                            delay += 0.6f;
                            Add( new lemon.DelayedAction( rotationP4, delay ) );
                            delay += 0.2f;
                            // Same derivation as the other mode: the fourth flip starts at 6.7 s
                            // and lasts 0.2 s, giving 6.9 s.
                            pickupAppear = delay;
                            delay += 0.4f;
                            Add( new lemon.DelayedAction( Trailer.GetText( "and" ).Show(), delay ) );
                            delay += 0.2f;
                            Add( new lemon.DelayedAction( Trailer.GetText( "powerful!" ).Show(), delay ) );
                            delay += 0.1f;
                            Add( new lemon.DelayedAction( new lemon.MultiplyTimeAction( pickUp, 0.18f ), delay ) );
                            Add( new lemon.DelayedAction( scenarioArea.GetReplaceByReplicaAction(), delay ) );
                            delay += 0.1f;

                        } break;
                }

                // Closing sequence: replay stops at 7.7 s, both slides run from 7.8 s to 8.6 s,
                // and at 8.0 s the time multiplier ends and platform 1 is deactivated.
                if( !simpleTrailer )
				{
					Add( new lemon.DelayedAction( ReplayManager.main.GenerateStopReplayAction(), delay ) );
					delay += 0.1f;
					Add( new lemon.DelayedAction( parallel, delay ) );
					Add( new lemon.DelayedAction( parallel2, delay ) );
					delay += 0.2f;
					Add( new lemon.DelayedAction( new lemon.FinishTimeMultiplierAction( pickUp ), delay ) );
					Add( new lemon.DelayedAction( new lemon.ActivateGameObject( platforms[1].gameObject, false ), delay ) );
				}
            }

			/// <summary>
			/// Runs after the constructor, so pickUp and pickupAppear already hold the values built
			/// there; all game and pickup settings are applied before base.OnStart.
			/// </summary>
			protected override void OnStart()
			{
                Game.coopWaves.levelSchedulerListWorlds.LoadWorldLevel( 5, 1, GameManagersSet.main );

				Game.Get().showAddOnIcons = false;
				Game.Get().quickStart = true;
				Game.Get().showHud = false;
				Game.coopWaves.shieldMode = Shield.Mode.NoShield;
				pickUp.SetColor( StyleManager.currentPalette.special );
				pickUp.gameObject.SetActive( true );
				// A fixed position and equal min and max appear times pin the pickup to one spot
				// and one moment, 6.9 s in either mode.
				pickUp.mode = PickUp.Mode.JustOnce;
				pickUp.nextPosition = new Vector3( -1.83f, 3.0f, 0.0f );
				pickUp.appearTimeMin = pickupAppear;
				pickUp.appearTimeMax = pickupAppear;
				pickUp.SetStatus( PickUp.Status.Sleep );

				base.OnStart();
			}

			/// <summary>
			/// Restores the shield mode and detaches players 0 to 2 from the replica they were
			/// parented to for the slide.
			/// </summary>
			protected override void OnFinish()
			{
				Game.coopWaves.shieldMode = Shield.Mode.AutoHide;
				for( int i = 0; i < 3; ++i )
				{
					PlayerManager.main.allPlayers[i].transform.parent = null;
				}
				base.OnStop();
			}
        }

        private class PresentPlayersAction : lemon.ActionParallelList
        {
            /// <summary>
            /// Defaults: players at z = -11, starting 0.12 s apart, spaced 1.2 times the player
            /// scale.
            /// </summary>
            public PresentPlayersAction() 
                : this(-11.0f, 0.12f,1.2f)
            {
              
            }

            public PresentPlayersAction(float zPos,float delayStep,float spaceFactor)
            {
                float delay = 0.0f;

                // Slots start at -1.5 times delta.x and step by delta.x, so four players land at
                // -1.5, -0.5, 0.5 and 1.5 times delta.x, centred on zero; with scale 1 and factor
                // 1.2 that is -1.8, -0.6, 0.6, 1.8.
                Vector3 delta = Vector3.right * PlayerStats.defaultScale * spaceFactor;
                Vector3 start = new Vector3(-delta.x * 1.5f, -0.7f, zPos);
                Vector3 p = Vector3.down * 5.0f;
                for (int i = 0; i < PlayerManager.numPlayers; ++i)
                {
                    // Each player rises from 5 units below its slot in local coordinates over 0.7
                    // s, delayStep later than the previous one: 0, 0.12, 0.24 and so on with
                    // defaults.
                    lemon.PositionInterpolation move = new lemon.PositionInterpolation(PlayerManager.main.allPlayers[i].transform, start + p, start, 0.7f, lemon.Ease.OutBackSuperSuperLight);
                    move.useLocalValues = true;
                    Add(new lemon.DelayedAction(move, delay));

                    delay += delayStep;
                    start += delta;
                }
            }

            /// <summary>
            /// Players are activated, put in icon mode, restarted and coloured by their palette
            /// index before the staggered moves begin.
            /// </summary>
            protected override void OnStart()
            {
                for (int i = 0; i < PlayerManager.numPlayers; ++i)
                {
                    PlayerStats player = PlayerManager.main.allPlayers[i];
                    player.gameObject.SetActive(true);
                    player.SetMode(PlayerStats.Mode.Icon);
                    player.Restart();
                    player.SetColor(StyleManager.currentPalette.players[i], false);
                }

                base.OnStart();
            }
        }

        private partial class VersusModesIntro : lemon.ActionParallelList
        {

            private float pickupAppear;
            int m_preloadedDataIndex;

            private Transform m_powHandler;
        }

        private class IntroduceEnemiesScreen : lemon.ActionParallelList
        {
            public IntroduceEnemiesScreen()
            {

				// Preloads replay slot 5; its index is used at 1.29 s, after the last word appears
				// at 1.0 s.
				m_preloadedDataIndex = ReplayManager.main.PreloadData( 5 );

				bool simpleTrailer = false;


                // Shared 0.2 downward offset for the words' fade-in movement; "shape-minded"
                // instead uses a 0.3 rightward offset with Explosion easing.
                Vector3 delta = Vector3.down * 0.2f;

                // Two rows: "to fight waves of" at y 2.443 and "shape-minded enemies" at y 0.762,
                // all scaled to 0.08.
                TextObject to = Trailer.CreateText("to", FontType.CorbertRegular);
                to.transform.position = new Vector3(-3.32f, 2.443f, 0);
                to.transform.localScale = Vector3.one * 0.08f;
                to.GenerateFadeMovementShow(0.4f, 0.2f, lemon.Ease.InCubic, lemon.Ease.InCubic, delta, Vector3.right);

                TextObject fight = Trailer.CreateText("fight", FontType.CorbertRegular);
                fight.transform.position = new Vector3(-2.04f, 2.443f, 0.0f);
                fight.transform.localScale = Vector3.one * 0.08f;
                fight.GenerateFadeMovementShow(0.6f, 0.4f, lemon.Ease.InCubic, lemon.Ease.InCubic, delta, Vector3.right);

                TextObject against = Trailer.CreateText("waves", FontType.CorbertRegular);
                against.transform.position = new Vector3(-0.03f, 2.443f, 0.0f);
                against.transform.localScale = Vector3.one * 0.08f;
                against.GenerateFadeMovementShow(0.6f, 0.4f, lemon.Ease.InCubic, lemon.Ease.InCubic, delta, Vector3.right);

                TextObject waves = Trailer.CreateText("of", FontType.CorbertRegular);
                waves.transform.position = new Vector3(1.56f, 2.443f, 0.0f);
                waves.transform.localScale = Vector3.one * 0.08f;
                waves.GenerateFadeMovementShow(0.6f, 0.4f, lemon.Ease.InCubic, lemon.Ease.InCubic, delta, Vector3.right);

                TextObject enemy = Trailer.CreateText("shape-minded", FontType.CorbertRegular);
                enemy.transform.position = new Vector3(-1.44f, 0.762f, 0);
                enemy.transform.localScale = Vector3.one * 0.08f;
                enemy.GenerateFadeMovementShow(0.6f, 0.4f, lemon.Ease.Explosion, lemon.Ease.InCubic, Vector3.right * 0.3f, Vector3.right);

                TextObject enemyTxt = Trailer.CreateText("enemies", FontType.CorbertRegular);
                enemyTxt.transform.position = new Vector3(2.40f, 0.762f, 0);
                enemyTxt.transform.localScale = Vector3.one * 0.08f;
                enemyTxt.GenerateFadeMovementShow(0.4f, 0.4f, lemon.Ease.InCubic, lemon.Ease.InCubic, delta, Vector3.right);

                // The game starts at 0 and the words appear 0.2 s apart, at 0, 0.2, 0.4, 0.6, 0.8
                // and 1.0 s.
                float timeStep = 0.0f;

				Add( new lemon.DelayedAction( Game.Get().StartGame(), 0.0f ) );

				Add( new lemon.DelayedAction( to.Show(), timeStep ) );
                timeStep += 0.2f;

				Add( new lemon.DelayedAction( fight.Show(), timeStep ) );
                timeStep += 0.2f;

				Add( new lemon.DelayedAction( against.Show(), timeStep ) );
                timeStep += 0.2f;

				Add( new lemon.DelayedAction( waves.Show(), timeStep ) );
                timeStep += 0.2f;

				Add( new lemon.DelayedAction( enemy.Show(), timeStep ) );
                timeStep += 0.2f;

				Add( new lemon.DelayedAction( enemyTxt.Show(), timeStep ) );

				if( !simpleTrailer )
				{
					// A fixed offset, not derived from timeStep, so changing the word spacing does
					// not move the replay start.
					float t = 1.29f;
					Add( new lemon.DelayedAction( ReplayManager.main.GenerateUsePreloadDataAction( m_preloadedDataIndex ), t ) );
					Add( new lemon.DelayedAction( ReplayManager.main.GenerateReplayFromSaveAction(), t ) );
				}
			}

			/// <summary>
			/// Players 0 to 2 are deactivated, shields are turned off and level 2 of world 5 is
			/// loaded before base.OnStart.
			/// </summary>
			protected override void OnStart()
			{
				Game.Get().showAddOnIcons = false;
				Game.Get().quickStart = true;
				Game.Get().showHud = false;
				Game.Get().startMode = Game.StartMode.Restart;

				for( int i = 0; i < 3; ++i )
				{
					Game.playerManager.DeactivatePlayer( i );
				}

				Game.coopWaves.shieldMode = Shield.Mode.NoShield;
				Game.coopWaves.levelSchedulerListWorlds.LoadWorldLevel( 5, 2, GameManagersSet.main );

				base.OnStart();
			}

			/// <summary>
			/// Puts the shield mode back to AutoHide, undoing the NoShield set in OnStart.
			/// </summary>
			protected override void OnFinish()
			{
				Game.coopWaves.shieldMode = Shield.Mode.AutoHide;
				base.OnFinish();
			}

            private float pickupAppear;
			int m_preloadedDataIndex;
        }
    }
}
