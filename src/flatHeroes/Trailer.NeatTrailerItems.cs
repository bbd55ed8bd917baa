/*
 * Builds two trailer sequences as nested parallel action lists inside the partial Trailer list.
 * NeatTrailer sets up a deathmatch arena from a fixed level path when it starts and defines item
 * types (words, textures, breakable textures) that each build a hidden object with a fade-and-move
 * show animation ready. BetterWithFriendsTrailer does all its work in its constructor: it creates
 * a presentation camera, shows the gameplay camera's output on a frame placed on a console screen
 * prefab, and prepares audio, text, a step counter and the title. It then schedules these on its
 * own list with steadily growing delays. Both read global singletons (Game, PlayerManager,
 * StyleManager, PromotionPrefabs), so these must exist before a trailer is constructed or started.
 */
using UnityEngine;


using LE = lemon.Ease;
using lemon;
using lemon.flat;

namespace flatHeroes
{
    public partial class Trailer : ActionList
	{
        private partial class NeatTrailer : ActionParallelList
        {
            enum Type
            {
                Game,
                DemoEng,
                DemoSp,
                DemoFr,
                Launch15Off
            };
            /// <summary>
            /// Puts the scene into a frozen presentation state. The camera manager is turned off so
            /// nothing moves the camera, the scenario area is set to generate and the game to
            /// co-op, and then each player's rotation is reset before it is frozen and switched to
            /// icon mode. playerOrder has four entries, so the loop relies on numPlayers being at
            /// most four.
            /// </summary>
            private void HackStuff()
            {
                CameraManager.Get().enabled = false;

                Game.Get().GetScenarioArea().SetGenerateModeGenerate();

                Game.Get().SetMode(Game.Mode.Coop);

                //now the animation
                float r = 0.6f;
                float y = -0.922f;

                int[] playerOrder = new int[] { 0, 1, 2, 3 };

                for (int i = 0; i < PlayerManager.numPlayers; i++)
                {
                    int playerIndex = playerOrder[i];

                    PlayerManager.main.allPlayers[playerIndex].transform.rotation = Quaternion.identity;
                    PlayerManager.main.allPlayers[playerIndex].Freeze();
                    // playerOrder is the identity order, so indexing by i here reaches the same
                    // player as playerIndex above.
                    PlayerManager.main.allPlayers[i].SetMode(PlayerStats.Mode.Icon);
                    
                     
                    y += r;
                }
            }
            /// <summary>
            /// Undoes HackStuff for player 0 only: default scale, a fixed world position, unfrozen
            /// and back in player mode.
            /// </summary>
            private void HackStuff2()
            {
                int index = 0;
                PlayerManager.main.allPlayers[index].transform.localScale = Vector3.one * PlayerStats.defaultScale;
                PlayerManager.main.allPlayers[index].transform.position = new Vector3(0.74f, -2.424771f, 0f);
                PlayerManager.main.allPlayers[index].UnFreeze();
                PlayerManager.main.allPlayers[index].SetMode(PlayerStats.Mode.Player);
            }
            /// <summary>
            /// Every game setting is written before base.OnStart, so the level loads with random
            /// scenarios, add-on icons and the HUD turned off, quick start on, restart start mode
            /// and deathmatch mode.
            /// </summary>
            protected override void OnStart()
            {
                GameMode.current.randomScenario = false;
                Game.Get().showAddOnIcons = false;
                Game.Get().quickStart = true;
                Game.Get().showHud = false;
                Game.Get().startMode = Game.StartMode.Restart;

                Game.Get().SetMode(Game.Mode.DeathMatch);

                // Shields are turned off for versus battles before the fixed trailer level is
                // loaded through the progressive arena scheduler.
                Game.versusBattles.shieldMode = Shield.Mode.NoShield;
                Game.versusBattles.levelSchedulerProgessiveArenas.LoadLevel("waves/trailer/neatTrailer", GameManagersSet.main);
                GameMode.current.needsEnemyManager = true;
                base.OnStart();
 
            }
            /// <summary>
            /// Sets the co-op waves shield mode to auto-hide before the base finish logic runs.
            /// </summary>
            protected override void OnFinish()
            {
                Game.coopWaves.shieldMode = Shield.Mode.AutoHide;
                base.OnFinish();
            }
            /// <summary>
            /// Base for timed trailer items: stores the time passed in, and each subclass
            /// constructor sets gameObject to the object it builds.
            /// </summary>
            private abstract class NeatItem
            {
                public float time;
                public GameObject gameObject;
                protected NeatItem(float time)
                {
                    this.time = time;
                }
            }
            private class WordItem : NeatItem
            {
                //text
                public TextObject wordText;
                /// <summary>
                /// Each WordItem constructor builds the text in the same way: Corbert Regular at
                /// font size 76 scaled to 0.1, coloured, with a 0.6/0.4 fade that moves from down
                /// to up. Show is executed at once and then the object is deactivated, so the word
                /// stays hidden until its gameObject is turned on again. This overload takes an
                /// explicit local position.
                /// </summary>
                public WordItem(string word, float time, Color color, Vector3 localPosition)
                    : base(time)
                {
                    //text
                    wordText = CreateText(word, FontType.CorbertRegular);
                    wordText.SetOpaqueColor(color);
                    wordText.transform.localPosition = localPosition;
                    wordText.transform.localScale = Vector3.one * 0.1f;
                    wordText.textMesh.fontSize = 76;
                    wordText.GenerateFadeMovementShow(0.6f, 0.4f, LE.OutCubic, LE.OutCubic, Vector3.down, Vector3.up);
                    wordText.Show().Execute();

                    wordText.gameObject.SetActive(false);
                  
                    gameObject = wordText.gameObject;
                }
                /// <summary>
                /// Same as the constructor above, but with a fixed position 6.5 units forward and
                /// centred.
                /// </summary>
                public WordItem(string word, float time, Color color)
                    : base(time)
                {
                    //text
                    wordText = CreateText(word, FontType.CorbertRegular);
                    wordText.SetOpaqueColor(color);
                    wordText.transform.localPosition = new Vector3(0f, 0f, 6.5f);
                    wordText.transform.localScale = Vector3.one * 0.1f;
                    wordText.textMesh.fontSize = 76;
                    wordText.GenerateFadeMovementShow(0.6f, 0.4f, LE.OutCubic, LE.OutCubic, Vector3.down, Vector3.up);
                    wordText.Show().Execute();
                    wordText.gameObject.SetActive(false);

                    gameObject = wordText.gameObject;
                }
                /// <summary>
                /// Builds the text through the CreateText overload that also takes a key, and
                /// places it 0.15 up and 6.5 forward.
                /// </summary>
                public WordItem(string word, float time, Color color, string key)
                    : base(time)
                {
                    //text
                    wordText = CreateText(word, key,FontType.CorbertRegular);
                    wordText.SetOpaqueColor(color);
                    wordText.transform.localPosition = new Vector3(0f,0.15f,6.5f);
                    wordText.transform.localScale = Vector3.one * 0.1f;
                    wordText.textMesh.fontSize = 76;
                    wordText.GenerateFadeMovementShow(0.6f, 0.4f, LE.OutCubic, LE.OutCubic, Vector3.down, Vector3.up);
                    wordText.Show().Execute();
                    wordText.gameObject.SetActive(false);
                    gameObject = wordText.gameObject;
                }
            }
            /// <summary>
            /// Item that shows an image loaded from texturePath. The frame is parented to the main
            /// camera and reset, so it follows the camera and sits 6.5 units in front of it and
            /// 0.15 up, at a uniform scale.
            /// </summary>
            private class TextureItem : NeatItem
            {


