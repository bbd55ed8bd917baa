/*
 * Boots the game and owns the match lifecycle. Awake registers the singleton. Start sets up input,
 * the general player identity, save data, localization and the managers, then builds the scenario
 * pieces, the tables of meta modes and modes, and the shared action lists, either spread over
 * frames (ParallelLoad) or all at once (NormalLoad). It then picks the first screen from the build
 * type and distribution. SetMode and SetMetaMode publish the chosen table entry to
 * GameMode.current and GameMetaMode.current, and match start, restart and teardown reuse lists
 * built once in GenerateActions. MatchSetup at the end keeps match options in PlayerPrefs and a
 * text record, so they persist between sessions.
 */
using UnityEngine;
using Rewired;
using System.Collections;
using System.Collections.Generic;

namespace flatHeroes
{    
    /// <summary>
    /// Singleton MonoBehaviour: Awake stores the instance that Get and the static accessors read,
    /// so any of them used before Awake sees null.
    /// </summary>
    public class Game : MonoBehaviour
    {
        /// <summary>
        /// SetState uses this value to switch menu input on for every state except InGame and the
        /// Konami listener on only in Menu.
        /// </summary>
        public enum State
        {
            Menu,
            InGame,
            Results,
            Initialization
        }

        /// <summary>
        /// Count sizes the metaModes table and also serves as a "no meta mode" marker, so the next
        /// SetMetaMode call is not skipped by its equality check.
        /// </summary>
        public enum MetaMode
        {
            Transparent, QuickMatch, Party, Survival, Count
        }

        /// <summary>
        /// Count sizes the modes table and, like MetaMode.Count, marks "no mode" during loading so
        /// SetMode(Mode.Coop) is not skipped.
        /// </summary>
        public enum Mode
        {
            Zones, DeathMatch, Runner, Catch, FlatBall, Challenges, TrialsSingle, Coop, Count
        }

        /// <summary>
        /// RestartGame switches this to Restart. The field starts as FromMenu.
        /// </summary>
        public enum StartMode
        {
            FromMenu,
            Restart,
            Count
        }

        public StartMode startMode = StartMode.FromMenu;

        /// <summary>
        /// Holds its default, Menu (value 0), until SetState is first called.
        /// </summary>
        private State m_state;
        private MetaMode m_metaMode;
        /// <summary>
        /// Stays null until CreateMatchSetup runs during loading, so the matchSetup accessor
        /// returns null before that.
        /// </summary>
        private static MatchSetup ms_matchSetup;
        
        /// <summary>
        /// Static events raised from the action lists and from Start. retryEvent is a step of
        /// m_restartGame: it fires after the mode action is stopped and before m_startGame runs
        /// again.
        /// </summary>
        public static lemon.Event retryEvent = new lemon.Event();
        /// <summary>
        /// Dispatched at the end of Start. On the coroutine load path this happens while loading is
        /// still in progress.
        /// </summary>
        public static lemon.Event onGameInitialized = new lemon.Event();
        /// <summary>
        /// Dispatched once both load paths have built everything. Listeners that need modes, match
        /// setup or the HUD should use this rather than onGameInitialized.
        /// </summary>
        public static lemon.Event onLoadComplete = new lemon.Event();
        public static lemon.Event onGameStarted = new lemon.Event();
        /// <summary>
        /// Raised from the match setup list half a second after that list starts.
        /// </summary>
        public static lemon.Event onScenarioSetUp = new lemon.Event();
        public static lemon.Event onNewLevelStarts = new lemon.Event();
        
        /// <summary>
        /// Serialized scene reference. Loading calls Init on it and disables it, and the start list
        /// enables its scripts again.
        /// </summary>
        [SerializeField]
        private ScenarioArea m_scenarioArea;
        private PlayerManager m_playerManager;
        public WaveExpansionEffect WaveExpansionEffectPrefab;
        public StartCountDown startCountDownPrefab;
        /// <summary>
        /// Filled from startCountDownPrefab during loading and null before that. GenerateActions
        /// captures its Show and Rewind actions, so it must not be replaced afterwards.
        /// </summary>
        public StartCountDown m_startCountDown;
        private PickUp m_pickUp;
        
        public float pickUpAppearTime = 8.0f;
        public float timeBetweenPickUp = 25.0f;
        
        /// <summary>
        /// One mark per player slot, four in all. Each is created inactive and parked at (1000,
        /// 1000) until a match shows it.
        /// </summary>
        private WinerSquare[] m_winnerMark;
        /// <summary>
        /// Created empty by GenerateBaseActions and filled by GenerateActions. StartGame returns
        /// this same instance, so other lists that stop or execute "StartGame()" all refer to it.
        /// </summary>
        private lemon.ActionList m_startGame;
        private lemon.ActionList m_restartGame;
        /// <summary>
        /// A single instance added to the lists returned by SkipGame, Deactivate and
        /// DeactivateStayScenario and to DeactivateAction, so it is reused, not rebuilt, on each
        /// teardown.
        /// </summary>
        private lemon.ActionParallelList m_deactivateGameObjects;
        /// <summary>
        /// Holds only a stop of enemy spawning. It is handed out by GetStopGameAction.
        /// </summary>
        private lemon.ActionParallelList m_stopGame;
        /// <summary>
        /// Also used as the last step of the restart reset list, and assigned to
        /// GameMetaMode.centerAction by RestartGame.
        /// </summary>
        private PlacePlayersOnCenter m_resetPlacePlayersOnCenter;

        /// <summary>
        /// An auto-property whose default is Zones (value 0) until loading sets it to Count and
        /// then to Coop.
        /// </summary>
        public Game.Mode mode
        {
            get;
            private set;
        }
        /// <summary>
        /// A GameMode.CurrentModeAction. It runs first in each match setup and is stopped by
        /// m_restartGame before the restart.
        /// </summary>
        private lemon.Action m_modeAction;
        [SerializeField]
        private GameHUD m_gameHUD;
        private Leaderboard m_leaderboard;        
        
        public bool quickStart;
        private RequestSteamGameStats m_requestSteamGameStats;
        /// <summary>
        /// Filled by the RequestSteamGameStats started at the end of Start.
        /// </summary>
        public lemon.PetitionChecker<RequestSteamGameStats.Stats> m_steamGameStats;

        public bool showHud = true;
        public bool showAddOnIcons = true;

        /// <summary>
        /// Tracks Unity's OnApplicationFocus callback. It starts as true.
        /// </summary>
        private bool m_applicationFocus = true;

        public bool unitySplashScreenActive = true;
        private static Game ms_instance;
        private Emitter emitter;
        private lemon.ChunksExplodeOriginAction m_chunksExplodeAction;

