/*
 * Builds timed trailer sequences as nested action lists of Trailer. Each constructor loads the
 * first progressive arena, creates floating text objects and queues text reveals, camera moves,
 * platform flips and player freeze or release steps against a running time cursor, all counted
 * from when the list starts. A HackStuff method, queued through a DelegateAction two seconds in,
 * lines up and freezes the players right after the game has started. OnStart sets shared Game and
 * GameMode flags and loads level 0 again before base.OnStart lets the queued actions run, and
 * OnFinish sets the coop waves shield mode to AutoHide before finishing.
 */
using System.Collections.Generic;
using UnityEngine;
using lemon;

namespace flatHeroes
{
    public partial class Trailer : ActionList
    {
        partial class VersusModesIntro : ActionParallelList
        {
            /// <summary>
            /// Builds the versus intro. Text lines reveal word by word while the four players,
            /// frozen in a row by HackStuff, are released one at a time. Traced cursor values: game
            /// start at 0, HackStuff at 2.0, the first line from 3.0 to 4.4, the second from 4.6 to
            /// 6.2, the third from 7.4 to 9.6.
            /// </summary>
            public VersusModesIntro()
            {
                // Keeps the index that PreloadData(1) returns. The replay step at the end of the
                // constructor hands this index back to GenerateUsePreloadDataAction.
                m_preloadedDataIndex = ReplayManager.main.PreloadData(1);

                // The level is loaded here, during construction, so that the ScenarioArea lookup
                // below has a scenario to find. OnStart loads the same level again.
                Game.versusBattles.levelSchedulerProgessiveArenas.LoadLevel(0, GameManagersSet.main);

                // FindObjectOfType returns null when no ScenarioArea exists, and the next line
                // would then throw.
                ScenarioArea scenario = GameObject.FindObjectOfType<ScenarioArea>();
                scenario.c_scenarioPlatforms.PreCreatePlatforms(true);
                // Only platforms[0] is used below, so the list needs at least one entry.
                List<Platform> platforms = scenario.c_scenarioPlatforms.GetPlatforms();

                float rotTime = 0.20f;
                Ease rotEase = Ease.OutSin;

                // Flips the first platform's two-sided mesh 180 degrees about X over 0.2 s with
                // OutSin. It is queued at cursor 6.2, together with the word "compete".
                RotationInterpolation rotInt0 = new RotationInterpolation(platforms[0].twoSidedMesh.transform, Vector3.right * 180.0f, rotTime, rotEase);

                // Always false here, so the replay block at the end of the constructor is always
                // queued.
                bool skipAnimations = false;

                // Root for the three text groups. The groups sit at its origin with unit scale, so
                // the world positions given to each word equal their local positions until a group
                // is moved.
                Transform textParent = new GameObject("text parent").transform;
                Vector3 blurDir = Vector3.down * 0.4f;
                // Start offset used by "enough?" and "no?". The other words use blurDir or their
                // own offset vector.
                Vector3 die = Vector3.left * 0.40f;                

                Transform enoughNoGoodParent = new GameObject("enoughNoGoodParent").transform;
                enoughNoGoodParent.parent = textParent;

                TextObject enoughNoGood1 = CreateText("enough?", FontType.CorbertRegular);
                enoughNoGood1.transform.parent = enoughNoGoodParent;
                enoughNoGood1.transform.position = new Vector3(-2.83f, 2.64f, 0.0f);
                // Every word uses scale 0.08. Emphasised words get a larger fontSize instead (86,
                // 120 or 160).
                enoughNoGood1.transform.localScale = Vector3.one * 0.08f;
                enoughNoGood1.GenerateFadeMovementShow(0.4f, 0.2f, Ease.InCubic, Ease.InCubic, die, Vector3.right);

                TextObject enoughNoGood2 = CreateText("no?", FontType.CorbertRegular);
                enoughNoGood2.transform.parent = enoughNoGoodParent;
                enoughNoGood2.transform.position = new Vector3(-3.56f, 2.02f, 0.0f);
                enoughNoGood2.transform.localScale = Vector3.one * 0.08f;
                enoughNoGood2.textMesh.fontSize = 86;
                enoughNoGood2.GenerateFadeMovementShow(0.6f, 0.4f, Ease.InCubic, Ease.InCubic, die, Vector3.right);

                TextObject enoughNoGood3 = CreateText("Good!", FontType.CorbertRegular);
                enoughNoGood3.transform.parent = enoughNoGoodParent;
                enoughNoGood3.transform.position = new Vector3(1.15f, 2.39f, 0.0f);
                enoughNoGood3.transform.localScale = Vector3.one * 0.08f;
                enoughNoGood3.textMesh.fontSize = 160;
                // "Good!" rises from below with the Explosion ease on both curves, unlike the
                // InCubic words before it.
                enoughNoGood3.GenerateFadeMovementShow(0.4f, 0.6f, Ease.Explosion, Ease.Explosion, Vector3.down * 0.4f, Vector3.up);

                Transform becauseTheseHeroes = new GameObject("because these heroes").transform;
                becauseTheseHeroes.parent = textParent;

                TextObject becauseTheseHeroes1 = CreateText("because", FontType.CorbertRegular);
                becauseTheseHeroes1.transform.parent = becauseTheseHeroes;
                // With the MiddleRight anchor, the x given below marks the word's right edge, so a
                // line can end at a fixed point. "will", "to" and "deserves" use the same anchor.
                becauseTheseHeroes1.textMesh.anchor = TextAnchor.MiddleRight;
                becauseTheseHeroes1.transform.position = new Vector3(-3.63f, 0.482f, 0.0f);
                becauseTheseHeroes1.transform.localScale = Vector3.one * 0.08f;
                becauseTheseHeroes1.GenerateFadeMovementShow(0.6f, 0.4f, Ease.InCubic, Ease.InCubic, blurDir, Vector3.right);

                TextObject becauseTheseHeroes2 = CreateText("these", FontType.CorbertRegular);
                becauseTheseHeroes2.transform.parent = becauseTheseHeroes;
                becauseTheseHeroes2.transform.position = new Vector3(0.002f, 0.482f, 0.0f);
                becauseTheseHeroes2.transform.localScale = Vector3.one * 0.08f;
                becauseTheseHeroes2.GenerateFadeMovementShow(0.6f, 0.4f, Ease.InCubic, Ease.InCubic, blurDir, Vector3.right);

                TextObject becauseTheseHeroes3 = CreateText("heroes", FontType.CorbertRegular);
                becauseTheseHeroes3.transform.parent = becauseTheseHeroes;
                becauseTheseHeroes3.transform.position = new Vector3(-2.062f, -0.215f, 0.0f);
                becauseTheseHeroes3.transform.localScale = Vector3.one * 0.08f;
                becauseTheseHeroes3.textMesh.fontSize = 120;
                // "heroes" mixes InCubic and Explosion and starts from 0.3 below, which sets it
                // apart from the rest of its line.
                becauseTheseHeroes3.GenerateFadeMovementShow(0.4f, 0.6f, Ease.InCubic, Ease.Explosion, Vector3.down * 0.3f, Vector3.up);

                TextObject becauseTheseHeroes4 = CreateText("will", FontType.CorbertRegular);
                becauseTheseHeroes4.textMesh.anchor = TextAnchor.MiddleRight;
                becauseTheseHeroes4.transform.parent = becauseTheseHeroes;
                becauseTheseHeroes4.transform.position = new Vector3(-0.266f, -0.321f, 0.0f);
                becauseTheseHeroes4.transform.localScale = Vector3.one * 0.08f;
                becauseTheseHeroes4.GenerateFadeMovementShow(0.4f, 0.4f, Ease.InCubic, Ease.InCubic, blurDir, Vector3.right);

                TextObject becauseTheseHeroes5 = CreateText("compete", FontType.CorbertRegular);
                becauseTheseHeroes5.transform.parent = becauseTheseHeroes;
                becauseTheseHeroes5.transform.position = new Vector3(2.409f, -0.321f, 0.0f);
                becauseTheseHeroes5.transform.localScale = Vector3.one * 0.08f;
                // "compete" comes in from the left (Vector3.left * 0.4) rather than from below.
                becauseTheseHeroes5.GenerateFadeMovementShow(0.3f, 0.4f, Ease.InCubic, Ease.InCubic, Vector3.left * 0.4f, Vector3.right);

                Transform toFindOutWhoDeservesThePow = new GameObject("to find out who deserves the Pow").transform;
                toFindOutWhoDeservesThePow.parent = textParent;

                TextObject toFindOutWhoDeservesThePow1 = CreateText("to", FontType.CorbertRegular);
                toFindOutWhoDeservesThePow1.transform.parent = toFindOutWhoDeservesThePow;
                toFindOutWhoDeservesThePow1.textMesh.anchor = TextAnchor.MiddleRight;
                toFindOutWhoDeservesThePow1.transform.position = new Vector3(-2.84f, -2.77f, 0.0f);
                toFindOutWhoDeservesThePow1.transform.localScale = Vector3.one * 0.08f;
                toFindOutWhoDeservesThePow1.GenerateFadeMovementShow(0.4f, 0.4f, Ease.InCubic, Ease.InCubic, blurDir, Vector3.right);

                TextObject toFindOutWhoDeservesThePow2 = CreateText("find out", FontType.CorbertRegular);
                toFindOutWhoDeservesThePow2.transform.parent = toFindOutWhoDeservesThePow;
                toFindOutWhoDeservesThePow2.transform.position = new Vector3(-0.772f, -2.77f, 0.0f);
                toFindOutWhoDeservesThePow2.transform.localScale = Vector3.one * 0.08f;
                toFindOutWhoDeservesThePow2.GenerateFadeMovementShow(0.4f, 0.4f, Ease.InCubic, Ease.InCubic, blurDir, Vector3.right);

                TextObject toFindOutWhoDeservesThePow3 = CreateText("who", FontType.CorbertRegular);
                toFindOutWhoDeservesThePow3.transform.parent = toFindOutWhoDeservesThePow;
                toFindOutWhoDeservesThePow3.transform.position = new Vector3(1.317f, -2.77f, 0.0f);
                toFindOutWhoDeservesThePow3.transform.localScale = Vector3.one * 0.08f;
                toFindOutWhoDeservesThePow3.GenerateFadeMovementShow(0.4f, 0.4f, Ease.InCubic, Ease.InCubic, blurDir, Vector3.right);

                TextObject toFindOutWhoDeservesThePow4 = CreateText("deserves", FontType.CorbertRegular);
                toFindOutWhoDeservesThePow4.transform.parent = toFindOutWhoDeservesThePow;
                toFindOutWhoDeservesThePow4.textMesh.anchor = TextAnchor.MiddleRight;
                toFindOutWhoDeservesThePow4.transform.position = new Vector3(-2.058f, -3.356f, 0.0f);
                toFindOutWhoDeservesThePow4.transform.localScale = Vector3.one * 0.08f;
                toFindOutWhoDeservesThePow4.GenerateFadeMovementShow(0.4f, 0.4f, Ease.InCubic, Ease.InCubic, blurDir, Vector3.right);

                TextObject toFindOutWhoDeservesThePow5 = CreateText("the", FontType.CorbertRegular);
                toFindOutWhoDeservesThePow5.transform.parent = toFindOutWhoDeservesThePow;
                toFindOutWhoDeservesThePow5.transform.position = new Vector3(1.395f, -3.356f, 0.0f);
                toFindOutWhoDeservesThePow5.transform.localScale = Vector3.one * 0.08f;
                toFindOutWhoDeservesThePow5.GenerateFadeMovementShow(0.4f, 0.4f, Ease.InCubic, Ease.InCubic, blurDir, Vector3.right);

                TextObject toFindOutWhoDeservesThePow6 = CreateText("Pow", FontType.CorbertRegular);
                toFindOutWhoDeservesThePow6.transform.parent = toFindOutWhoDeservesThePow;
                toFindOutWhoDeservesThePow6.transform.position = new Vector3(3.425f, -3.112f, 0.0f);
                toFindOutWhoDeservesThePow6.transform.localScale = Vector3.one * 0.08f;
                toFindOutWhoDeservesThePow6.textMesh.fontSize = 160;
                toFindOutWhoDeservesThePow6.GenerateFadeMovementShow(0.4f, 0.4f, Ease.InCubic, Ease.InCubic, blurDir, Vector3.right);

                // Moves the whole last line group 0.17 down after its words have been placed. Pow,
                // placed at y -3.112, ends at world y -3.282.
                toFindOutWhoDeservesThePow.localPosition = Vector3.down * 0.17f;

                // The handler is parented under the Pow text, so its local offset is scaled by
                // that text's 0.08. (-17, 25.41, -128) becomes roughly (-1.36, 2.03, -10.24) in
                // world units from the Pow position.
                m_powHandler = new GameObject("pow handler").transform;
                m_powHandler.parent = toFindOutWhoDeservesThePow6.transform;
                m_powHandler.localPosition = new Vector3(-17.0f, 25.41f, -128.0f);

                // Added first with no delay, so it starts with the list. Players move over 0.2 s
                // with a downOffset of -0.9, the same y at which HackStuff later pins them.
                PlacePlayersOnCenter placePlayers = new PlacePlayersOnCenter();
                placePlayers.moveTime = 0.2f;
                placePlayers.downOffset = -0.9f;

                // Running schedule cursor. Each increment below is the gap after the previous
                // step, and every step is placed at the cursor's value when it is queued.
                float time = 0.0f;

                Add(placePlayers);

                // StartGame returns an action, wrapped here with delay 0.
                Add(new DelayedAction(Game.Get().StartGame(), time));

                time += 2.0f;
                // At 2.0 s, after the game has started, HackStuff hides the walls and freezes the
                // players in their row.
                AddWithDelay(new DelegateAction(HackStuff), time);

                time += 1.0f;
                Add(new DelayedAction(enoughNoGood1.Show(), time));
                time += 0.6f;
                Add(new DelayedAction(enoughNoGood2.Show(), time));
                time += 0.8f;
                Add(new DelayedAction(enoughNoGood3.Show(), time));

                time += 0.2f;
                Add(new DelayedAction(becauseTheseHeroes1.Show(), time));
                time += 0.4f;
                Add(new DelayedAction(becauseTheseHeroes2.Show(), time));
                time += 0.4f;
                Add(new DelayedAction(becauseTheseHeroes3.Show(), time));
                time += 0.6f;
                Add(new DelayedAction(becauseTheseHeroes4.Show(), time));
                time += 0.2f;
                Add(new DelayedAction(becauseTheseHeroes5.Show(), time));

                // Uses the same cursor value as "compete" (6.2), so the platform flip and the word
                // start together.
                AddWithDelay(rotInt0, time);

                time += 1.2f;
                Add(new DelayedAction(toFindOutWhoDeservesThePow1.Show(), time));
                time += 0.2f;
                Add(new DelayedAction(toFindOutWhoDeservesThePow2.Show(), time));

                // Players are released in reverse index order 3, 2, 1, 0 at 7.6, 7.8, 8.0 and 8.2,
                // between the reveals of "find out", "who" and "deserves".
                AddWithDelay(new UnFreezePlayerAction(PlayerManager.main.allPlayers[3]), time);
                time += 0.2f;
                AddWithDelay(new UnFreezePlayerAction(PlayerManager.main.allPlayers[2]), time);
                time += 0.2f;
                Add(new DelayedAction(toFindOutWhoDeservesThePow3.Show(), time));
                AddWithDelay(new UnFreezePlayerAction(PlayerManager.main.allPlayers[1]), time);
                time += 0.2f;
                AddWithDelay(new UnFreezePlayerAction(PlayerManager.main.allPlayers[0]), time);
                time += 0.2f;
                Add(new DelayedAction(toFindOutWhoDeservesThePow4.Show(), time));
                time += 0.4f;
                Add(new DelayedAction(toFindOutWhoDeservesThePow5.Show(), time));

                time += 0.8f;
                // The last gap is 0.8 rather than 0.2 or 0.4, so "Pow" appears alone at 9.6.
                Add(new DelayedAction(toFindOutWhoDeservesThePow6.Show(), time));

                if (!skipAnimations)
                {
                    // A fixed delay of 1.29 s from the list start, not taken from the cursor. Both
                    // replay steps therefore start before HackStuff at 2.0.
                    float timeToRecord = 1.29f;
                    Add(new DelayedAction(ReplayManager.main.GenerateUsePreloadDataAction(m_preloadedDataIndex), timeToRecord));
                    Add(new DelayedAction(ReplayManager.main.GenerateReplayFromSaveAction(), timeToRecord));
                }
            }

