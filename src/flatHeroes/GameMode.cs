/*
 * Drives one match as an Action. OnStart resets the finish state, activates ready players up to
 * the mode's cap, builds the teams and sets each player's attack, shield and HUD options. Step
 * then polls the subclass's fail and win checks once the countdown has set gameStarted, and keeps
 * running until a finish mode is set. Subclasses supply the scoring and the win and fail rules
 * through the abstract methods. The static current field points at the active mode, and the nested
 * actions and the ready-player handler reach the mode through it. Winning squares are handed to
 * the members of a team by proximity.
 */
namespace flatHeroes
{
    using UnityEngine;
    using System.Collections.Generic;
    using lemon;

    public abstract class GameMode : Action
    {
        public LevelScheduler levelScheduler;
        /// <summary>
        /// Stays None while the match runs; Step sets Failed or Won, SetFinishMode can set any
        /// value, and ended counts only Won and Failed.
        /// </summary>
        FinishMode m_finishMode;
        public bool automaticRespawn;
        public bool allowsCharge;
        public bool allowsGhosts;
        public bool isCompetitive;
        public bool randomScenario;  // if true, game wont have a scenario index by default
        public bool playersKillPlayers;
        /// <summary>
        /// One flag per wall, four in all, allocated in the constructor; dangerWalls returns this
        /// same array, so changes to it reach this field.
        /// </summary>
        protected bool[] m_dangerWalls;
        /// <summary>
        /// ModifierType.Count means no pinned modifier: OnStart triggers one only when this differs
        /// from Count.
        /// </summary>
        public ModifierType pinModifier = ModifierType.Count;
        public bool lateMoveInPlayers;
        public bool hasLevels;
        public RangeAttack.TimeMode awesomeTimeMode = RangeAttack.TimeMode.Fixed;
        public RangeAttack.Mode awesomeMode = RangeAttack.Mode.Multiple;
        public Shield.Mode shieldMode = Shield.Mode.AutoHide; // By default does not show shield
        public bool showComboKillFeedback = true;

        public bool allowsTeams;
        /// <summary>
        /// Read once, when the constructor sizes teams; UpdateTeams loops up to this value, so it
        /// must stay within the array length fixed at construction.
        /// </summary>
        public int maxNumTeams = 4;
        /// <summary>
        /// Last value set by UpdateCompletePercenage; OnStart resets it to 0.
        /// </summary>
        protected float m_currentMatchCompleted;
        protected WinerSquare[] m_squareMarks;
        protected PlayerStats m_markedPlayer;
        public GameHUD.Mode HUDMode;
        public bool quickRestart;
        public int numRankLevels;
        public bool allowsAI;
        public bool needsEnemyManager;

        protected LemonObject m_icon;
        /// <summary>
        /// Copied to the start countdown's iconOffset in OnStart.
        /// </summary>
        protected Vector3 m_iconOffset = new Vector3(0.2f, 0.2f, 0);
        protected bool m_deactivateIconOnUnshow = true;

        public bool resetScoreOnRestart = true;
        /// <summary>
        /// Dispatched at the end of OnStart, after the players, teams and HUD are set up.
        /// </summary>
        public static Event onGameModeStart = new Event();
        public static Event onModeFinish = new Event();
        /// <summary>
        /// Dispatched by UpdateCompletePercenage only when the value actually changes.
        /// </summary>
        public static Event onMatchCompletionChanged = new Event();
        /// <summary>
        /// The active mode; OnAddedReadyPlayer uses it to ignore events meant for other instances,
        /// and the nested actions call through it.
        /// </summary>
        public static GameMode current = null;
        /// <summary>
        /// When true, OnStart starts replay recording, and OnFinish and OnGameFinished stop it.
        /// </summary>
        public static bool recordReplays = false;

        protected GameObject m_slowMoDummy;

        /// <summary>
        /// Calculates the match percentage.
        /// </summary>
        public abstract float CalculateMatchPercentage();

