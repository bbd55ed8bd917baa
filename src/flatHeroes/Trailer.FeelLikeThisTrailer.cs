/*
 * Builds two scripted promotional sequences out of the game's own objects. Each nested class is a
 * parallel action list, and its constructor creates text, shapes, audio sources and player
 * animations, then schedules them on itself. The short sequence fades question text in word by
 * word, raises the players from below in a staggered line and shows an arrow, with every start
 * time taken from one running offset. The longer one loads a palette, prepares the scenario and a
 * camera-attached node, then builds a chain of setup, intro clip, hero icons with labels, song
 * start, flashes and credits. Construction needs PlayerManager, StyleManager, Game and the main
 * camera to exist already.
 */
using System.Diagnostics;
using lemon;
using static lemon.Circle;
using lemon.flat;
using Rewired;
using Rewired.ControllerExtensions;
using Rewired.Dev.Tools.ControllerTool;
using Rewired.Integration.UnityUI;
using UnityEngine;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;
using Process = System.Diagnostics.Process;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Vector4 = UnityEngine.Vector4;
using Object = UnityEngine.Object;
using System;

namespace flatHeroes
{
	public partial class Trailer : ActionList
	{

		private partial class FeelLikeThisTrailer : ActionParallelList
		{

			private int currentStep = 1;
			private bool moveArrow = true;