            /// <summary>
            /// Hides wall renderers 0 to 3 and places players 0 to 3 at x -0.585, -0.195, 0.195 and
            /// 0.585 (0.39 apart, centred on 0) at y -0.9. It then resets their rotation and
            /// freezes them. It needs at least four players in allPlayers.
            /// </summary>
            void HackStuff()
            {
                ScenarioArea scenario = Game.Get().GetScenarioArea();
                scenario.GetWall(0).ActivateRenderer(false);
                scenario.GetWall(1).ActivateRenderer(false);
                scenario.GetWall(2).ActivateRenderer(false);
                scenario.GetWall(3).ActivateRenderer(false);

                float z = 0;
                PlayerManager.main.allPlayers[0].transform.position = new Vector3(-0.585f, -0.9f, z);
                PlayerManager.main.allPlayers[1].transform.position = new Vector3(-0.195f, -0.9f, z);
                PlayerManager.main.allPlayers[2].transform.position = new Vector3(0.195f, -0.9f, z);
                PlayerManager.main.allPlayers[3].transform.position = new Vector3(0.585f, -0.9f, z);


                PlayerManager.main.allPlayers[0].transform.rotation = Quaternion.identity;
                PlayerManager.main.allPlayers[1].transform.rotation = Quaternion.identity;
                PlayerManager.main.allPlayers[2].transform.rotation = Quaternion.identity;
                PlayerManager.main.allPlayers[3].transform.rotation = Quaternion.identity;

                PlayerManager.main.allPlayers[0].Freeze();
                PlayerManager.main.allPlayers[1].Freeze();
                PlayerManager.main.allPlayers[2].Freeze();
                PlayerManager.main.allPlayers[3].Freeze();
            }