        /// <summary>
        /// Get score per team.
        /// This method has to be callled after calling UpdateTeams method.
        /// </summary>
        public abstract float GetTeamOfPlayerScore(PlayerStats player);

        /// <summary>
        /// Gets player score.
        /// </summary>
        public abstract float GetPlayerIndividualScore(PlayerStats player);

        /// <summary>
        /// Checks the win condition and set the current state to won accordly.
        /// </summary>
        public abstract bool CheckWinCondition();

        /// <summary>
        /// Checks the fail condition and set the current state to failed accordly.
        /// </summary>
        public abstract bool CheckFailCondition();

        /// <summary>
        /// Every instance subscribes to the static palette, spawning and ready-player events here,
        /// so handlers that must act only for the running mode check current. The teams array is
        /// sized from maxNumTeams at this point; a later assignment, such as one in a derived
        /// constructor body, does not resize it.
        /// </summary>
        protected GameMode()
        {
            // Subscribe to events
            gameStarted = false;
            playersStartSpawning = false;
            m_dangerWalls = new bool[4];
            m_slowMoDummy = new GameObject("slowMoDummy");

            ChangeColorPaletteAction.onPaletteChanged.Subscribe(OnPaletteChange);
            SpawnPlayersAction.onStartSpawning.Subscribe(OnPlayersStartSpawning);

            // The winning squares are fetched once here; UpdateSquareMarkOffset and
            // FindWinningSquaresAndGiveToTeam both work on this array.
            m_squareMarks = Game.Get().GetWinningSquares();
            m_markedPlayer = null;

            teams = new Team[maxNumTeams];

            for (int i = 0; i < maxNumTeams; i++)
            {
                teams[i] = new Team();
			}

            PlayerManager.onAddReadyToPlayPlayer.Subscribe(OnAddedReadyPlayer);
        }

        public FinishMode finishMode
        {
            get { return m_finishMode; }
        }
        
        public bool failed
        {
            get { return m_finishMode == FinishMode.Failed; }
        }

        public bool ended
        {
            get { return m_finishMode == FinishMode.Failed || m_finishMode == FinishMode.Won; }
        }

        public bool[] dangerWalls
        {
            get { return m_dangerWalls; }
        }

        /// <summary>
        /// Indexed by each player's GetTeam() value, so team ids must lie in 0 to maxNumTeams-1.
        /// </summary>
        public Team[] teams { get; private set; }

        public float currentMatchCompleted
        {
            get { return m_currentMatchCompleted; }
        }

        public PlayerStats markedPlayer
        {
            get { return m_markedPlayer; }
        }

        public LemonObject icon
        {
            get { return m_icon; }
        }

        public bool gameStarted { get; private set; } // this var is true when the timer has finished its countdown

        public bool playersStartSpawning {get; private set;} // this var is true when the players are in the arena

        /// <summary>
        /// A team is a plain list of players whose membership is rebuilt by UpdateTeams and
        /// ResetTeams.
        /// </summary>
        public class Team : List<PlayerStats>
        {
            public Team() { }

            public int GetTotalKills()
            {
                int numPlayerInTeam = base.Count;
                int current = 0;

                for (int i = 0; i < numPlayerInTeam; i++)
                {
                    current += base[i].GetTotalKills();
                }

                return current;
            }

            /// <summary>
            /// The array is indexed by each member's player index, not by position in the team; for
            /// example, members with indices 0 and 2 give times[0] + times[2].
            /// </summary>
            public float GetTotalTime(float[] m_playerTimes)
            {
                int numPlayerInTeam = base.Count;
                float current = 0;

                for (int i = 0; i < numPlayerInTeam; i++)
                {
                    int playerID = base[i].GetPlayerIndex();
                    current += m_playerTimes[playerID];
                }

                return current;
            }
        }

        /// <summary>
        /// Only Won and Failed make ended true; Skiped and None do not.
        /// </summary>
        public enum FinishMode
        {
            Won, 
            Failed, 
            Skiped,
            None
        }

        public virtual int GetMinNumPlayers()
        {
            return 1;
        }