			/// <summary>
			/// Creates every object up front and schedules each piece on this list with
			/// AddWithDelay. A piece only runs if it is added to this list, directly or inside
			/// another list.
			/// </summary>
			public FeelLikeThisTrailer()
			{
				GameObject m = new GameObject();
				AudioSource source = m.AddComponent<AudioSource>();
				// The `as` cast gives null if the resource is missing or is not an AudioClip, and
				// the source is then left without a clip.
				AudioClip clip = Resources.Load( "NotGameStuff/promotion/trailer/FH_trailer_audio" ) as AudioClip;
				source.clip = clip;

				BackgroundFill.Get().mode = BackgroundFill.Mode.Innactive;


				// The text root is parented to the main camera before its world position is set,
				// so the words keep their place in view if the camera moves.
				textParent = new GameObject("text parent").transform;
				textParent.parent = Camera.main.transform;
				textParent.position = new Vector3( 0.24f, -0.24f , -1.99f );
				textParent.localScale = Vector3.one*0.55f;

				// Running schedule offset in seconds. It is set to zero again just before
				// scheduling starts further down.
				float t = 0f;

				float timeBetweenWords = 0.6f;

				// Every word gets the same pair of offsets: it starts 0.3 below its spot and
				// finishes 0.3 above it.
				Vector3 upInitialOffset = Vector3.down*0.3f;
				Vector3 upFinalOffset = Vector3.up*0.3f;

				Transform howToPlay = new GameObject("howToPlayParent").transform;
				howToPlay.parent = textParent;
				howToPlay.ResetLocal();
				howToPlay.transform.localPosition = new Vector3( -4.35f , 1.54f , 5.64f );


				// The first word of each line sets anchor, font size and a scale of 0.075 (0.25 ×
				// 0.3). The later words take these through CopyTextProperties and then set only
				// their own local position.
				TextObject w1 = CreateText("Can these squares", FontType.CorbertRegular);
				w1.transform.parent = howToPlay;
				w1.transform.localPosition = new Vector3( 0f , 0.644f , 0f );
				w1.textMesh.anchor = TextAnchor.MiddleLeft;
				w1.textMesh.fontSize = 100;
				w1.transform.localScale = Vector3.one*0.25f*0.3f;
				w1.GenerateFadeMovementShow(timeBetweenWords , 0.4f , Ease.OutCubic, Ease.OutCubic , upInitialOffset, upFinalOffset );

				TextObject w2 = CreateText("these", FontType.CorbertRegular);
				// The position is assigned after the copy so that it is not overwritten by the
				// copied values.
				CopyTextProperties( w1 , w2 );
				w2.transform.localPosition = new Vector3( 1.887f , 0.644f , 0f );
				w2.GenerateFadeMovementShow(timeBetweenWords , 0.4f , Ease.OutCubic, Ease.OutCubic , upInitialOffset, upFinalOffset );

				TextObject w3 = CreateText("squares", FontType.CorbertRegular);
				CopyTextProperties( w1 , w3 );
				w3.transform.localPosition = new Vector3( 2.894f , 0.644f , 0f );
				w3.GenerateFadeMovementShow(timeBetweenWords , 0.4f , Ease.OutCubic, Ease.OutCubic , upInitialOffset, upFinalOffset );



				Transform makeYouFeelLikeThis = new GameObject("makeYouFeelLikeThis").transform;
				makeYouFeelLikeThis.parent = textParent;
				makeYouFeelLikeThis.ResetLocal();
				makeYouFeelLikeThis.transform.localPosition = new Vector3( 0.26f , -3.73f , 3.694f );

				TextObject w4 = CreateText("make you feel like this?", FontType.CorbertRegular);
				w4.transform.parent = makeYouFeelLikeThis;
				w4.transform.localPosition = new Vector3( 0f , 0.644f , 0f );
				w4.textMesh.anchor = TextAnchor.MiddleLeft;
				w4.textMesh.fontSize = 100;
				w4.transform.localScale = Vector3.one*0.25f*0.3f;
				w4.GenerateFadeMovementShow(timeBetweenWords , 0.4f , Ease.OutCubic, Ease.OutCubic , upInitialOffset, upFinalOffset );

				TextObject w5 = CreateText("you", FontType.CorbertRegular);
				CopyTextProperties( w4 , w5 );
				w5.transform.localPosition = new Vector3( 1.078f , 0.644f , 0f );
				w5.GenerateFadeMovementShow(timeBetweenWords , 0.4f , Ease.OutCubic, Ease.OutCubic , upInitialOffset, upFinalOffset );

				TextObject w6 = CreateText("feel", FontType.CorbertRegular);
				CopyTextProperties( w4 , w6 );
				w6.transform.localPosition = new Vector3( 1.951f , 0.644f , 0f );
				w6.GenerateFadeMovementShow(timeBetweenWords , 0.4f , Ease.OutCubic, Ease.OutCubic , upInitialOffset, upFinalOffset );

				TextObject w7 = CreateText("like", FontType.CorbertRegular);
				CopyTextProperties( w4 , w7 );
				w7.transform.localPosition = new Vector3( 1.951f , 0.644f , 0f );
				w7.GenerateFadeMovementShow(timeBetweenWords , 0.4f , Ease.OutCubic, Ease.OutCubic , upInitialOffset, upFinalOffset );

				TextObject w8 = CreateText("this?", FontType.CorbertRegular);
				CopyTextProperties( w4 , w8 );
				w8.transform.localPosition = new Vector3( 1.951f , 0.644f , 0f );
				w8.GenerateFadeMovementShow(timeBetweenWords , 0.4f , Ease.OutCubic, Ease.OutCubic , upInitialOffset, upFinalOffset );


				// A countdown circle with five stages, drawn at six times its scale in the
				// palette's special colour. The foreground text is refreshed after the stage count
				// is set so it shows the new count.
				stepsCircle = CountDownCircle.GenerateObject();
				stepsCircle.name = "Steps Circle";
				stepsCircle.borderMode = CountDownCircle.BorderMode.ToEmpty;
				stepsCircle.transform.position = new Vector3(0.9147f, -1.5129f, 3.694f);
				stepsCircle.transform.localScale = Vector3.one*6f;
				stepsCircle.SetColor( StyleManager.Get().GetSpecialColor() );
				stepsCircle.SetNumStages( 5 );
				stepsCircle.UpdateForegroundText();

				updateCountDownAction = new WrapAction(stepsCircle.UpdateCountDown());



				// The border circle is switched on before the fill action is built, so the fill is
				// visible when that action runs.
				stepsCircle.borderCircle.gameObject.SetActive(true);

				ActionParallelList stepsCircleShowAndBorderCircle = new ActionParallelList();
				stepsCircleShowAndBorderCircle.Add( stepsCircle.Show() );
				stepsCircleShowAndBorderCircle.Add( new FillCircleAction(stepsCircle.borderCircle, 0.31f, lemon.RotationDirection.CounterClockWise ) );



				GenericShape arrowShape = GenericShape.GenerateGameObject();
				arrowShape.name = "yepa";
				// Rotating 90 degrees about the back axis turns the arrow within the screen plane.
				arrowShape.SetArrowMode( 20.44f , 2.054f , 1 , 2.168f , 8 , Vector2.right * 5 );
				arrowShape.transform.Rotate( Vector3.back * 90 );
				arrowShape.transform.position = new Vector3(4.18f, 0f, 3.45f);
				arrowShape.color = StyleManager.currentPalette.special;


				ActionParallelList hideHowToPlay = new ActionParallelList();
				hideHowToPlay.Add( w1.Hide() );
				hideHowToPlay.Add( w2.Hide() );
				hideHowToPlay.Add( w3.Hide() );


				ActionParallelList hideMakeYouFeelLikeThis = new ActionParallelList();
				hideMakeYouFeelLikeThis.Add( w4.Hide() );
				hideMakeYouFeelLikeThis.Add( w8.Hide() );



				m_powHandler = new GameObject("pow handler").transform;
				m_powHandler.localPosition = new Vector3( -17f , 25.41f , -128f );

				// Recentres the players with 1.65 between them over 0.2 s. It is the first
				// scheduled item, at offset 0.
				PlacePlayersOnCenter placePlayers = new PlacePlayersOnCenter();
				placePlayers.overrideSpaceBetweenPlayers = 1.65f;
				placePlayers.moveTime = 0.2f;

				ActionParallelList movePlayersAnimation = new ActionParallelList();
				float delay = 0f;
				float increment = 0.12f;

				float zFrom = 0.6f;
				float zTo = 0.6f;


				// Worked example with four players: x goes -1.275, -0.425, 0.425, 1.275, which
				// centres the row on 0. Each player starts 2 units below its target.
				float spaceBetweenPlayers = 0.85f;
				float x = spaceBetweenPlayers*(-1.5f);
				float y = 0.24f;
				float z = 0f;
				for( int i = 0 ; i < PlayerManager.numPlayers ; i++ )
				{
					Vector3 posTo = new Vector3( x , y , z );
					Vector3 posFrom = posTo + Vector3.down*2;

					x += spaceBetweenPlayers;

					// zFrom and zTo are equal, so the lerp gives 0.6 for every player whatever j
					// is. That value fills the duration slot of PositionInterpolation, so every
					// rise lasts 0.6 s.
					float j = (float)i/(float)(PlayerManager.numPlayers-1);
					float zInterp = Mathf.Lerp( zFrom , zTo , j );

					// Show and the square-shape conversion run at once during construction, not on
					// the schedule.
					PlayerManager.main.allPlayers[i].Show().Execute();
					PlayerManager.main.allPlayers[i].ConvertToSquaredShape( 0.2f ).Execute();
					// Start delays step by 0.12 s: 0, 0.12, 0.24 and 0.36 for four players.
					movePlayersAnimation.AddWithDelay( new PositionInterpolation( PlayerManager.main.allPlayers[i].transform , posFrom , posTo , zInterp , Ease.OutBackSuperSuperLight ) , delay );

					delay += increment;
				}

				title = FlatHeroesTitle.GenerateGameObject(StyleManager.titleStyle, false, FlatHeroesTitle.LabelText.WavesMode);
				title.transform.localScale = Vector3.one*3;
				title.winnerSquare.SetScale( 1 );
				title.winnerSquare.Show().Execute();
				title.transform.position = Vector3.down*5;

				title.labelPositionOffset = new Vector3( 0.56f , -0.31f , 0f );
				title.textLabel.m_pointToBox.SetMaterial( lemon.ShaderUtils.transparentDiffuseMaterial) ;

				// Reads index 3 of allPlayers, so at least four player entries must exist.
				title.objectToDodge = PlayerManager.main.allPlayers[3].transform;
				title.dodgeRadius = 0.225f;

				title.labelFollowFactor =16.4f;

				ActionParallelList titleMove = new ActionParallelList();
				// The title rises from 2.5 below the origin to 0.26 above it.
				titleMove.Add( new PositionInterpolation(title.transform, Vector3.down*2.5f , Vector3.up * 0.26f , 0.6f , Ease.OutQuad) );
				titleMove.Add( title.Show());
				titleMove.AddWithDelay( movePlayersAnimation , 0.5f ) ;




				// The game state is set to InGame right away, before anything scheduled has run.
				new Game.SetStateAction( Game.State.InGame ).Execute();

				// Resulting schedule: player centring at 0; HackStuff at 2 with the audio at 1.97;
				// w1 at 2.1; HackStuff again and the players' rise at 2.74; w4 at 3.54; arrow and
				// the final list at 4.84.
				t = 0f;

				Add( placePlayers );
				t += 2;

				AddWithDelay( new DelegateAction(HackStuff) , t );

				// The sound starts 0.03 s before the HackStuff call that shares the same offset.
				AddWithDelay( new SoundPlayAction(source) , t - 0.03f );

				t += 0.1f;

				AddWithDelay( w1.Show() , t );

				t += 0.12f;

				t += 0.12f;

				t += 0.4f;
				// The second HackStuff call snaps the players back into place at the same moment
				// the rise starts from each player's own start position.
				AddWithDelay( new DelegateAction( HackStuff ) , t );
				AddWithDelay( movePlayersAnimation , t );


				t += 0.8f;
				AddWithDelay( w4.Show() , t );

				t += 0.12f;
				t += 0.14f;

				t += 0.8f;

				t += 0.12f;

				t += 0.12f;

				AddWithDelay( arrowShape.Show() , t );

				ActionList bigActionList = new ActionList();

				AddWithDelay( bigActionList , t );

			}