                protected lemon.graphic.TextureFrame textureFrame;
                public TextureItem(string texturePath, float scale, float time)
                    : base(time)
                {
                    textureFrame = lemon.graphic.TextureFrame.GenerateGameObject(texturePath);
                    textureFrame.transform.SetParentAndReset(Camera.main.transform);
                    textureFrame.transform.localPosition = new Vector3(0f, 0.15f, 6.5f);
                    textureFrame.transform.localScale = Vector3.one * scale;
                    textureFrame.GenerateFadeMovementShow3(0.6f, 0.4f, LE.OutCubic, LE.OutCubic, Vector3.down, Vector3.up);
                    textureFrame.Show().Execute();

                    // Once Show has run, the object is deactivated and the colour is set to white
                    // with zero alpha, so the frame starts fully transparent as well as inactive.
                    textureFrame.gameObject.SetActive(false);

                    textureFrame.color = new Color(1f, 1f, 1f, 0f);
                    gameObject = textureFrame.gameObject;
                }
            }
            /// <summary>
            /// Texture item that shatters into Voronoi chunks when any AttackCircle trigger fires.
            /// The chunks explode away from the first active player.
            /// </summary>
            private class BreakableTextureItem : TextureItem
            {

                private VoronoiSplitter m_splitter;
                private ActionParallelList m_explosion;
                private ChunksExplodeOriginAction m_explodeOriginAction;
                public BreakableTextureItem(string texturePath, int numPieces, int relaxIterations, float scale, float time, bool specialColor)
                    : base(texturePath, scale, time)
                {

                    // The splitter lives on the texture's quad and cuts it into numPieces cells
                    // with relaxIterations relaxation passes, using linear point composition.
                    m_splitter = textureFrame.quadObject.AddComponent<VoronoiSplitter>();

                    m_splitter.Init(textureFrame.quadObject
                        , numPieces
                        , relaxIterations
                    , lemon.VoronoiSplitter.PointsComposition.linear
                    , 2);
                    // Parenting the chunk root under the item's object means activating or
                    // deactivating the item also covers the chunks.
                    m_splitter.parent.transform.parent = gameObject.transform;
                    m_splitter.name = "holi";

                    // The explosion origin starts at zero with strength 0; Break sets both just
                    // before the explosion runs. Time is slowed to 0.01 at 0.03 s and the
                    // multiplier is ended at 0.08 s. The chunks start scaling down at 0.01 s.
                    m_explodeOriginAction = new ChunksExplodeOriginAction(m_splitter, Vector3.zero, 0f);
                    m_explodeOriginAction.randomSizes = true;
                    m_explosion = new ActionParallelList();
                    m_explosion.Add(m_explodeOriginAction);
                    m_explosion.AddWithDelay(new MultiplyTimeAction(gameObject, 0.01f), 0.03f);
                    m_explosion.AddWithDelay(new FinishTimeMultiplierAction(gameObject), 0.08f);
                    m_explosion.AddWithDelay(m_splitter.GenerateScaleInterpolation(
                              new Vector3(0.1f, 0.1f, 1f), 0f, 0f, 0.5f, 0.6f, lemon.Ease.InCubic), 0.01f);

                    // The whole quad is hidden so only the split chunks are seen. When
                    // specialColor is set, the chunks and the quad material both take the
                    // palette's special colour.
                    textureFrame.quadObject.SetActive(false);
                    if (specialColor)
                    {
                        m_splitter.color = StyleManager.currentPalette.special;
                        textureFrame.quadObject.GetComponent<Renderer>().material.color = StyleManager.currentPalette.special;
                    }
                    // This subscription is made in the constructor, so every item built stays
                    // subscribed and breaks on each trigger.
                    AttackCircle.onTrigger.Subscribe(Break);
                }
                /// <summary>
                /// Moves the explosion origin to the first player in the active list, with 30 as
                /// the second argument, and runs the prepared explosion. At least one active player
                /// must exist, or the [0] index fails.
                /// </summary>
                public void Break(lemon.Event caller)
                {
                    PlayerStats p = Game.playerManager.GenerateActivePlayersList()[0];
                    
                    m_explodeOriginAction.Set(p.transform.position, 30f); ;
                    m_explosion.Execute();
                }
            }
        }
        private partial class BetterWithFriendsTrailer : ActionParallelList
        {
            private Logos logos = Logos.Switch;
            /// <summary>
            /// Chooses which break segment the constructor adds after the pause step: SwitchDetach
            /// or Pizza. Any other value adds neither.
            /// </summary>
            private BreakTimeMode breakTimeMode = BreakTimeMode.SwitchDetach;
            public bool suddenGif = false;
            private int currentStep = 1;


