/*
 * Turns an array of replay descriptions into a row of ReplayScenario children plus the action
 * timelines that present them. Init builds each replay's scene list (play, then slide, sound fade
 * and platform reveal in parallel, usually then stop and hide). It adds that list to the inherited
 * m_show at a running start time, while prewarm and stop actions gather into lists returned by
 * Prewarm and StopReplaysAction. Those accessors, Pause, Resume and Update read state that only
 * Init fills. With mandangaLoca set, replays 1, 2 and 4 get extra scripted sequences, and in
 * JustPlace mode Update fades each replay's sound by camera distance.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes {
    public class ReplaysCarrousel : lemon.LemonObject {
        /// <summary>
        /// Expose slides each replay across in one motion; Cards slides in, holds and slides out;
        /// JustPlace does not move replays, starts them together, adds no stop step and deactivates
        /// them through m_hide.
        /// </summary>
        public enum ShowMode {
            Expose,
            Cards,
            JustPlace
        }

        public ShowMode showMode;

        /// <summary>
        /// Cards mode uses these for its three phases, and their sum is secondsPerReplay in every
        /// mode: 0.4 + 1.2 + 0.2 = 1.8 with defaults.
        /// </summary>
        [Header("Animation Parameters")]
        public  Ease easeStyleIn = Ease.OutQuad;
        public  float moveInTime = 0.4f;
        public  float showTime = 1.2f;
        public  Ease easeStyleOut = Ease.InQuad;
        public  float moveOutTime = 0.2f;
        
        /// <summary>
        /// Replay i is placed at offsetBetweenReplays * (i + 1), so the first sits one step away
        /// from this object rather than on it.
        /// </summary>
        [Header("Carrousel Parameters")]
        public  Vector3 offsetBetweenReplays = new Vector3(50, 0, 0);
        /// <summary>
        /// Each replay starts this fraction of secondsPerReplay after the previous one, so with
        /// defaults replays begin 1.8 * 0.8 = 1.44 apart and overlap by 0.36.
        /// </summary>
        public  float timeBetweenReplaysFactor = 0.8f;
        /// <summary>
        /// A positive value turns on rescaling so each scenario's area width matches it; zero or
        /// negative skips rescaling.
        /// </summary>
        public  float scaleTarget = -1; // world space width

        /// <summary>
        /// Slides move a replay from offsetOut through zero to -offsetOut in local space.
        /// </summary>
        public  Vector3 offsetOut = new Vector3(20, 0, 0);
        
        //-------------------------------------------
        ReplayScenario m_previousClosestScenarioToCamera;
        /// <summary>
        /// Enables the index-specific sequences in Init for replays 1, 2 and 4; secondReplay and
        /// killBossReplay are created only when it is set and at least three replays are given.
        /// </summary>
        public bool mandangaLoca = false;
        public ReplayScenario secondReplay;
        public PlayerChunk[] playerChunks;
        public ReplayScenario killBossReplay;
        
        /// <summary>
        /// Parallel list of every prewarm step, returned by Prewarm; several entries are delayed by
        /// 1.0, so it cannot finish before then.
        /// </summary>
        ActionParallelList m_prewarmAction = null;
        ActionParallelList m_stopReplays = null;

        ReplayScenario[] m_replayScenarios = null;

        /// <summary>
        /// Only Cards mode fills these three arrays; in the other modes their entries stay null.
        /// </summary>
        PositionInterpolation[] m_moveInActions = null;
        WaitAction[] m_waitActions = null;
        PositionInterpolation[] m_moveOutActions = null;

        /// <summary>
        /// Each replay's scene list wrapped with its start delay; created in every mode but added
        /// to m_show only in Cards and Expose.
        /// </summary>
        DelayedAction[] m_delayActions = null;

        public static ReplaysCarrousel GenerateObject() {
            GameObject go = new GameObject("ReplaysCarrousel");
            GameObject.Destroy(go.GetComponent<Collider>());
            ReplaysCarrousel rc = go.AddComponent<ReplaysCarrousel>();
            return rc;
        }

        /// <summary>
        /// Valid only after Init; i follows the order of replayData.
        /// </summary>
        public ReplayScenario GetReplayScenario(int i) { return m_replayScenarios[i]; }
        public int NumReplayScenarios() { return m_replayScenarios.Length; }

        public void Init(ReplayScenario.ReplayInfo[] replayData) { 
            Init(replayData, null, null);
        }

        public void Init(ReplayScenario.ReplayInfo[] replayData, float[] extraTimes) { 
            Init(replayData, extraTimes, null);
        }

        /// <summary>
        /// extraTimes and backgroundSizes may be null; when given, each needs at least
        /// replayData.Length entries, because both are read at index i.
        /// </summary>
        public void Init(ReplayScenario.ReplayInfo[] replayData, float[] extraTimes, float[] backgroundSizes) { 
            Vector3 offset = Vector3.zero;
            // Running start time of the current replay; it grows after each one and also feeds the
            // special trailer timings.
            float timeForReplaysFactor = 0;
            float secondsPerReplay = (moveInTime + showTime + moveOutTime);
            float timeSpaceBetweenReplays = secondsPerReplay * timeBetweenReplaysFactor;


            int numReplays = replayData.Length;

            m_stopReplays = new ActionParallelList();

            // GENERATE REPLAY SCENARIOS PLATFORMS
            m_replayScenarios = new ReplayScenario[numReplays];
            m_moveInActions = new PositionInterpolation[numReplays];
            m_waitActions = new WaitAction[numReplays];
            m_moveOutActions = new PositionInterpolation[numReplays];
            m_delayActions = new DelayedAction[numReplays];

            m_prewarmAction = new ActionParallelList();

            for(int i=0;i<numReplays;++i) {
                ReplayScenario rs = ReplayScenario.GenerateGameObject(replayData[i]);
                // Sound starts muted and is faded in by the volume list below.
                rs.replayGameSet.soundEffectPlayer.volume = 0;
                rs.transform.localPosition = offsetBetweenReplays * (i+1);
                rs.transform.parent = transform;
                rs.scenarioArea.colorOffset = 1; // There is always one scenario platform marked... it's actually a bug but all the replays has the duplicated stuff before the unity lag happened
                if(backgroundSizes != null) {
                    rs.backgroundFill.outMargin = backgroundSizes[i];
                }
                m_replayScenarios[i] = rs;

                ActionList sceneList = new ActionList();
                sceneList.name = "Show Scenario Replay " + i;
                // Order inside the list: start playback, then the parallel presentation step, then
                // in most cases stop and deactivate.
                sceneList.Add(rs.PlayAction());
                m_stopReplays.Add(rs.StopAction());

                // The rescale goes into the parallel prewarm list on its own with a 1.0 delay, so
                // it runs 1.0 after prewarming starts whether or not that prewarm has finished;
                // with mandangaLoca, replay 2's own prewarm is delayed 0.8 and logs when done.
                if(scaleTarget > 0) {
                    ActionList al = new ActionList();
                    al.Add(rs.Prewarm());
                    m_prewarmAction.AddWithDelay(new SetCorrespondingScale(rs, scaleTarget), 1.0f);
                    if(mandangaLoca && i == 2) {
                        al.Add(new DebugLogAction("Finished Prewarm"));
                        m_prewarmAction.AddWithDelay(al, 0.8f);
                    } else {
                        m_prewarmAction.Add(al);
                    }
                } else {
                    m_prewarmAction.Add(rs.Prewarm());
                }

                Action mainAnimation = null;
                float finalShowTime = showTime;
                // Sound fade length: Expose keeps showTime * 0.25, which is 0.3 with defaults,
                // while Cards replaces it with moveInTime.
                float finalTime_x2 = showTime * 0.25f;
                switch(showMode) {
                    case ShowMode.Expose:
                        // Expose is one eased slide across the full secondsPerReplay; with
                        // mandangaLoca, replay 4 instead stops at the centre after half that time.
                        if(mandangaLoca && i == 4) {
                            mainAnimation = new PositionInterpolation(rs.transform, offsetOut, Vector3.zero, secondsPerReplay * 0.5f, Ease.OutQuartic);
                        } else {
                            mainAnimation = new PositionInterpolation(rs.transform, offsetOut, -offsetOut, secondsPerReplay, Ease.CenterQuartic);
                        }
                        break;
                    case ShowMode.Cards:
                        // In Cards mode the hold lengthens by extraTimes[i], and the fade time
                        // equals the slide-in time.
                        finalShowTime = showTime + (extraTimes != null ? extraTimes[i] : 0);

                        finalTime_x2 = moveInTime;

                        m_moveInActions[i] = new PositionInterpolation(rs.transform, offsetOut, Vector3.zero, moveInTime, easeStyleIn);
                        m_waitActions[i] = new WaitAction(finalShowTime);
                        m_moveOutActions[i] = new PositionInterpolation(rs.transform, Vector3.zero, -offsetOut, moveOutTime, easeStyleOut);
                        
                        ActionList cardsAnimation = new ActionList();
                        cardsAnimation.Add(m_moveInActions[i]);
                        cardsAnimation.Add(m_waitActions[i]);
                        cardsAnimation.Add(m_moveOutActions[i]);

                        mainAnimation = cardsAnimation;
                        break;
                    case ShowMode.JustPlace:
                        // JustPlace has no movement, so a placeholder action fills the parallel
                        // slot.
                        mainAnimation = Action.dummy;
                        break;
                }

                ActionList volumeAction = new ActionList();
                // Fade in, hold, fade out: the total is finalShowTime + finalTime_x2, e.g. 0.4 +
                // 0.8 + 0.4 = 1.6 in Cards with defaults; the hold goes negative if the fade time
                // exceeds finalShowTime.
                volumeAction.Add(new SoundEffectPlayer.PlayerVolumeInterpolation(rs.replayGameSet.soundEffectPlayer, 1.0f, finalTime_x2, Ease.OutQuad));
                volumeAction.Add(new WaitAction(finalShowTime-finalTime_x2));
                volumeAction.Add(new SoundEffectPlayer.PlayerVolumeInterpolation(rs.replayGameSet.soundEffectPlayer, 0.0f, finalTime_x2, Ease.InQuad));
                
                ActionParallelList apl = new ActionParallelList();
                apl.Add(volumeAction);
                apl.Add(mainAnimation);
                // Platforms are revealed at once, alongside the sound and movement.
                apl.Add(rs.replayGameSet.scenarioArea.c_scenarioPlatforms.ShowInmediate());

                sceneList.Add(apl);

                // Used both for the kill-replay wait and for the extra start-time shift after
                // replay 2, so the two stay in step.
                float killReplayWaitTime = 14.02f;

                if(mandangaLoca && i == 1) {
                    // Stores replay 1's player at index 2 in a static on Missile.
                    Missile.trailerBWFPlayer = rs.playerManager.allPlayers[2];
                }

                // This writes into the caller's replayData array, but rs above was already built
                // from the unmodified entry. The two extra scenarios use a literal 50 step plus 17
                // and 34, e.g. x = 167 and 184 for i = 2, so they sit beside this replay only
                // while offsetBetweenReplays is (50, 0, 0).
                if(mandangaLoca && i == 2) {
                    replayData[i].replayPath = "/Trailer/TrailerBWFShadowSnakeRetry";
                    replayData[i].startTime = 0.8f;
                    secondReplay = ReplayScenario.GenerateGameObject(replayData[i]);
                    secondReplay.transform.localPosition = Vector3.right * (50 * (i+1) + 17);
                    secondReplay.transform.parent = transform;
                    secondReplay.backgroundFill.gameObject.SetActive(false);
                    secondReplay.backgroundFill.outMargin = 0;
                    secondReplay.backgroundFill.name = "botochholo 2";

                   // Here prewarm and rescale run in sequence, unlike the main replays, where the
                   // rescale is on a fixed 1.0 delay.
                   if(scaleTarget > 0) {
                        ActionList al = new ActionList();
                        al.Add(secondReplay.Prewarm());
                        al.Add(new SetCorrespondingScale(secondReplay, scaleTarget));
                        m_prewarmAction.Add(al);
                    } else {
                        m_prewarmAction.Add(secondReplay.Prewarm());
                    }

                    replayData[i].replayPath = "/Trailer/TrailerBWFShadowSnakeKill5";
                    replayData[i].startTime = 1.5f;
                    killBossReplay = ReplayScenario.GenerateGameObject(replayData[i]);
                    killBossReplay.transform.localPosition = Vector3.right * (50 * (i+1) + 34);
                    killBossReplay.transform.parent = transform;
                    killBossReplay.backgroundFill.gameObject.SetActive(false);
                    killBossReplay.backgroundFill.outMargin = 0;
                    if(scaleTarget > 0) {
                        ActionList al = new ActionList();
                        al.Add(killBossReplay.Prewarm());
                        al.Add(new SetCorrespondingScale(killBossReplay, scaleTarget));
                        m_prewarmAction.Add(al);
                        
                        // 1.0 after prewarming starts, each player of the kill replay has its
                        // speed lines turned off and disabled and its object deactivated.
                        foreach(PlayerStats ps in killBossReplay.replayGameSet.playerManager.GetAllPlayers()) {
                            m_prewarmAction.AddWithDelay(ps.c_speedLines.TurnOff(), 1.0f);
                            m_prewarmAction.AddWithDelay(new ActivateScript(ps.c_speedLines, false), 1.0f);
                            m_prewarmAction.AddWithDelay(new ActivateGameObject(ps.gameObject, false), 1.0f);
                        }

                    } else {
                         m_prewarmAction.Add(killBossReplay.Prewarm());
                    }

                    // Empty object used as the target of the time multiplier actions below.
                    GameObject go = new GameObject("Trailer Replay Dummy Time");
                    float bossFightTimeScaleMultiplier = 0.2f;
                    float bossFightShotTime = 0.2f;
                    // Stops the game and waits 0.15. It then runs in parallel: enemies are hidden
                    // in real time, platforms rotate, the time multiplier ends after 0.1, player
                    // 2's spawn point is forced and its spawn action plays, and that player is
                    // deactivated after 0.5.
                    ActionList prepareFirstReplayAction = new ActionList();
                    prepareFirstReplayAction.Add(Game.Get().GetStopGameAction());
                    prepareFirstReplayAction.Add(new WaitAction(0.15f));
                    Action hideAll = new EnemyManager.HideAllAction(EnemyManager.main);
                    hideAll.timeMode = TimeMode.Real;
                    hideAll.timeOptionsCanBeOverriden = false;
                    Action rotateAction = new ScenarioPlatforms.RotatePlatformsAction(bossFightTimeScaleMultiplier, Vector3.down);
                    ActionParallelList apl0 = new ActionParallelList();
                    apl0.Add(hideAll);
                    apl0.Add(rotateAction);
                    apl0.Add(new DelayedAction(new FinishTimeMultiplierAction(go), bossFightTimeScaleMultiplier*0.5f));
                    apl0.Add(new DelegateAction(HackStuffACholon));
                    ActionParallelList aplSpeedyShow = new ActionParallelList();
                    aplSpeedyShow.Add(rs.playerManager.allPlayers[2].c_dieAndRespawn.m_spawnAction);
                    aplSpeedyShow.AddWithDelay(new ActivateGameObject(rs.playerManager.allPlayers[2].gameObject, false), 0.5f);
                    
                    apl0.Add(aplSpeedyShow);
                    prepareFirstReplayAction.Add(apl0);

                    // Read by the HackStuffACholon delegates when they run, which happens after
                    // Init has set it here.
                    m_playerManagerReplay = rs.playerManager;

                    PositionInterpolation scaleOutShowKill = new PositionInterpolation(killBossReplay.transform, -offsetOut, 1.2f, Ease.OutQuad);
                    scaleOutShowKill.useCurrentValueAsStart = true;

                    // Swaps replay 2 for secondReplay: hides the original, mutes its sound and
                    // moves secondReplay to the local origin before starting it; this runs 0.85
                    // after the preparation begins.
                    ActionParallelList playKillReplayAction = new ActionParallelList();
                    playKillReplayAction.Add(new ActivateGameObject(rs.gameObject, false));
                    playKillReplayAction.Add(new SetPositionAction(secondReplay.transform, Vector3.zero));
                    playKillReplayAction.Add(new SoundEffectPlayer.PlayerVolumeInterpolation(rs.replayGameSet.soundEffectPlayer, 0, 0, Ease.Linear));
                    playKillReplayAction.Add(secondReplay.PlayAction());

                    ActionParallelList prepareStopKillReplayAction = new ActionParallelList();
                    prepareStopKillReplayAction.Add(prepareFirstReplayAction);
                    prepareStopKillReplayAction.Add(new DelegateAction(HackStuffACholon2));
                    prepareStopKillReplayAction.Add(new SetParentAction(rs.playerManager.allPlayers[2].c_dieAndRespawn.GetChunksParent(), null));
                    prepareStopKillReplayAction.AddWithDelay(playKillReplayAction, 0.85f);

                    ActionList timeline1_part2 = new ActionList();

                    // Uses real time, like the enemy hide step, and moves the replay from wherever
                    // the slide left it back to the centre in 0.36.
                    PositionInterpolation scaleInShow = new PositionInterpolation(rs.transform, Vector3.zero, 0.36f, Ease.OutBackLight);
                    scaleInShow.useCurrentValueAsStart = true;
                    scaleInShow.timeOptionsCanBeOverriden = false;
                    scaleInShow.timeMode = TimeMode.Real;

                    // Sequence: halt the slide, recentre, run the swap, wait killReplayWaitTime,
                    // slide the kill replay out from its current position over 1.2, then mute it.
                    timeline1_part2.Add(new StopAction(mainAnimation));
                    timeline1_part2.Add(scaleInShow);
                    timeline1_part2.Add(prepareStopKillReplayAction);
                    timeline1_part2.Add(new WaitAction(killReplayWaitTime));
                    timeline1_part2.Add(scaleOutShowKill);
                    timeline1_part2.Add(new SoundEffectPlayer.PlayerVolumeInterpolation(killBossReplay.replayGameSet.soundEffectPlayer, 0, 0, Ease.Linear));


                    // With defaults and no extra times, replay 2 starts at 2 * 1.44 = 2.88, so
                    // this sequence starts at 2.88 + 1.8 * 0.738 ≈ 4.21 and the 0.2 time
                    // multiplier is applied slightly earlier, at about 4.18.
                    float startExplodeBackgroundTime = timeForReplaysFactor + (secondsPerReplay * 0.738f);
                    float startExplodeBackgroundTime2 = timeForReplaysFactor + (secondsPerReplay * 0.722f);

                    m_show.AddWithDelay(timeline1_part2, startExplodeBackgroundTime);
                    m_show.AddWithDelay(new MultiplyTimeAction(go, bossFightShotTime), startExplodeBackgroundTime2);
                    
                    // At 8 into timeline3 the second replay is hidden and muted, its player 2
                    // chunks are moved under the kill replay, and the two replays' positions are
                    // linked by CopyPositionAction; at 10 its player manager is detached, then
                    // deactivated 14 later.
                    ActionParallelList timeline2 = new ActionParallelList();
                    timeline2.Add(new SetParentAction(secondReplay.playerManager.allPlayers[2].c_dieAndRespawn.GetChunksParent(), null));
                    timeline2.Add(new ActivateGameObject(secondReplay.gameObject, false));
                    timeline2.Add(new SoundEffectPlayer.PlayerVolumeInterpolation(secondReplay.replayGameSet.soundEffectPlayer, 0, 0, Ease.Linear));
                    timeline2.Add(new CopyPositionAction(killBossReplay.transform, secondReplay.transform, false));
                    timeline2.Add(new SetParentAction(secondReplay.playerManager.allPlayers[2].c_dieAndRespawn.GetChunksParent(), killBossReplay.transform));
                    ActionList prepareNextSceneAction = new ActionList();
                    prepareNextSceneAction.Add(new SetParentAction(secondReplay.playerManager.transform, null));
                    prepareNextSceneAction.Add(new WaitAction(14.0f));
                    prepareNextSceneAction.Add(new ActivateGameObject(secondReplay.playerManager.gameObject, false));
                    
                    float bossFightTime = 0;
                    ActionParallelList timeline3 = new ActionParallelList();
                    bossFightTime += 8.0f;
                    timeline3.AddWithDelay(timeline2, bossFightTime);
                    bossFightTime += 2.0f;
                    timeline3.AddWithDelay(prepareNextSceneAction, bossFightTime);



                    // timeline3 starts 2.0 after this replay's slide would end, e.g. 2.88 + 1.8 +
                    // 2.0 = 6.68 with defaults.
                    float finalTimeShowReplay3 = timeForReplaysFactor + secondsPerReplay + 2.0f;
                    m_show.AddWithDelay(new ExecuteAction(timeline3), finalTimeShowReplay3);
                } else if(showMode != ShowMode.JustPlace) {

                    // With mandangaLoca, replay 4 holds for 24 and then runs a DebugBreakAction
                    // before its stop and deactivate.
                    if(mandangaLoca && i == 4) {
                        sceneList.Add(new WaitAction(24));
                        sceneList.Add(new DebugBreakAction());
                    }

                    sceneList.Add(rs.StopAction());
                    sceneList.Add(new ActivateGameObject(rs.gameObject, false));
                }

                // Cards and Expose delay each list by its start time, whereas JustPlace adds the
                // undelayed list, so all its replays begin together.
                m_delayActions[i] = new DelayedAction(sceneList, timeForReplaysFactor);
                if(showMode == ShowMode.Cards || showMode == ShowMode.Expose) {
                    m_show.Add(m_delayActions[i]);
                } else if(showMode == ShowMode.JustPlace) {
                    m_show.Add(sceneList);
                    m_hide.Add(new ActivateGameObject(rs.gameObject, false));
                }
               
                // Start times run 0, 1.44, 2.88 with defaults; extraTimes[i] pushes later replays
                // back, and after flagged replay 2 another 14.02 + 0.8 is added to clear the kill
                // sequence.
                timeForReplaysFactor += timeSpaceBetweenReplays + (extraTimes != null ? extraTimes[i] : 0);
                if(mandangaLoca && i == 2) {
                    timeForReplaysFactor += killReplayWaitTime + 0.8f;
                }
            }
        }

        /// <summary>
        /// A parallel list of every replay's stop action; null before Init.
        /// </summary>
        public Action StopReplaysAction() {
            return m_stopReplays;
        }

        PlayerManager m_playerManagerReplay;
        private void MandangaLocaStuff() {
           
            
        }

        /// <summary>
        /// Forces the spawn preview of player 2 in the stored player manager to (0, -1.13, 0);
        /// needs m_playerManagerReplay set by Init.
        /// </summary>
        private void HackStuffACholon() {
            m_playerManagerReplay.allPlayers[2].c_spawnPreview.ForceSpawnPosition(new Vector3(0, -1.13f, 0));
        }

        /// <summary>
        /// Disables every trail component on that player's speed lines.
        /// </summary>
        private void HackStuffACholon2() {
            TrailTail[] tails = m_playerManagerReplay.allPlayers[2].c_speedLines.m_trails;
            
            for(int i=0;i<tails.Length;++i) {
                tails[i].enabled = false;
            }
        }

        public Action Prewarm() {
            return m_prewarmAction;
        }

        /// <summary>
        /// Pauses every scenario and then the show timeline; the prewarm and hide lists are left
        /// alone.
        /// </summary>
        public void Pause() {
            for(int i=0;i<m_replayScenarios.Length;++i) {
                m_replayScenarios[i].Pause();
            }
            m_show.Pause();
        }

        public void Resume() {
            for(int i=0;i<m_replayScenarios.Length;++i) {
                m_replayScenarios[i].Resume();
            }
            m_show.Resume();
        }

        /// <summary>
        /// Wrapped as actions so pause and resume can be placed in other timelines.
        /// </summary>
        public Action GeneratePauseAction() {
            return new DelegateAction(this.Pause);
        }

        public Action GenerateResumeAction() {
            return new DelegateAction(this.Resume);
        }

        void Update() {
            // Nothing runs while inactive; Cards and Expose set volume through their fade actions,
            // so only JustPlace is handled here.
            if(!lemonActive)
                return;

            switch(showMode) 
{
                case ShowMode.Cards:
                case ShowMode.Expose:
                    break;
                case ShowMode.JustPlace:
                    ReplayScenario rs = m_replayScenarios[0];
                    Vector3 cameraPosition = Camera.main.transform.position;
                    float minDist = Vector3.Magnitude(m_replayScenarios[0].transform.position - cameraPosition);
                    float dist2 = 0;
                    for(int i=0;i<m_replayScenarios.Length;++i) {
                        float dist = Vector3.Magnitude(m_replayScenarios[i].transform.position - cameraPosition);
                        float startMute = 16;
                        float endMute = 18;
                        // Volume falls linearly with distance: 1 up to 16, 0.5 at 17, 0 from 18
                        // on.
                        float volume = 1.0f-Mathf.Clamp01((dist-startMute) / (endMute-startMute));
                        m_replayScenarios[i].replayGameSet.soundEffectPlayer.volume = volume;
                        // Tracks the nearest scenario; the search starts from scenario 0, so Init
                        // must have been given at least one replay.
                        if(dist < minDist) {
                            dist2 = minDist;
                            minDist = dist;
                            rs = m_replayScenarios[i];
                        } else if(dist < dist2) {
                            dist2 = dist;
                        }
                    }

                    // When a different scenario becomes nearest, its volume is set to 0 for this
                    // frame; the loop above sets it from distance again on the next frame.
                    if(m_previousClosestScenarioToCamera != rs) {
                        float pauseVolume = 0.0f;
                        rs.replayGameSet.soundEffectPlayer.volume = pauseVolume;
                        m_previousClosestScenarioToCamera = rs;
                    }
                    break;
            }
        }

        /// <summary>
        /// Rescales a whole scenario so its area width becomes the target; the factor is target /
        /// current width, e.g. a width of 20 and a target of 5 give 0.25.
        /// </summary>
        private class SetCorrespondingScale : Action {
            private float scale;
            private ReplayScenario replayScenario;

            public SetCorrespondingScale(ReplayScenario replayScenario, float scale) {
                this.replayScenario = replayScenario;
                this.scale = scale;
            }

            override protected ActionStatus Step() {
                float currentScale = replayScenario.scenarioArea.GetWidth();
                // Platforms are unpinned before scaling and repinned afterwards, and their local y
                // and z scale are set to 0.1 while x is kept.
                List<Platform> platforms = replayScenario.scenarioArea.c_scenarioPlatforms.GetPlatforms();
                for(int i=0;i<platforms.Count;++i) {
                    platforms[i].UnPin();
                }

                for(int i=0;i<platforms.Count;++i) {
                    platforms[i].transform.localScale = new Vector3(platforms[i].transform.localScale.x, 0.1f, 0.1f);
                }

                replayScenario.transform.localScale = Vector3.one * (scale / currentScale);

                for(int i=0;i<platforms.Count;++i) {
                    platforms[i].Pin();
                }

                // Speed lines and dash particles of active players are rescaled by the player's
                // world scale over PlayerStats.defaultScale, so the effects follow the resized
                // players.
                List<PlayerStats> players = replayScenario.playerManager.activePlayers;
                for(int i=0;i<players.Count;++i) {
                    PlayerStats player = players[i];
                    player.c_speedLines.linesParent.transform.localScale = player.transform.lossyScale / PlayerStats.defaultScale;
                    player.c_dashParticles.transform.localScale = player.transform.lossyScale / PlayerStats.defaultScale;
                }

                // Completion is left to the base Step.
                return base.Step();
            }
        }
    }   
}