			/// <summary>
			/// Fixes the view and poses the players. It runs from the schedule, not from the
			/// constructor.
			/// </summary>
			void HackStuff()
			{

				// Sets the camera distance through CameraManager and also writes z = -9.55
				// straight onto the camera transform, keeping its x and y.
				CameraManager.Get().SetCameraPosition(Vector3.back*9.55f);
				Camera.main.transform.position = new Vector3( Camera.main.transform.position.x , Camera.main.transform.position.y , -9.55f );


				MusicManager.Get().userVolume = 0;

				ScenarioArea scenarioArea = Game.Get().GetScenarioArea();
				// Hides the renderers of walls 0 to 3 of the scenario area.
				scenarioArea.GetWall(0).ActivateRenderer( false );
				scenarioArea.GetWall(1).ActivateRenderer( false );
				scenarioArea.GetWall(2).ActivateRenderer( false );
				scenarioArea.GetWall(3).ActivateRenderer( false );

				// Worked example with four players: x is -0.9, -0.3, 0.3, 0.9 and y ends up at
				// -2.853 once the extra 2 down is added.
				float spaceBetweenPlayers = 0.6f;
				float x = spaceBetweenPlayers*(-1.5f);
				float y = -0.853f;
				float z = 0;
				for( int i = 0 ; i < PlayerManager.numPlayers ; i++ )
				{
					PlayerManager.main.allPlayers[i].transform.position = new Vector3( x ,y , z ) + Vector3.down * 2;
					PlayerManager.main.allPlayers[i].transform.rotation = Quaternion.identity;
					// Freezing, icon mode and switching movement off leave each player posed where
					// it was placed, with rotation reset to identity.
					PlayerManager.main.allPlayers[i].Freeze();
					PlayerManager.main.allPlayers[i].SetMode( PlayerStats.Mode.Icon );
					PlayerManager.main.allPlayers[i].c_playerMovement.SetMode( PlayerMovement.Mode.Off );

					x += spaceBetweenPlayers;
				}



			}

		}

