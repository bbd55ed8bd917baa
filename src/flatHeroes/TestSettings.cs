/*
 * Holds inspector-driven test and promotion settings and applies them at startup. Awake publishes
 * the instance for Get, and Start sets up logo-stage titles, logo event triggers, vibration and
 * replay flags, and, in non-final builds only, scenario size and on-screen text. Update keeps the
 * gamepad vibration flag in step with the inspector and can cycle the colour palette in a
 * direction chosen by autoChangePaletteMode. LateUpdate damps the other players' motion in the
 * smash logo stage. The read-only properties group InitialState values so callers can ask whether
 * the game starts as a trailer or a logo stage.
 */
using UnityEngine;
using lemon;
using flatHeroes;
using System.Collections.Generic;
using System;

namespace flatHeroes
{
	public class TestSettings : MonoBehaviour
	{
		public enum InitialState
		{
			Intro,
			Menu,
			GameBattle,
			GameCatch,
			GameRunner,
			GameZones,
			GameWaves,
			GameTrials,
			GameSurvival,
			PartyScreen,
			Trailer,
			TrailerVersus,
			TrailerMinimal,
			NeatTrailer,
			TrailerBetterWithFriends,
			TrailerMinimalVersus,
			TrailerFeelLikeThis,
			TrailerImpossibleIsNothing,
			TrailerSwitchAnnouncement,
			TrailerBigger,
			LogoStageSmash,
			LogoStageFriends,
			None,
		}

		public enum LogoMode
		{
			None,
			OnPlayerAttack,
			OnKillPlayer,
			OnDoubleKill,
			OnTripleKill,
			OnKillEnemy,
			OnSuperBombExplodes
		}

		public enum AutoChangePaletteMode
		{
			Custom,
			Same,
			Clockwise,
			AntiClockwise,
			Off
		}

		[Header("General")]
		public InitialState initialState = InitialState.Menu;
		public bool vibrationEnabled = true;
		
		[Header("Controller")]
		public bool controlAllPlayersWithGamePad1 = false;
		public bool controlPlayer1WithAllGamepads = false;
		public bool keyboardControlP1 = false;
		
		
		[Header("Players")]
		public int defaultNumberOfPlayers = 2;
		public int startsAIControllers = 4;
		
		public bool godMode = false;
		
		[Header("Scenario setings")]
		
		public ScenarioArea.ScenarioSize defaultScenarioSize = ScenarioArea.ScenarioSize.Big;
		/// <summary>
		/// Values at or below zero mean no forced size; Start then falls back to
		/// defaultScenarioSize unless a trailer stage is set.
		/// </summary>
		public float forceScenarioSize = -1;
		public int levelIndex;
		public int worldIndex = 0;
		[Range(-1, 3)]
		public int colorOffset = -1;
		
		[Header("Game mode")]
		public int killGoal = 4;
		
		[Header("Settings")]
		
		// GameSettings
		public bool autoPause = false;
		public bool recordReplay = false;
		public bool forcePlayerGhosts = false;
		public bool avoidParallelLoad = false;
		
		//General
		public float[] playerSpawnDelays;

		[Header("Style")]
		public bool allowChangePaletteOnGame;

		public AutoChangePaletteMode autoChangePaletteMode;

		public TextObject screenTextObject = null;

		[Header("Promotion")]
		public string screenText = string.Empty;

		public string logoSlogan = string.Empty;

		public bool finishWaveWithLogo = false;

		public bool finishCatchWithLogo = false;

		public LogoMode logoMode = LogoMode.None;

		/// <summary>
		/// Copied to every ActionEventTrigger that CheckLogoMode creates.
		/// </summary>
		public int numEventTimesToShowLogo;

		[Range(0, 3)]
		public int logoTargetPlayer = 0;

		/// <summary>
		/// True for all ten trailer states, NeatTrailer included; the logo stages, the game modes,
		/// Intro, Menu, PartyScreen and None give false.
		/// </summary>
		public bool trailerStage
		{ 
			get {
				return initialState == InitialState.Trailer || 
						initialState == InitialState.TrailerVersus || 
						initialState == InitialState.TrailerMinimal || 
						initialState == InitialState.TrailerMinimalVersus ||
						initialState == InitialState.NeatTrailer || 
						initialState == InitialState.TrailerBetterWithFriends || 
						initialState == InitialState.TrailerFeelLikeThis ||
						initialState == InitialState.TrailerImpossibleIsNothing ||
						initialState == InitialState.TrailerSwitchAnnouncement ||
						initialState == InitialState.TrailerBigger ;
			}
		}