        public virtual int GetMaxNumPlayers()
        {
            return 4;
        }

        /// <summary>
        /// Order matters here. Ready players are activated before UpdateTeams so they land in
        /// teams, and the teams exist before the HUD receives them. The finish mode, the marked
        /// player and the completion are reset so that a restarted action does not inherit the last
        /// match's result.
        /// </summary>
        protected override void OnStart()
        { 
            PauseManager.Get().SetRetrying(false);

            gameStarted = false;
            playersStartSpawning = false;

            m_finishMode = FinishMode.None;
            m_markedPlayer = null;
            UpdateCompletePercenage(0); 
            SetScenarioParams(Game.Get().GetScenarioArea());

            MusicManager.Get().Play();   
            MusicManager.Get().ActivateSongLayer(SongLayer.Type.Intro0);

			AddReadyToPlayPlayers();

			UpdateTeams();
            Game.startCountDown.SetModeIcon(m_icon, m_deactivateIconOnUnshow);
            Game.startCountDown.iconOffset = m_iconOffset;
            // Applies this mode's attack, shield and combo settings to the first numPlayers
            // entries of allPlayers, not only to the active players; god mode then overrides the
            // shield mode with Mantain.
            for (int i = 0; i < PlayerManager.numPlayers; i++)
            {
                PlayerManager.main.allPlayers[i].c_rangeAttack.mode = awesomeMode;
                PlayerManager.main.allPlayers[i].c_rangeAttack.timeMode = awesomeTimeMode;
                PlayerManager.main.allPlayers[i].c_shield.mode = shieldMode;
                PlayerManager.main.allPlayers[i].c_multikillListener.showCombo = showComboKillFeedback;

                if (TestSettings.Get().godMode)
                {
                    PlayerManager.main.allPlayers[i].c_shield.mode = Shield.Mode.Mantain;
                }
            }
            Game.gameHUD.mode = HUDMode;
            Game.gameHUD.UpdateActivePlayers(teams);
            ScoreScreen.mode = HUDMode;
            onGameModeStart.Dispatch();

            if (recordReplays)
            {
                ReplayManager.main.startRecording = true;
            }

            if(pinModifier != ModifierType.Count)
            {
                ModifierManager.Get().Trigger(pinModifier, null, true);
            }
        }

        protected virtual void OnPlayersStartSpawning(Event eventCaller)
        {
            playersStartSpawning = true;
        }

        /// <summary>
        /// Until this runs, gameStarted is false and Step does no win or fail checks;
        /// OnCountDownFinishAction is one way it gets called.
        /// </summary>
        public virtual void OnCountDownFinish()
        {
            gameStarted = true;
            UpdateCompletePercenage(0); // force a change event to enable all things in the end of countdown       
            QualityManager.Get().StartTracking();
        }

        /// <summary>
        /// Lets the end of the countdown sit in an action sequence: it calls
        /// current.OnCountDownFinish once and stops on its first step.
        /// </summary>
        public class OnCountDownFinishAction : Action
        {
            public OnCountDownFinishAction() { }
            protected override ActionStatus Step()
            {
                current.OnCountDownFinish();
                return ActionStatus.Stopped;
            }
        }

        public virtual void OnStampAnimationStep()
        {

        }

        /// <summary>
        /// Counts the match in GameStats only when it was won, then runs the cleanup it shares with
        /// OnStop and records the game's current mode as played.
        /// </summary>
        protected override void OnFinish()
        {
            if (m_finishMode == FinishMode.Won)
            {
                GameStats.OnMatchFinished();
            }

            OnGameFinished();
            SaveGameManager.Get().AddPlayedMode(Game.Get().GetMode());

            if (recordReplays)
            {
                ReplayManager.main.stopRecording = true;
            }
        }

        protected override void OnStop()
        {
            OnGameFinished();
        }

        /// <summary>
        /// The base version clears only the marked player.
        /// </summary>
        public virtual void OnRestart()
        {
            m_markedPlayer = null;
        }