        /// <summary>
        /// The setter goes through SetMetaMode, so assigning it also updates GameMetaMode.current.
        /// </summary>
        public Game.MetaMode metaMode
        {
            get { return m_metaMode; }
            set { SetMetaMode(value); }
        }
        public bool isPresentation
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// These accessors cast entries of the metaModes table. They work only after loading has
        /// built the table; before that metaModes is null.
        /// </summary>
        public static TransparentMetaMode normalMetaMode
        {
            get { return (TransparentMetaMode)metaModes[(int)MetaMode.Transparent]; }
        }
        public static PartyMetaMode partyMetaMode
        {
            get { return (PartyMetaMode)metaModes[(int)MetaMode.Party]; }
        }
        public static QuickMatchMetaMode quickMatchMetaMode
        {
            get { return (QuickMatchMetaMode)metaModes[(int)MetaMode.QuickMatch]; }
        }
        public static TransparentMetaMode survivalMetaMode
        {
            get { return (TransparentMetaMode)metaModes[(int)MetaMode.Survival]; }
        }

        /// <summary>
        /// Indexed by (int)MetaMode and has Count entries. It is built by the load step, not by any
        /// constructor.
        /// </summary>
        public static GameMetaMode[] metaModes
        {
            get;
            private set;
        }

        /// <summary>
        /// Indexed by (int)Mode. The load step puts an instance into each of the eight slots before
        /// Count.
        /// </summary>
        public static GameMode[] modes
        {
            get;
            private set;
        }

        /// <summary>
        /// Like the meta-mode accessors, these casts depend on loading having filled modes.
        /// </summary>
        public static CoopWaves coopWaves
        {
            get { return (CoopWaves)modes[(int)Mode.Coop]; }
        }
        public static TrialsSingle trialsSingle
        {
            get { return (TrialsSingle)modes[(int)Mode.TrialsSingle]; }
        }
        public static ChallengeMode challengeMode
        {
            get { return (ChallengeMode)modes[(int)Mode.Challenges]; }
        }
        public static VersusMultiplayer versusBattles
        {
            get { return (VersusMultiplayer)modes[(int)Mode.DeathMatch]; }
        }
        public static RunnerVersus runnerMode
        {
            get { return (RunnerVersus)modes[(int)Mode.Runner]; }
        }
        public static ZonesVersus zonesVersusMode
        {
            get { return (ZonesVersus)modes[(int)Mode.Zones]; }
        }
        public static CatchVersus catchMode
        {
            get { return (CatchVersus)modes[(int)Mode.Catch]; }
        }

        public static MatchSetup matchSetup
        {
            get { return ms_matchSetup; }
        }

        /// <summary>
        /// Reads through Get(), so it needs Awake to have run and Start to have assigned
        /// m_playerManager.
        /// </summary>
        public static PlayerManager playerManager
        {
            get { return Get().m_playerManager; }
        }

        public static StartCountDown startCountDown
        {
            get { return Get().m_startCountDown; }
        }

        public lemon.Action modeAction
        {
            get { return m_modeAction; }
        }

        public static GameHUD gameHUD
        {
            get { return Get().m_gameHUD; }
        }

        public static bool applicationFocus
        {
            get { return Get().m_applicationFocus; }
        }

        

        /// <summary>
        /// Returns the component set in Awake, or null if no Game has woken yet.
        /// </summary>
        public static Game Get()
        {	            
			return ms_instance;
        }

        void Awake()
        {
            // Seeds Unity's random generator with the current second times the current minute. For
            // example, at minute 7 and second 30 the seed is 210, and any seed falls between 0 and
            // 59 × 59 = 3481.
            Random.InitState(System.DateTime.Now.Second * System.DateTime.Now.Minute);
            // Caches the main camera before Start. GenerateActions later parents players to it and
            // sets its field of view.
            CameraUtils.main = UnityEngine.Camera.main;
            ms_instance = this;            
        }