		/// <summary>
		/// A three-state subset of trailerStage.
		/// </summary>
		public bool trailerStageHowTo
		{ 
			get {
				return initialState == InitialState.TrailerBetterWithFriends || 
						initialState == InitialState.TrailerImpossibleIsNothing || 
						initialState == InitialState.TrailerSwitchAnnouncement;
			}
		}

		public bool logoStageSmash
		{ 
			get {
				return initialState == InitialState.LogoStageSmash;
			}
		}

		public bool logoStageFriends
		{ 
			get {
				return initialState == InitialState.LogoStageFriends;
			}
		}

		public bool logoStage
		{ 
			get {
				return initialState == InitialState.LogoStageSmash || initialState == InitialState.LogoStageFriends;
			}
		}

		/// <summary>
		/// True for any mode other than None, so the attack and super-bomb modes count as well as
		/// the kill modes.
		/// </summary>
		public bool logoOnKill
		{ 
			get {
				return logoMode != LogoMode.None;
			}
		}

		private static TestSettings ms_instance;

		public static TestSettings Get(){ return ms_instance; }

		/// <summary>
		/// Set in Awake so Get already returns this instance when other components run their Start.
		/// </summary>
		void Awake()
		{
			ms_instance = this;
		}

		void Start()
		{
			// forceScenarioSize is set to 2 before the title uses it, so the title scale is 2 ×
			// 0.9 = 1.8. The title is created but not shown here, and OnGameLoaded is subscribed
			// to hide the pickup.
			if (initialState == InitialState.LogoStageFriends) 
			{
				// Smaller size to see the level title, but not too small
				forceScenarioSize = 2f;
				Game.onGameStarted.Subscribe(OnGameLoaded);
				var title = FlatHeroesTitle.GenerateGameObject();
				title.name = "logo level title";
				title.transform.localScale = Vector3.one * forceScenarioSize * 0.9f;
				title.transform.localPosition = Vector3.up * 0.36f;
			}
			else if (initialState == InitialState.LogoStageSmash) 
			{
				
				// Scales the title by the inspector's forceScenarioSize and shows it at once.
				var title = FlatHeroesTitle.GenerateGameObject();
				title.name = "logo level title";
				title.transform.localScale = Vector3.one * forceScenarioSize * 0.9f;
				title.transform.localPosition = Vector3.up * 0.36f;
				title.Show().Execute();
			}

			if (Publishing.Get().build != Publishing.Build.Final) 
			{
				// A levelIndex of -1 means the size is chosen here: a positive forceScenarioSize
				// wins, otherwise defaultScenarioSize applies, and trailer stages keep whatever
				// size is already set.
				if (levelIndex == -1) 
				{
					if (forceScenarioSize > 0f) 
					{
						Game.Get().GetScenarioArea().DetermineNextSize(forceScenarioSize);
					} 
					else if (!trailerStage)
					{
						Game.Get().GetScenarioArea().DetermineNextSize(defaultScenarioSize);
					}
				}

				if (screenText != string.Empty) 
				{
					screenTextObject = TextObject.GenerateObject();
					screenTextObject.name = "Camera Text";
					screenTextObject.text = screenText;
					screenTextObject.ShowInmediate().Execute();
					screenTextObject.transform.SetParentAndReset(Camera.main.transform);
					screenTextObject.transform.localPosition = new Vector3(-19.01f, -8.7f, 45.7f);
					screenTextObject.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
					screenTextObject.color = StyleManager.currentPalette.special;						
					ChangeColorPaletteAction.Get().AddText(screenTextObject.textMesh);
				}
			}

			CheckLogoMode();

			GamePad.vibrationEnabled = vibrationEnabled;

			GameMode.recordReplays = recordReplay;
		}