        /// <summary>
        /// Shared by OnFinish and OnStop, so quality tracking, the scenario platforms and replay
        /// recording are ended whether the match completes or is stopped.
        /// </summary>
        protected virtual void OnGameFinished()
        {
            QualityManager.Get().EndTracking();
            Game.Get().GetScenarioArea().c_scenarioPlatforms.OnGameFinished();

            if (recordReplays)
            {
                ReplayManager.main.stopRecording = true;
            }
        }

        /// <summary>
        /// Runs on every OnStart; the base sets the colour offset and the main side to 0, and
        /// overrides can choose other values.
        /// </summary>
        protected virtual void SetScenarioParams(ScenarioArea scenarioArea)
        {
            scenarioArea.colorOffset = 0; // default value;
            scenarioArea.mainSide = 0; // default value;
        }

        /// <summary>
        /// Event handler that recomputes the match percentage only while this action is active.
        /// </summary>
        protected void OnRecalculateMatchPercentage(Event gameEvent)
        {
            if (isActive)
            {
                CalculateMatchPercentage();
            }
        }

        /// <summary>
        /// Calls SetNoTeam on each active player, then appends the player to the team its GetTeam
        /// now reports; unlike UpdateTeams, it does not clear the team lists first.
        /// </summary>
        public void ResetTeams()
        {
            int numActivePlayers = PlayerManager.main.activePlayers.Count;

            for (int i = 0; i < numActivePlayers; i++)
            {
                PlayerManager.main.activePlayers[i].SetNoTeam();
                teams[PlayerManager.main.activePlayers[i].GetTeam()].Add(PlayerManager.main.activePlayers[i]);
            }
        }

        protected void AddReadyToPlayPlayers()
        {
            List<PlayerStats> readyPlayers = PlayerManager.main.readyToPlayPlayers;       

            // Free slots are capped by GetMaxNumPlayers. For example, with a maximum of 4, 3
            // active and 2 ready players, only the first ready player is activated, and the Clear
            // below drops the other one from the ready list.
            int numPlayersCanBeAdded =  Mathf.Min(GetMaxNumPlayers() - PlayerManager.main.numActivePlayers, readyPlayers.Count);

            for (int i = 0; i < numPlayersCanBeAdded; i++)
            {
                PlayerManager.main.ActivatePlayer(readyPlayers[i].GetPlayerIndex());
            }

            PlayerManager.main.readyToPlayPlayers.Clear();
        }

        /// <summary>
        /// Clears every team, then adds the active players followed by the ready players who are
        /// still waiting, so the HUD can show players who have not been activated yet.
        /// </summary>
        protected void UpdateTeams()
        {
            for(int i = 0; i < maxNumTeams; i++)
            {
                teams[i].Clear();
            }

            int numActivePlayers = PlayerManager.main.activePlayers.Count;

            for (int i = 0; i < numActivePlayers; i++)
            {
                teams[PlayerManager.main.activePlayers[i].GetTeam()].Add(PlayerManager.main.activePlayers[i]);
            }

            List<PlayerStats> readyPlayers = PlayerManager.main.readyToPlayPlayers;
            for (int i = 0; i < readyPlayers.Count; i++)
            {
                teams[readyPlayers[i].GetTeam()].Add(readyPlayers[i]);
            }
        }

        /// <summary>
        /// Dispatches only on a real change: 0.5 to 0.5 does nothing, while 0.5 to 0.6 dispatches.
        /// Outside the survival demo distribution, the value also drives
        /// MusicManager.gamePlayExperience.
        /// </summary>
        protected void UpdateCompletePercenage(float newCompletePercentage)
        {
            bool isNewMatchPercentage = (newCompletePercentage != m_currentMatchCompleted);
            m_currentMatchCompleted = newCompletePercentage;

            if (isNewMatchPercentage)
            {
                onMatchCompletionChanged.Dispatch();

				if (Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo)
				{
                	MusicManager.gamePlayExperience = m_currentMatchCompleted;
                }
            }
        }