            /// <summary>
            /// Sets game flags before base.OnStart: no add-on icons, no HUD, quick start in restart
            /// mode, DeathMatch and no shield in versus. The level is loaded again afterwards so it
            /// is in place when the queued actions begin.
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

                Game.versusBattles.levelSchedulerProgessiveArenas.LoadLevel(0, GameManagersSet.main);

                base.OnStart();
            }

            /// <summary>
            /// Sets the coop waves shield mode to AutoHide before the base class finishes.
            /// </summary>
            protected override void OnFinish()
            {
                Game.coopWaves.shieldMode = Shield.Mode.AutoHide;
                base.OnFinish();
            }
        }

        /// <summary>
        /// A minimal, simple, massive sequence. Three text groups are stacked down the screen, the
        /// camera steps between them, and players pop in at zero scale before one of them is
        /// launched. The pickup it creates is only set up and activated in OnStart, using a time
        /// recorded while the constructor builds the schedule.
        /// </summary>
        class MinimalTrailer : ActionParallelList
        {
            /// <summary>
            /// Created inactive in the constructor. OnStart colours it, activates it and sets its
            /// mode, position and appear times.
            /// </summary>
            PickUp pickUp;
            /// <summary>
            /// Cursor value recorded during construction (6.2 as traced). OnStart uses it as both
            /// the minimum and the maximum pickup appear time.
            /// </summary>
            float pickupAppear;
            int m_preloadedDataIndex;