		/// <summary>
		/// Each mode builds a LogoEffect and an ActionEventTrigger that runs it on a static event,
		/// limited to numEventTimesToShowLogo executions; the triggers are not stored here. The
		/// attack and super-bomb modes delay the effect by 0.025 s. None matches no case, so
		/// logoEffect stays null and no slogan is set.
		/// </summary>
		public void CheckLogoMode() 
		{
			LogoEffect logoEffect = null;
			switch (logoMode) 
			{
				case LogoMode.OnPlayerAttack:
					logoEffect = new LogoEffect();
					var delayActionEffect = new DelayedAction(logoEffect, .025f);

					var eventAction = new ActionEventTrigger(AttackCircle.onTrigger, delayActionEffect);
					eventAction.numTimesToExecute = numEventTimesToShowLogo;
					break;
				case LogoMode.OnKillEnemy:
					logoEffect = new LogoEffect();
					var killEnemyEvent = new ActionEventTrigger(Enemy.onEnemyKilled, logoEffect);
					killEnemyEvent.numTimesToExecute = numEventTimesToShowLogo;

					break;
				case LogoMode.OnKillPlayer:
					logoEffect = new LogoEffect();
					var killPlayerEvent = new ActionEventTrigger(DieAndRespawn.onSomePlayerDie, logoEffect);
					killPlayerEvent.numTimesToExecute = numEventTimesToShowLogo;
					break;
				case LogoMode.OnDoubleKill:
					logoEffect = new LogoEffect();
					var doublekillEvent = new ActionEventTrigger(MultikillListener.onDoubleKill, logoEffect);
					doublekillEvent.numTimesToExecute = numEventTimesToShowLogo;
					break;
				case LogoMode.OnTripleKill:
					logoEffect = new LogoEffect();
					var triplekillEvent = new ActionEventTrigger(MultikillListener.onTripleKill, logoEffect);
					triplekillEvent.numTimesToExecute = numEventTimesToShowLogo;
					break;
				case LogoMode.OnSuperBombExplodes:
					logoEffect = new LogoEffect();
					var superBombEvent = new ActionEventTrigger(SuperBomb.onSuperBombExplode, new DelayedAction(logoEffect, .025f));
					superBombEvent.numTimesToExecute = numEventTimesToShowLogo;
					break;
			}

			if (logoEffect != null) 
			{
				logoEffect.slogan = logoSlogan;
			}
			
		}

		/// <summary>
		/// Restores defaults, several of which differ from the field initializers: Intro instead of
		/// Menu, and 4 players instead of 2. startsAIControllers ends at 512 because of its later
		/// assignment. Palette changes in game are allowed for the SurvivalDemo distribution, or
		/// when Get reports TrailerBigger.
		/// </summary>
		public void Reset()
		{
			initialState = InitialState.Intro;
			
			controlAllPlayersWithGamePad1 = false;
			controlPlayer1WithAllGamepads = false;
			keyboardControlP1 = false;
			vibrationEnabled = true;
			
			defaultNumberOfPlayers = 4;
			
			startsAIControllers = 16;
			
			godMode = false;
			
			levelIndex = -1;
			worldIndex = 0;
			colorOffset = -1;
			
			// GameSettings
			autoPause = true;
			recordReplay = false;
			avoidParallelLoad = true;

			if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo) 
			{
				allowChangePaletteOnGame = true;
			} 
			else 
			{
				allowChangePaletteOnGame = false;
			}

			autoChangePaletteMode = AutoChangePaletteMode.Off;
			
			startsAIControllers = 512;

			finishCatchWithLogo = false;
			finishWaveWithLogo = false;

			logoMode = LogoMode.None;

			if (Get().initialState == InitialState.TrailerBigger) 
			{
				controlPlayer1WithAllGamepads = true;
				allowChangePaletteOnGame = true;
			}
		}

		/// <summary>
		/// Subscribed only for the friends logo stage; it hides the pickup once the game starts.
		/// </summary>
		void OnGameLoaded(lemon.Event caller)
		{
			if (initialState == InitialState.LogoStageFriends) 
			{
				Game.Get().GetPickUp().gameObject.SetActive(false);
			}
		}

		void Update()
		{

			// Acts only when the values differ, so StopVibrate runs once, when vibration is
			// switched off, rather than every frame.
			if (vibrationEnabled != GamePad.vibrationEnabled) 
			{
				if(!vibrationEnabled)
				{
					GamePad.StopVibrate();
				}
				GamePad.vibrationEnabled = vibrationEnabled;
			}


			// A new palette change starts only after the previous one finishes, so changes run
			// back to back.
			if (allowChangePaletteOnGame && 
				autoChangePaletteMode != AutoChangePaletteMode.Off && 
				!ChangeColorPaletteAction.Get().isActive) 
			{
				// The palette index wraps modulo 4: index 3 becomes 0.
				ChangeColorPaletteAction.Get().specificPalette = (StyleManager.currentPaletteIndex + 1) % 4;

				Vector3 currentDirection = ChangeColorPaletteAction.Get().swapDirection;
				Vector3 newDirection = GetNextDirectionVector(currentDirection);
				ChangeColorPaletteAction.Get().swapDirection = newDirection;
				ChangeColorPaletteAction.Get().changeMode = ChangeColorPaletteAction.ChangeMode.SpecificPalette;
				ChangeColorPaletteAction.Get().Execute();
			}
		}