            /// <summary>
            /// Quad that shows the gameplay camera's image inside the presentation camera's scene.
            /// </summary>
            private lemon.graphic.CameraOutputFrame backgroundCameraFrame;

            /// <summary>
            /// presentationCamera is created here and films the console scene; gamePlayCamera is
            /// Camera.main, whose output feeds backgroundCameraFrame.
            /// </summary>
            private Camera presentationCamera;
            private Camera gamePlayCamera;
            private float pickupAppear = 0f;
            private int m_preloadedDataIndex;
            private lemon.flat.CountDownCircle stepsCircle;
            private lemon.WrapAction updateCountDownAction;
            private PlayerStats selectedPlayer;
            private Triangle selectedArrow;
            private Vector3 selectedArrowTargetPos;
            private Transform textParent;
            private Transform textParentOutside;


            private FlatHeroesTitle title;
            private ReplaysCarrousel m_replaysCarrousel;

            private Transform m_pizzaAndFriendsParent;
            private Transform m_powHandler;
            private ActionParallelList hideSurviveAsManyLevels;
            private ActionParallelList hidePauseGameText;
            private ActionParallelList hideGetSomePizza;
            private ActionParallelList m_cleanUpPizzaStuff;
            private ActionParallelList m_pauseEffect;
            private ActionParallelList m_unpauseEffect;
            private PositionInterpolationRelative m_moveOutPauseBar;
            private PositionInterpolationRelative m_moveInPauseBar;
            private ActionParallelList m_playersJoinIn;
            private PositionInterpolationRelative m_moveUpLogo;
            private CoopClearScreen coopClearScreen;
            private int playerIndex;