            Transform m_powHandler;

            public MinimalTrailer()
            {
                // Group spacing in textParent's local units. With textParent scaled by 0.55, the
                // groups are 4.4 and 8.8 world units below the first, while each downward camera
                // move is 4.29.
                float otherTextOffset = 8.0f;
                float last = 16.0f;

                Game.versusBattles.levelSchedulerProgessiveArenas.LoadLevel(0, GameManagersSet.main);

                ScenarioArea scenario = GameObject.FindObjectOfType<ScenarioArea>();
                scenario.c_scenarioPlatforms.PreCreatePlatforms(true);
                List<Platform> platforms = scenario.c_scenarioPlatforms.GetPlatforms();

                // Flips platforms 0, 1 and 2 by 180 degrees about X. Platform 0 starts at once,
                // and platforms 1 and 2 both start 0.2 s later, so at least three platforms are
                // needed.
                ActionParallelList rotInt012 = new ActionParallelList();
                float rotTime = 0.20f;
                Ease rotEase = Ease.OutSin;
                rotInt012.Add(new RotationInterpolation(platforms[0].twoSidedMesh.transform, Vector3.right * 180.0f, rotTime, rotEase));
                rotInt012.AddWithDelay(new RotationInterpolation(platforms[1].twoSidedMesh.transform, Vector3.right * 180.0f, rotTime, rotEase), 0.20f);
                rotInt012.AddWithDelay(new RotationInterpolation(platforms[2].twoSidedMesh.transform, Vector3.right * 180.0f, rotTime, rotEase), 0.20f);

                Transform textParent = new GameObject("text parent").transform;
                // Sets the position and 0.55 scale of all three groups in one place. Children
                // below use localPosition, so they follow this parent.
                textParent.position = new Vector3(0.0f, 0.30999997f, 1.12f);
                textParent.localScale = Vector3.one * 0.55f;
                Vector3 blurDir = Vector3.down * 0.3f;

                Transform minimalParent = new GameObject("minimalParent").transform;
                minimalParent.parent = textParent;
                // ResetLocal is called on each group right after parenting, so the group starts
                // from the parent's frame before any offset is set.
                minimalParent.ResetLocal();

                TextObject minimal1 = CreateText("minimal", FontType.CorbertMedium);
                minimal1.transform.parent = minimalParent;
                minimal1.transform.localPosition = new Vector3(0.0f, 0.644f, 0.0f);
                minimal1.textMesh.fontSize = 240;
                // 0.25 times 0.3 gives a local scale of 0.075. Times textParent's 0.55, that is
                // about 0.041 in world units.
                minimal1.transform.localScale = Vector3.one * 0.25f * 0.3f;
                minimal1.GenerateFadeMovementShow(0.6f, 0.2f, Ease.OutCubic, Ease.OutCubic, blurDir, Vector3.up);

                TextObject minimal2 = CreateText("style", FontType.CorbertRegular);
                minimal2.transform.parent = minimalParent;
                minimal2.transform.localPosition = new Vector3(2.53f, -0.60f, 0.0f);
                minimal2.transform.localScale = Vector3.one * 0.1f;
                minimal2.textMesh.fontSize = 86;
                minimal2.GenerateFadeMovementShow(0.6f, 0.4f, Ease.OutCubic, Ease.OutCubic, blurDir, Vector3.up);

                Transform simpleParent = new GameObject("simpleParent").transform;
                simpleParent.parent = textParent;
                simpleParent.ResetLocal();
                // Puts the simple group 8 local units (4.4 world) below the minimal group.
                simpleParent.localPosition = Vector3.down * otherTextOffset;

                TextObject simple1 = CreateText("simple", FontType.CorbertMedium);
                simple1.transform.parent = simpleParent;
                simple1.transform.localPosition = new Vector3(0.0f, 0.844f, 0.0f);
                simple1.transform.localScale = Vector3.one * 0.25f * 0.3f;
                simple1.textMesh.fontSize = 240;
                simple1.GenerateFadeMovementShow(0.6f, 0.6f, Ease.Explosion, Ease.Explosion, Vector3.down * 0.4f, Vector3.up);
                // Shown at once during construction, not from the schedule. "simple" is therefore
                // visible before its line is reached, and only its second word is revealed on the
                // cursor.
                simple1.Show().Execute();

                TextObject simple2 = CreateText("mechanics", FontType.CorbertRegular);
                simple2.transform.parent = simpleParent;
                simple2.transform.localPosition = new Vector3(0.657f, -0.60f, 0.0f);
                simple2.transform.localScale = Vector3.one * 0.1f;
                simple2.textMesh.fontSize = 86;
                simple2.GenerateFadeMovementShow(0.6f, 0.4f, Ease.OutCubic, Ease.OutCubic, blurDir, Vector3.up);

                Transform massiveParent = new GameObject("massiveParent").transform;
                massiveParent.parent = textParent;
                massiveParent.ResetLocal();
                massiveParent.localPosition = Vector3.down * last;

                TextObject massive1 = CreateText("massive", FontType.CorbertMedium);
                massive1.transform.parent = massiveParent;
                massive1.transform.localPosition = new Vector3(0.0f, 0.844f, 0.0f);
                massive1.transform.localScale = Vector3.one * 0.25f * 0.3f;
                massive1.textMesh.fontSize = 240;
                massive1.GenerateFadeMovementShow(0.6f, 0.6f, Ease.Explosion, Ease.Explosion, Vector3.down * 0.4f, Vector3.up);
                // Like "simple", "massive" is shown during construction. Only "game" is revealed
                // later, at 9.0.
                massive1.Show().Execute();

                TextObject massive2 = CreateText("game", FontType.CorbertRegular);
                massive2.transform.parent = massiveParent;
                massive2.transform.localPosition = new Vector3(2.284f, -0.226f, 0.0f);
                massive2.transform.localScale = Vector3.one * 0.1f;
                massive2.textMesh.fontSize = 86;
                massive2.GenerateFadeMovementShow(0.6f, 0.4f, Ease.OutCubic, Ease.OutCubic, blurDir, Vector3.up);

                // Places the camera at (0, 0, -8) when queued at 2.0. The three relative moves
                // that follow each run over 0.8 s with InOutQuad.
                SetPositionAction positionIn = new SetPositionAction(Camera.main.transform, -Vector3.forward * 8.0f);
                PositionInterpolationRelative simpleCameraMovement
                    = new PositionInterpolationRelative(Camera.main.transform, Vector3.down * 4.29f, 0.8f, Ease.InOutQuad);

                PositionInterpolationRelative massiveCameraMovement
                    = new PositionInterpolationRelative(Camera.main.transform, Vector3.down * 4.29f, 0.8f, Ease.InOutQuad);

                // From (0, 0, -8), two moves of 4.29 down and then this move of 6.95 right leave
                // the camera at (6.95, -8.58, -8).
                PositionInterpolationRelative minimalCameraMovement
                    = new PositionInterpolationRelative(Camera.main.transform, Vector3.right * 6.95f, 0.8f, Ease.InOutQuad);

                // Kept inactive until OnStart activates it, so it does not appear during
                // construction.
                pickUp = PickUp.GenerateObject();
                pickUp.gameObject.name = "pickup trailer";
                pickUp.gameObject.SetActive(false);

                // With no parent, this local position is also its world position, unlike the
                // intro, where the same offset sits under the Pow text.
                m_powHandler = new GameObject("pow handler").transform;
                m_powHandler.localPosition = new Vector3(-17.0f, 25.41f, -128.0f);

                
                PlacePlayersOnCenter placePlayers = new PlacePlayersOnCenter();
                // Overrides the spacing between players with 1.65 and uses a 0.2 s move time.
                placePlayers.overrideSpaceBetweenPlayers = 1.65f;
                placePlayers.moveTime = 0.2f;

                // Zoom-in settings. Each next player starts 0.08 s later, and durations run from
                // 0.2 to 0.5 s across the players.
                ActionParallelList zoomIn = new ActionParallelList();
                float zoomInStart = 0.0f;
                float zoomOffset = 0.08f;
                float zoomMinTime = 0.2f;
                float zoomMaxTime = 0.5f;

                ActionParallelList speedLinesOff = new ActionParallelList();

                // For each player this queues a speed-lines turn-off, a grow to default scale, a
                // 0.2 rise and a speed-lines turn-on. The start offsets accumulate by zoomOffset.
                for (int i = 0; i < PlayerManager.numPlayers; ++i)
                {
                    speedLinesOff.Add(PlayerManager.main.allPlayers[i].c_speedLines.TurnOff());
                    // t spreads players evenly over 0 to 1. With four players, t is 0, 1/3, 2/3
                    // and 1, so tt is 0.2, 0.3, 0.4 and 0.5. With one player the divisor is zero
                    // and t is 0/0, which is not a number.
                    float t = (float)i / ((float)(PlayerManager.numPlayers - 1));
                    float tt = Mathf.Lerp(zoomMinTime, zoomMaxTime, t);
                    ScaleInterpolation sint = new ScaleInterpolation(PlayerManager.main.allPlayers[i].transform, PlayerStats.defaultScale, tt, Ease.OutQuad);
                    // Grows from whatever scale the player has. HackStuff sets that scale to zero
                    // at 2.0, before this list starts at 3.4.
                    sint.useCurrentValueAsStart = true;
                    zoomIn.AddWithDelay(sint, zoomInStart);
                    zoomIn.AddWithDelay(new PositionInterpolationRelative(PlayerManager.main.allPlayers[i].transform, Vector3.up * 0.20f, tt, Ease.InOutBackLight), zoomInStart);
                    // The turn-on delay is tt alone, without zoomInStart. With four players,
                    // player 3's lines come on at 0.5, while its scale runs from 0.24 to 0.74.
                    zoomIn.AddWithDelay(PlayerManager.main.allPlayers[i].c_speedLines.TurnOn(), tt);
                    zoomInStart += zoomOffset;
                }

                // Releases allPlayers[1], the same player that is made non-kinematic and given a
                // velocity at cursor 4.2.
                UnFreezePlayerAction player0UnFreeze = new UnFreezePlayerAction(PlayerManager.main.allPlayers[1]);

                float time = 0.0f;
                Add(placePlayers);
                // Game start at 0, queued right after placePlayers, which also starts at 0.
                AddWithDelay(Game.Get().StartGame(), time);

                time += 2.0f;
                // At 2.0 the speed lines are turned off, HackStuff runs and the camera is placed.
                // All three share that cursor value.
                AddWithDelay(speedLinesOff, time);
                AddWithDelay(new DelegateAction(HackStuff), time);

                AddWithDelay(positionIn, time);
                time += 1.0f;

                AddWithDelay(minimal1.Show(), time);
                time += 0.2f;
                AddWithDelay(minimal2.Show(), time);
                
                time += 0.2f;
                // At 3.4 the players grow in. The staggered sub-list ends about 0.74 s later, with
                // the last scale finishing.
                AddWithDelay(zoomIn, time);
                time += 0.8f;
                // At 4.2, player 1 is made non-kinematic, given velocity (1.2, 2.4, 0) and
                // unfrozen. All three steps share the cursor value.
                AddWithDelay(new SetKinematicAction(PlayerManager.main.allPlayers[1].GetComponent<Rigidbody>(), false), time);
                AddWithDelay(new SetVelocityAction(PlayerManager.main.allPlayers[1].GetComponent<Rigidbody>(), new Vector3(1.2f, 2.4f, 0.0f)), time);
                AddWithDelay(player0UnFreeze, time);
                time += 0.4f;

                // At 4.6 the camera moves down to the simple group, then "simple" reveals its
                // second word at 5.1.
                AddWithDelay(simpleCameraMovement, time);
                time += 0.5f;
                AddWithDelay(simple2.Show(), time);
                time += 0.3f;
                // The platform flips start at 5.4, which puts platforms 1 and 2 at 5.6.
                AddWithDelay(rotInt012, time);
                time += 0.8f;

                // Records 6.2 for the pickup. Nothing is queued at this cursor value.
                pickupAppear = time;

                // A gap of 2.0 s in total, so the camera moves to the massive group at 8.2 and
                // "game" appears at 9.0.
                time += 0.8f;
                time += 1.2f;
                AddWithDelay(massiveCameraMovement, time);
                time += 0.8f;
                AddWithDelay(massive2.Show(), time);
                time += 0.5f;

                time += 2.0f;
                // At 11.5 the camera pans right by 6.95, then all six words are hidden at 13.5.
                AddWithDelay(minimalCameraMovement, time);
                time += 2.0f;
                AddWithDelay(massive2.Hide(), time);
                AddWithDelay(massive1.Hide(), time);
                AddWithDelay(minimal1.Hide(), time);
                AddWithDelay(minimal2.Hide(), time);
                AddWithDelay(simple1.Hide(), time);
                AddWithDelay(simple2.Hide(), time);
                // Switches the logo mode to OnPlayerAttack at the same moment the words are
                // hidden.
                AddWithDelay(new SetLogoMode(TestSettings.LogoMode.OnPlayerAttack), time);
            }