        /// <summary>
        /// All instances stay subscribed, so a mode that is not current returns early; the current
        /// one rebuilds its teams and refreshes the HUD.
        /// </summary>
        protected virtual void OnAddedReadyPlayer(Event lemonEvent)
        {
            if (current != this)
                return;

            UpdateTeams();
            Game.gameHUD.UpdateActivePlayers(teams);
        }

        public void SetFinishMode(FinishMode mode)
        {
            m_finishMode = mode;
        }

        public virtual float GetInitialScore(PlayerStats player)
        {
            return 0.0f;
        }

        public virtual bool IsMatchPoint()
        {
            return false;
        }
               
        /// <summary>
        /// Fail is checked first and overrides a win in the same step, and either result clears the
        /// platforms' list of last positions.
        /// </summary>
        protected override ActionStatus Step()
        {
            if (gameStarted && m_finishMode == FinishMode.None)
            {
                if (CheckFailCondition())
                {
                    Game.Get().GetScenarioArea().c_scenarioPlatforms.ClearLastPositionsList();
                    m_finishMode = FinishMode.Failed;
                }
                if (m_finishMode != FinishMode.Failed && CheckWinCondition())
                {
                    Game.Get().GetScenarioArea().c_scenarioPlatforms.ClearLastPositionsList();
                    m_finishMode = FinishMode.Won;
                }

                // In test-event or show-case event demo builds, an idle match is aborted and the game
                // transitions back to the menu. The transition's actions run in parallel with the
                // game deactivating.
                if (Publishing.Get().content == Publishing.Content.TestEvent ||
                    (Publishing.Get().content == Publishing.Content.DaDemo &&
                        DaDemoSettings.Get().content == DaDemoSettings.Content.ShowCaseEvent))
                {
                    // When the idle check fires, the music experience is reset, the match is
                    // recorded as aborted and both the mode and restart actions are stopped before
                    // the menu sequence is built. The step then returns Stopped without setting a
                    // finish mode.
                    if (TestEventManager.Get().ShouldAutoGoToMenu())
                    {
                        MusicManager.gamePlayExperience = 0.0f;
                        if (!MusicManager.Get().IsCurrentSongInAnyList())
                        {
                            MusicManager.Get().Next();
                        }

                        GameStats.OnMatchAbort(true, current);

                        Game.Get().modeAction.Stop();
                        Game.Get().GetRestartAction().Stop();
                        GoMenuTransitionAction menuTransition = new GoMenuTransitionAction(
                                                            Intro.Get().animatedTitleLogo,
                                                            Game.playerManager.allPlayers,
                                                            GoMenuTransitionAction.ComeFrom.Game);

                        menuTransition.titleAppearDelay = 0.3f;
                        menuTransition.delayBetweenPlayerBring = 0.1f;

                        ActionList menuActionList = new ActionList();
                        menuActionList.Add(menuTransition);
                        menuActionList.Add(GameMenu.GetAction());


                        ActionParallelList parallelActions = new ActionParallelList();
                        parallelActions.Add(Game.Get().Deactivate());
                        parallelActions.Add(menuActionList);
                        parallelActions.Execute();

                        return ActionStatus.Stopped;
                    }
                }
            }
            // While no finish mode is set the action keeps running; any other value, including one
            // given through SetFinishMode, stops it.
            return (m_finishMode == FinishMode.None) ? ActionStatus.Running : ActionStatus.Stopped; 
        }

        public virtual void UpdateSquareMark(PlayerStats killer)
        {
            
        }

        /// <summary>
        /// Resets each square's offset to its default and shifts it by (-0.1, 0.1) when its target
        /// player is awesome. The loop returns at the first disabled square, so the squares after
        /// it keep their offsets.
        /// </summary>
        public void UpdateSquareMarkOffset()
        {
            for (int i = 0; i < m_squareMarks.Length; i++)
            {
                WinerSquare targetSquare = m_squareMarks[i];

                if (!targetSquare.enabled)
                {
                    return;
                }

                targetSquare.positionOffset = targetSquare.defaultOffset;

                if (targetSquare.m_target != null)
                {
                    PlayerStats targetPlayer = targetSquare.m_target.GetComponent <PlayerStats>();

                    if (targetPlayer && targetPlayer.AreYouAwesome())
                    {
                        targetSquare.positionOffset = targetSquare.defaultOffset + new Vector3(-0.1f, 0.1f);
                    }
                }
            }
        }