            private bool moveArrow = true;


            /// <summary>
            /// Builds every object and the whole timeline at construction time. It also sets the
            /// game state to InGame immediately instead of scheduling it. It needs the scenario
            /// area, the players, the promotion prefabs and the style palette to be present
            /// already.
            /// </summary>
            public BetterWithFriendsTrailer()
            {




                #region CREATION
                //create a camera
                GameObject presentationCameraObject = new GameObject("presentation camera");
                //camera
                presentationCamera = presentationCameraObject.AddComponent<Camera>();
                // Depth 0 with a solid light-grey clear (0.94 white) gives the presentation view a
                // flat backdrop, rendered on the forward path.
                presentationCamera.depth = 0;
                presentationCamera.renderingPath = RenderingPath.Forward;
                presentationCamera.backgroundColor = Color.white * 0.94f;
                presentationCamera.clearFlags = CameraClearFlags.SolidColor;

                // The post-processing profile is loaded by name from Resources.
                var postProcessingBehaviour = presentationCamera.gameObject.AddComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
                postProcessingBehaviour.profile = Resources.Load<UnityEngine.PostProcessing.PostProcessingProfile>("trailerPostProcess");

                // Placed 200 units to the left, away from the gameplay area that the game camera
                // films.
                presentationCamera.transform.position = Vector3.right * -200f;
                float areaSizeDistanceToCameraBackground = 20f;

                gamePlayCamera = Camera.main;
                // The frame renders the gameplay camera at its pixel size. It sits 20 units in
                // front of the presentation camera and is scaled by the y size returned by
                // CameraUtils.GetAreaSize2 for that distance.
                backgroundCameraFrame = lemon.graphic.CameraOutputFrame.GenerateGameObject(gamePlayCamera, gamePlayCamera.pixelWidth, gamePlayCamera.pixelHeight);
                backgroundCameraFrame.name = "camera background frame";
                backgroundCameraFrame.transform.parent = presentationCamera.transform;
                backgroundCameraFrame.transform.ResetLocal();
                backgroundCameraFrame.transform.localPosition = Vector3.forward * areaSizeDistanceToCameraBackground;
                backgroundCameraFrame.transform.localScale = Vector3.one * CameraUtils.GetAreaSize2(presentationCamera, areaSizeDistanceToCameraBackground).y;


                // Setting Transform.parent keeps the world position, so the frame stays where it
                // was placed and then moves with the console's screen child.
                backgroundCameraFrame.transform.parent = PromotionPrefabs.Get().switchConsole.Find("screen");



                //SOUND
                GameObject audioPlayer = new GameObject();
                // The clip is loaded by path with an as-cast, so a missing or non-audio asset
                // leaves clip null. It is played later by a scheduled SoundPlayAction.
                AudioSource source = audioPlayer.AddComponent<AudioSource>();
                AudioClip clip = Resources.Load("NotGameStuff/promotion/trailer/FH_trailer_audio") as AudioClip;
                source.clip = clip;



                // FindObjectOfType returns null when no ScenarioArea exists, and the next lines
                // would then fail. Every BackgroundFill found is made inactive, not just the
                // singleton.
                ScenarioArea currentScenario = GameObject.FindObjectOfType<ScenarioArea>();
                BackgroundFill bFill = BackgroundFill.Get();
                bFill.mode = BackgroundFill.Mode.Innactive;
                BackgroundFill[] bFills = GameObject.FindObjectsOfType<BackgroundFill>();
                foreach (BackgroundFill b in bFills) b.mode = BackgroundFill.Mode.Innactive;
                // With camera fitting off, the scenario no longer repositions the camera.
                // Platforms are pre-created up front.
                currentScenario.fitCamera = false;
                currentScenario.c_scenarioPlatforms.PreCreatePlatforms(true);

                Game.Get().SetMode(Game.Mode.Coop);

                EnemyManager.main.block = false;
                // Word groups hang under textParent, which is scaled to 0.55. textParentOutside is
                // given a world pose and then parented to the console, keeping that pose.
                textParent = new GameObject("text parent").transform;
                textParent.position = new Vector3(0f, 0.30999997f, 1.12f);
                textParent.localScale = Vector3.one * 0.55f;
                textParentOutside = new GameObject("text parent outside").transform;
                textParentOutside.position = new Vector3(-207.57f, -6.26f, -40f);
                textParentOutside.localScale = Vector3.one * 2.361976f;
                textParentOutside.transform.parent = PromotionPrefabs.Get().switchConsole;
                #endregion

                #region STEP ONE
                float accumulatedDelay = 0f;




                // Fade timing and the ±0.3 vertical drift are shared by every word in step one.
                float textDuration = 0.6f;
                Vector3 textStartMove = Vector3.down * 0.3f;
                Vector3 textEndMove = Vector3.up * 0.3f;

                Transform howToPlayParent = new GameObject("howToPlayParent").transform;
                howToPlayParent.parent = textParent;
                howToPlayParent.ResetLocal();
                howToPlayParent.transform.localPosition = new Vector3(-4.29f, 1.54f, 5.64f);
                // "How" sets anchor, font size and scale (0.25 × 0.3 = 0.075). "to" and "play"
                // copy these properties and differ only in x offset.
                TextObject how = Trailer.CreateText("How", FontType.CorbertRegular);
                how.transform.parent = howToPlayParent;
                how.transform.localPosition = new Vector3(0f, 0.644f, 0f);
                how.textMesh.anchor = TextAnchor.MiddleLeft;
                how.textMesh.fontSize = 100;
                how.transform.localScale = Vector3.one * 0.25f * 0.3f;
                how.GenerateFadeMovementShow(textDuration, 0.4f, LE.OutCubic, LE.OutCubic, textStartMove, textEndMove);


                TextObject to = Trailer.CreateText("to", FontType.CorbertRegular);
                Trailer.CopyTextProperties(how, to);
                to.transform.localPosition = new Vector3(1.887f, 0.644f, 0f);
                to.GenerateFadeMovementShow(textDuration, 0.4f, LE.OutCubic, LE.OutCubic, textStartMove, textEndMove);

                TextObject play = Trailer.CreateText("play", FontType.CorbertRegular);
                Trailer.CopyTextProperties(how, play);
                play.transform.localPosition = new Vector3(2.894f, 0.644f, 0f);
                play.GenerateFadeMovementShow(textDuration, 0.4f, LE.OutCubic, LE.OutCubic, textStartMove, textEndMove);



                Transform in5StepsParent = new GameObject("in5StepsParent").transform;
                in5StepsParent.parent = textParent;
                in5StepsParent.ResetLocal();
                in5StepsParent.transform.localPosition = new Vector3(0.26f, -3.73f, 3.694f);

                // "in 5 steps" follows the same pattern: the first word configures and the others
                // copy its properties.
                TextObject inText = Trailer.CreateText("in", FontType.CorbertRegular);
                inText.transform.parent = in5StepsParent;
                inText.transform.localPosition = new Vector3(0f, 0.644f, 0f);
                inText.textMesh.anchor = TextAnchor.MiddleLeft;
                inText.textMesh.fontSize = 100;
                inText.transform.localScale = Vector3.one * 0.25f * 0.3f;
                inText.GenerateFadeMovementShow(textDuration, 0.4f, LE.OutCubic, LE.OutCubic, textStartMove, textEndMove);


                TextObject theText5 = Trailer.CreateText("5", FontType.CorbertRegular);
                Trailer.CopyTextProperties(inText, theText5);
                theText5.transform.localPosition = new Vector3(1.078f, 0.644f, 0f);
                theText5.GenerateFadeMovementShow(textDuration, 0.4f, LE.OutCubic, LE.OutCubic, textStartMove, textEndMove);

                TextObject stepsText = Trailer.CreateText("steps", FontType.CorbertRegular);
                Trailer.CopyTextProperties(inText, stepsText);
                stepsText.transform.localPosition = new Vector3(1.951f, 0.644f, 0f);
                stepsText.GenerateFadeMovementShow(textDuration, 0.4f, LE.OutCubic, LE.OutCubic, textStartMove, textEndMove);





                // A countdown circle with five stages, tinted with the special colour, whose
                // border runs toward empty. Its text is refreshed once now. UpdateCountDown is
                // wrapped so it can be scheduled as an action.
                stepsCircle = lemon.flat.CountDownCircle.GenerateObject();

                stepsCircle.name = "Steps Circle";

                stepsCircle.borderMode = lemon.flat.CountDownCircle.BorderMode.ToEmpty;

                stepsCircle.transform.position = new Vector3(0.9147f, -1.5129f, 3.694f);
                stepsCircle.transform.localScale = Vector3.one * 6f;
                stepsCircle.SetColor(StyleManager.Get().GetSpecialColor());
                stepsCircle.SetNumStages(5);
                stepsCircle.UpdateForegroundText();
                updateCountDownAction = new WrapAction(stepsCircle.UpdateCountDown());
                stepsCircle.borderCircle.gameObject.SetActive(true);
                var showStepsCircle = new ActionParallelList();
                showStepsCircle.Add(stepsCircle.Show());
                // Showing the circle also fills its border to 0.31, counter-clockwise.
                showStepsCircle.Add(new Circle.FillCircleAction(stepsCircle.borderCircle, 0.31f, RotationDirection.CounterClockWise));

                // Hide groups for the two text lines, run one after the other later on.
                var hideSurviveAsManyLevels = new ActionParallelList();
                hideSurviveAsManyLevels.Add(how.Hide());
                hideSurviveAsManyLevels.Add(to.Hide());
                hideSurviveAsManyLevels.Add(play.Hide());
                var hideGetSomePizza = new ActionParallelList();
                hideGetSomePizza.Add(inText.Hide());
                hideGetSomePizza.Add(stepsText.Hide());


                m_powHandler = new GameObject("pow handler").transform;
                m_powHandler.localPosition = new Vector3(-17f, 25.41f, -128f);
                #endregion

                #region STEP 2
                // Centres the players 1.65 apart over 0.2 s. It is the first action added to the
                // timeline.
                PlacePlayersOnCenter placeAction = new PlacePlayersOnCenter();
                placeAction.overrideSpaceBetweenPlayers = 1.65f;
                placeAction.moveTime = 0.2f;

                var placePlayers = new lemon.ActionParallelList();
                // Both duration bounds are 0.6, so the Lerp below yields 0.6 for every player.
                // Only the start delay changes, by 0.12 per player.
                float delayPassActivate = 0f;
                float delayPassActivateVal = 0.12f;
                float passDurationX = 0.6f;
                float passDurationXVal = 0.6f;


                // x starts at -1.5 × 0.87 = -1.305 and steps by 0.87. Four players get x = -1.305,
                // -0.435, 0.435, 1.305 and delays 0, 0.12, 0.24, 0.36 s.
                float spaceBetween = 0.87f;
                float initSpace = spaceBetween * -1.5f;
                const float yInit = -0.32f;
                const float zInit = 0f;
                for (int i = 0; i < PlayerManager.numPlayers; i++)
                {
                    
                    Vector3 posBefore = new Vector3(initSpace, yInit, zInit);
                    // The second point is 2 units below the first; both are passed to an
                    // OutBack-eased interpolation.
                    Vector3 posFinal = posBefore + Vector3.down * 2f;

                    initSpace += spaceBetween;

                    // t spreads players from 0 to 1 (0, 1/3, 2/3, 1 for four players).
                    float t = (float)i / (float)(PlayerManager.numPlayers - 1);
                    float passDuration = Mathf.Lerp(passDurationX, passDurationXVal, t);
                    placePlayers.AddWithDelay(new lemon.PositionInterpolation(PlayerManager.main.allPlayers[i].transform
                                                                                 , posFinal
                                                                                 , posBefore
                                                                                 , passDuration
                                                                                 , Ease.OutBackSuperSuperLight), delayPassActivate);

                    delayPassActivate += delayPassActivateVal;
                }

                // The title's winner square is shown at once. The title itself starts 5 units
                // down, and its label dodges player 3's transform, so allPlayers needs at least
                // four entries.
                title = FlatHeroesTitle.GenerateGameObject(StyleManager.titleStyle, false, FlatHeroesTitle.LabelText.WavesMode);
                title.transform.localScale = Vector3.one * 3;
                title.winnerSquare.SetScale(1f);
                title.winnerSquare.Show().Execute();

                title.transform.position = Vector3.down * 5f;
                title.labelPositionOffset = new Vector3(0.524f, -0.31f, 0f);
                title.textLabel.m_pointToBox.SetMaterial(new Material(ShaderUtils.transparentDiffuse));

                title.objectToDodge = PlayerManager.main.allPlayers[3].transform;
                title.dodgeRadius = 0.225f;
                title.labelFollowFactor = 16.4f;

                // The logo rises from 2.5 below to 0.26 above over 0.6 s while showing. The
                // players start moving in 0.5 s later.
                var appearLogo = new lemon.ActionParallelList();
                appearLogo.Add(new lemon.PositionInterpolation(title.transform
                        , Vector3.down * 2.5f
                        , Vector3.up * 0.26f
                        , 0.6f
                        , Ease.OutQuad));
                appearLogo.Add(title.Show());
                appearLogo.AddWithDelay(placePlayers, 0.5f);


                // Outer 4.16322 × 0.66, with the inner width 0.1 narrower and the inner height
                // equal. Init runs after all sizes are set. The quad sits under the title label
                // and stays inactive until appearSquare activates it.
                RoundedQuad roundedQuadii = RoundedQuad.GenerateGameObject();
                roundedQuadii.name = "hola";
                roundedQuadii.outWidth = 4.16322f;
                roundedQuadii.outHeight = 0.66f;
                roundedQuadii.inWidth = roundedQuadii.outWidth - 0.1f;
                roundedQuadii.inHeight = roundedQuadii.outHeight;
                roundedQuadii.outCornerRadius = 0.1f;
                roundedQuadii.MakeInsideRadiusRelativeToOutside();
                roundedQuadii.Init();
                roundedQuadii.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
                roundedQuadii.GetComponent<Renderer>().material.color = StyleManager.currentPalette.special;
                roundedQuadii.transform.SetParentAndReset(title.textLabel.transform);
                roundedQuadii.transform.localPosition = new Vector3(-0.5f, 0f, -0.1f);
                roundedQuadii.gameObject.SetActive(false);

                // Activates the quad and scales it on x with 2 and 0.2 as arguments. Its colour
                // goes from special to the enemy colour with zero alpha over 0.2 s, so it fades as
                // it recolours.
                Color colorE = StyleManager.currentPalette.enemy;
                var appearSquare = new lemon.ActionParallelList();
                appearSquare.Add(new lemon.ScaleXInterpolation(roundedQuadii.transform, 2f, 0.2f, LE.OutQuadCubic));
                appearSquare.Add(new lemon.ActivateGameObject(roundedQuadii.gameObject,true));
                appearSquare.Add(new lemon.LemonObject.ColorObjectInterpolation(roundedQuadii,StyleManager.currentPalette.special,new Color(colorE.r,colorE.g,colorE.b,0f),0.2f,Ease.Linear));



                // Runs the HackStuffTitle delegate first, then expands the title label 0.2 s
                // later.
                ActionParallelList expandLabel = new ActionParallelList();
                expandLabel.Add(new DelegateAction(HackStuffTitle));
                expandLabel.AddWithDelay(title.textLabel.SetState(MenuLabel.State.Expanded), 0.2f);
                new Game.SetStateAction(Game.State.InGame).Execute();
                #endregion

                #region Accumulation
                // Delays below add up from the start of this list. Player placement and the game
                // start both begin at 0, and HackStuff runs at 2 s.
                accumulatedDelay = 0f;
                Add(placeAction);
                AddWithDelay(Game.Get().StartGame(), accumulatedDelay);
            
                accumulatedDelay += 2f;
                AddWithDelay(new DelegateAction(HackStuff), accumulatedDelay);
    
                #region HOW TO BEAT THEM UP
                accumulatedDelay += 0.9f;
                // Sound starts at 2.9 - 0.03 = 2.87 s, just ahead of the first word.
                AddWithDelay(new lemon.SoundPlayAction(source), accumulatedDelay - 0.03f);

                // "How" at 3.0 s, "to" at 3.12 s and "play" at 3.24 s. The +0.52 leaves a pause,
                // giving 3.76 s.
                accumulatedDelay += 0.1f;
                AddWithDelay(how.Show(), accumulatedDelay);
                accumulatedDelay += 0.12f;
                AddWithDelay(to.Show(), accumulatedDelay);
                accumulatedDelay += 0.12f;
                AddWithDelay(play.Show(), accumulatedDelay);
                accumulatedDelay += 0.14f + 0.38f;


                // Logo at 3.96 s, label expansion at 4.46 s and the square effect at 5.26 s.
                accumulatedDelay += 0.2f;
                AddWithDelay(appearLogo, accumulatedDelay);
                accumulatedDelay += 0.5f;
                AddWithDelay(expandLabel, accumulatedDelay);
                accumulatedDelay += 0.8f;
                AddWithDelay(appearSquare, accumulatedDelay);


                #endregion

                // "in" at 5.36 s, the steps circle at 5.48 s and "steps" at 5.62 s.
                accumulatedDelay += 0.1f;
                AddWithDelay(inText.Show(), accumulatedDelay);
                accumulatedDelay += 0.12f;
                AddWithDelay(showStepsCircle, accumulatedDelay);
                accumulatedDelay += 0.14f;
                AddWithDelay(stepsText.Show(), accumulatedDelay);

                // Both text lines are hidden at 6.42 s and 6.54 s. The last +0.12 gives 6.66 s,
                // when the main segments begin.
                accumulatedDelay += 0.8f;
                AddWithDelay(hideSurviveAsManyLevels, accumulatedDelay);
                accumulatedDelay += 0.12f;
                AddWithDelay(hideGetSomePizza, accumulatedDelay);
                accumulatedDelay += 0.12f;

                Action pickAHero = GeneratePickAHeroAction();
                Action surviveAsManyLevels = GenerateSurviveAction();
                Action wait = new WaitAction(0.08f);

                Action pauseTheGame = GeneratePauseTheGameAction();
                // Segments are added to one ActionList in this order: pick a hero, survive, a 0.08
                // s wait, pause, the break segment chosen by breakTimeMode, then beat them up.
                ActionList breakEm = new ActionList();

                breakEm.Add(pickAHero);
                breakEm.Add(surviveAsManyLevels);
                breakEm.Add(wait);
                breakEm.Add(pauseTheGame);
                if (breakTimeMode == BreakTimeMode.SwitchDetach) breakEm.Add(GenerateSwitchDetachAction());
                else if (breakTimeMode == BreakTimeMode.Pizza) breakEm.Add(GeneratePizzaAction());
                breakEm.Add(GenerateBeatThemUpAction());

                AddWithDelay(breakEm, accumulatedDelay);

            

                #endregion

               
            }
        }
    }
}