            /// <summary>
            /// Disables CameraManager at the same cursor value that the camera is placed, sets the
            /// scenario to generate mode and switches the game to Coop after OnStart chose
            /// DeathMatch. It then lines up and freezes the players.
            /// </summary>
            void HackStuff()
            {
                CameraManager.Get().enabled = false;
                Game.Get().GetScenarioArea().SetGenerateModeGenerate();
                Game.Get().SetMode(Game.Mode.Coop);

                float separation = 0.6f;
                float forExtraPlayers = separation * -1.5f;
                float z = 0;
                float y = -0.853f;

                // Order of placement from left to right. x starts at -0.9 and steps by 0.6, so
                // player 3 is at -0.9, player 2 at -0.3, player 0 at 0.3 and player 1 at 0.9, all
                // at y -0.853. The array has four entries, so more than four players would index
                // past its end.
                int[] ids = new int[] { 3, 2, 0, 1 };
                for (int i = 0; i < PlayerManager.numPlayers; ++i)
                {
                    int playerID = ids[i];

                    PlayerManager.main.allPlayers[playerID].transform.position = new Vector3(forExtraPlayers, y, z);
                    PlayerManager.main.allPlayers[playerID].transform.rotation = Quaternion.identity;
                    // Zero scale keeps the players invisible until the zoom-in grows them from
                    // their current value.
                    PlayerManager.main.allPlayers[playerID].transform.localScale = Vector3.zero;
                    PlayerManager.main.allPlayers[playerID].Freeze();

                    forExtraPlayers += separation;
                }
            }

