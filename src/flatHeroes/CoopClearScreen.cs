/*
 * Runs the end-of-level sequence as one action list. A staged coroutine builds the tick stamp or
 * title logo, score rank, stage buttons, skull button and world-cleared overlay over several
 * frames, then chains an intro, a per-frame update stage and a finish stage. OnStart prepares each
 * run: audio, level completion, which buttons appear and where, and where the stamp, logo or rank
 * sits. The intro plays the stamp or rank reveal and throws the platforms away. The update stage
 * waits for a held button or an automatic continue, then fills m_caseFinishActions with the
 * next-level, retry or menu transition, which the finish stage plays. The first instance created
 * is the shared one returned by Get.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using lemon.graphic;
using lemon.video;
using System.Collections;
using System.Collections.Generic;

namespace flatHeroes
{
	/// <summary>
	/// The order of the list matters: ParallelLoad adds m_intro, then the update stage, then the
	/// finish stage, so m_caseFinishActions is already filled when the list reaches it.
	/// </summary>
	public class CoopClearScreen : ActionList 
	{
		/// <summary>
		/// Chosen once at creation. FinishLevel shows the tick stamp and the world overlay,
		/// ShowLogo shows the title logo and promo items, and ClearLevel shows no stamp, only the
		/// platform reaction.
		/// </summary>
		public enum Mode
		{
			FinishLevel,
			ClearLevel,
			ShowLogo
		};
		/// <summary>
		/// When true, OnStart fades the game experience to 0 on entry. When false, holding Menu
		/// drives MusicManager.gamePlayExperience instead, e.g. a hold of 0.25 gives 0.75.
		/// </summary>
		public static bool duckVolumeOnFinishLevel = true;
		/// <summary>
		/// Run as a step of the in-place retry, after platform rigidbodies are restored and before
		/// StartGame.
		/// </summary>
		public static Event s_levelRetryEvent = new Event();
		/// <summary>
		/// Resource name of the promo image in ShowLogo mode; null or empty skips creating and
		/// showing it.
		/// </summary>
		public string promoImageResource = string.Empty;
		/// <summary>
		/// Local position of the promo image under the main camera.
		/// </summary>
		public Vector3 fromCameraImagePos = new Vector3(0f, -1.65f, 12.62f);
		/// <summary>
		/// Promo caption in ShowLogo mode; null or empty skips it.
		/// </summary>
		public string promoText = "FINAL BOSS";
		/// <summary>
		/// Local position of the promo caption under the main camera.
		/// </summary>
		public Vector3 fromCameraTextPos = new Vector3(0f, -3.77f, 19.65f);
		/// <summary>
		/// Extra multiplier on the logo's scale only, applied in OnStart after width, tickScale,
		/// 5.1 and any board parent scale.
		/// </summary>
		public float logoScaleFactor = 1f;
		/// <summary>
		/// Height of the stamp above its pivot as a fraction of scenario width; width 10 puts the
		/// tick at 5.7 and the logo at 5.7 × 1.12 = 6.384.
		/// </summary>
		public float logoUpFactor = 0.57f;
		/// <summary>
		/// Tick scale per unit of scenario width, so width 10 gives 1.2; the logo uses this times
		/// 5.1.
		/// </summary>
		public float tickScale = 0.12f;
		/// <summary>
		/// Speedrun time thresholds, one row per world index 0 to 7, in three increasing columns
		/// read by GetRankLevelForWorld.
		/// </summary>
		private float[,] scoreTimes = new float[,] {
			{230f, 270f, 400f},
			{240f, 310f, 450f},
			{200f, 280f, 400f},
			{220f, 300f, 450f},
			{230f, 320f, 470f},
			{240f, 330f, 480f},
			{260f, 350f, 490f},
			{260f, 350f, 490f}
		};
		/// <summary>
		/// Holds the first instance made by Create; later instances are not stored here.
		/// </summary>
		private static CoopClearScreen ms_instance = null;
		private Mode m_mode;
		private GameManagersSet m_gameManagersSet;
		/// <summary>
		/// Enables the social media panel in ShowLogo mode; it is read while loading, when the
		/// stamp reaction plays and when the screen is left.
		/// </summary>
		public bool socialMediaIcons;
		public bool m_worldCleared;
		private TickIcon m_tickIcon;
		private ScoreRank m_scoreRank;
		public FlatHeroesTitle m_logo;
		private SocialMediaInfo m_socialMediaInfo;
		private TextureFrame m_textureFrame;
		private TextObject m_promoTextObject;
		private StageButtons m_stageButtons;
		private ButtonIcon m_skullIcon;
		private ActionParallelList m_rotateAction;
		private ActionParallelList m_restorePlatformsProperties;
		private GameObject m_rotateNodeStamp;
		private GameObject m_rotateNodeScoreRank;
		private GameObject m_rotateNode1;
		private GameObject m_rotateNode2;
		private ActionList m_caseFinishActions;
		private ScaleInterpolation m_sendAwayAddons;
		private ActionParallelList m_moveAwayPlayform;
		private PositionInterpolation m_leaveOldLevel;
		private PositionInterpolation m_bringNewLevel;
		private RotationInterpolation m_stampRotationLeave;
		private RotationInterpolation m_rankRotationLeave;
		private SoundLibrary.PlaySoundAction m_tickSoundAction;
		private PlacePlayersOnCenter m_placeOnCenter;
		private ShowWorldClearedScreen m_showWorldClearedScreen;
		public bool autoContinueAfterLogo;
		public bool autoContinueToNextLevel;
		private StampAnimation m_intro;
		/// <summary>
		/// Records which player slots, by player index, were active when OnStart ran; in ShowLogo
		/// mode the update stage switches the others off when moving on.
		/// </summary>
		private bool[] m_activePlayersBeforeFinish;
		private bool m_preloadedSounds;
		/// <summary>
		/// Created only for the store demo build with the end video enabled, otherwise null; every
		/// read checks it for null first.
		/// </summary>
		private FullScreenPlayer m_fullScreenMoviePlayer;
		/// <summary>
		/// Volume fade played when the trailer hides; OnStart sets its end to the game volume of
		/// that moment.
		/// </summary>
		private MusicManager.MusicGameVolumeInterpolation m_recoverVolumenAfterTrailer;
		/// <summary>
		/// Forwards to the centering action built during loading, so it can't be used before
		/// ParallelLoad has created m_placeOnCenter.
		/// </summary>
		public float farPlayersLogoFromCamera
		{
			get{
				return m_placeOnCenter.overrideFarFromCamera;
			}
			set{
				m_placeOnCenter.overrideFarFromCamera = value;
			}
		}

		/// <summary>
		/// Intro list that, while it runs, calls the current game mode's stamp-step hook until
		/// actualAnimation has started and then ended.
		/// </summary>
		private class StampAnimation : ActionList
		{
			public Action actualAnimation;
			private bool actualAnimationStared;

			public StampAnimation() : base() 
			{
			}

			protected override void OnStart()
			{
				actualAnimationStared = false;
				base.OnStart();
			}

			/// <summary>
			/// The hook fires on each step before actualAnimation first becomes active and on each
			/// step while it is active; once it ends, the latch stops further calls. If
			/// actualAnimation never runs, as on the rank branch or in ClearLevel, the hook fires
			/// for the whole intro. Boss levels get no calls, and the boss check is skipped when
			/// the how-to trailer setting is on. actualAnimation must be set before the first step.
			/// </summary>
			protected override ActionStatus Step()
			{
				bool mode_isBossLevel = false;
				if(!TestSettings.Get().trailerStageHowTo)
				{
					LevelSchedulerListWorlds levelSchedulerList = Game.coopWaves.levelSchedulerListWorlds;
					// Boss level here means the last level of the current world, e.g. index 5 of
					// 6; a negative world index never counts.
					mode_isBossLevel = levelSchedulerList.worldIndex >= 0 && levelSchedulerList.levelIndex == (levelSchedulerList.GetNumLevelsInWorld(levelSchedulerList.worldIndex) - 1);
				}

				if(!actualAnimationStared || actualAnimation.IsActive())
				{
					if(!mode_isBossLevel)
					{
						GameMode.current.OnStampAnimationStep();
					}
				}
				// Latched after the check; once true, the hook depends only on actualAnimation
				// being active.
				actualAnimationStared |= actualAnimation.IsActive();
				return base.Step();
			}
		}

      
		/// <summary>
		/// Overlay shown after the last level of a world: a world-complete title, one marker per
		/// other level of that world (filled for the completed ones), and a note when some are
		/// still missing. The objects are built once and reused, and OnStart rebuilds the animation
		/// and its matching hide action.
		/// </summary>
		private class ShowWorldClearedScreen : ActionList
		{
			private TickIcon m_originalTickIcon;
			private CoopClearScreen m_coopClearScreen;
			private TextMesh m_titleText;
			private TextMesh m_almostText;
			private ActionParallelList m_hideAction;

			private GameObject m_levelDotsParent;
			private GameObject[] m_levelDots;
			private GameObject[] m_levelDotsFilling;
			/// <summary>
			/// Size of both marker arrays. OnStart uses numLevels − 1 markers, so a world with more
			/// than 21 levels would index past them.
			/// </summary>
			private int m_numLevelDots = 20;
			/// <summary>
			/// Count of dot sound effects loaded in the current run, or −1 when none; OnFinish
			/// unloads that many, starting from the first index.
			/// </summary>
			private int m_numSoundsLoaded = -1;

			/// <summary>
			/// Creates hidden, fully transparent title and note texts plus 20 outline markers and
			/// 20 fill markers under one parent; nothing shows until OnStart.
			/// </summary>
			public ShowWorldClearedScreen(TickIcon tickIcon, CoopClearScreen coopClearScreen) : base()
			{
				m_coopClearScreen = coopClearScreen;
				m_originalTickIcon = tickIcon;

				m_hideAction = new ActionParallelList();

				TextMesh text = StyleManager.useComicSansWithoutControl ? GamePrefabs.Get().textMeshComicSans : GamePrefabs.Get().textMeshCorbetRegular;
				m_titleText = GameObject.Instantiate(text) as TextMesh;
				m_titleText.name = "worldCompleteText";
				m_titleText.color = new Color(0,0,0,0);
				// Placeholder text; OnStart replaces it with the version that carries the world
				// number.
				LocalizationManager.TranslatedText translatedTitleText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.WorldXComplete);
				m_titleText.text = translatedTitleText.stringText;
				m_titleText.fontSize = 100;
				m_titleText.transform.localScale = Vector3.one * 0.01f;
				m_titleText.gameObject.SetActive(false);

				m_almostText = GameObject.Instantiate(text) as TextMesh;
				m_almostText.name = "almostText";
				m_almostText.color = new Color(0,0,0,0);
				LocalizationManager.TranslatedText translatedAlmostText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.AlmostComplete);
				m_almostText.text = translatedAlmostText.stringText;
				// Only the note is handed to AddTranslatedTextMesh; the title text is set again in
				// every OnStart.
				LocalizationManager.Get().AddTranslatedTextMesh(m_almostText, LocalizationManager.FlatHeroesText.AlmostComplete);
				m_almostText.fontSize = 60;
				m_almostText.transform.localScale = Vector3.one * 0.01f;
				m_almostText.gameObject.SetActive(false);

				m_levelDotsParent = new GameObject("levelDots");
				m_levelDots = new GameObject[m_numLevelDots];
				m_levelDotsFilling = new GameObject[m_numLevelDots];
				float outDimension = 0.2f;
				float inDimension = 0.18f;
				float filledDimension = 0.2f;
				float cornerRadius = 0.03f;
				for(int iLevel = 0; iLevel < m_numLevelDots; ++iLevel)
				{
					// The outline marker is a 0.2 outer and 0.18 inner rounded square with 0.03
					// corners, leaving a thin frame.
					QuadRoundedCornersContour inContour = new QuadRoundedCornersContour();
					inContour.cornerRadius = cornerRadius;
					inContour.numSegmentsPerCorner = 3;
					inContour.width = inDimension;
					inContour.height = inDimension;
					
					QuadRoundedCornersContour outContour = new QuadRoundedCornersContour();
					outContour.cornerRadius = cornerRadius;
					outContour.numSegmentsPerCorner = 3;
					outContour.width = outDimension;
					outContour.height = outDimension;

					Shape shape = Shape.GenerateGameObject();
					shape.SetOutContour(outContour);
					shape.SetInContour(inContour);
					m_levelDots[iLevel] = shape.gameObject;
					m_levelDots[iLevel].GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
					m_levelDots[iLevel].name = "levelDot" + iLevel;
					m_levelDots[iLevel].transform.parent = m_levelDotsParent.transform;
					m_levelDots[iLevel].SetActive(false);

					// The fill marker is a solid 0.2 rounded square with an outer contour only; it
					// covers the frame when it pops in.
					QuadRoundedCornersContour filledContour = new QuadRoundedCornersContour();
					filledContour.cornerRadius = cornerRadius;
					filledContour.numSegmentsPerCorner = 3;
					filledContour.width = filledDimension;
					filledContour.height = filledDimension;

					Shape shapeFilled = Shape.GenerateGameObject();
					shapeFilled.SetOutContour(filledContour);
					m_levelDotsFilling[iLevel] = shapeFilled.gameObject;
					m_levelDotsFilling[iLevel].GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
					m_levelDotsFilling[iLevel].name = "levelDotFilling" + iLevel;
					m_levelDotsFilling[iLevel].transform.parent = m_levelDotsParent.transform;
					m_levelDotsFilling[iLevel].SetActive(false);
				}
			}

			/// <summary>
			/// Rebuilds the whole sequence on every start, because the world number, completed
			/// levels and players can differ between runs; Clear drops the previous run's steps.
			/// </summary>
			protected override void OnStart()
			{
				// Paired with RemoveElementsFromColorPaletteChange, which the update stage calls
				// when it finishes with a cleared world.
				ChangeColorPaletteAction.Get().AddText(m_titleText);

				ChangeColorPaletteAction.Get().AddText(m_almostText);

				LevelSchedulerListWorlds levelScheduler = Game.coopWaves.levelScheduler as LevelSchedulerListWorlds;
				int worldIndex = levelScheduler.worldIndex;
				// World numbers are shown one-based, so world index 0 reads as world 1.
				LocalizationManager.TranslatedText translatedTitleText = LocalizationManager.Get().GetTranslatedTextWithParameter(LocalizationManager.FlatHeroesText.WorldXComplete, (worldIndex + 1).ToString());
				m_titleText.text = translatedTitleText.stringText;


				m_hideAction.Clear();
				Clear();
				// The first step runs in parallel: stop the game, hide the scenario and rotate the
				// stamp away. The tick icon is deactivated only after all of these end.
				ActionParallelList removePrevious = new ActionParallelList();
				removePrevious.Add(Game.Get().Deactivate());
				removePrevious.Add(m_coopClearScreen.m_gameManagersSet.scenarioArea.Hide());
				removePrevious.Add(m_coopClearScreen.m_stampRotationLeave);
				Add(removePrevious);
				Add(new ActivateGameObject(m_originalTickIcon.gameObject, false));
				Color titleColor = StyleManager.Get().GetSpecialColor();
				Color titleHideColor = new Color(titleColor.r, titleColor.g, titleColor.b, 0.5f);
				Color titleHideColorCompletely = new Color(titleColor.r, titleColor.g, titleColor.b, 0f);
				Camera camera = Camera.main;
				float screenWidth  = (float)camera.pixelWidth;
				float screenHeight = (float)camera.pixelHeight;
				// Places the title at the horizontal centre, 90% up the screen and 2 units in
				// front of the camera.
				Vector3 worldPos = camera.ScreenToWorldPoint(new Vector3( 0.5f	* screenWidth,	0.9f	* screenHeight, 2f));
				m_titleText.transform.position = worldPos;
				Add(new ActivateGameObject(m_titleText.gameObject, true));
				Add(new TextMeshColorInterpolation(m_titleText, titleHideColorCompletely, titleColor, 0.2f, Ease.InCirc));
				
				List<PlayerStats> activePlayers = m_coopClearScreen.m_gameManagersSet.playerManager.activePlayers;
				ActionParallelList moveAwayPlayersAction = new ActionParallelList();
				// Each player is lifted 1 unit over 0.5 s from where it stands, turned into an
				// icon with movement off, then set sticky. stickyOffset is the lifted position
				// relative to the camera: a player at (1,0,0) with the camera at (0,0,−10) gets
				// (1,1,10).
				for(int iPlayer = 0; iPlayer < activePlayers.Count; ++iPlayer)
				{
					PlayerStats player = activePlayers[iPlayer];
					Vector3 newPos = player.transform.position + Vector3.up * 1f;
					player.SetMode(PlayerStats.Mode.Icon);
					player.c_playerMovement.mode = PlayerMovement.Mode.Off;
					player.c_playerMovement.stickyOffset = newPos - camera.transform.position;
					PositionInterpolation movePlayer = new PositionInterpolation(player.transform, newPos, 0.5f, Ease.InOutBackLight);
					movePlayer.useLocalValues = false;
					movePlayer.useCurrentValueAsStart = true;
					ActionList singleMovePlayerAction = new ActionList();
					singleMovePlayerAction.Add(movePlayer);
					singleMovePlayerAction.Add(new SetPlayerModeAction(player, PlayerStats.Mode.Sticky));
					moveAwayPlayersAction.Add(singleMovePlayerAction);
				}
				Add(moveAwayPlayersAction);

				// Reset before the loop so OnFinish unloads only what this run loads.
				m_numSoundsLoaded = -1;
				// Stays true only if every level with a dot is completed; a single missing level
				// switches the ending to the note.
				bool isTimeToFinish = true;
				float dotsDistance = 0.4f;
				// Places the dots at mid-width, 40% up the screen and 10 units from the camera.
				Vector3 levelDotsWorldPos = camera.ScreenToWorldPoint(new Vector3( 0.5f	* screenWidth,	0.4f	* screenHeight, 10f));
				m_levelDotsParent.transform.position = levelDotsWorldPos;
				ActionParallelList appearLevelDots = new ActionParallelList();
				ActionParallelList fillLevelDots = new ActionParallelList();
				ActionParallelList popDot = new ActionParallelList();
				bool modeDark = Game.coopWaves.GetUniverse() == CoopWaves.Mode.Dark;
				int numLevels = Game.coopWaves.GetNumLevelsInWorld(worldIndex, modeDark);
				// Dot iLevel stands for level iLevel + 1, so the world's level 0 gets no dot; a
				// 6-level world shows 5 dots for levels 1 to 5.
				for (int iLevel = 0; iLevel < numLevels - 1; ++iLevel)
				{
					bool levelCompleted = Game.coopWaves.IsLevelCompleted(worldIndex, iLevel + 1, modeDark);
					if(!levelCompleted)
					{
						isTimeToFinish = false;
					}

					GameObject dotEmpty = m_levelDots[iLevel];
					dotEmpty.SetActive(true);
					// Dots are 0.4 apart, offset by −(numLevels − 1)/2 steps; with 6 levels they
					// land at x = −1.0, −0.6, −0.2, 0.2, 0.6. Each one starts 2 units lower and
					// rises in.
					Vector3 dotFinalPos = Vector3.right * (iLevel - (numLevels - 1) * 0.5f) * dotsDistance;
					Vector3 dotInitialPos = dotFinalPos - Vector3.up * 2f;
					dotEmpty.transform.localScale = Vector3.one;
					dotEmpty.transform.localPosition = dotInitialPos;
					PositionInterpolation dotEmptyMoveIn = new PositionInterpolation(dotEmpty.transform, dotInitialPos, dotFinalPos, 0.5f, Ease.OutBackSuperSuperLight);
					dotEmptyMoveIn.useLocalValues = true;
					dotEmpty.GetComponent<Renderer>().material.color = titleHideColorCompletely;
					ColorInterpolation dotEmptyAppear = new ColorMaterialInterpolation(dotEmpty.GetComponent<Renderer>().material, titleHideColorCompletely, titleColor, 0.5f, Ease.OutBack); 
					// Dots appear one after another, 0.05 s apart.
					appearLevelDots.AddWithDelay(dotEmptyAppear, 0.05f * iLevel);
					appearLevelDots.AddWithDelay(dotEmptyMoveIn, 0.05f * iLevel);
					// For a completed level, the fill pops in while spinning from 60° to 90°, with
					// 0.2 s between dots. The outline grows to 3× and fades 0.05 s later, together
					// with that dot's sound.
					if(levelCompleted)
					{
						GameObject dotFill = m_levelDotsFilling[iLevel];
						dotFill.SetActive(true);
						dotFill.transform.localPosition = dotFinalPos;
						dotFill.transform.localScale = Vector3.zero;
						dotFill.GetComponent<Renderer>().material.color = titleColor;
						float maxScale = 1.0f;
						// The last dot, where iLevel = numLevels − 2, pops larger, to 1.3.
						if(iLevel == (numLevels - 2))
						{
							maxScale = 1.3f;
						}
						ActionParallelList rotateAndScalePopIn = new ActionParallelList();
						ScaleInterpolation dotFillPopIn = new ScaleInterpolation(dotFill.transform, Vector3.zero, Vector3.one * maxScale, 0.2f, Ease.Explosion); 
						RotationInterpolation dotFillAppear = new RotationInterpolation(dotFill.transform, Vector3.forward * 60f, Vector3.forward * 90f, 0.2f, Ease.Explosion);
						rotateAndScalePopIn.Add(dotFillAppear);
						rotateAndScalePopIn.Add(dotFillPopIn);
						fillLevelDots.AddWithDelay(rotateAndScalePopIn, 0.2f * iLevel);
						ScaleInterpolation dotEmptyPopOut = new ScaleInterpolation(dotEmpty.transform, Vector3.one, Vector3.one * 3f, 0.4f, Ease.OutCubic);
						ColorInterpolation dotEmptyFadeOut = new ColorMaterialInterpolation(dotEmpty.GetComponent<Renderer>().material, titleHideColor, titleHideColorCompletely, 0.4f, Ease.OutCubic); 
						fillLevelDots.AddWithDelay(dotEmptyPopOut, 0.2f * iLevel + 0.05f);
						fillLevelDots.AddWithDelay(dotEmptyFadeOut, 0.2f * iLevel + 0.05f);
						// Each dot plays its own effect, picked by dot index counted from enum
						// value 71 and loaded here ahead of use.
						SoundLibrary.EffectList dotSound = (SoundLibrary.EffectList)(71 + iLevel);
						fillLevelDots.AddWithDelay(new SoundLibrary.CallPlaySoundAction(dotSound), 0.2f * iLevel + 0.05f);
						SoundEffectPlayer.LoadSound(dotSound);
						// Holds the highest completed dot index plus one, so OnFinish unloads
						// every effect from index 0 up to it.
						m_numSoundsLoaded = iLevel + 1;

						// The bounce plays only when the world is fully completed: each fill rises
						// 0.2 over 0.4 s, then returns over 0.6 s, with 0.05 s between dots.
						Vector3 up = dotFinalPos + Vector3.up * 0.2f;
						float downTime = 0.4f;
						float upTime = 0.6f;
						float popIntervalTime = 0.05f;
						popDot.AddWithDelay(new PositionInterpolation(dotFill.transform, dotFinalPos, up, downTime, Ease.InOutBack), popIntervalTime * iLevel);
						popDot.AddWithDelay(new PositionInterpolation(dotFill.transform, up, dotFinalPos, upTime, Ease.OutBack), popIntervalTime * iLevel + downTime);
					}

					// Registered every run; RemoveElementsFromColorPaletteChange removes them by
					// looping over the same dot count.
					ChangeColorPaletteAction.Get().AddRenderer(m_levelDots[iLevel].GetComponent<Renderer>());
					ChangeColorPaletteAction.Get().AddRenderer(m_levelDotsFilling[iLevel].GetComponent<Renderer>());
				}

				Add(appearLevelDots);
				Add(fillLevelDots);
				
				// A complete world makes the fills bounce. Otherwise the note fades in while
				// sliding 0.03 down to sit 0.08 below the title.
				if(isTimeToFinish)
				{
					Add(popDot);
				}
				else
				{
					ActionParallelList messageAlmost = new ActionParallelList();
					messageAlmost.Add(new ActivateGameObject(m_almostText.gameObject, true));
					messageAlmost.Add(new TextMeshColorInterpolation(m_almostText, titleHideColorCompletely, titleColor, 0.2f, Ease.InCirc));
					Vector3 upPos = worldPos - Vector3.up * 0.08f;
					messageAlmost.Add(new PositionInterpolation(m_almostText.transform, upPos + Vector3.up * 0.03f, upPos, 0.2f, Ease.InCirc));
					Add(messageAlmost);
				}
				
				// The hide action fades both texts over 0.2 s and then deactivates them, and fades
				// and deactivates each dot used this run over 0.4 s. The update stage runs it at
				// once when leaving the screen.
				m_hideAction.Add(new TextMeshColorInterpolation(m_almostText, titleHideColorCompletely, 0.2f, Ease.InCirc));
				m_hideAction.AddWithDelay(new ActivateGameObject(m_almostText.gameObject, false),0.2f);
				m_hideAction.Add(new TextMeshColorInterpolation(m_titleText, titleHideColorCompletely, 0.2f, Ease.InCirc));
				m_hideAction.AddWithDelay(new ActivateGameObject(m_titleText.gameObject, false),0.2f);
				
				for (int iLevelDot = 0; iLevelDot < numLevels - 1; ++iLevelDot)
				{
					ActionList desappearLevelDot = new ActionList();
					desappearLevelDot.Add(new ColorMaterialInterpolation(m_levelDots[iLevelDot].GetComponent<Renderer>().material, titleHideColorCompletely, 0.4f, Ease.OutCubic));
					desappearLevelDot.Add(new ActivateGameObject(m_levelDots[iLevelDot], false));
					
					ActionList desappearLevelDotFill = new ActionList();
					desappearLevelDotFill.Add(new ColorMaterialInterpolation(m_levelDotsFilling[iLevelDot].GetComponent<Renderer>().material, titleHideColorCompletely, 0.4f, Ease.OutCubic));
					desappearLevelDotFill.Add(new ActivateGameObject(m_levelDotsFilling[iLevelDot], false));
					
					m_hideAction.Add(desappearLevelDot);
					m_hideAction.Add(desappearLevelDotFill);
				}
				
				base.OnStart();
			}
      
			/// <summary>
			/// Undoes the palette registrations made in OnStart. It recomputes the dot count from
			/// the current world, so it must run before the world index changes.
			/// </summary>
			public void RemoveElementsFromColorPaletteChange()
			{
				ChangeColorPaletteAction.Get().RemoveText(m_titleText);
				ChangeColorPaletteAction.Get().RemoveText(m_almostText);
				LevelSchedulerListWorlds levelScheduler = Game.coopWaves.levelScheduler as LevelSchedulerListWorlds;
				int worldIndex = levelScheduler.worldIndex;
				int numLevels = Game.coopWaves.GetNumLevelsInWorld(worldIndex, Game.coopWaves.GetUniverse() == CoopWaves.Mode.Dark);
				for (int iLevelDot = 0; iLevelDot < numLevels - 1; ++iLevelDot)
				{
					ChangeColorPaletteAction.Get().RemoveRenderer(m_levelDots[iLevelDot].GetComponent<Renderer>());
					ChangeColorPaletteAction.Get().RemoveRenderer(m_levelDotsFilling[iLevelDot].GetComponent<Renderer>());
				}
			}

			/// <summary>
			/// Unloads the dot effects loaded by this run and marks none as loaded, so a second
			/// finish unloads nothing.
			/// </summary>
			protected override void OnFinish()
			{
				base.OnFinish();
				for (int soundIndex = 0; soundIndex < m_numSoundsLoaded; ++soundIndex)
				{
					SoundLibrary.EffectList sound = (SoundLibrary.EffectList)(71 + soundIndex);
					SoundEffectPlayer.UnloadSound(sound);
				}
				m_numSoundsLoaded = -1;
			}

			/// <summary>
			/// Returns the hide action built by the latest OnStart; before any start it is an empty
			/// list.
			/// </summary>
			public Action Hide()
			{
				return m_hideAction;
			}
		}

		/// <summary>
		/// Per-frame stage of the clear screen. It reacts to held stage buttons, automatic
		/// continues and the trailer; when one fires, it fills the outer m_caseFinishActions with
		/// the matching transition and stops, so the outer list moves on and plays it.
		/// </summary>
		private class UpdateAction : Action
		{
			private CoopClearScreen m_coopClearScreen;
			private float m_previousNextPercentage;
			private float m_lastSendAlpha;
			/// <summary>
			/// True when built for the last level of a world, which selects the world-cleared
			/// paths.
			/// </summary>
			private bool m_worldCleared;
			private bool m_alreadyCollected;

			public UpdateAction(CoopClearScreen coopClearScreen, bool worldCleared) : base()
			{
				m_coopClearScreen = coopClearScreen;
				m_worldCleared = worldCleared;
			}

			/// <summary>
			/// Enables pool pre-generation for the loaded level and sets the palette helper to
			/// loader mode. Depending on mode, it moves the add-on icons, tick or rank onto the
			/// scenario replica so they travel with it when it is pushed or slid away.
			/// </summary>
			protected override void OnStart()
			{
				m_alreadyCollected = false;
				PoolPreloadManager poolPreloadManager = PoolPreloadManager.Get();
				EnemyManager.main.AddPriorityPoolsForLoadedLevel(poolPreloadManager);
				poolPreloadManager.generateEnabled = true;
				ScenarioArea scenarioArea = m_coopClearScreen.m_gameManagersSet.scenarioArea;
				m_previousNextPercentage = 0f;
				m_lastSendAlpha = 0f;
				ChangePaletteHelper.Get().mode = ChangePaletteHelper.Mode.Loader;
				ChangePaletteHelper.Get().Reset();
				// Unless the world was cleared, the scenario is swapped for its replica at once.
				if(!m_worldCleared)
				{
					scenarioArea.GetReplaceByReplicaAction().ExecuteNow();
					if(!TestSettings.Get().finishWaveWithLogo)
					{
						AddOnManager.Get().iconsParent.transform.parent = scenarioArea.replica.transform;
					}
				}
				else
				{
					LevelSchedulerListWorlds levelSchedulerList = Game.coopWaves.levelSchedulerListWorlds;
					CoopWaves.Mode universe = Game.coopWaves.GetUniverse();
					// A completed world records level 1 of it as the last level played in this
					// universe.
					if(Game.coopWaves.GetWorldState(levelSchedulerList.worldIndex, universe == CoopWaves.Mode.Dark) == CoopWaves.WorldState.Completed)
					{
						GameMenu.SetLastPlayedWavesLevel(levelSchedulerList.worldIndex, 1, universe);
					}
				}
				if(Game.trialsSingle == GameMode.current)
				{
					m_coopClearScreen.m_scoreRank.transform.parent = scenarioArea.replica.transform;
					m_coopClearScreen.m_scoreRank.transform.localPosition = Vector3.zero;
				}
				else if(Game.coopWaves == GameMode.current)
				{
					scenarioArea.replica.transform.position = Vector3.zero;
					if(!TestSettings.Get().finishWaveWithLogo)
					{
						AddOnManager.Get().iconsParent.transform.SetParent(scenarioArea.replica.transform, false);
						AddOnManager.Get().iconsParent.transform.localPosition = AddOnManager.GetScenarioLocalPos();
						m_coopClearScreen.m_tickIcon.transform.parent = scenarioArea.replica.transform;
						// Tick height on the replica is width × logoUpFactor − width/2, so width
						// 10 gives 5.7 − 5 = 0.7.
						m_coopClearScreen.m_tickIcon.transform.localPosition = Vector3.up * (scenarioArea.m_width * m_coopClearScreen.logoUpFactor - scenarioArea.m_width * 0.5f);
					}
				}
			}

			/// <summary>
			/// Checks continue first, then retry, then menu, and returns Started while none of them
			/// fires.
			/// </summary>
			protected override ActionStatus Step()
			{
				ChangeColorPaletteAction changeColorPalette = ChangeColorPaletteAction.Get();
				ChangePaletteHelper.Get().Update();
				lemon.flat.ButtonIcon nextButton = m_coopClearScreen.m_stageButtons.GetButton(StageButtons.Type.Next);
				ScenarioArea scenarioArea = m_coopClearScreen.m_gameManagersSet.scenarioArea;
				float sendDistance = -2f;
				// While the Next hold grows, the replica moves along +z by up to 2 units. Alpha
				// covers the second half of the hold: a hold of 0.75 gives alpha 0.5, and a hold
				// of 0.5 or less gives 0.
				if(m_previousNextPercentage < nextButton.heldPercentage)
				{
					float alpha = Mathf.Clamp01((nextButton.heldPercentage - 0.5f) * 2f);
					scenarioArea.replica.transform.position = Vector3.back * Easings.InQuad(alpha) * sendDistance;
					m_lastSendAlpha = alpha;
				}
				else
				{
					// Once the hold stops growing, alpha shrinks by 12 × deltaTime of itself each
					// frame; at 60 fps that is × 0.8 per frame.
					float alpha = m_lastSendAlpha - m_lastSendAlpha * 12f * Time.deltaTime;
					scenarioArea.replica.transform.position = Vector3.back * Easings.InQuad(alpha) * sendDistance;
					m_lastSendAlpha = alpha;
				}
				m_previousNextPercentage = nextButton.heldPercentage;
				int levelIndex = GameMode.current.levelScheduler.levelIndex;
				if(accumTime > 2f && !m_alreadyCollected)
				{
					m_alreadyCollected = true;
				}

				lemon.flat.ButtonIcon skullIcon = m_coopClearScreen.m_skullIcon;
				// Boss button pulse: the border radius is 1.940703 plus 3 × a heartbeat curve
				// sampled over a 1.63 s cycle. Vertex updates are switched off while the four
				// sizes change and rebuilt once afterwards.
				if(skullIcon.lemonActive)
				{
					float heartbeatPeriod = 1.63f;
					float heartbeatTime = Mathf.Repeat(accumTime, heartbeatPeriod);
					float heartbeat = GamePrefabs.Get().hearbeatAnimation.Evaluate(heartbeatTime);
					float outCircleRadius = 1.940703f;
					float radius = outCircleRadius + heartbeat * 3f;
					float thicknessW = skullIcon.borderSquare.widthThickness;
					float thicknessH = skullIcon.borderSquare.heightThickness;
					skullIcon.borderSquare.updateVerticesOnPreopertyChange = false;
					skullIcon.borderSquare.inWidth  = radius;
					skullIcon.borderSquare.inHeight = radius;
					skullIcon.borderSquare.outWidth  = radius + thicknessW;
					skullIcon.borderSquare.outHeight = radius + thicknessH;
					skullIcon.borderSquare.MakeItCircle();
					skullIcon.borderSquare.UpdateVertices();
					skullIcon.borderSquare.updateVerticesOnPreopertyChange = true;
				}

				// Continue fires on a full Next or skull hold, on a speedrun level that doesn't
				// clear the world, on an auto-test Next input, or 4 s into a ShowLogo screen when
				// autoContinueAfterLogo is set.
				if((nextButton != null && nextButton.heldPercentage == 1f) ||
					m_coopClearScreen.m_skullIcon.heldPercentage == 1f ||
					(m_coopClearScreen.autoContinueToNextLevel && !m_worldCleared) ||
					(AutoTestManager.Get().AreWeAutoTesting() && AutoTestManager.Get().GetMenuInput(StageButtons.Type.Next)) ||
					(m_coopClearScreen.m_mode == CoopClearScreen.Mode.ShowLogo && m_coopClearScreen.autoContinueAfterLogo && accumTime > 4f))
				{
					bool isTheCreditsLevel = false;
					bool isTimeToOpenTheDoors = false;
					// The last level of the last world (or of the demo's world count) opens the
					// credits and then the menu instead of another level; with 3 worlds, this is
					// the final level of world index 2.
					if(GameMode.current == Game.coopWaves && !TestSettings.Get().trailerStageHowTo)
					{
						LevelSchedulerListWorlds levelScheduler = Game.coopWaves.levelScheduler as LevelSchedulerListWorlds;
						isTheCreditsLevel = levelScheduler.levelIndex == (levelScheduler.GetNumLevelsInWorld(levelScheduler.worldIndex) - 1);
						if(isTheCreditsLevel)
						{
							int indexChecker = Publishing.Get().content == Publishing.Content.DaDemo ? DaDemoSettings.Get().numWavesWorlds : levelScheduler.GetNumWorlds();
							isTimeToOpenTheDoors = levelScheduler.worldIndex == (indexChecker - 1);
						}
					}
					if(isTimeToOpenTheDoors)
					{
						CreditsScreen.Get().OpenCredits(false);
						GoToMenu();
						return ActionStatus.Stopped;
					}
					Game.onNewLevelStarts.Dispatch();
					// If levelIndex is not below numLevels, no transition is queued and the step
					// goes on to the retry and menu checks.
					if(levelIndex < GameMode.current.levelScheduler.numLevels)
					{
						if(m_worldCleared)
						{
							// After a cleared world, the palette slides to the next world's
							// palette unless it is locked.
							int nextWorldIndex = Game.coopWaves.levelSchedulerListWorlds.worldIndex + 1;
							PaletteName nextWorldPalette = Game.coopWaves.levelSchedulerListWorlds.GetWorldPalette(nextWorldIndex);
							if(!StyleManager.Get().lockPalette)
							{
								changeColorPalette.AddChangeRequestSpecific(ChangeColorPaletteAction.ChangeStyle.Slide, Vector3.right, new Vector2(5f, 0f), 0.6f, nextWorldPalette);
							}
						}
						if(m_coopClearScreen.m_mode == CoopClearScreen.Mode.ShowLogo)
						{
							for(int iPlayer = 0; iPlayer < PlayerManager.numPlayers; ++iPlayer)
							{
								if(!m_coopClearScreen.m_activePlayersBeforeFinish[iPlayer])
								{
									m_coopClearScreen.m_gameManagersSet.playerManager.allPlayers[iPlayer].SetMode(PlayerStats.Mode.Off);
								}
							}
						}
						if(!MusicManager.Get().IsCurrentSongInAnyList())
						{
							MusicManager.Get().NextSmooth(0.4f);
						}
						// Quick continue (speedrun with the world not cleared) snaps generation.
						// It loads the next level inside the slide, 0.2 s after the old level
						// starts leaving, and brings it in from 2 widths to the right. Otherwise
						// the level is loaded in the start stage.
						bool quickContinue = m_coopClearScreen.autoContinueToNextLevel && !m_worldCleared;
						Game.Get().startMode = Game.StartMode.FromMenu;
						m_coopClearScreen.m_gameManagersSet.scenarioArea.SetGenerateModeGenerate();
						Game.Get().quickStart = false;
						if(quickContinue)
						{
							Game.Get().quickStart = true;
							m_coopClearScreen.m_gameManagersSet.scenarioArea.SetGenerateModeSnap();
							m_coopClearScreen.m_bringNewLevel.Set(Vector3.right * scenarioArea.GetWidth() * 2f, Vector3.zero);
							m_coopClearScreen.m_bringNewLevel.time = 0.3f;
						}
						Game.Get().ResetObjects();
						List<PlayerStats> activePlayers = m_coopClearScreen.m_gameManagersSet.playerManager.activePlayers;
						int numActivePlayers = activePlayers.Count;
						for(int iPlayer = 0; iPlayer < numActivePlayers; ++iPlayer)
						{
							activePlayers[iPlayer].SetDiePosition();
						}
						// The replica slides 2 widths left in 0.3 s from wherever it is; width 10
						// sends it to x = −20, while the new level comes from +20.
						m_coopClearScreen.m_leaveOldLevel.Set(Vector3.left * scenarioArea.GetWidth() * 2f);
						m_coopClearScreen.m_rotateAction.timeMode = TimeMode.Real;
						m_coopClearScreen.m_leaveOldLevel.time = 0.3f;
						Vector3 newLevelStartPos = Vector3.right * scenarioArea.GetWidth() * 2f;
						m_coopClearScreen.m_bringNewLevel.Set(newLevelStartPos, Vector3.zero);
						m_coopClearScreen.m_bringNewLevel.time = 0.3f;
						ActionParallelList changeLevel = new ActionParallelList();
						changeLevel.Add(m_coopClearScreen.m_leaveOldLevel);
						if(quickContinue)
						{
							ActionList loadAndBringLevel = new ActionList();
							// Speedrun mode loads through the speedrun-specific level loader.
							if(GameMode.current == Game.coopWaves && Game.coopWaves.speedRunMode)
							{
								loadAndBringLevel.Add(Game.coopWaves.levelSchedulerListWorlds.LoadNextSpeedrunLevelAction());
							}
							else
							{
								loadAndBringLevel.Add(GameMode.current.levelScheduler.LoadNextLevelAction());
							}
							loadAndBringLevel.Add(new SetPositionAction(m_coopClearScreen.m_gameManagersSet.scenarioArea.transform, newLevelStartPos, true));
							loadAndBringLevel.Add(m_coopClearScreen.m_bringNewLevel);
							changeLevel.AddWithDelay(loadAndBringLevel, 0.2f);
						}
						changeLevel.Add(m_coopClearScreen.m_stageButtons.Hide());
						changeLevel.Add(m_coopClearScreen.m_skullIcon.Hide());
						// Runs after the slide: clear the add-ons, load the level unless it is
						// already loaded, put the icons back under the scenario at scale 1, hide
						// enemies, start the game, point the fast-forward manager at a start
						// action, then hide the replica.
						ActionParallelList startLevel = new ActionParallelList();
						startLevel.Add(AddOnManager.Get().DissapearAction());
						startLevel.Add(AddOnManager.Get().ClearAction());
						if(!quickContinue)
						{
							startLevel.Add(GameMode.current.levelScheduler.LoadNextLevelAction());
						}
						startLevel.Add(new SetScaleAction(AddOnManager.Get().iconsParent.transform, Vector3.one));
						startLevel.Add(new SetParentAction(AddOnManager.Get().iconsParent.transform, scenarioArea.transform));
						startLevel.Add(new EnemyManager.HideAllAction(m_coopClearScreen.m_gameManagersSet.enemyManager));
						startLevel.Add(Game.Get().StartGame());
						startLevel.Add(new FastForwardIconManager.SetTargetAction(Game.Get().StartGame()));
						startLevel.Add(new ActivateGameObject(scenarioArea.replica.gameObject, false));
						// Queued in order, so changeLevel completes before startLevel begins.
						m_coopClearScreen.m_caseFinishActions.Add(changeLevel);
						m_coopClearScreen.m_caseFinishActions.Add(startLevel);
						// In ShowLogo mode this hides the logo and winner square at once, resets
						// music pitch, and switches off players that weren't active when the
						// screen began. In other modes the world overlay is hidden immediately.
						if(m_coopClearScreen.m_mode == CoopClearScreen.Mode.ShowLogo)
						{
							m_coopClearScreen.m_logo.gameObject.SetActive(false);
							m_coopClearScreen.m_logo.winnerSquare.gameObject.SetActive(false);
							MusicManager.Get().pitchFactor = 1f;
							for(int iPlayer = 0; iPlayer < PlayerManager.numPlayers; ++iPlayer)
							{
								if(!m_coopClearScreen.m_activePlayersBeforeFinish[iPlayer])
								{
									startLevel.Add(new SetPlayerModeAction(PlayerManager.main.allPlayers[iPlayer], PlayerStats.Mode.Off));
								}
							}
							if(m_coopClearScreen.socialMediaIcons)
							{
								startLevel.Add(m_coopClearScreen.m_socialMediaInfo.Hide());
							}
						}
						else
						{
							m_coopClearScreen.m_showWorldClearedScreen.Hide().ExecuteNow();
						}
						GameStats.OnNextLevel(this);
						return ActionStatus.Stopped;
					}
				}

				// Retry hides the overlay first. Speedrun mode restarts the current world's first
				// speedrun level with the same slide; other modes restart this level in place.
				lemon.flat.ButtonIcon retryButton = m_coopClearScreen.m_stageButtons.GetButton(StageButtons.Type.Retry);
				if(retryButton != null && retryButton.heldPercentage == 1f)
				{
					m_coopClearScreen.m_showWorldClearedScreen.Hide().ExecuteNow();
					if(GameMode.current == Game.coopWaves && Game.coopWaves.speedRunMode)
					{
						if(!MusicManager.Get().IsCurrentSongInAnyList())
						{
							MusicManager.Get().NextSmooth(0.4f);
						}
						Game.Get().startMode = Game.StartMode.FromMenu;
						m_coopClearScreen.m_gameManagersSet.scenarioArea.SetGenerateModeGenerate();
						Game.Get().quickStart = false;
						Game.Get().ResetObjects();
						List<PlayerStats> activePlayers = m_coopClearScreen.m_gameManagersSet.playerManager.activePlayers;
						int numActivePlayers = activePlayers.Count;
						for(int iPlayer = 0; iPlayer < numActivePlayers; ++iPlayer)
						{
							activePlayers[iPlayer].SetDiePosition();
						}
						m_coopClearScreen.m_leaveOldLevel.Set(Vector3.left * scenarioArea.GetWidth() * 2f);
						m_coopClearScreen.m_rotateAction.timeMode = TimeMode.Real;
						m_coopClearScreen.m_leaveOldLevel.time = 0.3f;
						m_coopClearScreen.m_bringNewLevel.Set(Vector3.right * scenarioArea.GetWidth() * 2f, Vector3.zero);
						m_coopClearScreen.m_bringNewLevel.time = 0.3f;
						ActionParallelList changeLevel = new ActionParallelList();
						changeLevel.Add(m_coopClearScreen.m_leaveOldLevel);
						changeLevel.Add(m_coopClearScreen.m_bringNewLevel);
						changeLevel.Add(m_coopClearScreen.m_stageButtons.Hide());
						changeLevel.Add(m_coopClearScreen.m_skullIcon.Hide());
						changeLevel.Add(m_coopClearScreen.m_rankRotationLeave);
						ActionParallelList startLevel = new ActionParallelList();
						startLevel.Add(AddOnManager.Get().DissapearAction());
						startLevel.Add(AddOnManager.Get().ClearAction());
						startLevel.Add(Game.coopWaves.levelSchedulerListWorlds.GetLoadFirstSpeedrunLevelOfCurrentWorldAction());
						startLevel.Add(new SetScaleAction(AddOnManager.Get().iconsParent.transform, Vector3.one));
						startLevel.Add(new SetParentAction(AddOnManager.Get().iconsParent.transform, scenarioArea.transform));
						startLevel.Add(new EnemyManager.HideAllAction(m_coopClearScreen.m_gameManagersSet.enemyManager));
						startLevel.Add(Game.Get().StartGame());
						startLevel.Add(new ActivateGameObject(scenarioArea.replica.gameObject, false));
						m_coopClearScreen.m_caseFinishActions.Add(changeLevel);
						m_coopClearScreen.m_caseFinishActions.Add(startLevel);
						GameStats.OnNextLevel(this);
					}
					else
					{
						// In-place restart: snap generation and quick start, reset objects, return
						// the add-on icons, tick and rank to their usual parents, show the real
						// scenario and hide the replica. GenerateScreenClean then pre-creates
						// platforms under a pivot tilted 100° that rotates them in.
						Game.Get().startMode = Game.StartMode.Restart;
						m_coopClearScreen.m_gameManagersSet.scenarioArea.SetGenerateModeSnap();
						Game.Get().quickStart = true;
						Game.Get().ResetObjects();
						List<PlayerStats> activePlayers = m_coopClearScreen.m_gameManagersSet.playerManager.activePlayers;
						int numActivePlayers = activePlayers.Count;
						for(int iPlayer = 0; iPlayer < numActivePlayers; ++iPlayer)
						{
							activePlayers[iPlayer].SetDiePosition();
						}
						AddOnManager.Get().iconsParent.transform.parent = scenarioArea.transform;
						m_coopClearScreen.m_tickIcon.transform.parent = m_coopClearScreen.m_rotateNodeStamp.transform;
						m_coopClearScreen.m_scoreRank.transform.parent = m_coopClearScreen.m_rotateNodeScoreRank.transform;
						scenarioArea.ActivateRenderers().ExecuteNow();
						scenarioArea.replica.gameObject.SetActive(false);
						m_coopClearScreen.GenerateScreenClean(false, true, true);
						m_coopClearScreen.m_rotateAction.timeMode = TimeMode.Real;
						m_coopClearScreen.m_restorePlatformsProperties.timeMode = TimeMode.Real;
						// The stamp or the rank leaves depending on mode: trials uses the rank,
						// and waves uses it only in speedrun mode.
						ActionParallelList clearLevel = new ActionParallelList();
						clearLevel.Add(m_coopClearScreen.m_rotateAction);
						if(Game.coopWaves == GameMode.current)
						{
							if(Game.coopWaves.speedRunMode)
							{
								clearLevel.Add(m_coopClearScreen.m_rankRotationLeave);
							}
							else
							{
								clearLevel.Add(m_coopClearScreen.m_stampRotationLeave);
							}
						}
						else if(Game.trialsSingle == GameMode.current)
						{
							clearLevel.Add(m_coopClearScreen.m_rankRotationLeave);
						}
						clearLevel.Add(m_coopClearScreen.m_stageButtons.Hide());
						if(m_coopClearScreen.m_skullIcon.gameObject.activeInHierarchy)
						{
							clearLevel.Add(m_coopClearScreen.m_skullIcon.Hide());
						}
						clearLevel.Add(new ScaleInterpolation(AddOnManager.Get().iconsParent.transform, Vector3.one, 0.5f, Ease.InOutQuad));
						clearLevel.Add(new EnemyManager.HideAllAction(m_coopClearScreen.m_gameManagersSet.enemyManager));
						m_coopClearScreen.m_caseFinishActions.Add(clearLevel);
						// Rigidbodies are restored only after the clear animation; then the retry
						// event runs and the game starts.
						m_coopClearScreen.m_caseFinishActions.Add(m_coopClearScreen.m_restorePlatformsProperties);
						m_coopClearScreen.m_caseFinishActions.Add(CoopClearScreen.s_levelRetryEvent);
						m_coopClearScreen.m_caseFinishActions.Add(Game.Get().StartGame());
						GameStats.OnMatchRestarted(false, this);
					}
					return ActionStatus.Stopped;
				}

				lemon.flat.ButtonIcon menuButton = m_coopClearScreen.m_stageButtons.GetButton(StageButtons.Type.Menu);
				// With ducking off, holding Menu fades the game experience: a hold of 0.25 gives
				// 0.75, and a full hold gives 0.
				if(!CoopClearScreen.duckVolumeOnFinishLevel)
				{
					MusicManager.gamePlayExperience = Mathf.Clamp01(1f - menuButton.heldPercentage);
				}
				bool isTrailerShowing = m_coopClearScreen.m_fullScreenMoviePlayer != null && m_coopClearScreen.m_fullScreenMoviePlayer.gameObject.activeSelf;
				// Leaves to the menu when the trailer is showing, on a full Menu hold, on Escape
				// in ShowLogo mode, or when a test-event or showcase-demo build asks to return
				// automatically.
				if(isTrailerShowing ||
					(menuButton != null && menuButton.heldPercentage >= 1f) ||
					(m_coopClearScreen.m_mode == CoopClearScreen.Mode.ShowLogo && Input.GetKeyDown(KeyCode.Escape)) ||
					((Publishing.Get().content == Publishing.Content.TestEvent || (Publishing.Get().content == Publishing.Content.DaDemo && DaDemoSettings.Get().content == DaDemoSettings.Content.ShowCaseEvent)) && TestEventManager.Get().ShouldAutoGoToMenu()))
				{
					GoToMenu();
					return ActionStatus.Stopped;
				}
				return ActionStatus.Started;
			}

			/// <summary>
			/// Builds the leave-to-menu transition. It hides the mode's overlay, returns the icons
			/// to their usual parents, rotates active enemies away, turns the stamp or rank out,
			/// and hides the buttons and trailer. The menu transition starts 0.1 s in, followed by
			/// the game menu, and platform rigidbodies are restored afterwards.
			/// </summary>
			private void GoToMenu()
			{
				ScenarioArea scenarioArea = m_coopClearScreen.m_gameManagersSet.scenarioArea;
				if(!MusicManager.Get().IsCurrentSongInAnyList())
				{
					MusicManager.Get().NextSmooth(1.2f);
				}
				if(m_coopClearScreen.socialMediaIcons && m_coopClearScreen.m_mode == CoopClearScreen.Mode.ShowLogo)
				{
					m_coopClearScreen.m_socialMediaInfo.Hide().Execute();
				}
				if(m_coopClearScreen.m_mode == CoopClearScreen.Mode.ShowLogo)
				{
					m_coopClearScreen.m_logo.gameObject.SetActive(false);
					m_coopClearScreen.m_logo.winnerSquare.gameObject.SetActive(false);
					MusicManager.Get().pitchFactor = 1f;
				}
				if(m_coopClearScreen.m_mode == CoopClearScreen.Mode.FinishLevel)
				{
					m_coopClearScreen.m_showWorldClearedScreen.Hide().ExecuteNow();
				}
				Game.Get().startMode = Game.StartMode.FromMenu;
				Game.Get().ResetObjects();
				AddOnManager.Get().iconsParent.transform.parent = scenarioArea.transform;
				if(m_coopClearScreen.m_mode == CoopClearScreen.Mode.FinishLevel)
				{
					m_coopClearScreen.m_tickIcon.transform.parent = m_coopClearScreen.m_rotateNodeStamp.transform;
				}
				m_coopClearScreen.m_scoreRank.transform.parent = m_coopClearScreen.m_rotateNodeScoreRank.transform;
				scenarioArea.ActivateRenderers().ExecuteNow();
				scenarioArea.replica.gameObject.SetActive(false);
				// Only enemies are rotated away here; platforms stay where they are.
				m_coopClearScreen.GenerateScreenClean(true, false, false);
				ActionList goMenuAction = new DelayedAction(new GoMenuTransitionAction(Intro.Get().animatedTitleLogo, Game.playerManager.allPlayers, GoMenuTransitionAction.ComeFrom.Game), 0.1f);
				goMenuAction.Add(GameMenu.GetAction());
				ActionParallelList leaveLevel = new ActionParallelList();
				leaveLevel.Add(new ScaleInterpolation(AddOnManager.Get().iconsParent.transform, Vector3.one, 0.5f, Ease.InQuad));
				leaveLevel.Add(m_coopClearScreen.m_rotateAction);
				leaveLevel.Add(m_coopClearScreen.m_rotateAction);
				if(Game.coopWaves == GameMode.current)
				{
					if(Game.coopWaves.speedRunMode)
					{
						leaveLevel.Add(m_coopClearScreen.m_rankRotationLeave);
					}
					else
					{
						leaveLevel.Add(m_coopClearScreen.m_stampRotationLeave);
					}
				}
				else if(Game.trialsSingle == GameMode.current)
				{
					leaveLevel.Add(m_coopClearScreen.m_rankRotationLeave);
				}
				leaveLevel.Add(m_coopClearScreen.m_stageButtons.Hide());
				if(m_coopClearScreen.m_skullIcon.gameObject.activeInHierarchy)
				{
					leaveLevel.Add(m_coopClearScreen.m_skullIcon.Hide());
				}
				leaveLevel.Add(new EnemyManager.HideAllAction(m_coopClearScreen.m_gameManagersSet.enemyManager));
				leaveLevel.Add(Game.Get().Deactivate());
				leaveLevel.Add(AddOnManager.Get().ClearAction());
				if(m_coopClearScreen.m_fullScreenMoviePlayer != null && m_coopClearScreen.m_fullScreenMoviePlayer.gameObject.activeSelf)
				{
					leaveLevel.Add(new ActivateGameObject(m_coopClearScreen.m_fullScreenMoviePlayer.gameObject, false));
				}
				leaveLevel.Add(goMenuAction);
				m_coopClearScreen.m_rotateAction.timeMode = TimeMode.Real;
				m_coopClearScreen.m_restorePlatformsProperties.timeMode = TimeMode.Real;
				m_coopClearScreen.m_caseFinishActions.Add(leaveLevel);
				m_coopClearScreen.m_caseFinishActions.Add(m_coopClearScreen.m_restorePlatformsProperties);
				GameStats.OnMatchAbort(false, this);
			}

			/// <summary>
			/// Stops pool pre-generation and, for a cleared world, releases the overlay's palette
			/// registrations; OnStop only stops pre-generation.
			/// </summary>
			protected override void OnFinish()
			{
				PoolPreloadManager.Get().generateEnabled = false;
				if(m_worldCleared)
				{
					m_coopClearScreen.m_showWorldClearedScreen.RemoveElementsFromColorPaletteChange();
				}
			}

			protected override void OnStop()
			{
				PoolPreloadManager.Get().generateEnabled = false;
			}

			/// <summary>
			/// Cancels the hold on every stage button other than the given one. Cancelling Next
			/// also cancels the skull button, which takes Next's place before a boss.
			/// </summary>
			protected void AbortOtherButtonsPress(lemon.flat.ButtonIcon button)
			{
				lemon.flat.ButtonIcon nextButton = m_coopClearScreen.m_stageButtons.GetButton(StageButtons.Type.Next);
				lemon.flat.ButtonIcon retryButton = m_coopClearScreen.m_stageButtons.GetButton(StageButtons.Type.Retry);
				lemon.flat.ButtonIcon menuButton = m_coopClearScreen.m_stageButtons.GetButton(StageButtons.Type.Menu);
				if(nextButton != null && nextButton != button)
				{
					nextButton.AbortPress();
					m_coopClearScreen.m_skullIcon.AbortPress();
				}
				if(retryButton != null && retryButton != button)
				{
					retryButton.AbortPress();
				}
				if(menuButton != null && menuButton != button)
				{
					menuButton.AbortPress();
				}
			}
		}

		/// <summary>
		/// Returns true in any mode except single trials.
		/// </summary>
		protected class ModeWavesOrTrialsConditionAction : ConditionalAction
		{
			public ModeWavesOrTrialsConditionAction (Action actionA, Action actionB) : base(actionA, actionB)
			{
			}
			
			protected override bool ConditionCheck()
			{
				return GameMode.current != Game.trialsSingle;
			}
		}

		protected class StampOrRankConditionAction : ConditionalAction
		{
			public StampOrRankConditionAction (Action actionA, Action actionB) : base(actionA, actionB)
			{
			}
			
			/// <summary>
			/// Returns true when the world index is negative. Otherwise it returns false in trials
			/// and on the last level of a world in speedrun mode, the same cases in which OnStart
			/// shows the score rank.
			/// </summary>
			protected override bool ConditionCheck()
			{
				LevelSchedulerListWorlds levelSchedulerList = Game.coopWaves.levelSchedulerListWorlds;
				int worldToCheckInt = levelSchedulerList.worldIndex;
				if(worldToCheckInt >= 0)
				{
					bool isLevelcleared = levelSchedulerList.levelIndex == (levelSchedulerList.GetNumLevelsInWorld(worldToCheckInt) - 1);
					return (GameMode.current == Game.coopWaves) && (!Game.coopWaves.speedRunMode || !isLevelcleared);
				}
				else
				{
					return true;
				}
			}
		}

		protected class WorldClearedOrNotConditionAction : ConditionalAction
		{
			public WorldClearedOrNotConditionAction (Action actionA, Action actionB) : base(actionA, actionB)
			{
			}
			
			/// <summary>
			/// True on the last level of the current world in coop waves, e.g. level index 5 of 6;
			/// false in every other mode.
			/// </summary>
			protected override bool ConditionCheck()
			{
				if(GameMode.current == Game.coopWaves)
				{
					LevelSchedulerListWorlds levelSchedulerList = Game.coopWaves.levelSchedulerListWorlds;
					return levelSchedulerList.levelIndex == (levelSchedulerList.GetNumLevelsInWorld(levelSchedulerList.worldIndex) - 1);
				}
				else
				{
					return false;
				}
			}
		}

		protected class SpeedrunModeConditionAction : ConditionalAction
		{
			public SpeedrunModeConditionAction (Action actionA, Action actionB) : base(actionA, actionB)
			{
			}
			
			protected override bool ConditionCheck()
			{
				return (GameMode.current == Game.coopWaves) && Game.coopWaves.speedRunMode;
			}
		}

		protected class IsNextLevelBossConditionAction : ConditionalAction
		{
			public IsNextLevelBossConditionAction (Action actionA, Action actionB) : base(actionA, actionB)
			{
			}
			
			/// <summary>
			/// True when the level about to load exists and is a boss.
			/// </summary>
			protected override bool ConditionCheck()
			{
				return (LevelManager.expected != null) && (LevelManager.expected.isBoss);
			}
		}

		protected class IsTimeToShowTheTrailerAction : ConditionalAction
		{
			public IsTimeToShowTheTrailerAction (Action actionA, Action actionB) : base(actionA, actionB)
			{
			}
			
			/// <summary>
			/// True in the store demo once the next world's number is not below the demo's world
			/// count; with 2 demo worlds, finishing world index 1 gives 2, so the trailer shows.
			/// </summary>
			protected override bool ConditionCheck()
			{
				int worldIndex = (GameMode.current.levelScheduler as LevelSchedulerListWorlds).worldIndex + 1;
				return (Publishing.Get().content == Publishing.Content.DaDemo) && 
					(DaDemoSettings.Get().content == DaDemoSettings.Content.Store) &&
						!(worldIndex < DaDemoSettings.Get().numWavesWorlds);
			}
		}

		/// <summary>
		/// Knocks every scenario platform loose and sends it along −z.
		/// </summary>
		public class ThrowAwayPlatformsAction : ActionParallelList
		{
			private CoopClearScreen m_coopClearScreen;
			
			public ThrowAwayPlatformsAction(CoopClearScreen coopClearScreen) : base()
			{
				m_coopClearScreen = coopClearScreen;
			}
			
			/// <summary>
			/// Rebuilt on each start from the current platforms. Each platform is unpinned, given a
			/// transparent back face and made non-kinematic, then moved by a random 2.2 to 3.2
			/// scenario widths over 1 s. Distances are divided by the scale of the scenario's
			/// parent, or by its own scale when it has none; width 10 at scale 0.5 gives 44 to 64.
			/// With no platforms the list stays empty.
			/// </summary>
			protected override void OnStart()
			{
				Clear();
				ScenarioArea scenarioArea = m_coopClearScreen.m_gameManagersSet.scenarioArea; 
				List<Platform> platforms = scenarioArea.c_scenarioPlatforms.GetPlatforms();
				int numPlatforms = platforms.Count;
				float width = scenarioArea.GetWidth();
				if(numPlatforms > 0)
				{
					for(int iPlatform = 0; iPlatform < numPlatforms; ++iPlatform)
					{
						platforms[iPlatform].UnPin();
						platforms[iPlatform].twoSidedMesh.SetRearTransparent();
						platforms[iPlatform].GetComponent<Rigidbody>().isKinematic = false;
						float worldScale = scenarioArea.transform.localScale.x;
						if(scenarioArea.transform.parent != null)
						{
							worldScale = scenarioArea.transform.parent.localScale.x;
						}
						float mul = 1f / worldScale;
						float minDist = width * 2.2f * mul;
						float maxDist = width * 3.2f * mul;
						Add(new PositionInterpolation(platforms[iPlatform].transform, platforms[iPlatform].transform.position - Vector3.forward * Random.Range(minDist, maxDist), 1f, Ease.Explosion));
					}
				}
				base.OnStart();
			}
		}

		/// <summary>
		/// One-step action: in competitive modes it hands the first winning square to the logo,
		/// then stops; in other modes it does nothing.
		/// </summary>
		public class PassPowToTitle : Action
		{
			private CoopClearScreen coopClearScreen;
			
			public PassPowToTitle(CoopClearScreen coopClearScreen)
			{
				this.coopClearScreen = coopClearScreen;
			}
			
			protected override ActionStatus Step()
			{
				if(GameMode.current.isCompetitive)
				{
					WinerSquare winnerSquare = Game.Get().GetWinningSquares()[0];
					this.coopClearScreen.m_logo.SetPow(winnerSquare);
				}
        
				return ActionStatus.Stopped;
			}
		}

		/// <summary>
		/// Returns the first instance created, or null before Create.
		/// </summary>
		public static CoopClearScreen Get() 
		{
			return ms_instance;
		}
    
		/// <summary>
		/// Builds an instance and starts its staged load; only the first instance becomes the
		/// shared one.
		/// </summary>
		public static CoopClearScreen Create(Mode mode, GameManagersSet gameManagersSet)
		{
			CoopClearScreen result = new CoopClearScreen(mode, gameManagersSet); 
			if(ms_instance == null)
			{
				ms_instance = result;
			}
			return result;
		}
    
		/// <summary>
		/// Loading runs as a coroutine across frames, so most fields stay null until
		/// ParallelLoadManager is told CoopClearScreen is loaded.
		/// </summary>
		private CoopClearScreen(Mode mode, GameManagersSet gameManagersSet)
		{
			m_gameManagersSet = gameManagersSet;
			m_mode = mode;
			new CoroutineAction(ParallelLoad()).Execute();
		}

		/// <summary>
		/// Builds the screen over several frames, yielding between groups of object creation, and
		/// assembles the action chain. The intro, the update stage and the finish stage are added
		/// to this list in that order, and the last step reports the item as loaded.
		/// </summary>
		private IEnumerator ParallelLoad()
		{
			LemonObject icon = null;
			switch(m_mode)
			{
			// FinishLevel gets a tick stamp in the special colour. Its renderers stay off until
			// stampAction turns them on, and its two rectangles follow palette changes.
			case Mode.FinishLevel:				
				m_tickIcon = TickIcon.GenerateObject();
				m_tickIcon.transform.position = new Vector3(0,0,0);
				m_tickIcon.SetColor(StyleManager.Get().GetSpecialColor());
				m_tickIcon.activateRenderers = false;
				m_tickIcon.Show().Execute();
				List<Renderer> rendererList = new List<Renderer>();
				rendererList.Add(m_tickIcon.m_rectangleA.GetComponent<Renderer>());
				rendererList.Add(m_tickIcon.m_rectangleB.GetComponent<Renderer>());
				ChangeColorPaletteAction.Get().AddRenderersShader(rendererList, Palette.ColorType.Special);
				icon = m_tickIcon;
				break;
			// ShowLogo gets a hidden title logo plus an optional social panel, promo image and
			// promo caption, each attached to the main camera.
			case Mode.ShowLogo:
				m_logo = FlatHeroesTitle.GenerateGameObject();
				m_logo.powScaleFactor = 0.3f;
				m_logo.gameObject.SetActive(false);
				m_logo.winnerSquare.gameObject.SetActive(false);
				icon = m_logo;

				if(socialMediaIcons)
				{
					m_socialMediaInfo = SocialMediaInfo.GenearateGameObject();
					m_socialMediaInfo.productName = "FlatHeroes";
					m_socialMediaInfo.transform.SetParentAndReset(Camera.main.transform);
					m_socialMediaInfo.transform.localPosition = new Vector3(-4.16f, -3.94f, 18f);
					m_socialMediaInfo.transform.localScale = Vector3.one * 0.4f;
				}
      
				if(promoImageResource != null && promoImageResource != string.Empty)
				{
					m_textureFrame = TextureFrame.GenerateGameObject(promoImageResource);
					m_textureFrame.transform.SetParentAndReset(Camera.main.transform);
					m_textureFrame.transform.localPosition = fromCameraImagePos;
					m_textureFrame.GenerateFadeMovementShow3(0.4f, 0.2f, Ease.OutQuad, Ease.Explosion, Vector3.up * 0.2f);
					m_textureFrame.color = new Color(1f,1f,1f,0f);
				}
      
				if(promoText != null && promoText != string.Empty)
				{
					m_promoTextObject = TextObject.GenerateObject(FontType.CorbertRegular);
					m_promoTextObject.name = "promoText";
					m_promoTextObject.text = promoText;
					m_promoTextObject.textMesh.alignment = TextAlignment.Left;
					m_promoTextObject.textMesh.anchor = TextAnchor.MiddleCenter;
					m_promoTextObject.transform.SetParentAndReset(Camera.main.transform);
					m_promoTextObject.transform.localPosition = fromCameraTextPos;
					m_promoTextObject.transform.localScale = new Vector3(0.06f,0.06f,1f);
					m_promoTextObject.SetOpaqueColor(StyleManager.currentPalette.special);
					m_promoTextObject.GenerateFadeMovementShow3(0.2f, 0.2f, Ease.OutQuad, Ease.OutQuad, Vector3.up * 0.2f);
				}
				break;
			}
      yield return null;
      // Puts the stamp pivot at the scenario's bottom edge, half the height down; the icon hangs
      // from it, so the stamp swings in as the pivot rotates.
      m_rotateNodeStamp = new GameObject("Rotate Stamp Node");
      m_rotateNodeStamp.transform.position = Vector3.down * m_gameManagersSet.scenarioArea.GetHeight() * 0.5f;
      if(icon != null) icon.transform.parent = m_rotateNodeStamp.transform;
      m_rotateNodeStamp.transform.Rotate(Vector3.right * 50f);

      m_rotateNodeScoreRank = new GameObject("rotateNodeScoreRank");
      m_rotateNodeScoreRank.transform.position = Vector3.down * m_gameManagersSet.scenarioArea.GetHeight() * 0.5f;
      // Stamp reveal: renderers on, the pivot swings from 100° to 0 in 0.6 s of real time, and the
      // tick sound plays 0.3 s in, using the effect chosen in OnStart.
      ActionParallelList stampAction = new ActionParallelList();
      stampAction.Add(new LemonObject.ActivateObjectRenderer(icon, true));
      Action stampRotation = new RotationInterpolation(m_rotateNodeStamp.transform, Vector3.right * 100f, Vector3.zero, 0.6f, Ease.InQuartic);
      stampRotation.timeMode = TimeMode.Real;
      stampAction.Add(stampRotation);
		  m_tickSoundAction = new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.TickStamp1);
      stampAction.AddWithDelay(new ExecuteAction(m_tickSoundAction), 0.3f);
      yield return null;

      //STAGE BUTTONS:
      m_stageButtons = new StageButtons(7);
      m_stageButtons.SetTimeMode(TimeMode.Real);
      m_stageButtons.SetMode(lemon.flat.ButtonIcon.Mode.Hold);
      m_stageButtons.SetUseColorReact(true);
	  // Controller changes re-pick the button icons while the screen is active.
	  GamePad.onControllerConected.Subscribe(OnControllerChanged);
	  GamePad.onControllerDisconected.Subscribe(OnControllerChanged);

	  yield return null;

      //THE SKULL ICON
	  LemonObject bossIcon = SkullIcon.GenerateGameObject(); 
	  bossIcon.transform.localScale = Vector3.one * 1.5f;
      m_skullIcon = lemon.flat.ButtonIcon.GenerateGameObject("Next");
      m_skullIcon.name = "skull button icon";
      m_skullIcon.color = StyleManager.currentPalette.attack;
      m_skullIcon.SetTimeMode(TimeMode.Real);
      m_skullIcon.mode = lemon.flat.ButtonIcon.Mode.Hold;
      m_skullIcon.holdTime = 1.0f;
	  ChangeColorPaletteAction.Get().AddLemonObject(m_skullIcon, Palette.ColorType.Attack);
	  m_skullIcon.useReactColor = true;
      m_skullIcon.gameObject.SetActive(false);
      
	  lemon.flat.ButtonIcon.Symbol bossSymbol = m_skullIcon.AddObjectSymbol(bossIcon, InterfaceManager.IconSet.Custom); 
      bossSymbol.symbolOffset = Vector3.up * 0.1f;

      yield return null;

	  // The score rank is loaded from Resources, shown once to initialise it, then parented to its
	  // pivot and hidden until OnStart needs it.
	  ScoreRank scoreRank = Resources.Load("scoreRank", typeof(ScoreRank)) as ScoreRank;
	  m_scoreRank = Object.Instantiate(scoreRank, Vector3.zero, Quaternion.identity) as ScoreRank;
	  m_scoreRank.Init();
	  m_scoreRank.SetColor(StyleManager.Get().GetSpecialColor());
	  m_scoreRank.show.Execute();
      m_scoreRank.transform.parent = m_rotateNodeScoreRank.transform;
	  m_scoreRank.gameObject.SetActive(false);

	  yield return null;

      m_rotateAction = new ActionParallelList();
      m_restorePlatformsProperties = new ActionParallelList();
      
      // Intro order: set the menu state, stop the game, hide the HUD except in FinishLevel, wait
      // 0.2 s, reveal the stamp or rank, check unlocks, and in FinishLevel pick the follow-up
      // screen.
      m_intro = new StampAnimation();
      Add(m_intro);
      m_intro.Add(new Game.SetStateAction(Game.State.Menu));
      m_intro.Add(Game.Get().GetStopGameAction());
      switch(m_mode)
      {
        case Mode.ClearLevel:
        case Mode.ShowLogo:
          m_intro.Add(Game.gameHUD.DeactiveAction());
          break;
      }
      m_intro.Add(new WaitAction(0.2f));
      // Add-on icons grow to 1.6× from their current scale and, where this full list is used, move
      // 6 units right.
      ActionParallelList sendAwayAddons = new ActionParallelList();
      m_sendAwayAddons = new ScaleInterpolation(AddOnManager.Get().iconsParent.transform, Vector3.one * 1.6f, 0.5f, Ease.OutBack);
      m_sendAwayAddons.useCurrentValueAsStart = true;
      sendAwayAddons.Add(m_sendAwayAddons);
      sendAwayAddons.Add(new PositionInterpolationRelative(AddOnManager.Get().iconsParent.transform, Vector3.right * 6f, 0.5f, Ease.Explosion));
      // Reaction played after the reveal: platforms are thrown, both controller rotors rumble, the
      // mode-specific scenario effect plays, and players are gathered on the centre.
      ActionParallelList stampReaction = new ActionParallelList();
      stampReaction.Add(new ThrowAwayPlatformsAction(this));
      stampReaction.Add(new VibrateAllActivePlayersController(VibrateRotor.Strong, 1f, 1f, 0.15f, Ease.Linear));
      stampReaction.Add(new VibrateAllActivePlayersController(VibrateRotor.Weak, 1f, 1f, 0.15f, Ease.Linear));
      m_placeOnCenter = new PlacePlayersOnCenter(m_gameManagersSet.playerManager);
      switch(m_mode)
      {
        // FinishLevel uses only the scaling of the add-on icons; ClearLevel also moves them.
        case Mode.FinishLevel:
          stampReaction.Add(m_gameManagersSet.scenarioArea.GetImpactAction());
          stampReaction.Add(m_sendAwayAddons);
          m_placeOnCenter.moveTime = 0.2f;
          m_placeOnCenter.downOffset = -0.9f;
          break;
        case Mode.ClearLevel:
          stampReaction.Add(m_gameManagersSet.scenarioArea.GetImpactAction());
          stampReaction.Add(sendAwayAddons);
          m_placeOnCenter.moveTime = 0.2f;
          m_placeOnCenter.downOffset = -0.9f;
          break;
        // ShowLogo clears the scenario, lowers music pitch to 0.8 in 0.2 s, and staggers the
        // social panel, caption and image. The how-to trailer setting delays the promo items by
        // 2.8 s and raises the platform impact factor from 0.6 to 0.8.
        case Mode.ShowLogo:
		  float platformsImpactFactor = 0.6f;
		  if(TestSettings.Get().trailerStageHowTo)
		  {
			platformsImpactFactor = 0.8f;
		  }
          stampReaction.Add(m_gameManagersSet.scenarioArea.GenerateClearAction(0.6f, platformsImpactFactor, Ease.Explosion));
          stampReaction.Add(sendAwayAddons);
          stampReaction.Add(new MusicManager.MusicGamePitchFactorInterpolation(0.2f, 0.8f, Ease.InQuad));
		  float textDelay = 0f;
		  if(TestSettings.Get().trailerStageHowTo)
		  {
			textDelay = 2.8f;
		  }
		  if(socialMediaIcons)
		  {
			stampReaction.AddWithDelay(m_socialMediaInfo.Show(), 0.4f);
		  }
		  if(promoImageResource != null && promoImageResource != string.Empty)
		  {
		    stampReaction.AddWithDelay(m_textureFrame.Show(), textDelay + 0.8f);
		  }
		  if(promoText != null && promoText != string.Empty)
		  {
			stampReaction.AddWithDelay(m_promoTextObject.Show(), textDelay + 0.65f);
		  }
		  m_placeOnCenter.mode = PlacePlayersOnCenter.Mode.All;
		  m_placeOnCenter.moveTime = 0.2f;
		  m_placeOnCenter.downOffset = 0f;
		  m_placeOnCenter.overrideSpaceBetweenPlayers = 0.4f;
          break;
      }
      stampReaction.Add(m_placeOnCenter);
      yield return null;
      
      GameObject scenarioReplica = m_gameManagersSet.scenarioArea.replica.gameObject;
      m_moveAwayPlayform = new ActionParallelList();
      m_moveAwayPlayform.Add(new PositionInterpolation(scenarioReplica.transform, Vector3.zero, 0.4f, Ease.InQuad));
      // The leave and bring interpolations are built once here; the update stage retargets them
      // each time the level changes.
      m_leaveOldLevel = new PositionInterpolation(scenarioReplica.transform, Vector3.zero, 0.3f, Ease.InQuad);
      m_leaveOldLevel.useCurrentValueAsStart = true;
      m_bringNewLevel = new PositionInterpolation(m_gameManagersSet.scenarioArea.transform, Vector3.zero, 0.3f, Ease.OutQuad);
      m_bringNewLevel.timeMode = TimeMode.Real;
		
      ActionParallelList scoreRankAppear = new ActionParallelList();
	  // The rank pivot swings from 100° to 0 in 0.6 s of real time.
	  Action appearRank = new RotationInterpolation(m_rotateNodeScoreRank.transform, Vector3.right * 100f, Vector3.zero, 0.6f, Ease.InQuartic);
	  appearRank.timeMode = TimeMode.Real;
      scoreRankAppear.Add(appearRank);
      m_rotateNodeScoreRank.transform.Rotate(Vector3.right * 120f);

      // The stamp and rank leave by swinging from 0 to −100°.
      m_stampRotationLeave = new RotationInterpolation(m_rotateNodeStamp.transform, Vector3.zero, Vector3.left * 100f, 0.6f, Ease.InQuartic);
	  m_stampRotationLeave.timeMode = TimeMode.Real;
      m_rankRotationLeave = new RotationInterpolation(m_rotateNodeScoreRank.transform.transform, Vector3.zero, Vector3.left * 100f, 0.6f, Ease.InQuartic);
	  m_rankRotationLeave.timeMode = TimeMode.Real;

      // ClearLevel shows no stamp, so its branch only plays the reaction. ShowLogo also passes the
      // winner square to the logo after the stamp.
      ActionList stampAppear = new ActionList();
      switch(m_mode)
      {
        case Mode.ShowLogo:
          stampAppear.Add(stampAction);
          stampAppear.Add(new PassPowToTitle(this));
          break;
        case Mode.FinishLevel:
          stampAppear.Add(stampAction);
          break;
      }
      stampAppear.Add(stampReaction);
      // The intro watches stampAction to time its hook calls.
      m_intro.actualAnimation = stampAction;

      // The rank branch shares the same reaction instance with the stamp branch.
      ActionList rankAppear = new ActionList();
      rankAppear.Add(scoreRankAppear);
      rankAppear.Add(stampReaction);
      rankAppear.Add(m_scoreRank.RankAnimation(0));

      // stampAppear is passed first and rankAppear second; StampOrRankConditionAction decides
      // between them.
      StampOrRankConditionAction scoreAppearAction = new StampOrRankConditionAction(stampAppear, rankAppear);
		  m_intro.Add(scoreAppearAction);
		
		  m_intro.Add(UnlockableManager.checkUnlocksAndShowMessageAction);
		
		// Store demo with the end video: a full-screen trailer that mutes the music and blocks
		// auto-play while shown, and restores both when hidden.
		if (Publishing.Get().content == Publishing.Content.DaDemo &&
			DaDemoSettings.Get().content == DaDemoSettings.Content.Store &&
			DaDemoSettings.Get().showVideoAtTheEnd
			)
		{
			m_fullScreenMoviePlayer = FullScreenPlayer.GenerateGameObject();
			m_fullScreenMoviePlayer.movieToPlay = PromotionPrefabs.Get().trailerMovie;
			m_fullScreenMoviePlayer.Init();
			m_fullScreenMoviePlayer.gameObject.SetActive(false);
			m_recoverVolumenAfterTrailer = new MusicManager.MusicGameVolumeInterpolation(1f, 0.4f, Ease.OutQuad);
			m_fullScreenMoviePlayer.onShowTrailer.Add(new MusicManager.MusicGameVolumeInterpolation(0f, 0.4f, Ease.OutQuad));
			m_fullScreenMoviePlayer.onShowTrailer.Add(new DelegateAction(TestEventManager.Get().AvoidAutoPlayMovie));
			m_fullScreenMoviePlayer.onHideTrailer.Add(m_recoverVolumenAfterTrailer);
			m_fullScreenMoviePlayer.onHideTrailer.Add(new DelegateAction(TestEventManager.Get().AllowAutoPlayMovie));
			m_fullScreenMoviePlayer.SetShowTimeMode(TimeMode.Real);
			m_fullScreenMoviePlayer.SetHideTimeMode(TimeMode.Real);
			yield return null;
		}
		
      if(m_mode == Mode.FinishLevel)
      {
		  // FinishLevel follow-up. In speedrun, or on a level that doesn't clear the world, the
		  // skull button shows before a boss and then the stage buttons appear. On a world's last
		  // level outside speedrun, the HUD and add-ons go, the world overlay plays, and after 0.5
		  // s the buttons appear (or, in the store demo, the trailer).
		  ActionParallelList removeWorld = new ActionParallelList();
		  m_showWorldClearedScreen = new ShowWorldClearedScreen(m_tickIcon, this);
		  removeWorld.Add(Game.gameHUD.DeactiveAction());
		  removeWorld.Add(AddOnManager.Get().DissapearAction());
		  removeWorld.AddWithDelay(m_showWorldClearedScreen, 0.1f);

    	  ActionList showWorldClearedScreen = new ActionList();
    	  showWorldClearedScreen.Add(removeWorld);
    	  showWorldClearedScreen.Add(new WaitAction(0.5f));
    	  if (Publishing.Get().content == Publishing.Content.DaDemo &&
    	      DaDemoSettings.Get().content == DaDemoSettings.Content.Store &&
    	      DaDemoSettings.Get().showVideoAtTheEnd
    	     )
    	  {
	        showWorldClearedScreen.Add(new IsTimeToShowTheTrailerAction(
	          new ActivateAndShowAction(m_fullScreenMoviePlayer), m_stageButtons.Show()
	        ));
		  }
		  else
		  {
    	    showWorldClearedScreen.Add(m_stageButtons.Show());
		  }
    	  ActionList showBossButton = new ActionList();
    	  showBossButton.Add(new IsNextLevelBossConditionAction(m_skullIcon.Show(), null));
    	  showBossButton.Add(m_stageButtons.Show());
    	  Action comeFrom = new SpeedrunModeConditionAction(showBossButton, showWorldClearedScreen);
    	  m_intro.Add(new WorldClearedOrNotConditionAction(comeFrom, showBossButton));
    	
    	  // The update stage gets the world-cleared flag from the same last-level test.
    	  Add(new WorldClearedOrNotConditionAction(new UpdateAction(this, true), new UpdateAction(this, false)));
      }
      else
      {
        Add(new UpdateAction(this, false));
      }
      // Finish stage: the transition queued by the update stage plays alongside hiding the palette
      // loaders.
      ActionParallelList finishAnimation = new ActionParallelList();
      m_caseFinishActions = new ActionList();
      finishAnimation.Add(m_caseFinishActions);
      finishAnimation.Add(ChangePaletteHelper.Get().GetHideLoadersAction());
      Add(finishAnimation);

	  // Sized to every player slot, not only the active ones.
	  m_activePlayersBeforeFinish = new bool[PlayerManager.numPlayers];

      ParallelLoadManager.Get().SetLoaded(ParallelLoadManager.ItemsToLoad.CoopClearScreen);
      yield return null;
    }

      
    /// <summary>
    /// Readies the screen for this run before the chain starts: audio, level completion, tick
    /// sound, which buttons show and where, the score rank, stamp or logo placement, and the
    /// active-player snapshot. ParallelLoad must have completed first.
    /// </summary>
    protected override void OnStart()
    {
		bool isBossLevel = false;
		if(m_recoverVolumenAfterTrailer != null)
		{
			m_recoverVolumenAfterTrailer.end = MusicManager.Get().gameVolume;
		}
		// When a boss is next, game volume fades to 0 over 3.4 s and the layout below may switch
		// Next for the skull.
		if(LevelManager.expected != null && LevelManager.expected.isBoss)
		{
		  MusicManager.Get().SetGameVolume(0f, 3.4f, Ease.InOutQuad);
		  isBossLevel = true;
		}
		if(duckVolumeOnFinishLevel)
		{
		  MusicManager.Get().SetGameExperience(0f, 0.8f, Ease.OutQuad);
		}
	  		
      autoContinueToNextLevel = false;
      // Coop marks the level complete and picks the tick effect from the level index: level 3
      // gives soundIndex 2, so the effect is 55 + 2. Indices outside 1 to 16 are clamped to 0 to
      // 16 after a warning. Speedrun turns on auto continue, and trials plays its own sound.
      switch(Game.Get().GetMode())
      {
        case Game.Mode.Coop:
          autoContinueToNextLevel = Game.coopWaves.speedRunMode;
          int soundIndex = 12;
          if(!TestSettings.Get().trailerStageHowTo)
          {
            LevelSchedulerListWorlds levelSchedulerList = Game.coopWaves.levelScheduler as LevelSchedulerListWorlds;
            int worldIndex = levelSchedulerList.worldIndex;
            int levelIndex = levelSchedulerList.levelIndex;
            Game.coopWaves.SetLevelComplete(worldIndex, levelIndex, Game.coopWaves.GetUniverse() == CoopWaves.Mode.Dark);
            m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.LevelFinished);
            DebugTools.AssertWarning((levelIndex > 0) && (levelIndex <= 16), "Level index has not a tick sound effect");
            soundIndex = Mathf.Clamp(levelIndex - 1, 0, 16);
          }
          m_tickSoundAction.effect = (SoundLibrary.EffectList)(55 + soundIndex);
          break;
        case Game.Mode.TrialsSingle:
          m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.PlayerLeft);
          break;
      }
      m_gameManagersSet.scenarioArea.HideDangerWalls();
      Game.Get().SetState(Game.State.Results);
      Game.Get().GetLeaderboard().Setup();
      
      // Drops the previous run's transition before a new one is queued.
      m_caseFinishActions.Clear();
      LevelSchedulerListWorlds levelScheduler = null;
      bool isTheCreditsLevel = false;
      bool isTimeToOpenTheDoors = false;
      // Same credits tests as the update stage: the last level of a world, and additionally the
      // last world.
      if(GameMode.current == Game.coopWaves && !TestSettings.Get().trailerStageHowTo)
      {
        levelScheduler = Game.coopWaves.levelScheduler as LevelSchedulerListWorlds;
        isTheCreditsLevel = levelScheduler.levelIndex == (levelScheduler.GetNumLevelsInWorld(levelScheduler.worldIndex) - 1);
        if(isTheCreditsLevel)
        {
          int indexChecker = Publishing.Get().content == Publishing.Content.DaDemo ? DaDemoSettings.Get().numWavesWorlds : levelScheduler.GetNumWorlds();
          isTimeToOpenTheDoors = levelScheduler.worldIndex == (indexChecker - 1);
        }
      }

      InterfaceManager.IconSet outIconSet = m_gameManagersSet.playerManager.ActivePlayersMostCommonControllerType();

      m_stageButtons.SetSymbolIndex(outIconSet, true);
      
      // Layouts by priority. Final credits shows only Next, labelled Credits. A world's last level
      // offers Retry and Menu in speedrun, or Next (Continue) and Menu otherwise. Other speedrun
      // levels show nothing and continue by themselves. Before a boss, all three are placed so the
      // skull can copy Next's position and scale, then Next is hidden. Otherwise Next, Retry and
      // Menu are shown.
      if(isTimeToOpenTheDoors)
      {
        m_stageButtons.SetShowButton(StageButtons.Type.Next, true);
        m_stageButtons.SetShowButton(StageButtons.Type.Retry, false);
        m_stageButtons.SetShowButton(StageButtons.Type.Menu, false);
        m_skullIcon.gameObject.SetActive(false);
        lemon.flat.ButtonIcon nextButton = m_stageButtons.GetButton(StageButtons.Type.Next);
        LocalizationManager.TranslatedText translatedText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Credits);
        nextButton.SetSideText(translatedText.stringText, Horizontal.Left);
        nextButton.color = StyleManager.currentPalette.special;
      }
      else if(isTheCreditsLevel)
      {
        if((GameMode.current == Game.coopWaves) && Game.coopWaves.speedRunMode)
        {
          m_stageButtons.SetShowButton(StageButtons.Type.Next, false);
          m_stageButtons.SetShowButton(StageButtons.Type.Retry, true);
          m_stageButtons.SetShowButton(StageButtons.Type.Menu, true);
        }
        else
        {
          m_stageButtons.SetShowButton(StageButtons.Type.Next, true);
          m_stageButtons.SetShowButton(StageButtons.Type.Retry, false);
          m_stageButtons.SetShowButton(StageButtons.Type.Menu, true);
        }
        m_skullIcon.gameObject.SetActive(false);
        lemon.flat.ButtonIcon nextButton = m_stageButtons.GetButton(StageButtons.Type.Next);
        LocalizationManager.TranslatedText translatedText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Continue);
        nextButton.SetSideText(translatedText.stringText, Horizontal.Left);
        nextButton.color = StyleManager.currentPalette.special;
      }
      else if(autoContinueToNextLevel)
      {
        m_stageButtons.SetShowButton(StageButtons.Type.Next, false);
        m_stageButtons.SetShowButton(StageButtons.Type.Retry, false);
        m_stageButtons.SetShowButton(StageButtons.Type.Menu, false);
        m_skullIcon.gameObject.SetActive(false);
      }
      else if(isBossLevel)
      {
        m_stageButtons.SetShowButton(StageButtons.Type.Next, true);
        m_stageButtons.SetShowButton(StageButtons.Type.Retry, true);
        m_stageButtons.SetShowButton(StageButtons.Type.Menu, true);
		if(!Game.gameHUD.IsCornerEmpty(GameHUD.TeamHUDPosition.BOT_RIGHT))
		{
		  m_stageButtons.PlaceButtonsOnScreen(0.1f);
		}
		else
		{
		  m_stageButtons.PlaceButtonsOnScreen(-0.02f);
		}
		m_skullIcon.transform.position = m_stageButtons.GetButton(StageButtons.Type.Next).transform.position;
        m_skullIcon.transform.localScale = m_stageButtons.GetButton(StageButtons.Type.Next).transform.localScale;
        LocalizationManager.TranslatedText translatedText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.BossFight);
        m_skullIcon.SetSideText(translatedText.stringText, Horizontal.Left);
        m_skullIcon.color = StyleManager.currentPalette.attack;
        m_skullIcon.gameObject.SetActive(true);
		// Sets the skull ring to the base radius that the heartbeat pulse grows from.
		float outCircleRadius = 1.940703f;
		float thicknessW = m_skullIcon.borderSquare.widthThickness;
		float thicknessH = m_skullIcon.borderSquare.heightThickness;
		m_skullIcon.borderSquare.updateVerticesOnPreopertyChange = false;
		m_skullIcon.borderSquare.inWidth  = outCircleRadius;
		m_skullIcon.borderSquare.inHeight = outCircleRadius;
		m_skullIcon.borderSquare.outWidth  = outCircleRadius + thicknessW;
		m_skullIcon.borderSquare.outHeight = outCircleRadius + thicknessH;
		m_skullIcon.borderSquare.MakeItCircle();
		m_skullIcon.borderSquare.UpdateVertices();
		m_skullIcon.borderSquare.updateVerticesOnPreopertyChange = true;
        m_stageButtons.SetShowButton(StageButtons.Type.Next, false);
      }
      else
      {
        m_stageButtons.SetShowButton(StageButtons.Type.Next, true);
        m_stageButtons.SetShowButton(StageButtons.Type.Retry, true);
        m_stageButtons.SetShowButton(StageButtons.Type.Menu, true);
        m_skullIcon.gameObject.SetActive(false);

        lemon.flat.ButtonIcon nextButton = m_stageButtons.GetButton(StageButtons.Type.Next);
        LocalizationManager.TranslatedText translatedText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Next);
        nextButton.SetSideText(translatedText.stringText, Horizontal.Left);
        nextButton.color = StyleManager.currentPalette.special;
      }
		
	  // Buttons sit higher (0.1) when the bottom-right HUD corner is occupied, except on a world's
	  // last level.
	  if(!Game.gameHUD.IsCornerEmpty(GameHUD.TeamHUDPosition.BOT_RIGHT) && !isTheCreditsLevel)
	  {
		m_stageButtons.PlaceButtonsOnScreen(0.1f);
	  }
	  else
	  {
		m_stageButtons.PlaceButtonsOnScreen(-0.02f);
	  }
		
      ScenarioArea board = m_gameManagersSet.scenarioArea;
      // The rank sits half the board height above its pivot, which is at the bottom edge and
      // tilted 120° so it can swing in.
      m_scoreRank.transform.parent = m_rotateNodeScoreRank.transform;
      m_scoreRank.transform.localPosition = Vector3.up * board.GetHeight() * 0.5f;
      m_rotateNodeScoreRank.transform.position = Vector3.down * board.GetHeight() * 0.5f;
      m_rotateNodeScoreRank.transform.rotation = Quaternion.identity;
      m_rotateNodeScoreRank.transform.Rotate(Vector3.right * 120f);
      // Trials rank comes from the level's time score, or 1 when no level is loaded.
      if(GameMode.current == Game.trialsSingle)
	  {
		int time = Game.trialsSingle.GetTimeScoreInt();
		uint rank = 1;
		if(LevelManager.current != null)
		{
			rank = LevelManager.current.DetermineRank(time); 
		}
        m_scoreRank.gameObject.SetActive(true);
        m_scoreRank.Reset();
        m_scoreRank.RankAnimation(rank);
        m_scoreRank.SetColor(StyleManager.Get().GetSpecialColor());
        m_scoreRank.transform.localScale = Vector3.one * board.m_width * 0.15f;
      }
      else if(Game.coopWaves.speedRunMode && isTheCreditsLevel)
      {
        LevelSchedulerListWorlds levelSchedulerList = Game.coopWaves.levelScheduler as LevelSchedulerListWorlds;
        int worldIndex = levelSchedulerList.worldIndex;
        float time = Game.coopWaves.GetTeamOfPlayerScore(null);
        uint rank = GetRankLevelForWorld(worldIndex, time);
        m_scoreRank.gameObject.SetActive(true);
        m_scoreRank.Reset();
        m_scoreRank.RankAnimation(rank);
        m_scoreRank.SetColor(StyleManager.Get().GetSpecialColor());
        m_scoreRank.transform.localScale = Vector3.one * board.m_width * 0.15f;
        int prevRank = (int)SaveGameManager.Get().GetSpeedrunRank(worldIndex);
        if(prevRank < rank)
        {
          SaveGameManager.Get().SetSpeedrunRank(worldIndex, (SaveGameManager.SpeedrunRank)((int)rank));
          SaveGameManager.Get().SaveData();
        }
      }

      // With width 10 and default values, the tick sits 5.7 up at scale 1.2.
      if(m_mode == Mode.FinishLevel)
      {
        m_tickIcon.gameObject.SetActive(true);
        m_tickIcon.transform.parent = m_rotateNodeStamp.transform;
        m_tickIcon.transform.localPosition = Vector3.up * board.m_width * logoUpFactor;
        m_tickIcon.transform.localScale = Vector3.one * board.m_width * tickScale;
        m_tickIcon.color = StyleManager.Get().GetSpecialColor();
      }
      else if(m_mode == Mode.ShowLogo)
      {
        m_logo.gameObject.SetActive(true);
        m_logo.powScaleFactor = 0.029f;
        m_logo.transform.parent = m_rotateNodeStamp.transform;
		// Logo scale includes the board parent's scale: width 10, parent scale 1 and factor 1 give
		// 10 × 0.12 × 5.1 = 6.12.
		float extraParentScale = 1f;
		if(board.transform.parent != null)
		{
		 extraParentScale = board.transform.parent.localScale.x;
		}
        m_logo.transform.localPosition = Vector3.up * board.m_width * logoUpFactor * 1.12f;
        m_logo.transform.localScale = Vector3.one * board.m_width * tickScale * 5.1f * extraParentScale * logoScaleFactor;
        // The winner square sits right of centre by 0.36 of the logo scale and 0.8 widths below
        // the origin.
        m_logo.winnerSquare.transform.position = new Vector3(m_logo.transform.localScale.x * 0.36f, -board.m_width * 0.8f, 0f);
        m_logo.color = StyleManager.Get().GetSpecialColor();
        m_logo.winnerSquare.SetColor(StyleManager.Get().GetSpecialColor());
        if(socialMediaIcons)
        {
          m_socialMediaInfo.SetColor(StyleManager.currentPalette.special);
        }
      }
      
      // Resets the stamp pivot to the bottom edge, tilted 120°, on each run, so a previous leave
      // rotation doesn't carry over.
      m_rotateNodeStamp.transform.position = Vector3.down * m_gameManagersSet.scenarioArea.GetHeight() * 0.5f;
      m_rotateNodeStamp.transform.rotation = Quaternion.identity;
      m_rotateNodeStamp.transform.Rotate(Vector3.right * 120f);
		
		// Points the fast-forward control at the intro when a level finishes.
		if(m_mode == Mode.FinishLevel)
		{
			FastForwardIconManager.Get().SetTarget(m_intro);
		}
		
		// Snapshot by player index: all slots are set false, then true for each currently active
		// player; button hints are also hidden.
		for(int iPlayer = 0; iPlayer < PlayerManager.numPlayers; ++iPlayer)
		{
			m_activePlayersBeforeFinish[iPlayer] = false;
			PlayerManager.main.allPlayers[iPlayer].c_playerButtonHint.HideHintIfAny();
		}
		for(int iPlayer = 0; iPlayer < m_gameManagersSet.playerManager.numActivePlayers; ++iPlayer)
		{
			m_activePlayersBeforeFinish[m_gameManagersSet.playerManager.activePlayers[iPlayer].GetPlayerIndex()] = true;
		}

      base.OnStart();
    }

	/// <summary>
	/// Swaps the stage-button icons to the controller type most used by active players, over 0.1 s.
	/// </summary>
	void UpdateButtonsIconSet()
	{
		InterfaceManager.IconSet outIconSet = m_gameManagersSet.playerManager.ActivePlayersMostCommonControllerType();
		m_stageButtons.GenerateSwapIconActions(outIconSet, true, 0.1f).Execute();
	}

	/// <summary>
	/// Ignored while the screen is inactive; OnStart sets the icons afresh.
	/// </summary>
	public void OnControllerChanged(Event lemonEvent)
	{
		if(isActive)
		{
			UpdateButtonsIconSet();
		}
	}

    /// <summary>
    /// Hides the score rank at the end of each run.
    /// </summary>
    protected override void OnFinish()
    {
      base.OnFinish();
      m_preloadedSounds = false;
      m_scoreRank.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Lower time is better: below column 0 gives 4, below column 1 gives 3, below column 2 gives
    /// 2, otherwise 1. World 0 at 250 is not under 230 but is under 270, so it gets 3. worldIndex
    /// must be 0 to 7.
    /// </summary>
    private uint GetRankLevelForWorld(int worldIndex, float playerTime)
    {
      if(playerTime < scoreTimes[worldIndex, 0])
      {
        return 4;
      }
      if(playerTime < scoreTimes[worldIndex, 1])
      {
        return 3;
      }
      if(playerTime < scoreTimes[worldIndex, 2])
      {
        return 2;
      }
      return 1;
    }

    private void SetWinnerSquarePos()
    {
    }
    
    /// <summary>
    /// Clears and refills m_rotateAction and m_restorePlatformsProperties for a transition. For
    /// enemies, a fresh node at the origin takes every active enemy and turns 180° about Y over 0.4
    /// s. For platforms, a fresh node at the bottom edge takes the platforms, which are made
    /// kinematic. Only with pre-generation are new platforms created, flattened to their z angle
    /// and queued to get their rigidbodies back, and the node turned in from 100° over 0.6 s.
    /// </summary>
    protected void GenerateScreenClean(bool rotateEnemies, bool rotatePlatforms, bool preGeneratePlatforms)
    {
      float initialDelay = 0.4f;
      float delayOffset = 0.05f;
      m_rotateAction.Clear();
      m_restorePlatformsProperties.Clear();
      if(rotateEnemies)
      {
        // The previous node is destroyed before it is replaced, along with any objects it still
        // parents.
        if(m_rotateNode1 != null)
        {
          Object.Destroy(m_rotateNode1.gameObject);
        }
        m_rotateNode1 = new GameObject("clearScreenRotateNodeEnemies");
        m_rotateNode1.transform.position = Vector3.zero;
        m_rotateNode1.transform.rotation = Quaternion.identity;
        List<Enemy> enemies = m_gameManagersSet.enemyManager.GetActiveEnemies();
        int numEnemies = enemies.Count;
        for(int iEnemy = 0; iEnemy < numEnemies; ++iEnemy)
        {
          enemies[iEnemy].transform.parent = m_rotateNode1.transform;
        }
        Action rotateEnemiesAction = new RotationInterpolation(m_rotateNode1.transform, Vector3.up * 180f, initialDelay, Ease.InSin);
        rotateEnemiesAction.SetDelay(0f);
        m_rotateAction.Add(rotateEnemiesAction);
        initialDelay += delayOffset;
      }
      if(rotatePlatforms)
      {
        if(m_rotateNode2 != null)
        {
          Object.Destroy(m_rotateNode2.gameObject);
        }
        m_rotateNode2 = new GameObject("clearScreenRotateNodePlatforms");
        m_rotateNode2.transform.position = Vector3.down * m_gameManagersSet.scenarioArea.GetHeight() * 0.5f;
        m_rotateNode2.transform.rotation = Quaternion.identity;
        ScenarioPlatforms scenarioPlatforms = m_gameManagersSet.scenarioArea.c_scenarioPlatforms;
        List<Platform> platforms = m_gameManagersSet.scenarioArea.c_scenarioPlatforms.GetPlatforms();
        int numPlatforms = platforms.Count;
        for(int iPlatform = 0; iPlatform < numPlatforms; ++iPlatform)
        {
          platforms[iPlatform].transform.parent = m_rotateNode2.transform;
          platforms[iPlatform].GetComponent<Rigidbody>().isKinematic = true;
        }
        if(preGeneratePlatforms)
        {
          scenarioPlatforms.PreCreatePlatforms(false);
          scenarioPlatforms.platformsNode.transform.parent = m_rotateNode2.transform;
          platforms = scenarioPlatforms.GetPlatforms();
          numPlatforms = platforms.Count;
          for(int iPlatform = 0; iPlatform < numPlatforms; ++iPlatform)
          {
            Vector3 eulerRotation = platforms[iPlatform].transform.rotation.eulerAngles;
            platforms[iPlatform].transform.rotation = Quaternion.Euler(0,0,eulerRotation.z);
            platforms[iPlatform].GetComponent<Rigidbody>().isKinematic = true;
            m_restorePlatformsProperties.Add(new ActivateRigidbody(platforms[iPlatform].gameObject, true, false));
          }
          Action rotatePlatformsAction = new RotationInterpolation(m_rotateNode2.transform, new Vector3(100f,0f,0f), Vector3.up * 0f, 0.6f, Ease.InSin);
          m_rotateAction.Add(rotatePlatformsAction);
          initialDelay += delayOffset;
        }
      }
    }
  }
}