        void Start()
        {
            // Checks that the prefab and shader references are set up. If any is missing it logs
            // errors and calls Debug.Break, which pauses play in the editor, and then startup goes
            // on.
            if (!GamePrefabs.Get().CheckEverythingIsSet() || !ShaderUtilsFlatHeroes.CheckEverythingIsSet())
            {
                Debug.LogError("One of the items to be droped is null A");
                Debug.LogError("One of the items to be droped is null B");
                Debug.LogError("One of the items to be droped is null C");
                Debug.LogError("One of the items to be droped is null D");
                Debug.LogError("One of the items to be droped is null E");
                Debug.Break();
            }
            Cursor.visible = false;
            // In Final builds TestSettings is reset before any of the TestSettings reads below.
            if (Publishing.Get().build == Publishing.Build.Final)
            {
                TestSettings.Get().Reset();
            }
            
            // Enables or disables every controller map of Rewired player index 4, following the
            // allowUseKeyboard publishing flag.
            if (!Publishing.Get().allowUseKeyboard)
            {
                ReInput.players.GetPlayer(4).controllers.maps.SetAllMapsEnabled(false);
            }
            else
            {
                ReInput.players.GetPlayer(4).controllers.maps.SetAllMapsEnabled(true);
            }          

            // Must run before either load path and before the test branches below. GenerateActions
            // appends to this same m_startGame, and StartGame() returns it.
            GenerateBaseActions();
            // A fresh general identity named "-". A social handle is attached only when the post
            // service exists, the identity has no handle yet and the service is in the CanTweet
            // state. The handle is given an "@" prefix.
            FHPlayerID.general = new FHPlayerID(null);
            FHPlayerID.general.SetName("-");
            PostOnTwitter postOnTwitter = PostOnTwitter.Get();
            if (postOnTwitter != null)
            {
                if (FHPlayerID.general.twitterID == null)
                {
                    if (postOnTwitter.currentState == PostOnTwitter.State.CanTweet)
                    {
                        FHPlayerID.general.SetTwitterHandle(postOnTwitter.userID, "@" + postOnTwitter.userHandle);
                    }
                }
            }
            // The Steam ID and persona name are added only when the Steam API has initialized.
            if (SteamManager.Initialized)
            {
                FHPlayerID.general.SetSteamID(Steamworks.SteamUser.GetSteamID().ToString(), Steamworks.SteamFriends.GetPersonaName());
            }            
            
            // The save and localization managers are created and initialized here, but this object
            // does not keep references to them.
            SaveGameManager saveGameManager = new SaveGameManager();
            saveGameManager.Init();

            LocalizationManager localizationManager = new LocalizationManager();
            localizationManager.Init();
            
            MenuButtonHints.main.Init();

            PauseManager.Create();
            // From here on, the static playerManager accessor returns a value. Everything later in
            // Start and in the load paths relies on it.
            m_playerManager = PlayerManager.main;
            m_playerManager.Init(GameManagersSet.main);
            FastForwardIconManager.Get().Init();

            BackgroundFill.Get().SetColor(StyleManager.Get().GetBackgroundColour());
            MusicManager.Get().Init();
            Intro.Create();
            
            // The HUD is initialized with every player and left disabled. The start list turns its
            // scripts on only when ShowHudConditionalAction allows it.
            m_gameHUD.Init(m_playerManager.GetAllPlayers());
            m_gameHUD.enabled = false;
            OnlineLeaderboards.Get().Init();
            GameStats.OnGameStarts();

            // Created before both load paths, because each one reports completion through
            // ParallelLoadManager.SetLoaded.
            ParallelLoadManager.Create();
            
            // Only test builds with a non-Intro initial state and the survival demo load
            // synchronously by default. Those branches call SetMode (and StartGame) right after,
            // which need modes, match setup and m_startGame to be fully built by then; a coroutine
            // would not have finished.
            if (Publishing.Get().build != Publishing.Build.Test || TestSettings.Get().initialState == TestSettings.InitialState.Intro)
            {
                // With the coroutine path, StartCoroutine returns at the first yield, so LateInit
                // and the rest of Start run while loading continues over later frames. With
                // NormalLoad, LateInit runs after everything is built.
                if (!TestSettings.Get().avoidParallelLoad && Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo)
                {
                    StartCoroutine(ParallelLoad());
                    m_playerManager.LateInit();
                }
                else
                {
                    NormalLoad();
                    m_playerManager.LateInit();
                }
            }
            else
            {
                NormalLoad();
                m_playerManager.LateInit();
            }

            // Test builds choose their first screen from TestSettings.initialState. A branch that
            // starts a match calls SetMode first. GameWaves skips SetMode because loading has
            // already left the mode on Coop.
            if(Publishing.Get().build == Publishing.Build.Test)
            {
                if(TestSettings.Get().initialState == TestSettings.InitialState.Intro)
                {
                    Intro.Get().Execute();
                }
                else if(TestSettings.Get().initialState == TestSettings.InitialState.Menu)
                {
                    GameMenu.GetAction().Execute();
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.GameBattle)
                {
                    SetMode(Mode.DeathMatch);
                    StartGame().Execute();
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.GameCatch)
                {
                    SetMode(Mode.Catch);
                    StartGame().Execute();
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.GameZones)
                {
                    SetMode(Mode.Zones);
                    StartGame().Execute();
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.GameRunner)
                {
                    SetMode(Mode.Runner);
                    StartGame().Execute();
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.GameWaves)
                {
                    StartGame().Execute();
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.GameTrials)
                {
                    SetMode(Mode.TrialsSingle);
                    StartGame().Execute();
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.GameSurvival)
                {
                    SetMode(Mode.Challenges);
                    StartGame().Execute();
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.PartyScreen)
                {
                    PartyStagesScreen.Create();
                    PartyStagesScreen.Get().Execute();
                }
                else if (TestSettings.Get().trailerStage)
                {                    
                    Trailer trailer = new Trailer();
                    trailer.Execute();
                }
                else if (TestSettings.Get().initialState == TestSettings.InitialState.LogoStageSmash || TestSettings.Get().initialState == TestSettings.InitialState.LogoStageFriends)
                {
                    SetMode(Mode.DeathMatch);
                    StartGame().Execute();
                }
                else
                {
                    // Fallback for any other test state: Hola0 runs after a one-second delay.
                    lemon.DelayedAction delayedAction = new lemon.DelayedAction(new lemon.DelegateAction(Hola0), 1.0f);
                    delayedAction.Execute();
                }
            }else if(Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
            {
                // In the survival demo, NormalLoad has already run, so matchSetup exists here. The
                // meta mode and mode are recorded on it, SetMode publishes the Challenges mode to
                // GameMode.current, and the level index is fixed before the intro plays.
                matchSetup.metaMode = MetaMode.Survival;
                matchSetup.mode = Mode.Challenges;                
                SetMode(Mode.Challenges);
                matchSetup.mode = Mode.Challenges;
                matchSetup.levelIndex = 4;
                Intro.Get().Execute();
            }else
            {
                // The list is created only when a beta message is needed. It shows the popup after
                // 0.1 s and then runs the intro. Otherwise the intro runs at once. The beta
                // message and the stats check are exclusive, so with a beta message sendStats is
                // not touched.
                lemon.ActionList al = null;
                if (Publishing.Get().betaMessage)
                {
                    PopUpMessageBeta betaMessage = PopUpMessageBeta.GenerateGameObject();
                    if (al == null)
                    {
                        al = new lemon.ActionList();
                    }
                    al.Add(new lemon.DelayedAction(betaMessage.Show(), 0.1f));
                }
                else if (PlayerPrefs.GetInt("SaveStats", -1) == -1)
                {
                    GameStats.sendStats = true;
                }

                if (al != null)
                {
                    al.Add(new lemon.ExecuteAction(Intro.Get()));
                    al.Execute();
                }
                else
                {
                    Intro.Get().Execute();
                }
            }
            onGameInitialized.Dispatch();
            // The stats request starts after onGameInitialized and writes its result into
            // m_steamGameStats through the petition checker.
            m_steamGameStats = new lemon.PetitionChecker<RequestSteamGameStats.Stats>(new RequestSteamGameStats.Stats());
            m_requestSteamGameStats = new RequestSteamGameStats(m_steamGameStats);
            m_requestSteamGameStats.Execute();
        }

        /// <summary>
        /// Runs the same steps as NormalLoad but waits 0.1 s between groups of steps. That is ten
        /// waits (four in the winner-mark loop and six more), so loading takes at least about one
        /// second. StyleManager stays disabled for the whole time and is turned back on at the very
        /// end.
        /// </summary>
        IEnumerator ParallelLoad()
        {            
            StyleManager.Get().enabled = false;
            // Four winner marks, named by slot index, parked far off-screen and inactive. The wait
            // inside the loop spreads their creation over frames.
            m_winnerMark = new WinerSquare[4];
            for (int i = 0; i < m_winnerMark.Length; ++i)
            {
                WinerSquare newWinnerMark = WinerSquare.GenerateGameObject();
                newWinnerMark.name = "winnerMark player" + i;
                newWinnerMark.Init();
                newWinnerMark.SetTarget(null);
                newWinnerMark.transform.position = new Vector3(1000.0f, 1000.0f, 0.0f);
                newWinnerMark.gameObject.SetActive(false);
                newWinnerMark.enabled = true;
                m_winnerMark[i] = newWinnerMark;
                yield return new WaitForSeconds(0.1f);
            }
            m_leaderboard = new Leaderboard();
            yield return new WaitForSeconds(0.1f);
            m_startCountDown = Instantiate(startCountDownPrefab);            
            m_startCountDown.Init();
            for (int i = 0; i < m_winnerMark.Length; ++i)
            {
                // Registers each winner mark's two-sided mesh, so palette changes recolour it.
                ChangeColorPaletteAction.Get().AddTwoSided(m_winnerMark[i].sidedMesh);
            }
            m_scenarioArea.Init();
            m_scenarioArea.enabled = false;
            // The scenario walls are registered as palette-driven objects only when changing
            // palette in game is allowed. The replica walls' renderers below are registered in
            // every case. Walls 0 to 3 map to Player1 to Player4.
            if (TestSettings.Get().allowChangePaletteOnGame)
            {
                ChangeColorPaletteAction.Get().AddLemonObject(m_scenarioArea.GetWall(0), Palette.ColorType.Player1);
                ChangeColorPaletteAction.Get().AddLemonObject(m_scenarioArea.GetWall(1), Palette.ColorType.Player2);
                ChangeColorPaletteAction.Get().AddLemonObject(m_scenarioArea.GetWall(2), Palette.ColorType.Player3);
                ChangeColorPaletteAction.Get().AddLemonObject(m_scenarioArea.GetWall(3), Palette.ColorType.Player4);
            }
            ChangeColorPaletteAction.Get().AddRendererShader(m_scenarioArea.replica.GetWall(0).GetComponent<Renderer>(), Palette.ColorType.Player1);
            ChangeColorPaletteAction.Get().AddRendererShader(m_scenarioArea.replica.GetWall(1).GetComponent<Renderer>(), Palette.ColorType.Player2);
            ChangeColorPaletteAction.Get().AddRendererShader(m_scenarioArea.replica.GetWall(2).GetComponent<Renderer>(), Palette.ColorType.Player3);
            ChangeColorPaletteAction.Get().AddRendererShader(m_scenarioArea.replica.GetWall(3).GetComponent<Renderer>(), Palette.ColorType.Player4);
                        
            // The pick-up is parented to the scenario area, so it follows any move of the area,
            // and it starts disabled and inactive.
            m_pickUp = PickUp.GenerateObject();
            m_pickUp.transform.parent = m_scenarioArea.transform;
            m_pickUp.enabled = false;
            m_pickUp.gameObject.SetActive(false);
            
            metaModes = new GameMetaMode[(int)Game.MetaMode.Count];
            metaModes[(int)MetaMode.Transparent] = new TransparentMetaMode();
            metaModes[(int)MetaMode.Party] = new PartyMetaMode();
            metaModes[(int)MetaMode.QuickMatch] = new QuickMatchMetaMode();
            metaModes[(int)MetaMode.Survival] = new SurvivalMetaMode();
            // m_metaMode still holds its default Transparent here, so this call returns early and
            // does not set GameMetaMode.current. The Count reset further down is what makes the
            // later call publish it.
            SetMetaMode(Game.MetaMode.Transparent);
            modes = new GameMode[(int)Mode.Count];            
            modes[(int)Mode.Coop] = new CoopWaves();
            modes[(int)Game.Mode.DeathMatch] = new VersusMultiplayer();                
            modes[(int)Game.Mode.Catch] = new CatchVersus();
            modes[(int)Game.Mode.Runner] = new RunnerVersus();
            modes[(int)Game.Mode.Zones] = new ZonesVersus();
            modes[(int)Game.Mode.TrialsSingle] = new TrialsSingle();
            modes[(int)Game.Mode.Challenges] = new ChallengeMode();
            modes[(int)Game.Mode.FlatBall] = new FlatBallMultiplayer();
            yield return new WaitForSeconds(0.1f); 
            UnlockableManager.Get().Init();
            // Creates the shared MatchSetup only if none exists, so running a load path again
            // keeps the stored instance.
            CreateMatchSetup();
            // Resets both fields to Count so that the next SetMode and SetMetaMode calls see a
            // change and publish GameMode.current and GameMetaMode.current.
            m_metaMode = Game.MetaMode.Count;
            mode = Mode.Count;
            SetMode(Mode.Coop);
            SetMetaMode(Game.MetaMode.Transparent);
            // The number of active players comes from TestSettings.defaultNumberOfPlayers.
            m_playerManager.SetNumActivePlayers(TestSettings.Get().defaultNumberOfPlayers);
            yield return new WaitForSeconds(0.1f);

            ModifierManager.Get().Init();            
            AddOnManager.Get().Init();
            // GenerateActions reads the countdown, winner marks, scenario area, players and
            // AddOnManager. All of them are initialized above, so this call cannot move earlier.
            GenerateActions();
            yield return new WaitForSeconds(0.1f);           

            GameManagersSet.Init();           
            LevelManager.Get().Init();
            OptionsMenu.Get().Init();
            yield return new WaitForSeconds(0.1f); 

            CreditsScreen.Get().Init();
            VersionLabel.Get().Init();            
            ScoreScreen.Create();
            MatchToMatchTransition.Create();
            CoopFailScreen.Create();
            yield return new WaitForSeconds(0.1f);
            // The coop clear screen either shows the logo or finishes the level, depending on
            // TestSettings.finishWaveWithLogo.
            if (TestSettings.Get().finishWaveWithLogo)
            {
                CoopClearScreen.Create(CoopClearScreen.Mode.ShowLogo, GameManagersSet.main);
            }
            else
            {
                CoopClearScreen.Create(CoopClearScreen.Mode.FinishLevel, GameManagersSet.main);
            }
            
            // Marks the game item as loaded and then notifies listeners. StyleManager is
            // re-enabled only after that.
            ParallelLoadManager.Get().SetLoaded(ParallelLoadManager.ItemsToLoad.Game);
            onLoadComplete.Dispatch();
            StyleManager.Get().enabled = true;
        }

        /// <summary>
        /// Does the same steps, in the same order, as ParallelLoad but without waits or the
        /// StyleManager toggle. A change to one path needs the same change in the other.
        /// </summary>
        private void NormalLoad()
        {            
            m_winnerMark = new WinerSquare[4];
            for (int i = 0; i < m_winnerMark.Length; ++i)
            {
                WinerSquare newWinnerMark = WinerSquare.GenerateGameObject();
                newWinnerMark.name = "winnerMark player" + i;
                newWinnerMark.Init();
                newWinnerMark.SetTarget(null);
                newWinnerMark.transform.position = new Vector3(1000.0f, 1000.0f, 0.0f);
                newWinnerMark.gameObject.SetActive(false);
                newWinnerMark.enabled = true;
                m_winnerMark[i] = newWinnerMark;
            }
            m_leaderboard = new Leaderboard();
            m_startCountDown = Instantiate(startCountDownPrefab);            
            m_startCountDown.Init();
            for (int i = 0; i < m_winnerMark.Length; ++i)
            {
                ChangeColorPaletteAction.Get().AddTwoSided(m_winnerMark[i].sidedMesh);
            }
            m_scenarioArea.Init();
            m_scenarioArea.enabled = false;
            if (TestSettings.Get().allowChangePaletteOnGame)
            {
                ChangeColorPaletteAction.Get().AddLemonObject(m_scenarioArea.GetWall(0), Palette.ColorType.Player1);
                ChangeColorPaletteAction.Get().AddLemonObject(m_scenarioArea.GetWall(1), Palette.ColorType.Player2);
                ChangeColorPaletteAction.Get().AddLemonObject(m_scenarioArea.GetWall(2), Palette.ColorType.Player3);
                ChangeColorPaletteAction.Get().AddLemonObject(m_scenarioArea.GetWall(3), Palette.ColorType.Player4);
            }
            ChangeColorPaletteAction.Get().AddRendererShader(m_scenarioArea.replica.GetWall(0).GetComponent<Renderer>(), Palette.ColorType.Player1);
            ChangeColorPaletteAction.Get().AddRendererShader(m_scenarioArea.replica.GetWall(1).GetComponent<Renderer>(), Palette.ColorType.Player2);
            ChangeColorPaletteAction.Get().AddRendererShader(m_scenarioArea.replica.GetWall(2).GetComponent<Renderer>(), Palette.ColorType.Player3);
            ChangeColorPaletteAction.Get().AddRendererShader(m_scenarioArea.replica.GetWall(3).GetComponent<Renderer>(), Palette.ColorType.Player4);
                        
            m_pickUp = PickUp.GenerateObject();
            m_pickUp.transform.parent = m_scenarioArea.transform;
            m_pickUp.enabled = false;
            m_pickUp.gameObject.SetActive(false);
            
            metaModes = new GameMetaMode[(int)Game.MetaMode.Count];
            metaModes[(int)MetaMode.Transparent] = new TransparentMetaMode();
            metaModes[(int)MetaMode.Party] = new PartyMetaMode();
            metaModes[(int)MetaMode.QuickMatch] = new QuickMatchMetaMode();
            metaModes[(int)MetaMode.Survival] = new SurvivalMetaMode();
            SetMetaMode(Game.MetaMode.Transparent);
            modes = new GameMode[(int)Mode.Count];            
            modes[(int)Mode.Coop] = new CoopWaves();
            modes[(int)Game.Mode.DeathMatch] = new VersusMultiplayer();                
            modes[(int)Game.Mode.Catch] = new CatchVersus();
            modes[(int)Game.Mode.Runner] = new RunnerVersus();
            modes[(int)Game.Mode.Zones] = new ZonesVersus();
            modes[(int)Game.Mode.TrialsSingle] = new TrialsSingle();
            modes[(int)Game.Mode.Challenges] = new ChallengeMode();
            modes[(int)Game.Mode.FlatBall] = new FlatBallMultiplayer();
            UnlockableManager.Get().Init();
            CreateMatchSetup();
            m_metaMode = Game.MetaMode.Count;
            mode = Mode.Count;
            SetMode(Mode.Coop);
            SetMetaMode(Game.MetaMode.Transparent);
            m_playerManager.SetNumActivePlayers(TestSettings.Get().defaultNumberOfPlayers);                        
            ModifierManager.Get().Init();
            AddOnManager.Get().Init();
            GenerateActions();
            GameManagersSet.Init();
            LevelManager.Get().Init();
            OptionsMenu.Get().Init();
            CreditsScreen.Get().Init();
            VersionLabel.Get().Init();            
            ScoreScreen.Create();
            MatchToMatchTransition.Create();
            CoopFailScreen.Create();
            if (TestSettings.Get().finishWaveWithLogo)
            {
                CoopClearScreen.Create(CoopClearScreen.Mode.ShowLogo, GameManagersSet.main);
            }
            else
            {
                CoopClearScreen.Create(CoopClearScreen.Mode.FinishLevel, GameManagersSet.main);
            }
            
            ParallelLoadManager.Get().SetLoaded(ParallelLoadManager.ItemsToLoad.Game);
            onLoadComplete.Dispatch();
            Debug.Log("Finished load");
        }        

        /// <summary>
        /// Idempotent. A second call keeps the existing MatchSetup and the values it holds.
        /// </summary>
        public static void CreateMatchSetup()
        {
            if(ms_matchSetup == null)
            {
                ms_matchSetup = new MatchSetup();                
            }            
        }

        /// <summary>
        /// Queues a 1.2 s wait and then the unlock message listing fifteen items. The unlockedItems
        /// list is replaced first, so earlier entries are dropped.
        /// </summary>
        void Hola0()
        {
            lemon.ActionList actionList1 = new lemon.ActionList();
            actionList1.Add(new lemon.WaitAction(1.2f));
            UnlockItemMessage unlockItemMessage = UnlockItemMessage.Get();
            unlockItemMessage.unlockedItems = new List<UnlockableManager.UnlockItem>();
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.PaletteChik);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.GameModeCatch);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.DarkWorld1);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.GameModeRunner);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.DarkWorld2);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.GameModeChallenges);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.DarkWorld3);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.GameModeDeathMatch);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.DarkWorld4);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.DarkWorld5);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.DarkWorld6);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.DarkWorld7);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.DarkWorld8);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.DarkWorld9);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.DarkWorld10);
            actionList1.Add(unlockItemMessage.Show());
            actionList1.Execute();
        }

        void Hola3()
        {
            lemon.ActionList actionList1 = new lemon.ActionList();
            actionList1.Add(new lemon.WaitAction(1.2f));
            UnlockItemMessage unlockItemMessage = UnlockItemMessage.Get();
            unlockItemMessage.unlockedItems = new List<UnlockableManager.UnlockItem>();
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.DarkWorld3);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.DarkWorld4);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.DarkWorld2);
            actionList1.Add(unlockItemMessage.Show());
            actionList1.Execute();
        }

        void Hola1()
        {
            UnlockItemMessage unlockItemMessage = UnlockItemMessage.Get();
            unlockItemMessage.unlockedItems = new List<UnlockableManager.UnlockItem>();
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.GameModeZones);
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.PaletteSteampunk);
            unlockItemMessage.Show().Execute();
        }

        void Hola2()
        {
            UnlockItemMessage unlockItemMessage = UnlockItemMessage.Get();
            unlockItemMessage.unlockedItems.Add(UnlockableManager.UnlockItem.PaletteSteampunk);
            unlockItemMessage.Show().Execute();
        }

        /// <summary>
        /// Creates the empty start list early, so it can be referenced before GenerateActions fills
        /// it.
        /// </summary>
        void GenerateBaseActions()
        {
            m_startGame = new lemon.ActionList();
            m_startGame.name = "gameStart";            
        }

        /// <summary>
        /// Fills m_startGame in this order: the initial setup group, the scenario setup group, the
        /// countdown-finish step and the onGameStarted event. It also builds the deactivate, stop
        /// and restart lists that the teardown and restart methods reuse.
        /// </summary>
        void GenerateActions()
        {
            lemon.ActionList startGameList = m_startGame;
            
            m_modeAction = new GameMode.CurrentModeAction();
            lemon.ActionParallelList initialGameSetupList = new lemon.ActionParallelList();
            initialGameSetupList.name = "initialGameSetup";
            initialGameSetupList.Add(new lemon.ExecuteAction(m_modeAction));
            // Depending on IsQuickGameStartConditinalAction, this step either does nothing or
            // points FastForwardIconManager at m_startGame.
            initialGameSetupList.Add(new IsQuickGameStartConditinalAction(lemon.Action.dummy, new FastForwardIconManager.SetTargetAction(m_startGame)));
            initialGameSetupList.Add(new BlockActivePlayersAtackAction());
            initialGameSetupList.Add(new lemon.ActivateScripts(m_scenarioArea, true, false, true));
            initialGameSetupList.Add(new SetStateAction(Game.State.InGame));
            initialGameSetupList.Add(new ShowHudConditionalAction(new lemon.ActivateScripts(m_gameHUD, true, false, true)));
            // ResetObjects runs as a step of every match start, not at build time.
            initialGameSetupList.Add(new lemon.DelegateAction(ResetObjects));

            initialGameSetupList.Add(new QuickStartConditionalAction(lemon.Action.dummy, new lemon.DelegateAction(m_scenarioArea.c_scenarioPlatforms.HidePlatformsGeometry)));

            // Each player gets the default scale and a death position and is parented to the
            // camera. m_deactivateGameObjects later parents players back to the scenario area.
            for (int i = 0; i < m_playerManager.GetNumPlayer(); ++i)
            {
                PlayerStats currentPlayerStas = m_playerManager.GetAllPlayers()[i];
                initialGameSetupList.Add(new lemon.SetScaleAction(currentPlayerStas.transform, Vector3.one * PlayerStats.defaultScale));
                initialGameSetupList.Add(new lemon.DelegateAction(currentPlayerStas.SetDiePosition));
                initialGameSetupList.Add(new lemon.SetParentAction(currentPlayerStas.transform, CameraUtils.main.transform));
            }
            // Moves the scenario area to the origin, runs the platforms' initial setup and
            // generates the scenario.
            initialGameSetupList.Add(new lemon.SetPositionAction(m_scenarioArea.transform, Vector3.zero, false));
            initialGameSetupList.Add(new lemon.DelegateAction(m_scenarioArea.c_scenarioPlatforms.InitialSetup));
            initialGameSetupList.Add(new lemon.DelegateAction(m_scenarioArea.GenerateScenario));            
            initialGameSetupList.Add(new GameStats.AddMatchPlayedAction());
            initialGameSetupList.Add(new ResetPlayersStatsAction());
            initialGameSetupList.Add(new PlayerManager.PlacePlayerChunksBeforeGameAction());
            initialGameSetupList.Add(new lemon.SetFieldOfViewAction(CameraUtils.main, 30.0f));
            
            // Either previews the spawn positions or spawns the players, depending on the
            // late-spawn condition. It also raises onScenarioSetUp after 0.5 s and shows the
            // countdown. This group itself starts 0.3 s into scenarioSetup, so onScenarioSetUp
            // fires about 0.8 s after scenarioSetup begins.
            lemon.ActionParallelList setMatchAction = new lemon.ActionParallelList();
            setMatchAction.name = "set up match";
            setMatchAction.Add(new IsLatePlatyersSpawnModeConditinalAction(new SpawnPreview.PreviewActivePlayersSpawnPos(), new SpawnPlayersAction()));
            setMatchAction.Add(new lemon.DelayedAction(onScenarioSetUp, 0.5f));
            setMatchAction.Add(new lemon.DelayedAction(m_startCountDown.Show(), 0.0f));
            lemon.ActionParallelList scenarioSetup = new lemon.ActionParallelList();
            scenarioSetup.name = "scenarioSetup";
            scenarioSetup.Add(m_scenarioArea.GetSpawnAction());            
            // The add-on icons appear 1.5 s into scenario setup, and only when
            // ShowAddOnIconsConditionalAction allows it.
            scenarioSetup.AddWithDelay(new ShowAddOnIconsConditionalAction(AddOnManager.Get().Show()), 1.5f);
            scenarioSetup.AddWithDelay(setMatchAction, 0.3f);
            startGameList.Add(initialGameSetupList);
            startGameList.Add(scenarioSetup);

            // The countdown-finish step, followed by the onGameStarted event.
            startGameList.Add(new GameMode.OnCountDownFinishAction());
            startGameList.Add(onGameStarted);

            // Shared teardown: stops enemy spawning, turns the HUD scripts off, returns the state
            // to Menu, hides the spawn preview and parents every player back to the scenario area.
            m_deactivateGameObjects = new lemon.ActionParallelList();
            m_deactivateGameObjects.name = "deactivate game objects";
            m_deactivateGameObjects.Add(new EnemyManager.StopSpawn(EnemyManager.main));
            m_deactivateGameObjects.Add(new lemon.ActivateScripts(m_gameHUD, false, false, true));
            m_deactivateGameObjects.Add(new SetStateAction(Game.State.Menu));
            m_deactivateGameObjects.Add(new SpawnPreview.HidePreviewPlayersSpawnPos());
            for (int i = 0; i < PlayerManager.numPlayers; ++i)
            {
                m_deactivateGameObjects.Add(new lemon.SetParentAction(PlayerManager.main.allPlayers[i].transform, m_scenarioArea.transform));
            }
            m_stopGame = new lemon.ActionParallelList();
            m_stopGame.name = "stop game objects";            
            m_stopGame.Add(new EnemyManager.StopSpawn(EnemyManager.main));

            m_resetPlacePlayersOnCenter = new PlacePlayersOnCenter();
            
            // Hides all winner marks, rewinds the countdown, stops m_startGame if it is still
            // running and re-centres the players.
            lemon.ActionParallelList resetGameList = new lemon.ActionParallelList();
            resetGameList.name = "reset game elements";
            for (int i = 0; i < m_winnerMark.Length; ++i)
            {
                resetGameList.Add(m_winnerMark[i].Hide());
            }            
            resetGameList.Add(m_startCountDown.Rewind());
            resetGameList.Add(new lemon.StopAction(StartGame()));
            resetGameList.Add(m_resetPlacePlayersOnCenter);
            // The restart sequence: reset the elements, stop the current mode action, raise
            // retryEvent, then execute m_startGame again.
            m_restartGame = new lemon.ActionList();
            m_restartGame.name = "restartGame";
            m_restartGame.timeMode = lemon.TimeMode.Real;
            m_restartGame.Add(resetGameList);            
            m_restartGame.Add(new lemon.StopAction(modeAction));            
            m_restartGame.Add(retryEvent);
            m_restartGame.Add(new lemon.ExecuteAction(StartGame()));            
        }

        /// <summary>
        /// Returns the shared restart list itself. Executing it directly skips the preparations
        /// that RestartGame makes first.
        /// </summary>
        public lemon.Action GetRestartAction()
        {
            return m_restartGame;
        }

        /// <summary>
        /// Stores the state and passes it to PlayerManager. For example, in Results menu input is
        /// active and the Konami listener is off.
        /// </summary>
        public void SetState(Game.State state)
        {
            m_state = state;
            PlayerManager.main.SetGameState(m_state);
            lemon.MenuInput.Get().gameObject.SetActive(state != Game.State.InGame);
            KonamiCode.Get().enabled = state == Game.State.Menu;
        }

        public Game.State GetState()
        {
            return m_state;
        }

        /// <summary>
        /// Returns at once when the value is unchanged. Otherwise it needs metaModes to be built,
        /// and Count as an argument would index past the end of the table.
        /// </summary>
        public void SetMetaMode(Game.MetaMode metaMode)
        {
            if (m_metaMode == metaMode)
                return;
            m_metaMode = metaMode;
            GameMetaMode.current = Game.metaModes[(int)m_metaMode];
        }

        /// <summary>
        /// Same rule as SetMetaMode, applied to the modes table and GameMode.current.
        /// </summary>
        public void SetMode(Game.Mode mode)
        {
            if (this.mode == mode)
                return;
            this.mode = mode;
            GameMode.current = Game.modes[(int)mode];
        }

        public Game.Mode GetMode()
        {
            return mode;
        }

        public PickUp GetPickUp()
        {
            return m_pickUp;
        }

        public ScenarioArea GetScenarioArea()
        {
            return m_scenarioArea;
        }

        /// <summary>
        /// The countdown, awesome player and modifiers are reset at call time. The returned list,
        /// run later, stops the start list, runs the shared teardown, hides the winner marks, and
        /// makes add-ons disappear and clears them. The scenario and pick-up are left untouched.
        /// </summary>
        public lemon.Action SkipGame()
        {
            m_startCountDown.Deactivate();
            m_playerManager.SetAwesomePlayer(-1);
            ModifierManager.Get().Reset();
            lemon.ActionParallelList actionList = new lemon.ActionParallelList();
            actionList.name = "skip game list";
            actionList.Add(new lemon.StopAction(m_startGame));
            actionList.Add(m_deactivateGameObjects);
            for (int i = 0; i < m_winnerMark.Length; ++i)
            {
                actionList.Add(m_winnerMark[i].Hide());
            }
            actionList.Add(AddOnManager.Get().DissapearAction());
            actionList.Add(AddOnManager.Get().ClearAction());
            return actionList;
        }

        /// <summary>
        /// Tears the match down but keeps the scenario and winner marks visible. All players are
        /// deactivated, and the active ones are switched to Icon mode.
        /// </summary>
        public lemon.ActionParallelList DeactivateStayScenario()
        {
            m_pickUp.Deactivate();
            m_startCountDown.Deactivate();
            m_playerManager.SetAwesomePlayer(-1);
            ModifierManager.Get().Reset();
            lemon.ActionParallelList actionList = new lemon.ActionParallelList();
            actionList.name = "deactive game list stay scenario";
            actionList.Add(new lemon.StopAction(m_startGame));
            actionList.Add(m_deactivateGameObjects);
            actionList.Add(m_gameHUD.DeactiveAction());
            actionList.Add(AddOnManager.Get().Hide());
            for (int i = 0; i < m_playerManager.GetNumPlayer(); ++i)
            {
                actionList.Add(m_playerManager.GetAllPlayers()[i].Deactivate());
            }
            for (int i = 0; i < PlayerManager.main.activePlayers.Count; ++i)
            {
                actionList.Add(new SetPlayerModeAction(PlayerManager.main.activePlayers[i], PlayerStats.Mode.Icon));
            }
            return actionList;
        }

        /// <summary>
        /// Like DeactivateStayScenario, but it also hides the scenario one frame later. It hides
        /// the winner marks too, unless finishCatchWithLogo is set.
        /// </summary>
        public lemon.ActionParallelList Deactivate()
        {
            m_pickUp.Deactivate();
            m_startCountDown.Deactivate();
            m_playerManager.SetAwesomePlayer(-1);
            ModifierManager.Get().Reset();
            lemon.ActionParallelList actionList = new lemon.ActionParallelList();
            actionList.name = "deactive game list";
            actionList.Add(new lemon.StopAction(m_startGame));
            actionList.Add(m_deactivateGameObjects);
            actionList.Add(new lemon.DelayedFrameAction(m_scenarioArea.Hide()));
            if (!TestSettings.Get().finishCatchWithLogo)
            {
                for (int i = 0; i < m_winnerMark.Length; ++i)
                {
                    actionList.Add(m_winnerMark[i].Hide());
                }
            }
            actionList.Add(m_gameHUD.DeactiveAction());
            actionList.Add(AddOnManager.Get().Hide());
            for (int i = 0; i < m_playerManager.GetNumPlayer(); ++i)
            {
                actionList.Add(m_playerManager.GetAllPlayers()[i].Deactivate());
            }
            for (int i = 0; i < PlayerManager.main.activePlayers.Count; ++i)
            {
                actionList.Add(new SetPlayerModeAction(PlayerManager.main.activePlayers[i], PlayerStats.Mode.Icon));
            }
            return actionList;
        }

        /// <summary>
        /// Called from the start list on each match start. It resets the countdown, pick-up,
        /// awesome player, winner marks and HUD.
        /// </summary>
        public void ResetObjects()
        {            
            m_startCountDown.Reset();
            m_pickUp.Reset();
            m_playerManager.SetAwesomePlayer(-1);            
            for (int i = 0; i < m_winnerMark.Length; ++i)
            {
                m_winnerMark[i].Reset();
            }
            m_gameHUD.Restart();                                                
        }

        /// <summary>
        /// Hides the winner marks and resets the modifiers at once. It hands the centring action to
        /// the meta mode before SetupMatch, then stops and re-executes m_restartGame, so a restart
        /// issued mid-restart begins again from the first step.
        /// </summary>
        public void RestartGame()
        {
            Get().startMode = StartMode.Restart;
            GameMode.current.OnRestart();
            ModifierManager.Get().Reset();            
            for (int i = 0; i < m_winnerMark.Length; ++i)
            {
                m_winnerMark[i].Hide().Execute();
            }
            if (Get().startMode != StartMode.Restart)
            {
                m_scenarioArea.c_scenarioPlatforms.DeactivateAction().Execute();
            }
            GameMetaMode.centerAction = m_resetPlacePlayersOnCenter;
            GameMetaMode.current.SetupMatch();
            m_restartGame.Stop();
            m_restartGame.Execute();
        }

        public lemon.Action GetStopGameAction()
        {
            return m_stopGame;
        }
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the method returns false (with the current
        /// time) for any non-Final build, or for any build that is neither a TestEvent nor has
        /// expiryDate set. A Final TestEvent build returns true with limitDate. requireInternet is
        /// false on both paths.
        /// </summary>
        public bool GetDateLimit(out System.DateTime dateLimit, out bool requireInternet)
        {
            if (Publishing.Get().content != Publishing.Content.TestEvent && !Publishing.Get().expiryDate ||  Publishing.Get().build != Publishing.Build.Final)
            {
                requireInternet = false;
                dateLimit = System.DateTime.Now;
                return false;
            }
            dateLimit = Publishing.Get().limitDate;
            requireInternet = false;
            return true;
        }
        public WinerSquare[] GetWinningSquares()
        {
            return m_winnerMark;
        }
        
        public lemon.Action StartGame()
        {
            return m_startGame;
        }
        
        public Leaderboard GetLeaderboard()
        {
            return m_leaderboard;
        }

        /// <summary>
        /// Forwards the palette change to the players, scenario, HUD, pick-up and modifiers.
        /// </summary>
        public void OnPaletteChange()
        {
            m_playerManager.OnPaletteChange();
            m_scenarioArea.OnPaletteChange();
            m_gameHUD.OnPaleteChange();
            m_pickUp.OnPaletteChange();
            ModifierManager.Get().OnPaletteChange();
        }

        void OnApplicationFocus(bool focusStatus)
        {
            m_applicationFocus = focusStatus;
        }

        /// <summary>
        /// On quit it stops gamepad vibration, turns off all pad lights and saves the game stats.
        /// </summary>
        void OnApplicationQuit()
        {
            lemon.GamePad.StopVibrate();
            lemon.GamePad.TurnOffAllLights();
            GameStats.SaveStats();
        }

        /// <summary>
        /// A step that applies a state through Game.Get().SetState and reports Stopped on its first
        /// step.
        /// </summary>
        public class SetStateAction : lemon.Action
        {
            public Game.State state;

            public SetStateAction(Game.State state)
            {
                this.state = state;
            }

            protected override lemon.ActionStatus Step()
            {
                Game.Get().SetState(state);
                return lemon.ActionStatus.Stopped;
            }
        }

        /// <summary>
        /// Its OnStart resets the awesome player, pick-up, countdown and modifiers, and stops
        /// m_startGame only if it is active, before the base list starts. Its Step calls
        /// RestartGame and reports Stopped.
        /// </summary>
        private class DeactivateAction : lemon.ActionParallelList
        {
            private lemon.GenericConditinalAction m_hidePlayersConditional;

            private DeactivateAction()
            {
                Game game = Game.Get();
                for (int i = 0; i < game.m_winnerMark.Length; ++i)
                {
                    Add(game.m_winnerMark[i].Hide());
                }
                Add(game.m_gameHUD.DeactiveAction());
                Add(AddOnManager.Get().Hide());
                Add(new lemon.DelayedFrameAction(Game.Get().m_scenarioArea.Hide()));
                lemon.ActionParallelList hidePlayersList = new lemon.ActionParallelList();
                for (int i = 0; i < Game.playerManager.numPlayers2; ++i)
                {
                    hidePlayersList.Add(Game.playerManager.allPlayers[i].Deactivate());
                }
                m_hidePlayersConditional = new lemon.GenericConditinalAction(hidePlayersList, null);
                Add(game.m_deactivateGameObjects);
            }

            /// <summary>
            /// Reads and writes the condition of the conditional built around the list that hides
            /// the players.
            /// </summary>
            public bool hidePlayers
            {
                get { return m_hidePlayersConditional.condition; }
                set { m_hidePlayersConditional.condition = value; }
            }

            protected override void OnStart()
            {
                Game game = Game.Get();
                Game.playerManager.SetAwesomePlayer(-1);
                game.m_pickUp.Deactivate();
                game.m_startCountDown.Deactivate();
                ModifierManager.Get().Reset();
                if (game.m_startGame.IsActive())
                {
                    game.m_startGame.Stop();
                }
                base.OnStart();
            }

            protected override lemon.ActionStatus Step()
            {
                Game.Get().RestartGame();
                return lemon.ActionStatus.Stopped;
            }
        }
    }

    public partial class MatchSetup
    {
        /// <summary>
        /// Each match option reads and writes PlayerPrefs directly, with the default shown. For
        /// example, 4 lives or a 120 s match when nothing is stored. Unity keeps PlayerPrefs in
        /// memory until PlayerPrefs.Save or a normal quit writes them out.
        /// </summary>
        public int numLifes
        {
            get
            {
                return PlayerPrefs.GetInt("MatchSetupNumLifes", 4);
            }
            set
            {
                PlayerPrefs.SetInt("MatchSetupNumLifes", value);
            }
        }
        public float matchTime
        {
            get
            {
                return PlayerPrefs.GetFloat("MatchSetupMatchTime", 120.0f);
            }
            set
            {
                PlayerPrefs.SetFloat("MatchSetupMatchTime", value);
            }
        }
        public float scenarioTime
        {
            get
            {
                return PlayerPrefs.GetFloat("MatchSetupScenarioTime", 30.0f);
            }
            set
            {
                PlayerPrefs.SetFloat("MatchSetupScenarioTime", value);
            }
        }
        public int appleCount
        {
            get
            {
                return PlayerPrefs.GetInt("MatchSetupRunnerAppleCount", 25);
            }
            set
            {
                PlayerPrefs.SetInt("MatchSetupRunnerAppleCount", value);
            }
        }
        /// <summary>
        /// Its key has no MatchSetup prefix, unlike the others. Renaming any of these keys leaves
        /// previously stored values unread.
        /// </summary>
        public int stayOnZoneTime
        {
            get
            {
                return PlayerPrefs.GetInt("stayOnZoneTime", 15);
            }
            set
            {
                PlayerPrefs.SetInt("stayOnZoneTime", value);
            }
        }
        public int numEnemiesActiveSameTime
        {
            get
            {
                return PlayerPrefs.GetInt("MatchSetupNumEnemiesActiveSameTime", 5);
            }
            set
            {
                PlayerPrefs.SetInt("MatchSetupNumEnemiesActiveSameTime", value);
            }
        }
        /// <summary>
        /// Stored as a lemon.TextReader record, not in PlayerPrefs. It reads as an empty string
        /// when absent.
        /// </summary>
        public string customChallenge
        {
            get
            {
                return lemon.TextReader.GetRecord("MatchSetupCustomChallenge", "");
            }
            set
            {
                lemon.TextReader.SetRecord("MatchSetupCustomChallenge", value);
            }
        }

        public int auxInt0
        {
            get { return PlayerPrefs.GetInt("MatchSetupAuxIntField", 0); }
            set { PlayerPrefs.SetInt("MatchSetupAuxIntField", value); }
        }
    }
}