            protected override void OnStart()
            {
                // Same start flags as the versus intro. In addition, it sets up the pickup, hides
                // the background fill and asks for an enemy manager before base.OnStart.
                GameMode.current.randomScenario = false;

                Game.Get().showAddOnIcons = false;

                Game.Get().quickStart = true;
                Game.Get().showHud = false;
                Game.Get().startMode = Game.StartMode.Restart;

                Game.Get().SetMode(Game.Mode.DeathMatch);

                Game.versusBattles.shieldMode = Shield.Mode.NoShield;

                Game.versusBattles.levelSchedulerProgessiveArenas.LoadLevel(0, GameManagersSet.main);

                // Colours the pickup with the palette's special colour and activates it. In
                // JustOnce mode it uses a fixed next position of (-2.74, -3, 0).
                pickUp.SetColor(StyleManager.currentPalette.special);
                pickUp.gameObject.SetActive(true);
                pickUp.mode = PickUp.Mode.JustOnce;
                pickUp.nextPosition = new Vector3(-2.74f, -3.0f, 0.0f);
                // Equal minimum and maximum give one fixed appear time, the 6.2 recorded by the
                // constructor.
                pickUp.appearTimeMin = pickupAppear;
                pickUp.appearTimeMax = pickupAppear;

                // Starts the pickup in the Sleep status.
                pickUp.SetStatus(PickUp.Status.Sleep);

                // Disables the background fill object before the sequence runs.
                BackgroundFill.Get().gameObject.SetActive(false);

                GameMode.current.needsEnemyManager = true;

                base.OnStart();
            }

            protected override void OnFinish()
            {
                // Sets the coop waves shield mode to AutoHide before the base class finishes.
                Game.coopWaves.shieldMode = Shield.Mode.AutoHide;
                base.OnFinish();
            }

        }

        partial class MinimalVersusTrailer : ActionParallelList
        {
            /// <summary>
            /// These fields share names with MinimalTrailer's but are this class's own per-instance
            /// storage. They hold their defaults, null or 0, until assigned.
            /// </summary>
            PickUp pickUp;
            Zone m_zone;
            float pickupAppear;

            int m_preloadedDataIndex;

            Transform m_powHandler;
        }
    }
}