        /// <summary>
        /// Greedy matching: each square that already has a target gets the nearest team member not
        /// yet assigned, and is hidden at once if that member is dead; a square with no candidate
        /// left gets a null target. Squares without a target are skipped in this pass. For example,
        /// with 2 members and 3 targeted squares, the first two squares each get a member and the
        /// third is cleared.
        /// </summary>
        public void FindWinningSquaresAndGiveToTeam(int newWinningTeamId)
        {
            Team newWinningTeam = teams[newWinningTeamId];

            bool[] givenPlayers = new bool[newWinningTeam.Count];
            for (int i = 0; i < givenPlayers.Length; i++)
            {
                givenPlayers[i] = false;
            }

            for (int i = 0; i < m_squareMarks.Length; i++)
            {
                WinerSquare targetSquare = m_squareMarks[i];
                if (targetSquare.m_target != null)
                {
                    Transform targetTransform = targetSquare.m_target;

                    int nearestIndex = -1;
                    float nearestDistance = Mathf.Infinity;

                    for (int j = 0; j < newWinningTeam.Count; j++)
                    {
                        if (givenPlayers[j] == false)
                        {
                            PlayerStats player = newWinningTeam[j];

                            // The squared distance avoids a square root while keeping the same
                            // nearest-first order.
                            float distToTarget = (targetTransform.position - player.transform.position).sqrMagnitude;
                            if (distToTarget < nearestDistance)
                            {
                                nearestDistance = distToTarget;
                                nearestIndex = j;
                            }
                        }
                    }

                    if (nearestIndex != -1)
                    {
                        givenPlayers[nearestIndex] = true;

                        targetSquare.SetTarget(newWinningTeam[nearestIndex].transform);

                        if (!newWinningTeam[nearestIndex].IsAlive())
                        {
                            targetSquare.Hide().Execute();
                        }
                    }
                    else
                    {
                        targetSquare.SetTarget(null);
                    }
                }
            }
            
            // Members not matched above, for example when the team outnumbers the targeted
            // squares, take squares with no target in array order; a member left with no free
            // square gets none.
            for (int i = 0; i < newWinningTeam.Count; i++)
            {
                if (givenPlayers[i] == false)
                {
                    PlayerStats player = newWinningTeam[i];
                    for (int j = 0; j < m_squareMarks.Length; j++)
                    {
                        WinerSquare targetSquare = m_squareMarks[j];
                        if (targetSquare.m_target == null)
                        {
                            targetSquare.SetTarget(player.transform);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The base version returns true for every kill; modes can override it to judge a kill by
        /// killer, victim or cause.
        /// </summary>
        public virtual bool EvaluateKill(GameObject killer, GameObject victim, PlayerStats.KillCause cause)
        {
            return true;
        }

        public virtual string GetStageText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Wraps whatever mode is in current when it starts, after stopping any action it wrapped
        /// before; stopping the wrapper stops the wrapped mode.
        /// </summary>
        public class CurrentModeAction : WrapAction
        {
            public CurrentModeAction() : base() {}
            protected override void OnStart()
            {
                name = "game mode action";
                if (action != null) action.Stop();
                action = current;
                base.OnStart();
            }
            protected override void OnStop()
            {
                if (action != null) action.Stop();
            }
        }

        /// <summary>
        /// Tints the mode icon with the current palette's special colour; does nothing before an
        /// icon is set.
        /// </summary>
        public void OnPaletteChange(Event eventCaller)
        {
            if (m_icon != null)
            {
                m_icon.color = StyleManager.currentPalette.special;
            }
        }

        public virtual string GetRestartText()
        {
            return LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Restart).stringText;
        }
    }
}