		/// <summary>
		/// Index 0 is skipped, so the first active player keeps full motion while every other
		/// non-kinematic player's velocity and angular velocity are lerped toward zero. Example: at
		/// 60 fps, t is 35/60 ≈ 0.58, so about 58% of the speed is removed each frame. Lerp clamps
		/// t at 1, so a frame of 1/35 s or longer stops them outright.
		/// </summary>
		public void LateUpdate()
		{
			if (logoStageSmash) 
			{
				List<PlayerStats> allPlayerStats = PlayerManager.main.activePlayers;

				float decceleration = 35f;
				for (int i = 1; i < allPlayerStats.Count; i++)
				{
					if (allPlayerStats[i].GetComponent<Rigidbody>().isKinematic == false) 
					{
						allPlayerStats[i].GetComponent<Rigidbody>().velocity = Vector3.Lerp(allPlayerStats[i].GetComponent<Rigidbody>().velocity, Vector3.zero, Time.deltaTime * decceleration);
						allPlayerStats[i].GetComponent<Rigidbody>().angularVelocity = Vector3.Lerp(allPlayerStats[i].GetComponent<Rigidbody>().angularVelocity, Vector3.zero, Time.deltaTime * decceleration);
					}

				}

				// Needs at least two active players, because index 1 is read directly. That player
				// moves to a random x in [0,2] and y in [-1,1] and keeps its z.
				if (Input.GetKeyDown(KeyCode.LeftControl)) 
				{
					var randomRayDistance = 2f;
					var randomRayX = UnityEngine.Random.Range(0f, randomRayDistance);
					var randomRayY = UnityEngine.Random.Range(-1f, 1f);
					float zCoordinate = PlayerManager.main.activePlayers[1].transform.position.z;
					PlayerManager.main.activePlayers[1].transform.position = new Vector3(randomRayX, randomRayY, zCoordinate);
				}
			}
		}

		/// <summary>
		/// Same and Off both fall to the default branch and return the current vector unchanged.
		/// </summary>
		private Vector3 GetNextDirectionVector(Vector3 currentVector)
		{
			switch (autoChangePaletteMode) 
			{
				case AutoChangePaletteMode.Custom:
					return GetNextDirectionCustom(currentVector);
					
				case AutoChangePaletteMode.Clockwise:
					return GetNextDirectionClockwise(currentVector);
					
				case AutoChangePaletteMode.AntiClockwise:
					return GetNextDirectionAntiClockwise(currentVector);

				case AutoChangePaletteMode.Off:
				default:
					return currentVector;
			}
		}

		/// <summary>
		/// Cycle: up → down → left → right. Any other vector, right included, returns up.
		/// </summary>
		private Vector3 GetNextDirectionCustom(Vector3 currentVector)
		{
			if (currentVector == Vector3.up) 
			{
				return Vector3.down;
			}
			if (currentVector == Vector3.down) 
			{
				return Vector3.left;
			}
			if (currentVector == Vector3.left) 
			{
				return Vector3.right;
			}
			if (currentVector == Vector3.left) 
			{
				return Vector3.up;
			}
			return Vector3.up;
		}

		/// <summary>
		/// Cycle: up → right → down → left → up. A vector off these four axes, such as zero,
		/// restarts at up.
		/// </summary>
		private Vector3 GetNextDirectionClockwise(Vector3 currentVector)
		{
			if (currentVector == Vector3.up) 
			{
				return Vector3.right;
			}
			if (currentVector == Vector3.right) 
			{
				return Vector3.down;
			}
			if (currentVector == Vector3.down) 
			{
				return Vector3.left;
			}
			if (currentVector == Vector3.left) 
			{
				return Vector3.up;
			}
			return Vector3.up;
		}

		/// <summary>
		/// Cycle: up → left → down → right → up. Any other vector restarts at up.
		/// </summary>
		private Vector3 GetNextDirectionAntiClockwise(Vector3 currentVector)
		{
			if (currentVector == Vector3.up) 
			{
				return Vector3.left;
			}
			if (currentVector == Vector3.left) 
			{
				return Vector3.down;
			}
			if (currentVector == Vector3.down) 
			{
				return Vector3.right;
			}
			if (currentVector == Vector3.right) 
			{
				return Vector3.up;
			}
			return Vector3.up;
		}
	}
}