		private partial class BiggerTrailer : ActionParallelList
		{

			private float pickupAppear;

			private int m_preloadedDataIndex;


			private WrapAction updateCountDownAction;

			private PlayerStats selectedPlayer;

			private Triangle selectedArrow;

			Vector3 selectedArrowTargetPos;

			private Transform textParent;
			private FlatHeroesTitle title;
			private ReplaysCarrousel m_replaysCarrousel;

			private Transform m_pizzaAndFriendsParent;
			private Transform m_powHandler;

			private ActionParallelList hideSurviveAsManyLevels;
			private ActionParallelList hidePauseGameText;
			private ActionParallelList hideGetSomePizza;

			/// <summary>
			/// Created when the object is declared, so it already exists when the constructor adds
			/// it to the step chain.
			/// </summary>
			private ActionParallelList resetFlashes = new ActionParallelList();


			private ActionParallelList m_cleanUpPizzaStuff;

			private ActionParallelList m_pauseEffect;
			private ActionParallelList m_unpauseEffect;

			PositionInterpolationRelative m_moveOutPauseBar;
			PositionInterpolationRelative m_moveInPauseBar;

			private ActionParallelList m_playersJoinIn;

			private ReplayScenario replayMissilesAndLaser;

			private Transform firstStuffNode;

