/*
 * Builds screens as trees of lemon actions. CoopFailScreen is a single parallel action, created
 * once through Create, that on a failure starts slow motion, stops the game, rotates platforms,
 * runs a result chain and eases the music. It rescales its slow-motion strength and duration from
 * the retry count and active player count each time it starts, and resets the count when a level
 * starts or a retry fires. InGameScreen is a sequence that enters the menu state, slows time,
 * stops the game and shows a cross icon and stage buttons. PartyStagesScreen keeps a growing pool
 * of scenario replicas and activates five of them when started.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;
using lemon.flat;

namespace flatHeroes
{
    public class CoopFailScreen : ActionParallelList
    {
        public static lemon.Event s_levelRestartEvent                   = new lemon.Event();

        private lemon.Action    m_hideEnemies;
        /// <summary>
        /// Read by the field-built rotation and finish-time actions inside the constructor, so
        /// changing it afterwards only affects the threshold in DoesKillCount.
        /// </summary>
        public float            hideEnemiesTime                   = 0.2f;
        private lemon.Action m_rotatePlatforms;

        /// <summary>
        /// Set by Create; Get returns null until Create has run once.
        /// </summary>
        private static CoopFailScreen ms_instance = null;

        public int numRetries;
        public lemon.MultiplyTimeAction m_slowMoIntro;
        public lemon.WaitAction m_slowMoTime;

        /// <summary>
        /// Shared target of the intro MultiplyTimeAction and the later FinishTimeMultiplierAction,
        /// so the slow motion begun by one is ended by the other through the same object.
        /// </summary>
        GameObject m_dummyTime = new GameObject("CoopFailScreen_dummyTime");
        /// <summary>
        /// Tuning for one player count: once the retry count passes a threshold, the time
        /// multiplier and the wait are lerped from initial to final over the given number of
        /// further retries. With these defaults, 5 retries give t = (5-3)/8 = 0.25 and a multiplier
        /// of 0.2 + 0.6*0.25 = 0.35.
        /// </summary>
        private class RespawnTimeInfo
        {
            public int numDiesUntilStartReducingSlowMoSpeed   = 3;
            public int numRetryTimesToMaxSlowMoSpeed          = 8;
            public float initialSlowMoFactor                  = 0.2f;
            public float finalSlowMoFactor                    = 0.8f;

            public int numRetryTimesToMaxSlowMoTime           = 6;
            public int numDiesUntilStartReducingSlowMoTime    = 3;
            public float initialSlowMoTime                    = 0.28f;
            public float finalSlowMoTime                      = 0.2f;
        }

        /// <summary>
        /// Indexed by active player count minus one, so entry 0 holds the single-player tuning that
        /// the constructor overrides.
        /// </summary>
        RespawnTimeInfo[] m_respawnTimeInfo;

        public PopUpMessageScoreBeatenWithLeaderboards scoreBeatenMessage;

        Game m_game;
        GenericConditinalAction m_restartGameOrNot;

        private CoopFailScreen()
        {
            scoreBeatenMessage = PopUpMessageScoreBeatenWithLeaderboards.GenerateGameObject();
            scoreBeatenMessage.SetShowTimeMode(TimeMode.Real);
            scoreBeatenMessage.SetShowOverrideTimeMode(false);

            UnlockableManager.checkUnlocksAndShowMessageAction.timeOptionsCanBeOverriden = false;
            UnlockableManager.checkUnlocksAndShowMessageAction.timeMode                  = TimeMode.Real;

            // These starting values are replaced by UpdateSlowMoFactor before every run of the
            // screen.
            m_slowMoIntro = new lemon.MultiplyTimeAction(m_dummyTime, 0.2f);
            m_slowMoTime  = new lemon.WaitAction(0.2f);

            m_game = Game.Get();
            // The game start action runs only while condition is true. The condition defaults to
            // true and is toggled through playAgain.
            m_restartGameOrNot = new lemon.GenericConditinalAction(new ExecuteAction(m_game.StartGame()), Action.dummy);
            m_restartGameOrNot.condition = true;
            // Waits, shows the score message, checks unlocks, then restarts or not. It is passed
            // as the first branch of a record-beaten conditional whose other branch is a no-op.
            lemon.ActionList failShowSequence = new lemon.ActionList();
            failShowSequence.Add(m_slowMoTime);
            failShowSequence.Add(scoreBeatenMessage.Show());
            failShowSequence.Add(UnlockableManager.checkUnlocksAndShowMessageAction);
            failShowSequence.Add(m_restartGameOrNot);

            ChallengeMode.ChallengeRecordBeatenConditionalAction recordBeatesConditionalAction = new ChallengeMode.ChallengeRecordBeatenConditionalAction(
                Game.challengeMode,
                failShowSequence,
                Action.dummy);

            // Picks a 0.25 s or a 0.1 s pause at the head of the result chain, depending on the
            // record-beaten check.
            ChallengeMode.ChallengeRecordBeatenConditionalAction extraDelayIfRecordBeaten = new ChallengeMode.ChallengeRecordBeatenConditionalAction(
                Game.challengeMode,
                new WaitAction(0.25f),
                new WaitAction(0.1f));

            IsGameModeConditinalAction isDemoModeConditional = new IsGameModeConditinalAction(Game.Mode.Challenges, new lemon.ExecuteAction(Game.challengeMode.onMissileDemoRestart), Action.dummy);

            // This conditional and the next one have StartGame in mirrored branches, so only one
            // of them starts the game for a given boss-battle result.
            Level.IsBossBattleConditionalAction startCurrentLevelConditionalCondition = new Level.IsBossBattleConditionalAction(m_game.StartGame(), Action.dummy);

            Level.IsBossBattleConditionalAction startNextLevelOnSucces                = new Level.IsBossBattleConditionalAction(Action.dummy, m_game.StartGame());
            ChallengeMode.ChallengeRecordBeatenConditionalAction nextLevelOnSucces    = new ChallengeMode.ChallengeRecordBeatenConditionalAction(Game.challengeMode, Action.dummy, startNextLevelOnSucces);

            // Kept as fields because DoesKillCount polls their status and StopRotatingPlatforms
            // wraps the rotation.
            m_hideEnemies = new EnemyManager.HideAllAction(EnemyManager.main) ;
            m_rotatePlatforms = new ScenarioPlatforms.RotatePlatformsAction(hideEnemiesTime, Vector3.down) ;

            ActionList hideEnemiesAndRespawnOrStartNewLevel = new ActionList();
            hideEnemiesAndRespawnOrStartNewLevel.Add(m_hideEnemies);
            hideEnemiesAndRespawnOrStartNewLevel.Add(startCurrentLevelConditionalCondition);

            // Hiding plus the optional restart runs alongside the end of the slow motion. With the
            // default hideEnemiesTime of 0.2, that end fires after 0.1 s, partway through the
            // hide.
            ActionParallelList hideEnemieLastTime = new ActionParallelList();
            hideEnemieLastTime.Add(hideEnemiesAndRespawnOrStartNewLevel);
            hideEnemieLastTime.AddWithDelay(
                new lemon.FinishTimeMultiplierAction(m_dummyTime),
                hideEnemiesTime*0.5f);

            // Sequential: delay, record-beaten sequence, demo restart in challenge mode, then
            // hiding and the restart choice.
            ActionList resultingAction = new ActionList();
            resultingAction.Add(extraDelayIfRecordBeaten);
            resultingAction.Add(recordBeatesConditionalAction);
            resultingAction.Add(isDemoModeConditional);
            resultingAction.Add(hideEnemieLastTime);

            // As a parallel list, all of these children start together when the screen starts.
            Add(m_slowMoIntro);
            Add(m_game.GetStopGameAction());
            Add(nextLevelOnSucces);
            Add(m_rotatePlatforms);
            Add(resultingAction);

            MusicManager.GameExperienceInterpolarion
                gameExpFactorInterpolationDurinfFailing
                = new MusicManager.GameExperienceInterpolarion(0, 0.4f, Ease.OutCubic);
            // Real time keeps the music change from being stretched by the slowed game clock.
            gameExpFactorInterpolationDurinfFailing.timeMode = TimeMode.Real;
            Add(gameExpFactorInterpolationDurinfFailing);                

            // One entry per possible player count; only entry 0 is changed from the defaults
            // below.
            m_respawnTimeInfo = new RespawnTimeInfo[PlayerManager.numPlayers];
            for(int i = 0; i < PlayerManager.numPlayers; i++)
                m_respawnTimeInfo[i] = new RespawnTimeInfo();

            // Single-player example with 3 retries: the speed t is (3-2)/10 = 0.1, giving 0.26.
            // The time t is 3/4, giving 0.26 - 0.08*0.75 = 0.2 s.
            m_respawnTimeInfo[1-1].numDiesUntilStartReducingSlowMoSpeed  = 2;
            m_respawnTimeInfo[1-1].numRetryTimesToMaxSlowMoSpeed         = 10;
            m_respawnTimeInfo[1-1].initialSlowMoFactor                   = 0.2f;
            m_respawnTimeInfo[1-1].finalSlowMoFactor                     = 0.8f;

            m_respawnTimeInfo[1-1].numDiesUntilStartReducingSlowMoTime   = 0;
            m_respawnTimeInfo[1-1].numRetryTimesToMaxSlowMoTime          = 4;
            m_respawnTimeInfo[1-1].initialSlowMoTime                     = 0.26f;
            m_respawnTimeInfo[1-1].finalSlowMoTime                       = 0.18f;            

            // Both events reset the retry count, so the slow motion returns to its strongest
            // setting at each new level or retry.
            Game.onNewLevelStarts.Subscribe(OnMatchStarts);
            Game.retryEvent.Subscribe(OnMatchStarts);
        }

        public bool playAgain
        {
            get { return m_restartGameOrNot.condition; }
            set { m_restartGameOrNot.condition = value; }
        }

        public static void Create()
        {
            if(ms_instance == null)
            {
                ms_instance = new CoopFailScreen();
            }
        }

        /// <summary>
        /// While the screen is active, a death counts only after the platform rotation and enemy
        /// hiding have both stopped and more than 10% of hideEnemiesTime has passed (0.02 s by
        /// default). While inactive, every death counts.
        /// </summary>
        public bool DoesKillCount()
        {
            if(isActive)
                return ( m_rotatePlatforms.status == ActionStatus.Stopped &&
                         m_hideEnemies.status == ActionStatus.Stopped &&
                         accumTime > hideEnemiesTime*0.1f);

            return true;
        }

        /// <summary>
        /// Each call returns a new StopAction aimed at the same rotation action.
        /// </summary>
        public Action StopRotatingPlatforms()
        {
            return new StopAction(m_rotatePlatforms);
        }

        public void OnMatchStarts(lemon.Event caller)
        {
            numRetries = 0;
            UpdateSlowMoFactor();
        }

        /// <summary>
        /// Writes the intro time multiplier and the wait that follows it. Daily survival uses fixed
        /// values; every other mode uses the per-player-count curves.
        /// </summary>
        void UpdateSlowMoFactor()
        {            
            int numActivePlayers               = PlayerManager.main.numActivePlayers;
            // Needs between 1 and PlayerManager.numPlayers active players, otherwise the index
            // falls outside the array.
            RespawnTimeInfo respawnTimeInfo = m_respawnTimeInfo[numActivePlayers-1];

            // Daily survival returns early with fixed values, so the retry curves and the streamer
            // scaling below never apply to it.
            if(GameMode.current == Game.challengeMode && Game.challengeMode.CurrentLevelIsRandomSurvival() == ChallengeMode.SurvivalSeed.Daily)
            {
                if(Game.challengeMode.challengeRecordBeaten)
                {
                    m_slowMoIntro.multiplier = 0.3f;
                    m_slowMoTime.waitTime    = 0.05f;
                }
                else
                {
                    m_slowMoIntro.multiplier = 0.5f;
                    m_slowMoTime.waitTime    = 0.05f;
                }

                return;
            }

            // Dark coop waves start four retries further along the curves.
            int numRetriesTemp = numRetries;
            if(GameMode.current == Game.coopWaves && Game.coopWaves.mode == CoopWaves.Mode.Dark)
                numRetriesTemp += 4;
            
            if(numRetriesTemp > respawnTimeInfo.numDiesUntilStartReducingSlowMoSpeed)
            {
                // Mathf.Lerp clamps t to [0,1], so past numRetryTimesToMaxSlowMoSpeed extra
                // retries the multiplier stays at finalSlowMoFactor.
                m_slowMoIntro.multiplier = Mathf.Lerp( respawnTimeInfo.initialSlowMoFactor, 
                                                       respawnTimeInfo.finalSlowMoFactor, 
                                                       (float)(numRetriesTemp-respawnTimeInfo.numDiesUntilStartReducingSlowMoSpeed)/(float)respawnTimeInfo.numRetryTimesToMaxSlowMoSpeed);
            }
            else
            {
                m_slowMoIntro.multiplier = respawnTimeInfo.initialSlowMoFactor;
            }

            
            if(numRetriesTemp > respawnTimeInfo.numDiesUntilStartReducingSlowMoTime)
            {
                // With the defaults and 6 retries, t = (6-3)/6 = 0.5, giving 0.28 - 0.08*0.5 =
                // 0.24 s.
                m_slowMoTime.waitTime = Mathf.Lerp( respawnTimeInfo.initialSlowMoTime, 
                                                    respawnTimeInfo.finalSlowMoTime, 
                                                    (float)(numRetriesTemp-respawnTimeInfo.numDiesUntilStartReducingSlowMoTime)/(float)respawnTimeInfo.numRetryTimesToMaxSlowMoTime);
            }
            else
            {
                m_slowMoTime.waitTime = respawnTimeInfo.initialSlowMoTime;
            }

            // Applied after the lerp, so streamer levels wait 1.5 times the curve value, for
            // example 0.24 becomes 0.36 s.
            if(GameMode.current == Game.challengeMode && Game.challengeMode.IsStreamerLevel())
                m_slowMoTime.waitTime *= 1.5f;

        }

        protected override void OnStart()
        {
            scoreBeatenMessage.showMenuButton = true;

            lemon.Action    goToMenu    = PauseManager.Get().goMenu;

            // If the pause menu is leaving for the menu, the enemies are hidden at once and the
            // screen stops without the failure sequence or the retry count.
            if(goToMenu != null && goToMenu.isActive)
            {
                m_hideEnemies.Execute();
                Stop();
                return;
            }

            m_game.SetState(Game.State.Results);

            ChallengeMode challengeMode = Game.challengeMode;
            if(GameMode.current == challengeMode)
            {
                // The score message gets a high score when the record was beaten, or when the
                // level lasted over 5 s on a streamer or daily level.
                if(challengeMode.challengeRecordBeaten || ((challengeMode.currentLevelTime > 5.0f) && (challengeMode.IsStreamerLevel() || challengeMode.CurrentLevelIsRandomSurvival() == ChallengeMode.SurvivalSeed.Daily )))
                    scoreBeatenMessage.SetHighScore(Game.challengeMode.highScoreTimer, challengeMode.currentLevelTime);
            }

            {
                float dayTimeScaleFactor = 1.0f;
                // This check runs whatever the current mode. After 4 or 5 plays today the factor
                // is 1.5; after 6 or more it is 2.0; otherwise it is 1.0.
                if(challengeMode.CurrentLevelIsRandomSurvival() == ChallengeMode.SurvivalSeed.Daily)
                {
                    int numPlayedToday = challengeMode.GetNumTimesPlayedDaily();

                    if(numPlayedToday > 5)
                        dayTimeScaleFactor = 2.0f;
                    else
                    if(numPlayedToday > 3)
                        dayTimeScaleFactor = 1.5f;
                }

                scoreBeatenMessage.SetShowTimeScale(dayTimeScaleFactor);
                scoreBeatenMessage.SetHideTimeScale(dayTimeScaleFactor);
            }

            // Sets up the restart that the result chain may trigger: restart mode, adaptive
            // generation, reused platforms and a quick start.
            m_game.startMode = Game.StartMode.Restart;

            ScenarioArea scenarioArea = m_game.GetScenarioArea();
            scenarioArea.SetGenerateModeAdapt();

            scenarioArea.c_scenarioPlatforms.reusePlatforms = true;

            m_game.quickStart = true;

            // Computed before the increment, so the nth failure after a reset uses a retry count
            // of n-1.
            UpdateSlowMoFactor();
            numRetries++;

            // Runs after all the values above are set, so the child actions start with them.
            base.OnStart();

            GameStats.OnMatchRetry(GameMode.current);
        }

        public static CoopFailScreen Get()
        {
            return ms_instance;
        }

        protected override void OnFinish()
        {
            base.OnFinish();
            // Runs after the children finish, returning game objects to their reset state.
            m_game.ResetObjects();
        }
    };

    /// <summary>
    /// A sequence that enters the menu state, slows time on the cross icon, stops the game, waits
    /// 0.2 s, then shows the cross and the stage buttons.
    /// </summary>
    public class InGameScreen : ActionList
    {
        protected lemon.flat.CrossIcon m_crossIcon;
        protected StageButtons m_stageButtons;

        lemon.ActionParallelList        m_rotateAction;
        GameObject m_rotateNode0;
        GameObject m_rotateNode1;
        GameObject m_rotateNode2;

        private InGameScreen()
        {
            m_crossIcon = lemon.flat.CrossIcon.GenerateObject();
            m_crossIcon.Init();
            m_crossIcon.transform.position = new Vector3(0.0f, 0.0f, -3.385878f);
            m_crossIcon.SetColor(StyleManager.Get().GetSpecialColor());

            m_stageButtons = new StageButtons(7);
            m_stageButtons.SetTimeMode(TimeMode.Real);
            m_stageButtons.SetMode(lemon.flat.ButtonIcon.Mode.Hold);

            m_rotateAction = new lemon.ActionParallelList();

            Add(new Game.SetStateAction(Game.State.Menu));
            Add(new lemon.MultiplyTimeAction(m_crossIcon, 0.2f));
            Add(Game.Get().GetStopGameAction());
            Add(new lemon.WaitAction(0.2f));

            lemon.Action m_showHud = m_crossIcon.Show();
            // Real time lets the cross appear at normal speed while the game clock is slowed.
            m_showHud.timeMode = TimeMode.Real;
            Add(m_showHud);

            Add(m_stageButtons.Show());
        }

        protected override void OnStart()
        {
            // Replaces the position set in the constructor each time the screen starts.
            m_crossIcon.transform.position = Vector3.back*0.1f;
            ScenarioArea scenarioArea = ScenarioArea.main;

            // The cross spans 86% of the scenario diagonal, and its width is 10% of that length. A
            // 16 by 9 area gives a diagonal of about 18.36, a length of about 15.79 and a width of
            // about 1.58.
            m_crossIcon.crossLenght = Mathf.Sqrt(scenarioArea.GetWidth()*scenarioArea.GetWidth() + scenarioArea.GetHeight()*scenarioArea.GetHeight())*0.86f;
            float scaleX = 0.1f;
            m_crossIcon.croosWidth = scaleX*m_crossIcon.crossLenght;
            m_crossIcon.UpdateValues();
            m_crossIcon.transform.rotation = Quaternion.identity;

            m_stageButtons.PlaceButtonsOnScreen();
            base.OnStart();
        }

        /// <summary>
        /// Each enabled part is reparented under a new node at the origin, and a 180 degree turn
        /// about the up axis is queued for it. Durations start at 0.4 s and grow by 0.05 s for each
        /// part already queued, so enabling all three gives 0.4, 0.45 and 0.5 s.
        /// </summary>
        protected void GenerateScreenClean(bool rotateCross, bool rotateEnemies, bool rotatePlatforms)
        {

            float initialTime = 0.4f;
            float timeShitf   = 0.05f;

            // Drops rotations queued by an earlier call before new ones are added.
            m_rotateAction.Clear();
            if(rotateCross)
            {
                m_rotateNode0 = new GameObject();
                m_rotateNode0.transform.position = Vector3.zero;
                m_rotateNode0.transform.rotation = Quaternion.identity;

                m_crossIcon.transform.parent     = m_rotateNode0.transform;

                lemon.Action rotateAction = new RotationInterpolation(m_rotateNode0.transform,  Vector3.up*180.0f,initialTime, Ease.InSin);

                m_rotateAction.Add(rotateAction);
                initialTime += timeShitf;
            }

            if(rotateEnemies)
            {
                m_rotateNode1 = new GameObject();
                m_rotateNode1.transform.position = Vector3.zero;
                m_rotateNode1.transform.rotation = Quaternion.identity;

                List<Enemy> enemies = EnemyManager.main.GetActiveEnemies();
                for(int i = 0, iEnd = enemies.Count; i < iEnd; ++i)
                {
                    enemies[i].transform.parent = m_rotateNode1.transform;
                }

                lemon.Action rotateAction = new RotationInterpolation(m_rotateNode1.transform,  Vector3.up*180.0f,initialTime, Ease.InSin);
                rotateAction.SetDelay(0.0f);
                m_rotateAction.Add(rotateAction);
                initialTime += timeShitf;
            }

            if(rotatePlatforms)
            {
                m_rotateNode2 = new GameObject();
                m_rotateNode2.transform.position = Vector3.zero;
                m_rotateNode2.transform.rotation = Quaternion.identity;                

                List<Platform> platforms = Game.Get().GetScenarioArea().c_scenarioPlatforms.GetPlatforms();
                for(int i = 0, iEnd = platforms.Count; i < iEnd; ++i)
                {
                    platforms[i].transform.parent = m_rotateNode2.transform;
                    // Kinematic bodies follow the rotating parent transform instead of being
                    // driven by physics.
                    platforms[i].GetComponent<Rigidbody>().isKinematic = true;
                }

                lemon.Action rotateAction = new RotationInterpolation(m_rotateNode2.transform,  Vector3.up*180.0f,initialTime, Ease.InSin);
                rotateAction.SetDelay(0.0f);
                m_rotateAction.Add(rotateAction);
                initialTime += timeShitf;
            }
        }
    };
}

public class PartyStagesScreen : lemon.ActionList
{
    private class UpdateAction : Action
    {
        float               m_previousNextPercentage = 0.0f;
        float m_lastSendAlpha              = 0.0f;
        public UpdateAction(PartyStagesScreen partyStagesScreen)
        {
        }

        /// <summary>
        /// Reports Stopped on its first step, so the action ends as soon as it runs.
        /// </summary>
        protected override ActionStatus Step()
        {
            return ActionStatus.Stopped;
        }
    };

    private static PartyStagesScreen ms_instance = null;

    private lemon.ActionList                    m_generateMatches;
    private List<ScenarioReplica> m_scenarioReplicas;

    private PartyStagesScreen()
    {
        m_scenarioReplicas = new List<ScenarioReplica>(16);
    }

    public static PartyStagesScreen Get()
    {
        return ms_instance;
    }

    public static void Create()
    {
        if(ms_instance == null)
        {
            ms_instance = new PartyStagesScreen();
        }
    }

    /// <summary>
    /// The pool only grows: missing replicas are created, then the first numRounds are enabled and
    /// the rest disabled. With 7 replicas and numRounds 5, none are created and indices 5 and 6 are
    /// disabled.
    /// </summary>
    private void SetNumMatches(int numRounds)
    {
        for(int i = m_scenarioReplicas.Count; i < numRounds; ++i)
        {
            m_scenarioReplicas.Add(ScenarioReplica.GenerateObject(3.0f, flatHeroes.Game.Get().GetScenarioArea()));
        }

        for(int i = 0; i < m_scenarioReplicas.Count; ++i)
        {
            m_scenarioReplicas[i].gameObject.SetActive(i < numRounds);
        }
    }

    protected override void OnStart()
    {
        // Adds an UpdateAction to this sequence on each start, before the base start begins
        // running the list.
        SetNumMatches(5);

        Add(new UpdateAction(this));

        base.OnStart();
    }        
};
