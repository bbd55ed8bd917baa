/*
 * Runs the survival challenge game mode. A stopwatch, or a points counter on levels without the
 * auto timer, measures how long players last against a stored record and a goal bar, and survival
 * points earned at the end of a run are saved and spent to unlock levels or pay for daily replays.
 * Per-level settings live in a ChallengeInfo dictionary keyed by level name, filled by
 * InitChallenges from the constructor, and almost every query looks the current level name up
 * there. The constructor builds the points HUD and its action lists, OnStart lazily builds the
 * timer HUD, OnPlayersStartSpawning resets a run, Step advances it every frame and OnFinish awards
 * points and saves records. Leaderboard ranks and the daily seed come from one action list of
 * online requests, run from the start screen, on a day change, or when QueryStatsIfNeeded finds
 * the last query stale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using lemon;
using Rewired;
using System.Text;

namespace flatHeroes
{
    public class ChallengeMode : GameMode
    {
        /// <summary>
        /// Payload for survivalTimePassed5Secs. A single static instance is overwritten by Step
        /// before each dispatch, so a listener that keeps the values must copy them.
        /// </summary>
        public class SurvivalTimeData : lemon.EventData
        {
            public float time;
            public OnlineLeaderboards.LeaderboardId leaderboardId;
        }

        /// <summary>
        /// Dispatched by Step on auto-timer levels each time the whole-second part of the level
        /// time reaches a new multiple of five, and only once the base mode's accumulated time is
        /// past five seconds.
        /// </summary>
        public static lemon.Event survivalTimePassed5Secs = new lemon.Event();
        private static SurvivalTimeData m_survivalTimeData = new SurvivalTimeData();

        public LevelSchedulerList levelSchedulerList { get; private set; }
        private String modeSubFolder = "challenges";
        /// <summary>
        /// Hides the base numLevels and reads the scheduler of the shared Game.challengeMode
        /// instance, not of whichever instance the call goes through.
        /// </summary>
        public static new int numLevels { get { return Game.challengeMode.levelScheduler.numLevels; } }
		public float currentLevelTime { get { return m_currentLevelTime.val; } }
		/// <summary>
		/// Seconds survived on auto-timer levels, or the sum passed to AddScore on other levels.
		/// OnPlayersStartSpawning resets it to zero, and in the survival demo distribution Step
		/// clamps it to timeLimitDemo.
		/// </summary>
		private ProtectedFloat m_currentLevelTime = new ProtectedFloat(0.0f);
        /// <summary>
        /// Countdown in unscaled seconds that keeps the daily lock showing the loading text for a
        /// moment after the request stops processing. A negative value means it is not running.
        /// </summary>
        private float m_mantainLoadingABit = -1.0f;

        /// <summary>
        /// Level index seen by the previous OnStart. A different index reloads the record, hides
        /// the timer HUD and resets the score-beaten message.
        /// </summary>
        private int m_lastLevelPlayed = -1;
		/// <summary>
		/// Written by CheckFailCondition. While it is true, Step skips the stopwatch text, the goal
		/// bar and the record check. It starts true so nothing updates before the first spawn,
		/// which sets it to false.
		/// </summary>
		private bool m_allPlayersDead = true;
        private EnemyManager.StartSpawn m_startSpawn;
        private EnemyManager.StopSpawn m_stopSpawn;
        public TextObject m_modeIcon;
        private AddOnIconLevel m_levelIcon;
        private MenuStoreLock m_storeLock;
        /// <summary>
        /// Set by HoldBuyThisFrame and read by UpdateSurvivalStore. UpdateSurvivalStore passes it
        /// to the lock and clears it in the branches that show an unavailable, loading or priced
        /// lock.
        /// </summary>
        private bool m_holdBuyThisFrame;
		/// <summary>
		/// Persistent count of constructions. It is read from PlayerPrefs with 0 as the default,
		/// incremented, and written back in the constructor, so the first launch gives 1.
		/// </summary>
		public int numSessions { get; private set; }
        /// <summary>
        /// The record in seconds that the current run must pass. LoadHighScore keeps it at least 1,
        /// OnStart sets it to 1 before reloading on a level change, and OnFinish raises it when the
        /// record was beaten.
        /// </summary>
        public float highScoreTimer { get; private set; }
        private TextObject m_timerText;
        private String m_stopwatchText = string.Empty;
        /// <summary>
        /// Cleared and refilled by Step every frame so that the stopwatch string is built without a
        /// new builder.
        /// </summary>
        private System.Text.StringBuilder m_stopwatchTextStringBuilder = new StringBuilder(16);
        private ActionParallelList m_hideStopWatch;

        /// <summary>
        /// Runs started since the timer HUD was built or since the last OnStop. Only the run that
        /// finds it at 0 places the timer and fades it in.
        /// </summary>
        public int numMissileDemoAttemps { get; private set; }
        private bool m_challengeRecordBeaten;
        public bool challengeRecordBeaten { get { return m_challengeRecordBeaten; } }
		public ZoneSlowMo slowMoZone { get; private set; }
		private ActionParallelList m_endOfDemoSlowmo;
		private bool m_alreadyAppliedEndOfDemo;
		/// <summary>
		/// Seconds of play after which the survival demo distribution clamps the timer and kills
		/// the active players.
		/// </summary>
		public float timeLimitDemo = 90f;
        
        private bool m_challengeGoalAchieved;
        
        /// <summary>
        /// X scale of the goal bar node when progress reaches 1. Step multiplies the progress by
        /// this value.
        /// </summary>
        private float m_scaleGoal = 1.31f;
        private Transform m_goalBarNode;
        private GameObject m_goalBar;

        /// <summary>
        /// Save key under which the spendable points total is kept, stored through the same float
        /// challenge-score API as the per-level records.
        /// </summary>
        private String m_survivalPointsString = "ActualPoints";
        /// <summary>
        /// Spendable survival points. Every change goes back to SaveGameManager under
        /// m_survivalPointsString and is saved at once.
        /// </summary>
        private ProtectedInt m_currentSurvivalPoints = new ProtectedInt(0);
        private TextObject m_totalPointsText;
        private TextObject m_earnedPointsText;
        private TextObject m_spentPointsText;
        private ActionParallelList m_showCurrentPoints;
        private ActionParallelList m_hideCurrentPoints;
        private TextMeshSetText m_addPointsAction;
        private ActionParallelList m_pointsEarnedAction;
        private TextMeshSetText m_spendPointsAction;
        private ActionParallelList m_pointsSpentAction;
        private DelayedAction m_delayedPointsSpentAction;
        private PositionInterpolation m_movePointsToTotal;
        private ActionParallelList m_onScoreBeaten;
        private ActionParallelList m_onGoalAchived;
        
		private StopWatchInterpolation m_missileStopWatchInterpolation;
		private LemonObject.ColorObjectInterpolation m_missileStopWatchColorInterpolation;
        private LemonObject.ColorObjectInterpolation m_challengeBeatRecordStopWatchColorInterpolation;
        private ColorMaterialInterpolation m_setBarAttackColor;
        
        /// <summary>
        /// Delays and then plays the countdown of the stopwatch back to zero. While it is active,
        /// Step stops writing the live time into the timer text.
        /// </summary>
        private ActionParallelList m_restartTimer = new ActionParallelList();
        private ActionParallelList m_onMissileDemoRestart = new ActionParallelList();
        public ActionParallelList onMissileDemoRestart { get { return m_onMissileDemoRestart; } }

		private AwesomenessTracker m_awesomenessTracker;
        private bool m_useGifs = true;
        private CrowdSpawning m_crowdSpawning;

        /// <summary>
        /// Filled once by InitChallenges. The key is the level name that the scheduler returns for
        /// an index, so levels without an entry fall back to the defaults in each getter.
        /// </summary>
        private Dictionary<String, ChallengeInfo> m_challengeInfos;
        private ChallengeInfo m_currentChallenge;
        private EnemySpawnerGenerator m_survivalSpawnerGenerator;
        /// <summary>
        /// Last rank received per leaderboard, indexed by the numeric value of the LeaderboardId.
        /// -1 means unknown.
        /// </summary>
        private int[] m_latestKnownRanks;

        /// <summary>
        /// Fixed settings for one challenge level: unlock cost, points multiplier, player range,
        /// leaderboard, whether time counts automatically, crowd spawning, slow-motion zones, seed
        /// type, and the score thresholds for share messages.
        /// </summary>
        private class ChallengeInfo
        {
            public String levelName;
            public LocalizationManager.FlatHeroesText menuName;
            public int pointsToUnlock;
            public float pointsMultiplier;
            public int minPlayers;
            public int maxPlayers;
            public OnlineLeaderboards.LeaderboardId leaderboardId;
            /// <summary>
            /// Pairs of a score threshold and a message id. They are searched in full, so the order
            /// in which they were added does not matter.
            /// </summary>
            private List<KeyValuePair<float, LocalizationManager.FlatHeroesText>> m_tweetMessages;
            public bool useAutoTimer;
            public bool allowsCrowdSpawning;
            public bool hasSlowMoAreas;
            public SurvivalSeed survivalSeedType = SurvivalSeed.None;

            public ChallengeInfo(String levelName, LocalizationManager.FlatHeroesText menuName, int pointsToUnlock, float pointsMultiplier, OnlineLeaderboards.LeaderboardId leaderboardId, int minPlayers, int maxPlayers, bool useAutoTimer)
            {
                this.levelName = levelName;
                this.menuName = menuName;
                this.pointsToUnlock = pointsToUnlock;
                this.pointsMultiplier = pointsMultiplier;
                this.leaderboardId = leaderboardId;
                this.minPlayers = minPlayers;
                this.maxPlayers = maxPlayers;
                this.useAutoTimer = useAutoTimer;
                
                m_tweetMessages = new List<KeyValuePair<float, LocalizationManager.FlatHeroesText>>();

                // set this challenge already unlocked as we don't want the player to waste points to unlock it, it's a waste of precious time
                if (pointsToUnlock == 0)
                {
                    SaveGameManager.Get().SetChallengeState(levelName, SaveGameManager.ChallengeState.Unlocked);
                }
            }

            public void AddTweetMessage(float score, LocalizationManager.FlatHeroesText messageId)
            {
                m_tweetMessages.Add(new KeyValuePair<float, LocalizationManager.FlatHeroesText>(score, messageId));
            }

            /// <summary>
            /// Picks the message whose threshold is the highest one strictly below the score. With
            /// thresholds 500, 240, 90, 60 and 0, a score of 100 clears 90, 60 and 0 and gets the
            /// 90 message, while a score of exactly 90 gets the 60 message. A score of 0 or below
            /// clears nothing and keeps the TweetHighScore1 default.
            /// </summary>
            public String GetTweetMessageForScore(float score, bool raw)
            {
                float bestValidScore = -1f;
                LocalizationManager.FlatHeroesText bestTweetMessage = LocalizationManager.FlatHeroesText.TweetHighScore1;
                int count = m_tweetMessages.Count;
                for (int i = 0; i < count; i++)
                {
                    KeyValuePair<float, LocalizationManager.FlatHeroesText> scoreTweetPair = m_tweetMessages[i];
                    float currentScore = scoreTweetPair.Key;
                    if (currentScore > bestValidScore && score > currentScore)
                    {
                        bestValidScore = currentScore;
                        bestTweetMessage = scoreTweetPair.Value;
                    }
                }

                // raw selects GetTranslatedTextRaw over GetTranslatedText, and the string comes
                // from the returned text's stringText in both cases.
                return (raw)? LocalizationManager.Get().GetTranslatedTextRaw(bestTweetMessage).stringText : LocalizationManager.Get().GetTranslatedText(bestTweetMessage).stringText;
            }
        }

        /// <summary>
        /// Float interpolation that writes its current value as stopwatch text into the given
        /// TextObject on every step and once more at the end, so the displayed time follows the
        /// tween.
        /// </summary>
        public class StopWatchInterpolation : FloatInterpolation
        {
            private String result = string.Empty;
            private TextObject timerText;

            public StopWatchInterpolation(TextObject timerText, float start, float end, float time, Ease style)
                : base(start, end, time, style)
            {
                this.timerText = timerText;
            }

            protected override void OnFinish ()
            {
                base.OnFinish();
                StringUtils.SecondsToStopwatchResult(val, out result);
                timerText.text = result;
            }

            protected override ActionStatus Step()
            {
                var ret = base.Step();
                StringUtils.SecondsToStopwatchResult(val, out result);
                timerText.text = result;
                return ret;
            }
        }

        public class ChallengeRecordBeatenConditionalAction : ConditionalAction
        {
            public ChallengeMode challengeMode;
            public ChallengeRecordBeatenConditionalAction(ChallengeMode challengeMode, lemon.Action actionA, lemon.Action actionB)
                : base(actionA, actionB)
            {
                this.challengeMode = challengeMode;
            }

            /// <summary>
            /// True only while challenge mode is current and one of three holds: the record was
            /// beaten this run, the streamer level's time passed 1000, or the level uses the daily
            /// seed. The first action runs when it is true and the second otherwise.
            /// </summary>
            protected override bool ConditionCheck()
            {
                return GameMode.current == Game.challengeMode && (challengeMode.challengeRecordBeaten || (challengeMode.currentLevelTime > 1000f && challengeMode.IsStreamerLevel()) || challengeMode.CurrentLevelIsRandomSurvival() == SurvivalSeed.Daily);
            }
        }

        public class HasAHighscoreConditionalAction : ConditionalAction
        {
            public HasAHighscoreConditionalAction(lemon.Action actionA, lemon.Action actionB)
                : base(actionA, actionB)
            {
            }

            /// <summary>
            /// LoadHighScore never goes below 1, so a value above 2 seconds means a real stored
            /// record rather than the default.
            /// </summary>
            protected override bool ConditionCheck()
            {
                return GameMode.current == Game.challengeMode && Game.challengeMode.highScoreTimer > 2f;
            }
        }

        /// <summary>
        /// Sets the base mode flags, loads the points total, builds the scheduler, slow-motion
        /// zone, icons, point texts and their animation lists, the store lock and the stats query,
        /// then subscribes to enemy and start-screen events. It reads SaveGameManager, PlayerPrefs,
        /// the scenario area and the main camera, so all of these must already exist.
        /// </summary>
        public ChallengeMode()
        {
            automaticRespawn = false;
            allowsCharge = false;
            allowsGhosts = true;
            isCompetitive = false;
            lateMoveInPlayers = true;
            playersKillPlayers = false;
            hasLevels = true;
            randomScenario = false;
            numRankLevels = 3;
            needsEnemyManager = true;
            allowsTeams = false;
            allowsAI = false;

            // The stored total comes back as a float. Rounding and clamping at zero keep the
            // counter a non-negative int, so 12.6 becomes 13 and a negative value becomes 0.
            m_currentSurvivalPoints.val = Mathf.Max(0, Mathf.RoundToInt(SaveGameManager.Get().GetChallengeScore(m_survivalPointsString)));

            // Debug builds and test-event content start with 99999 points in memory. This
            // overrides the loaded value but is not saved until points change.
            if (Publishing.Get().build == Publishing.Build.Debug || Publishing.Get().content == Publishing.Content.TestEvent)
            {
                m_currentSurvivalPoints.val = 99999;
            }

            // The typed list and the base levelScheduler point at the same scheduler, so level
            // indexes and names agree between them.
            levelSchedulerList = new LevelSchedulerList(this, modeSubFolder);
            levelScheduler = levelSchedulerList;
            
            HUDMode = GameHUD.Mode.NoScore;
            quickRestart = true;
            m_startSpawn = new EnemyManager.StartSpawn(EnemyManager.main);
            m_stopSpawn = new EnemyManager.StopSpawn(EnemyManager.main);

			// The zone is created inactive under the scenario area. OnCountDownFinish reactivates
			// and configures it only for challenges whose hasSlowMoAreas is set.
			slowMoZone = ZoneSlowMo.GenerateGameObject();
			slowMoZone.transform.parent = Game.Get().GetScenarioArea().transform;
			slowMoZone.SetState(Zone.State.Deactive);
			slowMoZone.gameObject.SetActive(false);
            
            m_modeIcon = TextObject.GenerateObject(FontType.CorbertRegular);
            m_modeIcon.name = "challenge icon";
            m_modeIcon.SetOpaqueColor(StyleManager.currentPalette.special);
            m_modeIcon.textMesh.text = string.Empty;
            // The mode icon becomes the base icon, hidden and with a fixed offset, and starts with
            // empty text.
            m_icon = m_modeIcon;
            m_icon.gameObject.SetActive(false);
            m_iconOffset = new Vector3(0.125f, 0.283f, 0f);

            m_levelIcon = AddOnIconLevel.GenerateObject("0");

            // Damage and deaths both trigger the base recalculation of the match percentage that
            // CalculateMatchPercentage reports.
            Enemy.onEnemyDie.Subscribe(OnRecalculateMatchPercentage);
            Enemy.onEnemyDamaged.Subscribe(OnRecalculateMatchPercentage);

            String displayedSession = "num sessions challenges";
            numSessions = PlayerPrefs.GetInt(displayedSession, 0) + 1;
            PlayerPrefs.SetInt(displayedSession, numSessions);

            // Total points readout. Its top-right anchor and the show movement from the left fit
            // its placement near the left screen edge by UpdatePointsTextPositionOnly. Its colour
            // follows palette changes through ChangeColorPaletteAction.
            m_totalPointsText = TextObject.GenerateObject(FontType.CorbertRegular);
            m_totalPointsText.name = "survival points";
            m_totalPointsText.SetOpaqueColor(StyleManager.currentPalette.special);
            m_totalPointsText.textMesh.text = string.Empty;
            m_totalPointsText.textMesh.anchor = TextAnchor.UpperRight;
            ChangeColorPaletteAction.Get().AddLemonObject(m_totalPointsText, Palette.ColorType.Special);
            m_totalPointsText.gameObject.SetActive(false);
            m_totalPointsText.GenerateFadeMovementShow2(0.3f, 0.1f, Ease.OutBack, Ease.InSin, Vector3.left * 3.0f);
            m_totalPointsText.GetComponent<Renderer>().sortingOrder = 4;

            // Text for the points just earned, shown below the timer and then tweened into the
            // total by m_movePointsToTotal.
            m_earnedPointsText = TextObject.GenerateObject(FontType.CorbertRegular);
            m_earnedPointsText.name = "earned survival points";
            m_earnedPointsText.SetOpaqueColor(StyleManager.currentPalette.special);
            m_earnedPointsText.textMesh.text = string.Empty;
            m_earnedPointsText.textMesh.anchor = TextAnchor.LowerRight;
            m_earnedPointsText.transform.localScale = Vector3.one * 0.035f;
            ChangeColorPaletteAction.Get().AddLemonObject(m_earnedPointsText, Palette.ColorType.Special);
            m_earnedPointsText.gameObject.SetActive(false);
            m_earnedPointsText.GenerateFadeMovementShow2(0.3f, 0.1f, Ease.OutQuad, Ease.OutSin, Vector3.down * 0.2f, Vector3.zero);
            
            // Text for a spent amount, drawn in the attack colour and placed at the total's
            // position when a spend plays.
            m_spentPointsText = TextObject.GenerateObject(FontType.CorbertRegular);
            m_spentPointsText.name = "spent survival points";
            m_spentPointsText.SetOpaqueColor(StyleManager.currentPalette.attack);
            m_spentPointsText.textMesh.text = string.Empty;
            m_spentPointsText.textMesh.anchor = TextAnchor.UpperRight;
            m_spentPointsText.transform.localScale = Vector3.one * 0.03f;
            ChangeColorPaletteAction.Get().AddLemonObject(m_spentPointsText, Palette.ColorType.Attack);
            m_spentPointsText.gameObject.SetActive(false);
            m_spentPointsText.GenerateFadeMovementShow2(0.8f, 0.5f, Ease.OutBackLight, Ease.OutSin, Vector3.down * 0.5f, Vector3.zero);

            // Writes the total as it is when the action starts, so it shows the already increased
            // value even though the text was set to the old total earlier.
            m_addPointsAction = new AddPointsAction(m_totalPointsText.textMesh);
            // Positions are filled in later by Set calls once the camera-based layout is known. It
            // then runs from the current position.
            m_movePointsToTotal = new PositionInterpolation(m_earnedPointsText.transform, Vector3.zero, 0.1f, Ease.OutSin);
            m_movePointsToTotal.useCurrentValueAsStart = true;

            float bigPointsScale = 0.040f;
            float smallPointsScale = 0.025f;

            // Refreshes the position and text of the total, sets it to full size and fades it in.
            // It runs in real time, so a slowed game clock does not stretch it.
            m_showCurrentPoints = new ActionParallelList();
            m_showCurrentPoints.timeMode = TimeMode.Real;
            m_showCurrentPoints.Add(new DelegateAction(UpdatePointsText));
            m_showCurrentPoints.Add(new SetScaleAction(m_totalPointsText.gameObject.transform, bigPointsScale));
            m_showCurrentPoints.Add(new ActivateAndShowAction(m_totalPointsText));

            // Resets the scale and fades the total out, also in real time.
            m_hideCurrentPoints = new ActionParallelList();
            m_hideCurrentPoints.timeMode = TimeMode.Real;
            m_hideCurrentPoints.Add(new SetScaleAction(m_totalPointsText.gameObject.transform, bigPointsScale));
            m_hideCurrentPoints.Add(new HideAndDeactivateAction(m_totalPointsText));
            
            // Timeline of the earn animation: at 0 s it lays out and enlarges the total, at 0.2 s
            // it shows the earned text and at 0.8 s the total. At 2.8 s the earned text slides
            // into the total and hides while the total shrinks, takes its new value at 2.83 s and
            // grows back from 2.85 s. At 5.8 s the total hides.
            m_pointsEarnedAction = new ActionParallelList();
            m_pointsEarnedAction.timeMode = TimeMode.Real;
            float delay = 0f;
            m_pointsEarnedAction.Add(new DelegateAction(UpdatePointsTextPositionOnly));
            m_pointsEarnedAction.Add(new SetScaleAction(m_totalPointsText.gameObject.transform, bigPointsScale));
            delay += 0.2f;
            m_pointsEarnedAction.AddWithDelay(new ActivateAndShowAction(m_earnedPointsText), delay);
            delay += 0.6f;
            m_pointsEarnedAction.AddWithDelay(new ActivateAndShowAction(m_totalPointsText), delay);
            delay += 2.0f;
            m_pointsEarnedAction.AddWithDelay(m_movePointsToTotal, delay);
            m_pointsEarnedAction.AddWithDelay(new ScaleInterpolation(m_totalPointsText.gameObject.transform, bigPointsScale, smallPointsScale, 0.05f, Ease.OutSin), delay);
            m_pointsEarnedAction.AddWithDelay(new HideAndDeactivateAction(m_earnedPointsText), delay);
            m_pointsEarnedAction.AddWithDelay(m_addPointsAction, delay + 0.03f);
            m_pointsEarnedAction.AddWithDelay(new ScaleInterpolation(m_totalPointsText.gameObject.transform, smallPointsScale, bigPointsScale, 0.05f, Ease.OutSin), delay + 0.05f);
            delay += 3.0f;
            m_pointsEarnedAction.AddWithDelay(new HideAndDeactivateAction(m_totalPointsText), delay);

            // Its text is set by SpendPoints to the new total before the spend animation runs.
            m_spendPointsAction = new TextMeshSetText(m_totalPointsText.textMesh, string.Empty);
            // Timeline of the spend animation: it copies the total's position to the spent text
            // and sets full size, then at 0.1 s shrinks the total and shows the spent amount. At
            // 0.13 s it writes the new total, at 0.15 s it grows back, and at 0.6 s it hides the
            // spent text.
            m_pointsSpentAction = new ActionParallelList();
            m_pointsSpentAction.timeMode = TimeMode.Real;
            delay = 0f;
            m_pointsSpentAction.Add(new CopyPositionAction(m_spentPointsText.transform, m_totalPointsText.transform, false));
            m_pointsSpentAction.AddWithDelay(new SetScaleAction(m_totalPointsText.gameObject.transform, bigPointsScale), delay);
            delay += 0.1f;
            m_pointsSpentAction.AddWithDelay(new ScaleInterpolation(m_totalPointsText.gameObject.transform, bigPointsScale, smallPointsScale, 0.05f, Ease.OutSin), delay);
            m_pointsSpentAction.AddWithDelay(new ActivateAndShowAction(m_spentPointsText), delay);
            m_pointsSpentAction.AddWithDelay(m_spendPointsAction, delay + 0.03f);
            m_pointsSpentAction.AddWithDelay(new ScaleInterpolation(m_totalPointsText.gameObject.transform, smallPointsScale, bigPointsScale, 0.05f, Ease.OutSin), delay + 0.05f);
            delay += 0.5f;
            m_pointsSpentAction.AddWithDelay(new HideAndDeactivateAction(m_spentPointsText), delay);
            
            m_delayedPointsSpentAction = new DelayedAction(m_pointsSpentAction, 0.1f); // delay the lerp because we might need to wait a little bit for the current total points to show up

            // Position and scale are set while the lock has no parent, so they are world values.
            // Assigning the parent keeps that world placement relative to the camera.
            m_storeLock = new GameObject("storeLock").AddComponent<MenuStoreLock>();
            m_storeLock.Init(true);
            m_storeLock.transform.localPosition = new Vector3(0f, 0.053f, -14.117f);
            m_storeLock.transform.localScale = Vector3.one * 0.0313f;
            m_storeLock.transform.parent = CameraUtils.main.transform;

			// Played once per run in the survival demo distribution when the time limit is
			// reached. The active players are killed 0.1 s in, with the min-time start and finish
			// actions on the points text around it.
			m_endOfDemoSlowmo = new ActionParallelList();
			m_endOfDemoSlowmo.Add(new SetMinTimeAction(m_totalPointsText, 0.05f));
			m_endOfDemoSlowmo.AddWithDelay(new PlayerManager.KillActivePlayers(PlayerManager.main), 0.1f);
			m_endOfDemoSlowmo.AddWithDelay(new FinishMinTimeAction(m_totalPointsText), 0.08f);
            
            // Must run before the leaderboard setup below and before any lookup by level name.
            InitChallenges();

            // Ten slots, all set to -1 so that every rank starts unknown. Slots are addressed by
            // LeaderboardId value.
            m_latestKnownRanks = new int[10];
            for (int i = 0; i < m_latestKnownRanks.Length; i++)
            {
                m_latestKnownRanks[i] = -1;
            }

            // Query (just once) player rank for all challenges
            m_queryStats = new ActionList();
            
            // Stamping the time first means the ten-minute staleness check in QueryStatsIfNeeded
            // counts from the start of a query.
            m_queryStats.Add(new DelegateAction(OnQueryStats));
                
            // One rank request is made per challenge leaderboard, including the daily one.
            var leaderboardIdsToCheck = new OnlineLeaderboards.LeaderboardId[]
            {
                OnlineLeaderboards.LeaderboardId.Easy,
                OnlineLeaderboards.LeaderboardId.Vertical,
                OnlineLeaderboards.LeaderboardId.Phases,
                OnlineLeaderboards.LeaderboardId.MiniVertical,
                OnlineLeaderboards.LeaderboardId.Multiplayer,
                OnlineLeaderboards.LeaderboardId.Arrows,
                OnlineLeaderboards.LeaderboardId.Twitch,
                OnlineLeaderboards.LeaderboardId.Daily,
                OnlineLeaderboards.LeaderboardId.Ultimate
            };
            
            OnlineLeaderboards online = OnlineLeaderboards.Get();
            ActionList requestRanks = new ActionList();
            for (int i = 0; i < leaderboardIdsToCheck.Length; i++)
            {
                OnlineLeaderboards.RequestPlayerRankSteam requestRankChallenge = new OnlineLeaderboards.RequestPlayerRankSteam(online, leaderboardIdsToCheck[i]);
                requestRanks.Add(requestRankChallenge);
                // Only the daily request's checker is kept. Its state decides whether
                // GetRandomDailySeed returns a seed and whether the daily lock shows loading.
                if (leaderboardIdsToCheck[i] == OnlineLeaderboards.LeaderboardId.Daily)
                {
                    m_requestPlayerScorePetitionChecker = requestRankChallenge.petitionChecker;
                }
            }
            // The rank requests run after a 1 s delay, followed by the request for the previous
            // daily winner.
            m_queryStats.Add(new DelayedAction(requestRanks, 1f));
            OnlineLeaderboards.RequestPreviousDailyWinner requestPreviousDayWinner = new OnlineLeaderboards.RequestPreviousDailyWinner(online);
            m_queryStats.Add(requestPreviousDayWinner);

            // One second after the list gets here, OnFinishedQueryingStats fills in a daily rank
            // of -1 if none arrived.
            m_queryStats.Add(new ExecuteAction(new DelayedAction(new DelegateAction(OnFinishedQueryingStats), 1f)));

            // The first start screen triggers the initial query.
            Intro.onStartScreenStart.Subscribe(OnStartScreenStart);
        }

        public int dailySeedOnStart { get { return m_dailySeedOnStart; } }

        /// <summary>
        /// Registers each challenge under its level name with unlock cost, points multiplier,
        /// leaderboard, player range, auto-timer flag and share thresholds. Dictionary.Add throws
        /// on a repeated level name. A ChallengeInfo with zero cost also writes its level as
        /// unlocked into the save while it is being built.
        /// </summary>
        public void InitChallenges()
        {
            m_challengeInfos = new Dictionary<String, ChallengeInfo>();

            ChallengeInfo easy = new ChallengeInfo("easyChallenge", LocalizationManager.FlatHeroesText.SurvivalMix, 0, 1f, OnlineLeaderboards.LeaderboardId.Easy, 1, 4, true);
            AddHighScoreTweets(easy, 500f, 240f, 90f, 60f);
            m_challengeInfos.Add(easy.levelName, easy);

            ChallengeInfo vertical = new ChallengeInfo("verticalChallenge", LocalizationManager.FlatHeroesText.SurvivalVertical, 1000, 1.15f, OnlineLeaderboards.LeaderboardId.Vertical, 1, 4, true);
            AddHighScoreTweets(vertical, 250f, 90f, 60f, 45f);
            m_challengeInfos.Add(vertical.levelName, vertical);

            ChallengeInfo phases = new ChallengeInfo("phasesChallenge", LocalizationManager.FlatHeroesText.SurvivalPhases, 1750, 1.3f, OnlineLeaderboards.LeaderboardId.Phases, 1, 4, true);
            AddHighScoreTweets(phases, 150f, 90f, 60f, 45f);
            m_challengeInfos.Add(phases.levelName, phases);

            ChallengeInfo miniVertical = new ChallengeInfo("miniVerticalChalleng", LocalizationManager.FlatHeroesText.SurvivalSolo, 2500, 1.5f, OnlineLeaderboards.LeaderboardId.MiniVertical, 1, 1, true);
            AddHighScoreTweets(miniVertical, 250f, 90f, 60f, 45f);
            m_challengeInfos.Add(miniVertical.levelName, miniVertical);

            ChallengeInfo multiplayer = new ChallengeInfo("multiplayerChallenge", LocalizationManager.FlatHeroesText.SurvivalSteep, 5000, 1.75f, OnlineLeaderboards.LeaderboardId.Multiplayer, 1, 4, true);
            AddHighScoreTweets(multiplayer, 300f, 90f, 60f, 45f);
            m_challengeInfos.Add(multiplayer.levelName, multiplayer);

            ChallengeInfo arrows = new ChallengeInfo("arrowsChallenge", LocalizationManager.FlatHeroesText.SurvivalArrows, 10000, 2f, OnlineLeaderboards.LeaderboardId.Arrows, 1, 1, true);
            AddHighScoreTweets(arrows, 300f, 90f, 60f, 45f);
            m_challengeInfos.Add(arrows.levelName, arrows);

            // The survival demo distribution adds its own level with the same cost, multiplier and
            // leaderboard as the multiplayer challenge.
            if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
            {
                ChallengeInfo survivalDemo = new ChallengeInfo("survivalDemo", LocalizationManager.FlatHeroesText.SurvivalSteep, 5000, 1.75f, OnlineLeaderboards.LeaderboardId.Multiplayer, 1, 4, true);
                AddHighScoreTweets(survivalDemo, 300f, 90f, 60f, 45f);
                m_challengeInfos.Add(survivalDemo.levelName, survivalDemo);
            }

            // The daily challenge costs nothing to unlock and uses SurvivalSeed.Daily, so
            // OnCountDownFinish builds its waves from the shared daily seed and replays are
            // charged dailyCost instead.
            ChallengeInfo daily = new ChallengeInfo("dailyChallenge", LocalizationManager.FlatHeroesText.SurvivalDaily, 0, 1f, OnlineLeaderboards.LeaderboardId.Daily, 1, 4, true);
            AddHighScoreTweets(daily, 120f, 90f, 60f, 45f);
            daily.survivalSeedType = SurvivalSeed.Daily;
            m_challengeInfos.Add(daily.levelName, daily);

            // Streamer level: its score comes from AddScore instead of the clock, its multiplier
            // of 0 earns no survival points, it has a single message for any positive score, and
            // it enables crowd spawning.
            ChallengeInfo twitch = new ChallengeInfo("twitchChallenge", LocalizationManager.FlatHeroesText.SurvivalTwitch, 0, 0f, OnlineLeaderboards.LeaderboardId.Twitch, 1, 4, false);
            twitch.AddTweetMessage(0f, LocalizationManager.FlatHeroesText.TweetTwitch);
            twitch.allowsCrowdSpawning = true;
            m_challengeInfos.Add(twitch.levelName, twitch);

            m_survivalSpawnerGenerator = new EnemySpawnerGenerator();
        }

        /// <summary>
        /// Thresholds go from highest to lowest message. The last one, 0, catches any positive
        /// score that clears none of the others.
        /// </summary>
        private static void AddHighScoreTweets(ChallengeInfo challengeInfo, float score5, float score4, float score3, float score2)
        {
            challengeInfo.AddTweetMessage(score5, LocalizationManager.FlatHeroesText.TweetHighScore5);
            challengeInfo.AddTweetMessage(score4, LocalizationManager.FlatHeroesText.TweetHighScore4);
            challengeInfo.AddTweetMessage(score3, LocalizationManager.FlatHeroesText.TweetHighScore3);
            challengeInfo.AddTweetMessage(score2, LocalizationManager.FlatHeroesText.TweetHighScore2);
            challengeInfo.AddTweetMessage(0f, LocalizationManager.FlatHeroesText.TweetHighScore1);
        }
        
        /// <summary>
        /// Starts the query only when it has never run and is not running now. Later refreshes go
        /// through QueryStatsIfNeeded and OnDayChanged.
        /// </summary>
        private void OnStartScreenStart(lemon.Event eventCaller)
        {
            if (!CurrentlyQueringStats() && m_lastTimeQueriedStats < 0f)
            {
                m_queryStats.Execute();
            }
        }

        private float m_lastTimeQueriedStats = -1f;
        private ActionList m_queryStats;
        private PetitionChecker<float> m_requestPlayerScorePetitionChecker;

        /// <summary>
        /// Re-queries when no query is running and either 600 seconds of real time have passed
        /// since the last start or none has ever started.
        /// </summary>
        public void QueryStatsIfNeeded()
        {
            // not querying and we haven't queried in a while
            if (!CurrentlyQueringStats())
            {
                if (Time.realtimeSinceStartup - m_lastTimeQueriedStats > 600f || m_lastTimeQueriedStats < 0f)
                {
                    m_queryStats.Execute();
                }
            }
        }

        /// <summary>
        /// Clears the stamp and sets the daily checker back to None. GetRandomDailySeed then
        /// returns -1, and the daily lock shows loading, until a new daily request succeeds.
        /// </summary>
        public void OnDayChanged(DateTime oldDay, DateTime newDay)
        {
            // When the old day's year is below this cutoff, nothing is reset or queried.
            if (oldDay.Year < 2017)
            {
                return;
            }

            m_lastTimeQueriedStats = -1f;
            m_requestPlayerScorePetitionChecker.state = PetitionChecker<float>.State.None;

            // not querying... let's try again! If we are already querying it should update soon since the day changed
            if (!CurrentlyQueringStats())
            {
                m_queryStats.Execute();
            }
        }

        /// <summary>
        /// Active for the whole action list, including the initial delays.
        /// </summary>
        public bool CurrentlyQueringStats()
        {
            return m_queryStats.isActive;
        }

        private void OnQueryStats()
        {
            m_lastTimeQueriedStats = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// When a daily seed exists but no daily rank was received, -1 is sent through
        /// SetNewQueriedRank so the menu gets an explicit value.
        /// </summary>
        private void OnFinishedQueryingStats()
        {
            // we couldn't find a valid score, let's just say that the player rank was -1
            if (GetRandomDailySeed() != -1 && m_latestKnownRanks[(int)OnlineLeaderboards.LeaderboardId.Daily] == -1)
            {
                SetNewQueriedRank(OnlineLeaderboards.LeaderboardId.Daily, -1);
            }
        }

		/// <summary>
		/// LeaderboardId.Count is the result for a level with no registered challenge.
		/// </summary>
		public OnlineLeaderboards.LeaderboardId GetCurrentLeaderboard()
		{
		    String levelName = GetCurrentLevelName();
            if (m_challengeInfos.ContainsKey(levelName))
            {
                return m_challengeInfos[levelName].leaderboardId;
            }
		    return OnlineLeaderboards.LeaderboardId.Count;
		}
        
        /// <summary>
        /// Stores the rank. While in the menu, it also looks for the first scheduler level from
        /// index 1 upward that uses this leaderboard and reports the rank at that index minus one.
        /// </summary>
        public void SetNewQueriedRank(OnlineLeaderboards.LeaderboardId leaderboardId, int rank)
        {
            m_latestKnownRanks[(int)leaderboardId] = rank;
            if (Game.Get().GetState() == Game.State.Menu)
            {
                int numChallenges = levelSchedulerList.numLevels;
                for (int i = 1; i < numChallenges; i++)
                {
                    String levelName = levelSchedulerList.GetLevelName(i);
                    if (m_challengeInfos.ContainsKey(levelName) && leaderboardId == m_challengeInfos[levelName].leaderboardId)
                    {
                        GameMenu.SetChallengeRank(i - 1 /* 0 is easy but it doesn't have a rank...*/, rank);
                        break;
                    }
                }
            }
        }
        
        private OnlineLeaderboards.LeaderboardEntry m_dailyWinner = null;
        public void SetPreviousWinner(OnlineLeaderboards.LeaderboardEntry dailyWinner)
        {
            m_dailyWinner = dailyWinner;
        }

        /// <summary>
        /// Looks the level up by index and returns the last rank stored for its leaderboard, or -1
        /// when the level is not a registered challenge.
        /// </summary>
        public int GetLastKnownRank(int level)
        {
            String levelName = levelSchedulerList.GetLevelName(level);
            if (m_challengeInfos.ContainsKey(levelName))
            {
                return m_latestKnownRanks[(int)m_challengeInfos[levelName].leaderboardId];
            }
		    return -1;
        }

        /// <summary>
        /// Gives "name (time)" with the winner's score formatted as time, or null when no winner
        /// has been received.
        /// </summary>
        public String GetPreviousDailyWinner()
        {
            if (m_dailyWinner == null)
            {
                return null;
            }
            return m_dailyWinner.name + " ("+OnlineLeaderboards.LeaderboardEntry.GetFormattedScore(m_dailyWinner.scoreFloat, OnlineLeaderboards.ScoreFormat.Time)+")";
        }

		public float GetBestHighScoreForLevel(int levelIndex)
		{
			string levelName = levelSchedulerList.GetLevelName(levelIndex);
			return SaveGameManager.Get().GetChallengeScore(levelName);
		}

        /// <summary>
        /// Returns -1 until the daily rank request has succeeded and while no requested date is
        /// known. Otherwise it hashes the date string concatenated with itself, passing 1000000 as
        /// the bound to NumericHash. Each success also stores the result in m_lastValidSeed, which
        /// callers fall back on.
        /// </summary>
        public int GetRandomDailySeed()
        {
            if (m_requestPlayerScorePetitionChecker.state != PetitionChecker<float>.State.Succeeded)
            {
                return -1;
            }

            string dateString = OnlineLeaderboards.Get().GetLatestRequestedDate();
            if (dateString == null)
            {
                return -1;
            }

            int ret = Utils.NumericHash(dateString+dateString, 1000000);
            m_lastValidSeed = ret;
            return ret;
        }

		/// <summary>
		/// Level name lookups fall back to 1 to 4 players when the level is not registered.
		/// </summary>
		public override int GetMinNumPlayers()
		{
            String levelName = GetCurrentLevelName();
            if (m_challengeInfos.ContainsKey(levelName))
            {
                return m_challengeInfos[levelName].minPlayers;
            }
			return 1;
		}

		public override int GetMaxNumPlayers()
		{
		    String levelName = GetCurrentLevelName();
            if (m_challengeInfos.ContainsKey(levelName))
            {
                return m_challengeInfos[levelName].maxPlayers;
            }
			return 4;
		}

        private bool CurrentLevelAllowsCrowdSpawning()
        {
            String levelName = GetCurrentLevelName();
            if (m_challengeInfos.ContainsKey(levelName))
            {
                return m_challengeInfos[levelName].allowsCrowdSpawning;
            }
            return false;
        }

        /// <summary>
        /// Returns None when another mode is current, so callers can use it without checking the
        /// current mode first.
        /// </summary>
        public SurvivalSeed CurrentLevelIsRandomSurvival()
        {
            if (GameMode.current != this)
            {
                return SurvivalSeed.None;
            }
            
            String levelName = GetCurrentLevelName();
            if (m_challengeInfos.ContainsKey(levelName))
            {
                return m_challengeInfos[levelName].survivalSeedType;
            }
            return SurvivalSeed.None;
        }

        public SurvivalSeed IsLevelIsRandomSurvival(int level)
        {
            String levelName = levelSchedulerList.GetLevelName(level);
            if (m_challengeInfos.ContainsKey(levelName))
            {
                return m_challengeInfos[levelName].survivalSeedType;
            }
            return SurvivalSeed.None;
        }

        /// <summary>
        /// Falls back to a fixed smiley string for levels without share messages.
        /// </summary>
        public String GetTweetForScoreOnCurrentLevel(float score, bool raw)
        {
            String levelName = GetCurrentLevelName();
            if (m_challengeInfos.ContainsKey(levelName))
            {
                return m_challengeInfos[levelName].GetTweetMessageForScore(score, raw);
            }
            return ":D";
        }

        /// <summary>
        /// Reads the index from the match setup, not from the scheduler's own levelIndex, which
        /// OnStart and GetStageText use.
        /// </summary>
        public String GetCurrentLevelName()
        {
            return levelSchedulerList.GetLevelName(Game.matchSetup.levelIndex);
        }

		public int GetMinNumPlayersOnLevel(int level)
		{
            String levelName = levelSchedulerList.GetLevelName(level);
            if (m_challengeInfos.ContainsKey(levelName))
            {
                return m_challengeInfos[levelName].minPlayers;
            }
			return 1;
		}

		/// <summary>
		/// Unlike GetMaxNumPlayers, an unregistered level here falls back to 1.
		/// </summary>
		public int GetMaxNumPlayersOnLevel(int level)
		{
            String levelName = levelSchedulerList.GetLevelName(level);
            if (m_challengeInfos.ContainsKey(levelName))
            {
                return m_challengeInfos[levelName].maxPlayers;
            }
			return 1;
        }

		public bool IsNextLevelUnlocked()
		{
            return true;
        }

		public void UnlockNext()
		{
        }

        /// <summary>
        /// Counts registered challenges, including the survival-demo entry when present. This is
        /// not necessarily the scheduler's level count.
        /// </summary>
        public int GetNumChallenges()
        {
            return m_challengeInfos.Count;
        }
        
		public LocalizationManager.FlatHeroesText GetMenuName(int levelIndex)
		{
            String levelName = levelSchedulerList.GetLevelName(levelIndex);
            return GetMenuName(levelName);
		}

		/// <summary>
		/// Returns FlatHeroesText.No for a level name that is not registered.
		/// </summary>
		public LocalizationManager.FlatHeroesText GetMenuName(String levelName)
		{
            if (m_challengeInfos.ContainsKey(levelName))
            {
                return m_challengeInfos[levelName].menuName;
            }
            return LocalizationManager.FlatHeroesText.No;
        }

        public String GetMenuNameOnCurrentLevel()
        {
            String levelName = GetCurrentLevelName();
            return LocalizationManager.Get().GetTranslatedText(GetMenuName(levelName)).stringText;
        }

		/// <summary>
		/// Built in OnStart, so it is null until the first OnStart.
		/// </summary>
		public lemon.Action HideStopWatch()
        {
            return m_hideStopWatch;
        }
        
        /// <summary>
        /// For levels with slow-motion areas, enables the zone with radii 1.4 and 2.1 and an 8 s
        /// active time. For seeded levels, replaces the single placeholder wave set up in OnStart
        /// with waves generated from the current seed. The enemy count is reset after the wave
        /// change in both cases.
        /// </summary>
        public override void OnCountDownFinish()
        {
            base.OnCountDownFinish();
            if (m_currentChallenge.hasSlowMoAreas)
            {
                float minRadius = 1f;
                float maxRadius = 1.5f;
                float activeTime = 8f;
			    slowMoZone.gameObject.SetActive(true);
			    slowMoZone.transform.parent = Game.Get().GetScenarioArea().transform;
			    slowMoZone.minRadius = minRadius * 1.4f;
			    slowMoZone.maxRadius = maxRadius * 1.4f;
			    slowMoZone.activeTime = activeTime;
			    slowMoZone.thickness = 0.08f;
			    slowMoZone.sleepTime = 0.01f;
                slowMoZone.mode = Zone.Mode.Zone;
                slowMoZone.SetState(Zone.State.Sleep);
            }

            if (m_currentChallenge.survivalSeedType != SurvivalSeed.None)
            {
                var waves = m_survivalSpawnerGenerator.GenerateRandomSurvivalEnemies(ScenarioArea.main, GetCurrentSurvivalSeed());
                EnemyManager.main.enemyStage.waves = waves.ToArray();
            }
            EnemyManager.main.ResetCount();
        }

        /// <summary>
        /// Prepares a run: it selects the current ChallengeInfo, builds the timer HUD on first use,
        /// resets the record and HUD when the level or the daily seed changed, installs the
        /// placeholder wave for seeded levels, sets up music, and records the daily seed in use.
        /// </summary>
        protected override void OnStart()
        {                
            resetScoreOnRestart = true;

            HUDMode = GameHUD.Mode.NoScore;

			base.OnStart();
			
			// Added to the main camera and created only once, then reused by later starts.
			if (m_awesomenessTracker == null)
			{
				m_awesomenessTracker = CameraUtils.main.gameObject.AddComponent<AwesomenessTracker>();
            }

            if (m_crowdSpawning == null)
            {
                m_crowdSpawning = new GameObject("CrowdSpawning").AddComponent<CrowdSpawning>();
            }

			if (m_useGifs)
            {
                m_awesomenessTracker.enabled = true;
            }
            else
			{
                m_awesomenessTracker.enabled = false;
            }
            // Crowd spawning stays off here. OnPlayersStartSpawning enables it for levels that
            // allow it.
            m_crowdSpawning.enabled = false;

            int levelIndex = levelScheduler.levelIndex;
            String levelName = GetCurrentLevelName();
            if (m_challengeInfos.ContainsKey(levelName))
            {
                m_currentChallenge = m_challengeInfos[levelName];
            }
            else
            {
                m_currentChallenge = null;
            }

            // A null timer text marks the first start. Everything in this block is built once and
            // shared by later runs, and the attempt counter and record are initialised together
            // with it.
            if (m_timerText == null)
            {
                numMissileDemoAttemps = 0;
                LoadHighScore();

                m_stopwatchTextStringBuilder.Length = 0;
                StringUtils.SecondsToStopwatchResult(0f, m_stopwatchTextStringBuilder);
                m_timerText = TextObject.GenerateObject(FontType.CorbertRegular);
                m_timerText.name = "timer text";
                m_timerText.SetOpaqueColor(StyleManager.currentPalette.special);
                m_timerText.textMesh.text = m_stopwatchTextStringBuilder.ToString();
                m_timerText.transform.localScale = Vector3.one * 0.04f;
                ChangeColorPaletteAction.Get().AddLemonObject(m_timerText, Palette.ColorType.Attack);
                m_timerText.gameObject.SetActive(false);

                // Used when the record is beaten. It blends the timer from its current colour to
                // the attack colour.
                m_challengeBeatRecordStopWatchColorInterpolation = new LemonObject.ColorObjectInterpolation(m_timerText, StyleManager.Get().GetAttackColor(), 0.4f, Ease.OutQuad);
                m_challengeBeatRecordStopWatchColorInterpolation.useCurrentValueAsStart = true;

                // The node is flattened on Y, and the cube sits half a unit to the right inside
                // it. A node X scale of s therefore stretches the bar from the node's origin to s,
                // so the bar grows from its left end.
                m_goalBarNode = new GameObject("goal bar node").transform;
                m_goalBarNode.localScale = new Vector3(1f, 0.0128f, 1f);
                m_goalBarNode.gameObject.SetActive(false);

                m_goalBar = GameObject.CreatePrimitive(PrimitiveType.Cube);
                m_goalBar.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
                m_goalBar.GetComponent<Renderer>().material.color = StyleManager.currentPalette.special;
                m_goalBar.transform.parent = m_goalBarNode;
                m_goalBar.transform.ResetLocal();
                m_goalBar.transform.localPosition = Vector3.right * 0.5f;
                ChangeColorPaletteAction.Get().AddRenderer(m_goalBar.GetComponent<Renderer>());

                m_setBarAttackColor = new ColorMaterialInterpolation(m_goalBar.GetComponent<Renderer>().material, StyleManager.currentPalette.attack, 0.4f, Ease.OutQuad);
                m_setBarAttackColor.useCurrentValueAsStart = true;

                // Pulse played when the goal is reached: the bar quickly grows to 2.3 times its
                // thickness and settles back.
                ActionList attackActionGoal = new ActionList();
                attackActionGoal.Add(new ScaleYInterpolation(m_goalBarNode, m_goalBarNode.localScale.y * 2.3f, 0.3f, Ease.Explosion));
                attackActionGoal.Add(new ScaleYInterpolation(m_goalBarNode, m_goalBarNode.localScale.y, 0.15f, Ease.OutQuad));
                
                
                // The timer shows by moving up one unit. Hiding moves the goal bar up by the same
                // amount while fading its material alpha to 0.
                Vector3 showTranslation = Vector3.up * 1.0f;
                float showTime = 0.1f;
                m_timerText.GenerateFadeMovementShow2(showTime, showTime, Ease.OutQuad, Ease.OutQuad, -showTranslation);
                
                var posRelInterpolation = new PositionInterpolationRelative(m_goalBarNode.transform, showTranslation, showTime, Ease.OutQuad);
                var goalBarAlpha = new ColorAlphaMaterialInterpolation(m_goalBar.GetComponent<Renderer>().material, 0f, showTime, Ease.OutQuad);
                ActionParallelList hideGoalMarkAction = new ActionParallelList();
                hideGoalMarkAction.Add(posRelInterpolation);
                hideGoalMarkAction.Add(goalBarAlpha);

                // Fades out the timer and, 0.02 s later, hides the goal bar.
                m_hideStopWatch = new ActionParallelList();
                m_hideStopWatch.name = "Hide Stop Watch";
                m_hideStopWatch.Add(new HideAndDeactivateAction(m_timerText));
                m_hideStopWatch.AddWithDelay(hideGoalMarkAction, 0.02f);

                m_onScoreBeaten = new ActionParallelList();
                m_onScoreBeaten.Add(m_challengeBeatRecordStopWatchColorInterpolation);
                m_onScoreBeaten.Add(new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.GainWinnerSquare));

                m_onGoalAchived = new ActionParallelList();
                m_onGoalAchived.Add(m_setBarAttackColor);
                m_onGoalAchived.Add(attackActionGoal);

                // Start and end are 0 here. OnFinish sets the start to the final time, so a
                // restart counts the stopwatch down to zero, returns its colour to the special
                // colour, and shrinks the goal bar to almost nothing.
                m_missileStopWatchInterpolation = new StopWatchInterpolation(m_timerText, 0f, 0f, 0.3f, Ease.OutQuad);
                m_missileStopWatchColorInterpolation = new LemonObject.ColorObjectInterpolation(m_timerText, StyleManager.Get().GetSpecialColor(), 0.3f, Ease.InOutSin);
                m_missileStopWatchColorInterpolation.useCurrentValueAsStart = true;
                var scaleRestart = new ScaleXInterpolation(m_goalBarNode.transform, 0.001f, 0.4f, Ease.OutSin);
                scaleRestart.useCurrentValueAsStart = true;
                ActionParallelList interpolationMissile = new ActionParallelList();
                interpolationMissile.AddWithDelay(m_missileStopWatchInterpolation, 0.2f);
                interpolationMissile.AddWithDelay(m_missileStopWatchColorInterpolation, 0.2f);
                interpolationMissile.AddWithDelay(scaleRestart, 0.1f);

                // The countdown waits 1.5 s before it plays.
                m_restartTimer.Add(new DelayedAction(interpolationMissile, 1.5f));

                // Launches the restart timer after 0.1 s and waits 0.3 s, so while this list is
                // active Step leaves the goal bar alone.
                m_onMissileDemoRestart .AddWithDelay(new ExecuteAction(m_restartTimer), 0.1f);
                m_onMissileDemoRestart .Add(new WaitAction(0.3f));
            }

            // The base mode's square marks are shown with no target. Step assigns players to them
            // later.
            for (int i = 0; i < m_squareMarks.Length; i++)
            {
                m_squareMarks[i].gameObject.SetActive(true);
                m_squareMarks[i].enabled = true;
                m_squareMarks[i].SetTarget(null);
            }

            // A new level, or a daily level whose current seed differs from the one recorded at
            // the last start, resets the record to 1 and hides the timer and goal bar until the
            // next spawn. The daily level and demo content skip the reload and keep 1 as the
            // record.
            if (levelIndex != m_lastLevelPlayed || (m_currentChallenge.leaderboardId == OnlineLeaderboards.LeaderboardId.Daily && GetRandomDailySeed() != m_dailySeedOnStart))
            {
                highScoreTimer = 1f;
                if (m_currentChallenge.survivalSeedType != SurvivalSeed.Daily && Publishing.Get().content != Publishing.Content.Demo)
                {
                    LoadHighScore();
                }
                m_timerText.gameObject.SetActive(false);
                m_goalBarNode.gameObject.SetActive(false);
                m_lastLevelPlayed = levelIndex;
                CoopFailScreen.Get().scoreBeatenMessage.Reset();
            }

            // this specific challenge requires you to set the initial enemies here
            if (m_currentChallenge.survivalSeedType != SurvivalSeed.None)
            {
                // A one-point spline and a single Beamer wave hold the stage until
                // OnCountDownFinish swaps in the seeded waves.
                BezierSpline movementSpline = new BezierSpline();
                movementSpline.AddPoint(Vector3.zero);
                var waves = new EnemyStage.EnemyWave[1];
                waves[0] = m_survivalSpawnerGenerator.GenerateEnemyWave(Enemy.Type.Beamer, 1, 1, Vector3.up /*spawnersPosition*/, 60000f, 0f, 0f, movementSpline);
                EnemyManager.main.enemyStage.waves = waves;
            }
            EnemyManager.main.ResetCount();

            // The game experience is set to 0 over 0.4 s unless the clear screen is showing.
            if (!CoopClearScreen.Get().isActive)
            {
                MusicManager.Get().SetGameExperience(0, 0.4f);
            }
            // A level that forces its default song starts it when it is not already playing, or
            // else only fades the game volume up. Levels without a forced song just fade the
            // volume up.
            if (LevelManager.current.hasDefaultSong && LevelManager.current.forceSong)
            {
                Song song = SongsLibrary.Get().GetSong(LevelManager.current.songDefault);
                if (MusicManager.currentSong != song)
                {
                    MusicManager.Get().PlaySong(LevelManager.current.songDefault);
                    MusicManager.Get().gameVolume = 1f;
                }
                else
                {
                    MusicManager.Get().SetGameVolume(1f, 0.4f);
                }
                MusicManager.Get().loop = true;
            }
            else
            {
                MusicManager.Get().SetGameVolume(1f, 0.4f);
            }

			m_alreadyAppliedEndOfDemo = false;

            // A successful GetRandomDailySeed call refreshes m_lastValidSeed. The recorded seed is
            // then taken from that field, so a failed request leaves the last seed that was valid
            // instead of -1.
            m_dailySeedOnStart = GetRandomDailySeed();
            m_dailySeedOnStart = m_lastValidSeed;
        }
        
		/// <summary>
		/// A quick restart reuses the scenario's platforms and allows the end-of-demo sequence to
		/// play again.
		/// </summary>
		public override void OnRestart ()
		{
			Game.Get().quickStart = true;
			var scenario = Game.Get().GetScenarioArea();
			scenario.c_scenarioPlatforms.reusePlatforms = true;
			m_alreadyAppliedEndOfDemo = false;
        }
        
        /// <summary>
        /// Only levels without the auto timer accumulate score this way. On timed levels the clock
        /// is the only source.
        /// </summary>
        public void AddScore(float score)
        {
            if (!m_currentChallenge.useAutoTimer)
            {
                m_currentLevelTime.val += score;
            }
        }
        
		/// <summary>
		/// Advances the timer, sends the five-second event, applies the demo time limit, and, while
		/// someone is alive, updates the stopwatch text, the goal bar, the player marks and the
		/// record check before calling the base step.
		/// </summary>
		protected override ActionStatus Step ()
        {
            if (m_currentChallenge.useAutoTimer)
            {
                // Comparing whole seconds before and after the increment makes the event fire once
                // per boundary. For example, 9.98 s plus a 0.03 s frame gives 9 then 10, and 10 %
                // 5 is 0, so it fires once.
                int before = Mathf.FloorToInt(m_currentLevelTime.val);
                m_currentLevelTime.val += Time.deltaTime;
                int after = Mathf.FloorToInt(m_currentLevelTime.val);

                if ((m_acccumTime > 5.0f) && (before != after) && ((after % 5) == 0))
                {
                    m_survivalTimeData.time = m_currentLevelTime.val;
                    m_survivalTimeData.leaderboardId = GetCurrentLeaderboard();
                    survivalTimePassed5Secs.data = m_survivalTimeData;
                    survivalTimePassed5Secs.Dispatch();
                }
            }

			// At the demo limit the time is held at timeLimitDemo, and the kill sequence runs only
			// once until the next start or restart.
			if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
			{
				if (m_acccumTime > 5.0f && m_currentLevelTime.val >= timeLimitDemo)
				{
					m_currentLevelTime.val = Mathf.Min(m_currentLevelTime.val, timeLimitDemo);
			
					if (!m_alreadyAppliedEndOfDemo)
					{
						m_endOfDemoSlowmo.Execute();
						m_alreadyAppliedEndOfDemo = true;
					}
				}
            }
            
            if (m_timerText != null && !m_allPlayersDead)
            {
                if (m_currentChallenge.useAutoTimer)
                {
                    // Timed levels show clock text. Other levels show the score with N0 grouping
                    // and no decimals.
                    m_stopwatchTextStringBuilder.Remove(0, m_stopwatchTextStringBuilder.Length);
                    StringUtils.SecondsToStopwatchResult(m_currentLevelTime.val, m_stopwatchTextStringBuilder);
                    m_stopwatchText = m_stopwatchTextStringBuilder.ToString();
                }
                else
                {
                    m_stopwatchText = m_currentLevelTime.val.ToString("N0");
                }
                // While the restart countdown plays, that interpolation owns the timer text.
                if (!m_restartTimer.isActive)
                {
                    m_timerText.text = m_stopwatchText;
                }

                // Progress toward the goal scales the bar and drives the music. For example, with
                // a 45 s goal at 30 s, progress is 0.667 and the X scale is 0.873. Progress is
                // capped at 1, which marks the goal reached once per run and plays the pulse. A
                // goal of -1, used by demo content with everything unlocked, skips the bar.
                var nextGoalTime = GetNextGoalTime();
                if (nextGoalTime > 0f && !m_challengeGoalAchieved && !m_onMissileDemoRestart.isActive)
                {
                    float goalTimeProgression = Mathf.Min(m_currentLevelTime.val / nextGoalTime, 1f);
                    m_goalBarNode.transform.localScale = new Vector3(goalTimeProgression * m_scaleGoal, m_goalBarNode.transform.localScale.y, 1f);
                    MusicManager.gamePlayExperience = goalTimeProgression;
                    if (goalTimeProgression == 1f)
                    {
                        m_challengeGoalAchieved = true;
                        m_onGoalAchived.Execute();
                    }
                }
				// After 5 s, each active player gets the square mark at the same index. This
				// happens only while the first mark has no target and logo mode is off.
				if (m_squareMarks[0].m_target == null && TestSettings.Get().logoMode == TestSettings.LogoMode.None)
				{
					if (m_currentLevelTime.val > 5.0f)
					{
						var players = PlayerManager.main.activePlayers;
						for (int i = 0; i < players.Count; i++)
						{
							m_squareMarks[i].SetTarget(players[i].transform);
						}
					}
				}
				// Once per run, when the time passes the record, the players are marked and the
				// record colour and sound play.
				if (m_challengeRecordBeaten == false && m_currentLevelTime.val > highScoreTimer)
				{
					m_challengeRecordBeaten = true;
					var players = PlayerManager.main.activePlayers;
					for (int i = 0; i < players.Count; i++)
					{
						m_squareMarks[i].SetTarget(players[i].transform);
					}
					m_onScoreBeaten.Execute();
				}
			}
			return base.Step();
        }
        
        /// <summary>
        /// Demo content aims at the time of the first palette still locked, from 30 s up to 180 s,
        /// and returns -1 once all are unlocked. Other builds aim at the record, but never less
        /// than 30 s.
        /// </summary>
        private float GetNextGoalTime()
        {
            if (Publishing.Get().content == Publishing.Content.Demo)
            {
                float nextGoalTime = -1f;

                if (!UnlockableManager.Get().IsPalletteUnlocked(PaletteName.Yumi))
                {
                    nextGoalTime = 30f;
                }
                else if (!UnlockableManager.Get().IsPalletteUnlocked(PaletteName.FastFlow))
                {
                    nextGoalTime = 45f;
                }
                else if (!UnlockableManager.Get().IsPalletteUnlocked(PaletteName.Neat))
                {
                    nextGoalTime = 60f;
                }
                else if (!UnlockableManager.Get().IsPalletteUnlocked(PaletteName.Steampunk))
                {
                    nextGoalTime = 90f;
                }
                else if (!UnlockableManager.Get().IsPalletteUnlocked(PaletteName.Minimal))
                {
                    nextGoalTime = 120f;
                }
                else if (!UnlockableManager.Get().IsPalletteUnlocked(PaletteName.NeonPunk))
                {
                    nextGoalTime = 180f;
                }

                return nextGoalTime;
            }
            return Mathf.Max(30f, highScoreTimer);
        }

        /// <summary>
        /// The daily type uses today's seed, or the last valid one while the request is pending.
        /// The Random type and any other type draw a new value below 1000000. An unregistered level
        /// gives -1.
        /// </summary>
        public int GetCurrentSurvivalSeed()
        {
            String levelName = GetCurrentLevelName();
            if (m_challengeInfos.ContainsKey(levelName))
            {
                switch (m_challengeInfos[levelName].survivalSeedType)
                {
                    case SurvivalSeed.Daily:
                        int bestSeed = GetRandomDailySeed();
                        if (bestSeed == -1)
                        {
                            bestSeed = m_lastValidSeed;
                        }
                        return bestSeed;
                    case SurvivalSeed.Random:
                    default:
                        return UnityEngine.Random.Range(0, 1000000);
                }
            }
            return -1;
        }
        
        private int m_dailySeedOnStart = -1;
        private int m_lastValidSeed = -1;

        /// <summary>
        /// Starts a run: it counts daily plays, zeroes the timer, clears the per-run flags, applies
        /// the current palette to the timer and goal bar, places the HUD on the first attempt,
        /// resets the tracker and crowd spawning, then starts enemy spawning after the base
        /// handling.
        /// </summary>
        protected override void OnPlayersStartSpawning(lemon.Event eventCaller)
        {
            if (GameMode.current != this)
            {
                return;
            }
            if (CurrentLevelIsRandomSurvival() == SurvivalSeed.Daily)
            {
                // Each daily start counts as a play and uses up the payment flag.
                m_numTimesPlayedDaily++;
                m_justPaidForDaily = false;
            }

            m_currentLevelTime.val = 0f;
            if (m_timerText != null)
            {
                m_challengeRecordBeaten = false;
                m_challengeGoalAchieved = false;
                m_allPlayersDead = false;
                // The palette may have changed between runs, so the interpolation targets and
                // current colours are refreshed.
                m_missileStopWatchColorInterpolation.end = StyleManager.currentPalette.special;
                m_challengeBeatRecordStopWatchColorInterpolation.end = StyleManager.currentPalette.attack;
                m_setBarAttackColor.end = StyleManager.currentPalette.attack;
                m_goalBar.GetComponent<Renderer>().material.color = StyleManager.currentPalette.special;
                m_timerText.color = StyleManager.currentPalette.special;
                // On the first attempt the timer is placed at 97% of the screen height and 0.48
                // screen heights right of centre, at depth 15. It slides up from one unit below
                // and fades in, and the goal bar goes 0.4 units under it. The points texts are
                // laid out as in UpdatePointsTextPositionOnly.
                if (numMissileDemoAttemps == 0)
                {
                    Camera camera = CameraUtils.main;
                    Vector3 screenPos = camera.ScreenToWorldPoint(new Vector3((camera.pixelWidth * 0.5f) + camera.pixelHeight * 0.48f, camera.pixelHeight * 0.97f /*flushTop*/, 15f));
                    new PositionInterpolation(m_timerText.transform, screenPos + Vector3.down, screenPos, 0.3f, Ease.OutCubic).Execute();
                    Color startColor = new Color(StyleManager.currentPalette.special.r, StyleManager.currentPalette.special.g, StyleManager.currentPalette.special.b, 0f);

                    m_timerText.transform.position = screenPos;
                    m_timerText.gameObject.SetActive(true);
                    m_timerText.color = startColor;
                    new LemonObject.ColorObjectInterpolation(m_timerText, startColor, StyleManager.currentPalette.special, 0.5f, Ease.Linear).ExecuteNow();
                    Vector3 goalMarkInitialPosition = screenPos + new Vector3(0.03f, -0.4f, 0f);
                    m_goalBarNode.transform.position = goalMarkInitialPosition;
                    m_goalBarNode.gameObject.SetActive(true);
                    
                    var textPosition = m_timerText.transform.position;
                    Vector3 scorePos = camera.ScreenToWorldPoint(new Vector3(30f, 0f, camera.transform.position.z - textPosition.z));
                    m_totalPointsText.transform.position = new Vector3(scorePos.x+3, textPosition.y-0.8f, textPosition.z);
                    m_earnedPointsText.transform.position = textPosition + new Vector3(0f, -0.6f, 0f);
                    m_movePointsToTotal.Set(m_earnedPointsText.transform.position, m_totalPointsText.transform.position - Vector3.right * 3f);
                }
                numMissileDemoAttemps++;
            }

            if (m_useGifs)
            {
                m_awesomenessTracker.Reset();
            }

            // Crowd spawning is enabled only on levels whose ChallengeInfo allows it, and
            // OnLevelStart is called only when that component is active and enabled.
            m_crowdSpawning.enabled = CurrentLevelAllowsCrowdSpawning();
            if (m_crowdSpawning.isActiveAndEnabled)
            {
                m_crowdSpawning.OnLevelStart();
            }
            
            base.OnPlayersStartSpawning(eventCaller);
            m_startSpawn.Execute();
        }
        
        /// <summary>
        /// Awards survival points first, then queues the results state and the clear or fail
        /// screen. A failed run may save a record, make a gif, and arm the stopwatch countdown.
        /// Trackers and spawning then stop.
        /// </summary>
        protected override void OnFinish()
        {
            AddSurvivalPointsForCurrentLevel(m_currentLevelTime.val);
            ActionList beatThisLevelAction = new ActionList();
            beatThisLevelAction.Add(new Game.SetStateAction(Game.State.Results));
            switch (finishMode)
            {
                case FinishMode.Won:
                    MusicManager.Get().loop = false;
                    beatThisLevelAction.Add(CoopClearScreen.Get());
                    break;
                case FinishMode.Failed:
						// In the survival demo, a run that ends within half a second of the time
						// limit counts as a beaten record.
						if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
						{
							if (Mathf.Abs(m_currentLevelTime.val - timeLimitDemo) < 0.5f)
							{
								m_challengeRecordBeaten = true;
							}
						}
						// A beaten record, or more than 30 s on the streamer or daily level, makes
						// a gif and saves. The record time is raised only when it was actually
						// beaten. SaveHighScore still only writes a value above the stored one,
						// except in demo content.
						if (m_challengeRecordBeaten || (currentLevelTime > 30f && (IsStreamerLevel() || CurrentLevelIsRandomSurvival() == SurvivalSeed.Daily)))
                        {
                            if (m_useGifs)
                            {
                                m_awesomenessTracker.CreateGif();
                            }
                            if (m_challengeRecordBeaten)
							{
								highScoreTimer = m_currentLevelTime.val;
							}
							m_onScoreBeaten.Stop();
                            SaveHighScore();
                        }

                        // The restart countdown starts from the time just reached.
                        m_missileStopWatchInterpolation.start = m_currentLevelTime.val;
                        beatThisLevelAction.Add(CoopFailScreen.Get());
                    break;
            }
            for (int i = 0; i < m_squareMarks.Length; i++)
            {
                m_squareMarks[i].SetTarget(null);
            }
			m_awesomenessTracker.enabled = false;
            m_crowdSpawning.enabled = false;
            m_stopSpawn.Execute();
            beatThisLevelAction.Execute();
			base.OnFinish();
        }

        public bool IsUnlockAnimationPlaying()
        {
            return m_storeLock.IsUnlockAnimationPlaying();
        }

        /// <summary>
        /// Set when the daily is paid for and cleared by the next daily spawn. While it is set, the
        /// daily lock stays hidden.
        /// </summary>
        private bool m_justPaidForDaily = false;

        private int m_numTimesPlayedDaily = 0; // IMPORTANT: always increase by 1 in OnPlayersStartSpawning if the current level is a daily!

        /// <summary>
        /// A daily level hides the retry button once today's seed differs from the one recorded at
        /// the start of the run, so a run cannot be retried on the previous day's layout.
        /// </summary>
        public bool CanShowRetryButton()
        {
            String levelName = GetCurrentLevelName();
            if (m_challengeInfos.ContainsKey(levelName) && m_challengeInfos[levelName].survivalSeedType == SurvivalSeed.Daily)
            {
                int dailySeed = GetRandomDailySeed();
                {
                    if (m_dailySeedOnStart != dailySeed)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Shows or hides the points total and the lock for the selected level. It returns true
        /// when a lock blocks the level or an unlock animation is playing, and false otherwise or
        /// in DaDemo content.
        /// </summary>
        public bool UpdateSurvivalStore(bool show, int levelIndex)
        {
            if (Publishing.Get().content == Publishing.Content.DaDemo)
            {
                return false;
            }
            
            if (IsUnlockAnimationPlaying())
            {
                return true;
            }

            if (show)
            {
                // Starts the show only when the total is hidden and neither show nor hide is
                // running, so repeated calls do not restart it.
                if (m_totalPointsText.gameObject.activeInHierarchy == false && !m_hideCurrentPoints.isActive && !m_showCurrentPoints.isActive)
                {
                    m_showCurrentPoints.Execute();
                }

                // A negative index means no level is selected, and the lock is hidden.
                if (levelIndex < 0)
                {
                    m_storeLock.HideLock();
                }
                else
                {
                    
                    String levelName = levelSchedulerList.GetLevelName(levelIndex);
                    if (m_challengeInfos.ContainsKey(levelName))
                    {
                        ChallengeInfo challengeInfo = m_challengeInfos[levelName];
                        if (challengeInfo.allowsCrowdSpawning)
                        {
                            // A channel name of at least four characters counts as connected.
                            // Without one the streamer level shows a disabled lock.
                            bool connectedToTwitch = OptionsMenu.Get().GetTwitchChannel().Length >= 4;
                            if (connectedToTwitch)
                            {
                                m_storeLock.HideLock();
                            }
                            else
                            {
                                m_storeLock.UpdateLock(levelIndex, -1, challengeInfo.minPlayers, challengeInfo.maxPlayers, false, "[disabled]");
                                return true;
                            }
                        }
                        else if (challengeInfo.survivalSeedType == SurvivalSeed.Daily)
                        {
                            // While the daily seed is missing or the request has not finished, the
                            // lock shows loading, kept for 0.5 s after processing ends, and
                            // otherwise shows unavailable. A held buy shakes the lock.
                            int todaysSeed = GetRandomDailySeed();

                            if (todaysSeed == -1 || m_requestPlayerScorePetitionChecker.state == PetitionChecker<float>.State.Processing || m_requestPlayerScorePetitionChecker.state == PetitionChecker<float>.State.None)
                            {
                                bool shake = false;
                                if (m_holdBuyThisFrame)
                                {
                                    m_storeLock.ShakeIt();
                                    shake = true;
                                    m_holdBuyThisFrame = false;
                                }

                                bool loading = m_requestPlayerScorePetitionChecker.state == PetitionChecker<float>.State.Processing || m_requestPlayerScorePetitionChecker.state == PetitionChecker<float>.State.None;
                                if (loading)
                                {
                                    m_mantainLoadingABit = 0.5f;
                                }
                                
                                if (loading || m_mantainLoadingABit > 0f)
                                {
                                    m_mantainLoadingABit -= Time.unscaledDeltaTime;

                                    String extraText = "["+LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Loading).stringText+"]";
                                    m_storeLock.UpdateLock(2001, -1, challengeInfo.minPlayers, challengeInfo.maxPlayers, m_holdBuyThisFrame, extraText, true);
                                }
                                else
                                {
                                    m_mantainLoadingABit = -1f;
                                    String extraText = "["+LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Unavailable).stringText+"]";
                                    m_storeLock.UpdateLock(2000, -1, challengeInfo.minPlayers, challengeInfo.maxPlayers, m_holdBuyThisFrame, extraText);
                                }
                                m_holdBuyThisFrame = false;
                                return true;
                            }
                            else
                            {
                                // With no known rank, or after paying, the daily is open.
                                // Otherwise it costs dailyCost, and the lock shows the time left
                                // in the day and shakes on a held buy the player cannot afford.
                                int previousRank = GetLastKnownRank(levelIndex);
                                if (previousRank == -1 || m_justPaidForDaily)
                                {
                                    m_storeLock.HideLock();
                                }
                                else
                                {
                                    if (m_holdBuyThisFrame && !CanIBuyThis(dailyCost))
                                    {
                                        m_storeLock.ShakeIt();
                                        m_holdBuyThisFrame = false;
                                    }

                                    String timeLeft = OnlineLeaderboards.Get().GetDailyTimeLeft();

                                    m_storeLock.forceExtraTextThisFrame = timeLeft;
                                    m_storeLock.UpdateLock(levelIndex, dailyCost, challengeInfo.minPlayers, challengeInfo.maxPlayers, m_holdBuyThisFrame);
                                    m_holdBuyThisFrame = false;
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // Other levels are open once unlocked in the save. Otherwise they show
                            // their unlock cost and shake on a held buy that cannot be afforded.
                            SaveGameManager.ChallengeState challengeState = SaveGameManager.Get().GetChallengeState(levelName);
                            if (challengeState == SaveGameManager.ChallengeState.Unlocked)
                            {
                                m_storeLock.HideLock();
                            }
                            else if (m_challengeInfos.ContainsKey(levelName))
                            {
                                if (m_holdBuyThisFrame && !CanIBuyThisLevel(levelName))
                                {
                                    m_storeLock.ShakeIt();
                                    m_holdBuyThisFrame = false;
                                }
            
                                m_storeLock.UpdateLock(levelIndex, challengeInfo.pointsToUnlock, challengeInfo.minPlayers, challengeInfo.maxPlayers, m_holdBuyThisFrame);
                                m_holdBuyThisFrame = false;
                                return true;
                            }
                        }
                    }
                }
            }
            else
            {
                // Hides the total only when it is visible and no show or hide is running, and
                // always hides the lock.
                if (m_totalPointsText.gameObject.activeInHierarchy == true && !m_hideCurrentPoints.isActive && !m_showCurrentPoints.isActive)
                {
                    m_hideCurrentPoints.Execute();
                }
                m_storeLock.HideLock();
            }

            return false;
        }

        /// <summary>
        /// While a delayed spend is pending, the text is left alone so that the spend animation
        /// writes the new total.
        /// </summary>
        void UpdatePointsText()
        {
            UpdatePointsTextPositionOnly();
            if (!m_delayedPointsSpentAction.isActive)
            {
                m_totalPointsText.text = GetPointsString(m_currentSurvivalPoints.val);
            }
        }

        /// <summary>
        /// Same camera-based layout as the first attempt in OnPlayersStartSpawning. The total is
        /// placed three units right of a point 30 px from the left edge and 0.8 below the timer.
        /// The earned text is 0.6 below the timer, and its slide ends three units left of the
        /// total.
        /// </summary>
        void UpdatePointsTextPositionOnly()
        {
            Camera camera = CameraUtils.main;
            Vector3 screenPos = camera.ScreenToWorldPoint(new Vector3((camera.pixelWidth * 0.5f) + camera.pixelHeight * 0.48f, camera.pixelHeight * 0.97f /*flushTop*/, 15f));
            Vector3 scorePos = camera.ScreenToWorldPoint(new Vector3(30f, 0f, camera.transform.position.z - screenPos.z));
            m_totalPointsText.transform.position = new Vector3(scorePos.x+3, screenPos.y-0.8f, screenPos.z);
            m_earnedPointsText.transform.position = screenPos + new Vector3(0f, -0.6f, 0f);
            m_movePointsToTotal.Set(m_earnedPointsText.transform.position, m_totalPointsText.transform.position - Vector3.right * 3f);
        }

        /// <summary>
        /// Wraps the translated currency text in a size-40 tag and puts the number inside it in its
        /// own size-0 tag.
        /// </summary>
        public static String GetPointsString(int points)
        {
            return "<size=40>" + LocalizationManager.Get().GetTranslatedTextWithParameter(LocalizationManager.FlatHeroesText.SurvivalCurrency, "<size=0>" +points+"</size>").stringText + "</size>";
        }

        /// <summary>
        /// Awards floor(time) × multiplier, rounded up, once a run lasts 20 s. The challenge
        /// multiplier gets a bonus of 0.2 past 60 s, up to 1 past 300 s. For example, 130.7 s on a
        /// 1.15 level gives 1.55 and floor 130, and ceil(201.5) = 202 points. The points are saved
        /// at once and the earn animation plays.
        /// </summary>
        private void AddSurvivalPointsForCurrentLevel(float survivedTime)
        {
            if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
            {
                return;
            }
            
            if (survivedTime < 20f)
            {
                return;
            }

            String levelName = GetCurrentLevelName();
            if (m_challengeInfos.ContainsKey(levelName))
            {
                float multiplier = m_challengeInfos[levelName].pointsMultiplier;
                if (multiplier < 0.01f)
                {
                    return; // don't add points for challenges without a valid multiplier
                }

                if (survivedTime > 300f)
                {
                    multiplier += 1f;
                }
                else if (survivedTime > 240f)
                {
                    multiplier += 0.7f;
                }
                else if (survivedTime > 180f)
                {
                    multiplier += 0.5f;
                }
                else if (survivedTime > 120f)
                {
                    multiplier += 0.4f;
                }
                else if (survivedTime > 60f)
                {
                    multiplier += 0.2f;
                }

                int roundedTime = Mathf.FloorToInt(survivedTime); // use flow rounding to give less points
                int earnedSurvivalPoints = Mathf.CeilToInt(roundedTime * multiplier); // use ceil to round up when giving the points. this way purchasements will feel more balanced because all other gameplay numbers give less currency rather than more
                int initialPoints = m_currentSurvivalPoints.val;
                m_currentSurvivalPoints.val += earnedSurvivalPoints;
                SaveGameManager.Get().SetChallengeScore(m_survivalPointsString, m_currentSurvivalPoints.val);
                SaveGameManager.Get().SaveData();
                // The plain "+N" form is shown when the final multiplier is about 1, that is a 1×
                // challenge under 60 s.
                if (Mathf.Approximately(multiplier, 1f))
                {
                    m_earnedPointsText.text = "+" + roundedTime.ToString();
                }
                else
                {
                    m_earnedPointsText.text = "+" + roundedTime.ToString() + "<size=55> x" + multiplier.ToString() + "</size>";
                }
                // The total first shows the old value. AddPointsAction writes the new one when it
                // starts partway through the animation.
                m_totalPointsText.text = GetPointsString(initialPoints);

                m_pointsEarnedAction.Execute();
            }
        }

        public void HoldBuyThisFrame()
        {
            m_holdBuyThisFrame = true;
        }

        /// <summary>
        /// A negative index counts as not locked. Otherwise the saved challenge state decides.
        /// </summary>
        public bool IsLevelLocked(int levelIndex)
        {
            if (levelIndex < 0)
            {
                return false;
            }
            String levelName = levelSchedulerList.GetLevelName(levelIndex);
            return SaveGameManager.Get().GetChallengeState(levelName) == SaveGameManager.ChallengeState.Locked;
        }

        /// <summary>
        /// Returns the lock state of the first registered challenge with this leaderboard in
        /// dictionary enumeration order, or false when none uses it.
        /// </summary>
        public bool IsLevelUsingLeaderboardIdLocked(OnlineLeaderboards.LeaderboardId leaderboardId)
        {
            foreach (var pair in m_challengeInfos)
            {
                if (pair.Value.leaderboardId == leaderboardId)
                {
                    return SaveGameManager.Get().GetChallengeState(pair.Value.levelName) == SaveGameManager.ChallengeState.Locked;
                }
            }
            return false;
        }

        public bool CanIBuyThis(int cost)
        {
            return cost <= m_currentSurvivalPoints.val;
        }
        /// <summary>
        /// A negative index cannot be bought. Otherwise the check is done by level name against its
        /// unlock cost.
        /// </summary>
        public bool CanIBuyThisLevel(int levelIndex)
        {
            if (levelIndex < 0)
            {
                return false;
            }
            String levelName = levelSchedulerList.GetLevelName(levelIndex);
            return CanIBuyThisLevel(levelName);
        }
        public bool CanIBuyThisLevel(String levelName)
        {
            if (m_challengeInfos.ContainsKey(levelName))
            {
                ChallengeInfo challengeInfo = m_challengeInfos[levelName];
                return CanIBuyThis(challengeInfo.pointsToUnlock);
            }
            return false;
        }
        public bool BuySurvivalLevel(int levelIndex)
        {
            if (levelIndex < 0)
            {
                return false;
            }
            String levelName = levelSchedulerList.GetLevelName(levelIndex);
            return BuySurvivalLevel(levelName);
        }
        /// <summary>
        /// The daily level sets the paid flag and charges dailyCost without changing the saved lock
        /// state. Other levels are unlocked and saved only when SpendPoints succeeds.
        /// </summary>
        public bool BuySurvivalLevel(String levelName)
        {
            if (m_challengeInfos.ContainsKey(levelName))
            {
                ChallengeInfo challengeInfo = m_challengeInfos[levelName];
                if (challengeInfo.survivalSeedType == SurvivalSeed.Daily)
                {
                    m_justPaidForDaily = true;
                    SpendPoints(dailyCost);
                    return true;
                }

                int cost = challengeInfo.pointsToUnlock;
                if (SpendPoints(cost))
                {
                    SaveGameManager.Get().SetChallengeState(levelName, SaveGameManager.ChallengeState.Unlocked);
                    SaveGameManager.Get().SaveData();
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Points charged for each paid daily entry.
        /// </summary>
        public const int dailyCost = 25;

        /// <summary>
        /// Deducts and saves only when the total covers the cost, so the total never goes negative.
        /// It sets the spent and new-total texts and plays the spend animation, delayed by 0.1 s
        /// when the show animation is still running.
        /// </summary>
        public bool SpendPoints(int cost)
        {
            if (cost <= m_currentSurvivalPoints.val)
            {
                m_currentSurvivalPoints.val -= cost;
                SaveGameManager.Get().SetChallengeScore(m_survivalPointsString, m_currentSurvivalPoints.val);
                SaveGameManager.Get().SaveData();

                m_spentPointsText.text = "-" + GetPointsString(cost);
                m_spendPointsAction.Set(GetPointsString(m_currentSurvivalPoints.val));
                if (m_showCurrentPoints.isActive)
                {
                    m_delayedPointsSpentAction.Execute();
                }
                else
                {
                    m_pointsSpentAction.Execute();
                }
                return true;
            }
            return false;
        }

        public lemon.Action ShowCurrentPointsAction()
        {
            return m_showCurrentPoints;
        }

        public lemon.Action HideCurrentPointsAction()
        {
            return m_hideCurrentPoints;
        }

        /// <summary>
        /// True while the total is animating in, earning, or simply visible.
        /// </summary>
        public bool IsShowingTotalScore()
        {
            return m_pointsEarnedAction.isActive || m_showCurrentPoints.isActive || m_totalPointsText.gameObject.activeInHierarchy;
        }

        public bool IsTotalScoreVisible()
        {
            return m_totalPointsText.gameObject.activeInHierarchy;
        }
        
        public bool IsStreamerLevel()
        {
            return CurrentLevelAllowsCrowdSpawning();
        }
        
        /// <summary>
        /// With no current challenge the format is points. Auto-timer levels report time.
        /// </summary>
        public OnlineLeaderboards.ScoreFormat GetCurrentScoreFormat()
        {
            if (m_currentChallenge == null)
            {
                return OnlineLeaderboards.ScoreFormat.Points;
            }
            if (m_currentChallenge.useAutoTimer)
            {
                return OnlineLeaderboards.ScoreFormat.Time;
            }
            return OnlineLeaderboards.ScoreFormat.Points;
        }

        public OnlineLeaderboards.ScoreFormat GetScoreFormatForLevel(int levelIndex)
        {
            String levelName = levelSchedulerList.GetLevelName(levelIndex);
            if (m_challengeInfos.ContainsKey(levelName))
            {
                ChallengeInfo challengeInfo = m_challengeInfos[levelName];
                if (challengeInfo.useAutoTimer)
                {
                    return OnlineLeaderboards.ScoreFormat.Time;
                }
                return OnlineLeaderboards.ScoreFormat.Points;
            }
            return OnlineLeaderboards.ScoreFormat.Points;
        }
        
        /// <summary>
        /// Demo content always writes the record to a shared PlayerPrefs key. Other builds write
        /// the level's record only when it is higher than the saved one.
        /// </summary>
        private void SaveHighScore()
        {
            if (Publishing.Get().content == Publishing.Content.Demo)
            {
                PlayerPrefs.SetFloat("demoHighScore", highScoreTimer);
                PlayerPrefs.Save();
            }
            else
            {
                String levelName = GetCurrentLevelName(); 
                SaveGameManager save = SaveGameManager.Get();
                float currentHighScore = save.GetChallengeScore(levelName);

                if (highScoreTimer > currentHighScore)
                {
                    save.SetChallengeScore(levelName, highScoreTimer);
                    save.SaveData();
                }
            }
        }

        private void LoadHighScore()
        {
            // The demo content reads its shared PlayerPrefs record, with 1 second when absent;
            // other builds read the per-level saved record.
            if (Publishing.Get().content == Publishing.Content.Demo)
            {
                highScoreTimer = PlayerPrefs.GetFloat("demoHighScore", 1f);
            }
            else
            {
                // The floor of 1 keeps a level without a record at one second, the value
                // HasAHighscoreConditionalAction treats as no record.
                highScoreTimer = Mathf.Max(1f, SaveGameManager.Get().GetChallengeScore(GetCurrentLevelName()));
            }
        }
        
        /// <summary>
        /// Returns null on levels that do not allow crowd spawning, even though the component
        /// exists.
        /// </summary>
        public CrowdSpawning GetCrowdSpawning()
        {
            if (CurrentLevelAllowsCrowdSpawning())
            {
                return m_crowdSpawning;
            }
            return null;
        }
        
        public int GetNumTimesPlayedDaily()
        {
            return m_numTimesPlayedDaily;
        }

        /// <summary>
        /// Stops the mode only after at least one run has started since the last stop.
        /// </summary>
        public void VeteDeUnaVez()
        {
            if (numMissileDemoAttemps > 0)
            {
                OnStop();
            }
        }
        
        /// <summary>
        /// Resets the attempt counter, so the next run places the timer again. It clears screens,
        /// add-ons and enemies, hides the stopwatch, cancels the restart animation and disables the
        /// trackers.
        /// </summary>
        protected override void OnStop()
        {
			numMissileDemoAttemps = 0;
            MusicManager.Get().loop = false;
            CoopClearScreen.Get().Stop();
            AddOnManager.Get().Clear();
            new EnemyManager.HideAllAction(EnemyManager.main).Execute();
            m_stopSpawn.Execute();
            HideStopWatch().Execute();
            onMissileDemoRestart.Stop();
			m_awesomenessTracker.enabled = false;
            m_crowdSpawning.enabled = false;
            base.OnStop();
        }

        /// <summary>
        /// Uses the first colour index not taken by an active player's index. With players 0 and 1
        /// active it picks 2, and with all four taken it keeps 1. A test colour offset other than
        /// -1 overrides it.
        /// </summary>
        protected override void SetScenarioParams(ScenarioArea scenarioArea)
        {
            int colorA = 1;
            bool[] freeColors = new bool[]
            {
                true,
                true,
                true,
                true
            };
            for (int i = 0; i < PlayerManager.main.numActivePlayers; i++)
            {
                freeColors[PlayerManager.main.activePlayers[i].GetPlayerIndex()] = false;
            }
            for (int j = 0; j < freeColors.Length; j++)
            {
                if (freeColors[j])
                {
                    colorA = j;
                    break;
                }
            }
            if (TestSettings.Get().colorOffset != -1)
            {
                colorA = TestSettings.Get().colorOffset;
            }
            scenarioArea.colorOffset = colorA;
            scenarioArea.mainSide = 0;
        }

        public override float GetTeamOfPlayerScore(PlayerStats player)
        {
            return GetPlayerIndividualScore(player);
        }

        /// <summary>
        /// Every player's individual score is a constant 1, and the team score is the same value.
        /// </summary>
        public override float GetPlayerIndividualScore(PlayerStats player)
        {
            return 1f;
        }

		public override string GetStageText ()
		{
			return levelScheduler.levelIndex.ToString();
		}
        
        /// <summary>
        /// Returns the value kept by the base mode, which is recalculated on each enemy damage or
        /// death.
        /// </summary>
        public override float CalculateMatchPercentage()
        {
            return m_currentMatchCompleted;
        }
        
        /// <summary>
        /// A win happens when every enemy is killed. The score is then kept across a restart.
        /// </summary>
        public override bool CheckWinCondition()
        {
            bool bossDead = EnemyManager.main.KilledAll();
            if (bossDead)
            {
                resetScoreOnRestart = false;
            }
            return bossDead;
        }

        /// <summary>
        /// Fails when every active player is dead with the ghost neither reviving nor alive. With
        /// no active players the count matches (0 == 0), which also counts as failed. The result is
        /// kept in m_allPlayersDead, which pauses Step's HUD updates.
        /// </summary>
        public override bool CheckFailCondition()
        {
            int summaryReviving = 0;
            var players = PlayerManager.main.activePlayers;
            int num = players.Count;
            for (int i = 0; i < num; i++)
            {
                var player = players[i];
                if (!player.IsAlive() && player.c_playerGhost.currentState != PlayerGhost.State.Reviving && player.c_playerGhost.currentState != PlayerGhost.State.Alive)
                {
                    summaryReviving++;
                }
            }
            m_allPlayersDead = (summaryReviving == num);
            return m_allPlayersDead;
        }

        /// <summary>
        /// Ignored when another mode is current or the level is already full. Otherwise every
        /// waiting ready player is activated and spawned, and the ready list is cleared.
        /// </summary>
        protected override void OnAddedReadyPlayer(lemon.Event lemonEvent)
        {
            if (GameMode.current != this || PlayerManager.main.activePlayers.Count >= GetMaxNumPlayers())
            {
                return;
            }
            base.OnAddedReadyPlayer(lemonEvent);
            var rp = PlayerManager.main.readyToPlayPlayers;
            for (int i = 0; i < rp.Count; i++)
            {
                var player = rp[i];
                PlayerManager.main.ActivatePlayer(player.GetPlayerIndex());
                player.c_dieAndRespawn.m_spawnAction.Execute();
            }
            PlayerManager.main.readyToPlayPlayers.Clear();
        }
        
        /// <summary>
        /// Text action that reads the live points total when it starts, rather than when it is
        /// built.
        /// </summary>
        private class AddPointsAction : lemon.TextMeshSetText
        {
            public AddPointsAction(TextMesh textMesh) : base(textMesh, string.Empty)
            {
            }

            protected override void OnStart()
            {
                int currentPoints = Game.challengeMode.m_currentSurvivalPoints.val; 
                Set(GetPointsString(currentPoints));
                base.OnStart();
            }
        }

        /// <summary>
        /// How a challenge gets its enemy waves: fixed stage content, a new seed for each round, or
        /// the shared daily seed.
        /// </summary>
        public enum SurvivalSeed
        {
            None,       // normal enemy challenge
            Random,     // random seed that will change every single round
            Daily,      // seed will change ONCE every day but it will keep the same every round

            Count
        }
    }
}