			private int numeplays;
			private bool slowMoOnDie = false;

			private PaletteName previousPalette;

			private ReplayScenario previuosReplayObject;

			private AudioSource introClipAudioSource;

			private int numSceneDies;
			private int numScene;

			/// <summary>
			/// Sets up audio, palette, scenario and the camera-attached node. It then adds one
			/// ActionList of steps and subscribes to player deaths.
			/// </summary>
			public BiggerTrailer()
			{


				  GameObject m = new GameObject();
				  AudioSource source = m.AddComponent<AudioSource>();
				  AudioClip clip = Resources.Load( "promotion/trailer/Trailer August - Final Cut 6 - Just song and New ending" ) as AudioClip;
				  source.clip = clip;
				  // Playback of the song begins 1.05 s into the clip.
				  source.time = 1.05f;

				  MusicManager.Get().userVolume = 0;

				  // A second source plays the intro noise clip at volume 0.3.
				  AudioClip introAudioClip = Resources.Load( "promotion/trailer/Vinyl Noise 3" ) as AudioClip;
				  GameObject intro = new GameObject("introAudio");
				  introClipAudioSource = intro.AddComponent<AudioSource>();
				  introClipAudioSource.clip = introAudioClip;
				  introClipAudioSource.volume = 0.3f;



				CameraManager.Get().SetShakeState(false);

				//palettes

				StyleManager.Get().LoadUnusedPalettes();

				// Palette 15 is loaded after LoadUnusedPalettes runs.
				StyleManager.Get().LoadPalette( 15 );

				// Returns null if no ScenarioArea is in the scene, and the next lines dereference
				// it, so one must be present.
				ScenarioArea scenario = GameObject.FindObjectOfType<ScenarioArea>();
				BackgroundFill.Get().mode = BackgroundFill.Mode.Innactive;
				scenario.fitCamera = false;
				scenario.c_scenarioPlatforms.PreCreatePlatforms( true );
				Game.Get().SetMode( flatHeroes.Game.Mode.Coop );

				EnemyManager.main.block = false;

				// Camera-attached node with its local transform reset. The hero icons are placed
				// under it later, so it carries them with the view.
				firstStuffNode = new GameObject().transform;
				firstStuffNode.SetParentAndReset( Camera.main.transform  );

				textParent = new GameObject("text parent").transform;
				textParent.position = Vector3.zero;
				textParent.localScale = Vector3.one*0.55f;



				GameObject timeMultiplierOwner = new GameObject();


				new Game.SetStateAction( Game.State.InGame ).Execute();

				ActionParallelList introStuff = new ActionParallelList();
				// The song's play action is wrapped in a 0.45 s delay and then handed to
				// ExecuteAction.
				introStuff.Add( new ExecuteAction(new DelayedAction( new SoundPlayAction(source) , 0.45f ) ));
				introStuff.Add( new VolumeInterpolation( introClipAudioSource , 0f , 0.4f , Ease.Linear ) );

				ActionParallelList finishTimeMultiplierAfterIntroClipFinishes = new ActionParallelList();
				finishTimeMultiplierAfterIntroClipFinishes.Add( new FinishTimeMultiplierAction(timeMultiplierOwner) );

				// Steps are added in this order: setup, flash reset, intro clip, heroes, song
				// start with the intro volume change, flashes, credits.
				ActionList bigActionList = new ActionList();
				bigActionList.Add( new DelegateAction(HackStuff) );
				bigActionList.Add( resetFlashes );

				bigActionList.Add( new DelegateAction(PlayIntroClip) );
				bigActionList.Add( GenerateHeroesAction( ) );
				bigActionList.Add( introStuff );
				bigActionList.Add( GenerateFlashesAction( ) );


				bigActionList.Add( GenerateCreditsAction( ) );


				Add( bigActionList );

				// Subscribes only after the whole step chain has been built.
				DieAndRespawn.onSomePlayerDie.Subscribe( OnPlayerDie );

			}

			/// <summary>
			/// Builds the hero-introduction action: three icons spread across the screen, each with
			/// a name label that slides up and fades in. The icons then drift up under the
			/// camera-attached node while the title appears.
			/// </summary>
			lemon.Action GenerateHeroesAction()
			{
				Transform icons = new GameObject("icons").transform;
				TextMesh textMeshPrefab = Resources.Load( "simple3DTextLight" , typeof(TextMesh) ) as TextMesh;

				Color specialColor = StyleManager.Get().GetSpecialColor();
				Color transparentSpecialColor = new Color( specialColor.r , specialColor.g , specialColor.b , 0f );

				float heightFactor = 0.58f;
				float iconScale = 0.35f;

				Vector3 labelOffset = Vector3.down*0.32f;
				Vector3 labelStartOffset = new Vector3( 0f , -0.08f , 0f );
				// Labels are created far off at 1000 on each axis and fully transparent, so they
				// are invisible until their own move and fade actions run.
				Vector3 hiddenPosition = Vector3.one*1000f;

				float labelTime = 0.5f;
				Ease labelEase = Ease.OutCubic;

				int numHeroes = 3;
				// Label texts in the same order as heroTransforms below. Label i belongs to icon
				// i.
				string[] handles = { "@RalneVio" , "@EldeVia" , "@Valrivel" };

				TextMesh[] labels = new TextMesh[numHeroes];
				for( int i = 0 ; i < numHeroes ; i++ )
				{
					labels[i] = Object.Instantiate<TextMesh>( textMeshPrefab , hiddenPosition , Quaternion.identity );
					labels[i].text = handles[i];
					labels[i].color = transparentSpecialColor;
					labels[i].transform.localScale = Vector3.one*0.016f;
					labels[i].transform.parent = icons;
				}

				// Worked example at width 1920: the margin is 76.8 and the spacing is 1766.4 / 4 =
				// 441.6. The icons sit at screen x 518.4, 960 and 1401.6, at 58% of the height and
				// 4.5 units from the camera.
				float margin = Screen.width*0.04f;
				float spaceBetweenIcons = (Screen.width - 2f*margin)/(numHeroes+1);

				RalneVioIcon ralneVio = RalneVioIcon.GenerateGameObject();
				ralneVio.transform.position = Camera.main.ScreenToWorldPoint( new Vector3( margin + spaceBetweenIcons , Screen.height*heightFactor , 4.5f ) );
				// Icon scales are 0.35 times 1.14, 1.04 and 1.08 (0.399, 0.364 and 0.378).
				ralneVio.transform.localScale = Vector3.one*iconScale*1.14f;
				ralneVio.transform.parent = icons;

				EldeViaIcon eldeVia = EldeViaIcon.GenerateGameObject( EldeViaIcon.Version.v1 );
				eldeVia.transform.position = Camera.main.ScreenToWorldPoint( new Vector3( margin + spaceBetweenIcons*2f , Screen.height*heightFactor , 4.5f ) );
				eldeVia.transform.localScale = Vector3.one*iconScale*1.04f;
				eldeVia.transform.parent = icons;

				ValrivelIcon valrivel = ValrivelIcon.GenerateGameObject( ValrivelIcon.Version.v1 );
				valrivel.transform.position = Camera.main.ScreenToWorldPoint( new Vector3( margin + spaceBetweenIcons*3f , Screen.height*heightFactor , 4.5f ) );
				valrivel.transform.localScale = Vector3.one*iconScale*1.08f;
				valrivel.transform.parent = icons;

				Transform[] heroTransforms = { ralneVio.transform , eldeVia.transform , valrivel.transform };

				PositionInterpolation[] labelMoves = new PositionInterpolation[numHeroes];
				for( int i = 0 ; i < numHeroes ; i++ )
				{
					// Each label's end point is 0.32 below its icon's world position at this
					// moment, and its slide starts 0.08 lower than that.
					Vector3 labelTo = heroTransforms[i].position + labelOffset;
					labelMoves[i] = new PositionInterpolation( labels[i].transform , labelTo + labelStartOffset , labelTo , labelTime , labelEase );
				}

				title = FlatHeroesTitle.GenerateGameObject(StyleManager.titleStyle, false, FlatHeroesTitle.LabelText.WavesMode);
				title.transform.localScale = Vector3.one*3;
				title.winnerSquare.SetScale( 1 );
				title.winnerSquare.Show().Execute();
				// SetParentAndReset is followed by an explicit local position and a local scale of
				// 2.5. That 2.5 replaces the scale of 3 set above.
				title.transform.SetParentAndReset( icons );
				title.transform.localPosition = new Vector3( 0f , -1.25f , -10f );
				title.transform.localScale = Vector3.one*2.5f;

				title.labelPositionOffset = new Vector3( 0.56f , -0.31f , 0f );
				title.textLabel.m_pointToBox.SetMaterial( lemon.ShaderUtils.transparentDiffuseMaterial );

				title.dodgeRadius = 0.225f;
				title.labelFollowFactor = 16.4f;

				ActionParallelList heroesAction = new ActionParallelList();
				// Timeline: icons appear at 0.04, 0.74 and 1.44, and each label moves and fades
				// 0.4 s after its icon.
				float delay = 0.04f;

				heroesAction.Add( new DelayedAction( ralneVio.Show() , delay ) );
				delay += 0.4f;
				heroesAction.Add( new DelayedAction( labelMoves[0] , delay ) );
				heroesAction.Add( new DelayedAction( new TextMeshColorInterpolation( labels[0] , transparentSpecialColor , specialColor , labelTime , labelEase ) , delay ) );
				delay += 0.3f;

				heroesAction.Add( new DelayedAction( eldeVia.Show() , delay ) );
				delay += 0.4f;
				heroesAction.Add( new DelayedAction( labelMoves[1] , delay ) );
				heroesAction.Add( new DelayedAction( new TextMeshColorInterpolation( labels[1] , transparentSpecialColor , specialColor , labelTime , labelEase ) , delay ) );
				delay += 0.3f;

				heroesAction.Add( new DelayedAction( valrivel.Show() , delay ) );
				delay += 0.4f;
				heroesAction.Add( new DelayedAction( labelMoves[2] , delay ) );
				heroesAction.Add( new DelayedAction( new TextMeshColorInterpolation( labels[2] , transparentSpecialColor , specialColor , labelTime , labelEase ) , delay ) );

				// The icons group is moved under the camera-attached node and then given its local
				// position there.
				icons.parent = firstStuffNode;
				icons.localPosition = new Vector3( -2.78f , 2.3f , 9.13f );

				Vector3 nodeTarget = new Vector3( 2.8f , 0f , 6.4f );
				// Starting at 0.2 s, the node rises from 3 units below its target to the target
				// over 6.2 s. The title shows at 0.8 s.
				heroesAction.AddWithDelay( new PositionInterpolation( firstStuffNode , nodeTarget + Vector3.down*3 , nodeTarget , 6.2f , Ease.InOutSin ) , 0.2f );
				heroesAction.AddWithDelay( title.Show() , 0.8f );

				return heroesAction;
			}

			TextInfo textInfoDummy;

		}
	}
}
