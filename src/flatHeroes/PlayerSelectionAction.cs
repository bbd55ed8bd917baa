/*
 * Runs the player-selection screen as a single ActionList instance. Controllers and AI fill up to
 * four player squares, and the squares wobble in response to stick input. A held start button
 * launches the match once enough players or teams are present. OnStart rebuilds the texts,
 * animations and mapping arrays for each visit and re-joins whoever the leaderboard remembers;
 * Step then polls Rewired input every frame until the exit animation finishes. PlayerJoined and
 * PlayerLeft keep the controller-to-square tables, the participant count, the countdown and the
 * join icons in step, and they queue a join or leave in m_actionStacked while a square's previous
 * animation is still playing. OnFinish removes the per-visit objects and then either starts the
 * game or, when the menu was reversed, hides the side buttons.
 */
using UnityEngine;
using System.Collections.Generic;

using Rewired;

using lemon;
using lemon.flat;

namespace flatHeroes
{
/// <summary>
/// Meant to exist once: Create builds the instance on the first call, Get returns it, and
/// JoinPlayerAction reaches it through Get.
/// </summary>
public class PlayerSelectionAction : ActionList
{
	private bool m_firstTimeOnPlayerSelection = true;
	/// <summary>
	/// Player squares indexed by slot; the same slot index addresses every per-slot array below,
	/// such as m_playing, m_readyText, m_AButtons and m_joinList.
	/// </summary>
	private PlayerStats[] m_playerSquares;
	/// <summary>
	/// Builds the objects that live as long as the instance: the clear-scores and AI side buttons,
	/// the start button with its needed-players countdown, the join icons and the team stripes. All
	/// of them are left inactive or unplaced; OnStart positions and shows them on each visit.
	/// </summary>
	public PlayerSelectionAction(FlatHeroesLogo logo, PlayerStats[] playerSquares)
	{
		m_playerSquares = playerSquares;
		m_logo = logo;
		
		m_simple3DTextPrefab = Resources.Load("simple3DTextRegular", typeof(TextMesh)) as TextMesh;
		
		// Clear-scores button with a 1.5 second hold time; OnStart switches it to Hold mode, and
		// Step reads its heldPercentage to fade the scores while it fills.
		m_resetButton = ButtonIcon.Get(GamePad.Xbox360Button.X, "C", "ClearScores");
		LocalizationManager.TranslatedText resetText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.ClearScores);
		m_resetButton.SetSideText(resetText.stringText, Horizontal.Left);
		LocalizationManager.Get().AddTranslatedTextMesh(m_resetButton.GetSideText(), LocalizationManager.FlatHeroesText.ClearScores);
		m_resetButton.SetColor(StyleManager.Get().GetSpecialColor());
		m_resetButton.transform.localScale = Vector3.one*0.04f;
		m_resetButton.mode = ButtonIcon.Mode.Icon;
		m_resetButton.SetColor(StyleManager.Get().GetSpecialColor());
		m_resetButton.holdTime = 1.5f;
		m_resetButton.useReactColor = true;
		m_resetButton.gameObject.SetActive(false);
		InterfaceManager.Get().RegisterButton(m_resetButton);
		ChangeColorPaletteAction.Get().AddButton(m_resetButton);

		// Prebuilt hide for the reset button, appended to the exit animation in OnStart and run
		// directly in OnFinish when the menu is reversed.
		m_hideAndDeactivateResetButton = new HideAndDeactivateAction(m_resetButton);
		
		// Side button that adds or clears AI players; Step swaps its side text between the AddAI
		// and ClearAI translations each frame.
		m_manageAIButton = ButtonIcon.Get(GamePad.Xbox360Button.Y, "I", "AddAI");
		LocalizationManager.TranslatedText aiText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.AddAI);
		m_manageAIButton.SetSideText(aiText.stringText, Horizontal.Left);
		m_manageAIButton.SetColor(StyleManager.Get().GetSpecialColor());
		m_manageAIButton.transform.localScale = Vector3.one*0.04f;
		m_manageAIButton.mode = ButtonIcon.Mode.Icon;
		m_manageAIButton.SetColor(StyleManager.Get().GetSpecialColor());
		m_manageAIButton.useReactColor = true;
		m_manageAIButton.gameObject.SetActive(false);
		InterfaceManager.Get().RegisterButton(m_manageAIButton);
		ChangeColorPaletteAction.Get().AddButton(m_manageAIButton);

		m_hideAndDeactivateAIButton = new HideAndDeactivateAction(m_manageAIButton);

		
		// Start button that accepts Start, Options, Return and the Switch plus buttons. In Delayed
		// mode with a 0.8 second hold, its pressed flag, which Step polls, becomes true only once
		// the press completes, and AbortPress cancels a press in progress.
		m_startButton = ButtonIcon.GenerateGameObject("StartGame");
		m_startButton.AddXboxSymbols(GamePad.Xbox360Button.Start);
		m_startButton.AddPlayStationSymbols(GamePad.PS4Button.Options);
		m_startButton.AddSymbol(KeyCode.Return);
		m_startButton.AddSymbol(GamePad.SwitchMainControllerButton.Plus);
		m_startButton.AddSymbol(GamePad.SwitchJoyConButton.PlusOrMinus);
		ChangeColorPaletteAction.Get().AddButton(m_startButton);
		
		m_startButton.name = "startCircle";
		m_startButton.mode = ButtonIcon.Mode.Delayed;
		m_startButton.transform.localScale = Vector3.one*0.04f;
		m_startButton.holdTime = 0.8f;
		m_startButton.useReactColor = true;
		
		InterfaceManager.Get().RegisterButton(m_startButton);
		
		// The per-slot arrays are sized for four squares, so these loops depend on
		// PlayerManager.numPlayers being no more than four.
		m_AButtons = new ButtonIcon[4];
		m_defaultPlayerPositions = new Vector3[4];
		m_joinButtonsIconSet = new InterfaceManager.IconSet[4];
		float offsetY = 0.12f;
		for (int i = 0; i < PlayerManager.numPlayers; ++i)
		{
			m_AButtons[i] = ButtonIcon.Get(GamePad.Xbox360Button.A, "__", "PlayerJoin");
			
			m_AButtons[i].mode = ButtonIcon.Mode.Icon;
			m_AButtons[i].transform.localScale = Vector3.one*0.04f;
			ChangeColorPaletteAction.Get().AddButton(m_AButtons[i]);
		}
		// Filled in OnFinish with each player's team, indexed by the player's own index.
		m_latestTeams = new int[4];
		
		// Shows how many more participants are needed; it sits at the start button's position, and
		// OnStart sets its stage count to the mode's minimum.
		m_neededPlayersCountDown = CountDownRoundedQuad.GenerateObject(m_startButton);
		if ( !TestSettings.Get().trailerStageHowTo )
		{
			m_neededPlayersCountDown.SetColor(StyleManager.Get().GetSpecialColor());
		}
		ChangeColorPaletteAction.Get().AddLemonObject(m_neededPlayersCountDown);
		m_startButton.gameObject.SetActive(false);
		
		// Horizontal shake of the start button, 0.4 seconds long, played when StartGame is pressed
		// with too few participants.
		m_shakeOnNotEnoughtPlayers = new BuzzAction(m_startButton.transform, 0.4f, 2, Vector3.right, 0.008f, Ease.OutCirc);
		
		// Queue for countdown updates: every join or leave appends one, and the queue is executed
		// only when idle, so rapid changes play in order behind the initial 0.4 second wait.
		m_playerLeftIconAnimation = new StackAction();
		m_playerLeftIconAnimation.Add(new WaitAction(0.4f));
		m_playerLeftIconAnimation.persitenceActions = 1;
		
		// One stripe per team id, at heights -0.13, 0 and 0.13 from offstage*(i-1) for i = 0, 1
		// and 2.
		m_teamStripes = new TeamStripe[3];
		float offstage = 0.13f;
		for (int i = 0; i < 3; ++i)
		{
			m_teamStripes[i] = new TeamStripe(offstage*(i-1));
		}

		// Connecting or disconnecting a controller refreshes the join icons, but
		// OnControllerChanged ignores these events until OnStart has completed.
		GamePad.onControllerConected.Subscribe(OnControllerChanged);
		GamePad.onControllerDisconected.Subscribe(OnControllerChanged);
	}
	
	/// <summary>
	/// Creates the instance on the first call only; later calls, whatever their arguments, change
	/// nothing.
	/// </summary>
	public static void Create(FlatHeroesLogo logo, PlayerStats[] playerSquares)
	{
		if ( ms_instance == null )
		{
			ms_instance = new PlayerSelectionAction(logo, playerSquares);
		}
	}
	
	public static PlayerSelectionAction Get()
	{
		return ms_instance;
	}
	
	/// <summary>
	/// Runs each time the screen is entered. The order matters: the mapping arrays are reset first,
	/// then the four PlayerLeft calls clear every square, and only then come the leaderboard
	/// re-joins, so the joins start from a known empty state.
	/// </summary>
	protected override void OnStart()
	{
		// Enables pool pre-generation for the loaded level while players choose; OnFinish turns it
		// off again.
		PoolPreloadManager poolPreloadManager = PoolPreloadManager.Get();
		EnemyManager.main.AddPriorityPoolsForLoadedLevel(poolPreloadManager);
		poolPreloadManager.generateEnabled = true;
		m_startingGame = false;
		
		PaletteChangeHint.Get().Abort();
		
		
		Camera cam = Camera.main;
		
		float w = cam.pixelWidth;
		float h = cam.pixelHeight;
		
		
		MusicManager.Get().Play();
		MusicManager.Get().ActivateSongLayer(SongLayer.Type.Intro0);
		
		
		int numPlayers = PlayerManager.numPlayers;
		int maxPlayerIndex = MenuInput.maxNumControllers;
		// m_playerIndex maps a controller index to a square or -1 and has room for every possible
		// controller; m_indexPlayers maps a square back to its controller or -1.
		m_playerIndex = new int[maxPlayerIndex];
		m_indexPlayers = new int[numPlayers];
		
		m_actionStacked = new eStackedAction[4];
		for (int i = 0; i < m_actionStacked.Length; ++i)
		{
			m_actionStacked[i] = eStackedAction.None;
		}
		
		m_playerSpeeds = new Vector3[numPlayers];
		m_playerIdlePos = new Vector3[numPlayers];
		m_playerHeldUp = new float[numPlayers];
		m_playerHeldDown = new float[numPlayers];
		
		m_numPlayers = 0;
		m_numParticipants = 0;
		m_showStartButton = false;
		m_enoughtPlayersAccumTime = 0;
		m_numAIPlaying = 0;
		
		// Each of the first numPlayers controllers is temporarily mapped to the square with the
		// same number, so that PlayerLeft(0..3) below can resolve and clear those squares.
		for (int i = 0; i < numPlayers; ++i)
		{
			m_playerIndex[i] = i;
			m_indexPlayers[i] = -1;
			
			m_playerSpeeds[i] = Vector3.zero;
			// Rest position that Step springs the square back toward.
			m_playerIdlePos[i] = m_playerSquares[i].transform.position;
			m_playerSquares[i].transform.rotation = Quaternion.identity;
			
			m_playerHeldUp[i] = 0;
			m_playerHeldDown[i] = 0;
		}

		for (int i = 0; i < 3; ++i)
		{
			// The stripes take the squares' depth; SetPosZ pushes them 0.01 further along z.
			m_teamStripes[i].SetPosZ(m_playerSquares[0].transform.position.z);
		}
		
		ChangeColorPaletteAction changeColor = ChangeColorPaletteAction.Get();
		Color specialColor = StyleManager.Get().GetSpecialColor();
		// The special colour with zero alpha, so the score text starts invisible and later fades
		// in by alpha alone.
		Color clearColor = new Color(specialColor.r,specialColor.g,specialColor.b,0);
		m_readyText = new TwoSidedWithTextControl[4];
		m_scoreText = new TextMesh[4];
		m_scoreTextOutsidePositions = new Vector3[4];
		m_appearList = new ActionList[4];
		m_exitAnimation = new ActionParallelList();
		m_joinList = new ActionParallelList[4];
		
		m_appearReadyText = new Action[4];
		m_hideReadyText = new Action[4];
		m_appearScoreText = new TextMeshColorInterpolation[4];
		m_moveScoreText = new PositionInterpolation[4];
		m_playing = new bool[4];

		m_playerMoveToTeamPosition = new FloatInterpolation[4];

		float startPlayerOffsetY = -0.2f;

		m_onShowTeamBars = new ActionParallelList();
		m_onHideTeamBars = new ActionParallelList();
	
		m_leaderboard = Game.Get ().GetLeaderboard();
		
		Vector3 pos = m_playerSquares[0].transform.position;
		// The start button and countdown are placed below the middle of the squares the current
		// mode uses: halfway in x between square 0 and square GetMaxNumPlayers()-1, and 0.5 lower.
		// With square 0 at x = -0.6 and square 1 at -0.2 in a two-player mode, x = -0.6 + 0.5*0.4
		// = -0.4.
		float posX = m_playerSquares[0].transform.position.x + 0.5f*(m_playerSquares[GameMode.current.GetMaxNumPlayers()-1].transform.position.x-m_playerSquares[0].transform.position.x);
		pos = new Vector3(posX, pos.y - 0.5f, pos.z);

		m_startButton.transform.position = pos;
		m_startButton.color = specialColor;
		m_startButton.AbortPress();
		m_startButton.gameObject.SetActive(false);

		m_neededPlayersCountDown.gameObject.SetActive(true);
		m_neededPlayersCountDown.transform.position = pos;
		m_neededPlayersCountDown.SetNumStages(GameMetaMode.current.GetMinNumberOfPlayers());
		
		// Stops any hide left running from the previous visit so that the buttons can be shown
		// again further down.
		m_hideAndDeactivateResetButton.Stop();
		m_hideAndDeactivateAIButton.Stop();

		// Each square's exit items start 0.03 seconds after the previous square's (0, 0.03, 0.06,
		// 0.09), and each item adds its own 0.12 second delay.
		float delay = 0;
		float delayBetweenPlayers = 0.03f;
		for (int i = 0; i < PlayerManager.numPlayers; ++i)
		{
			pos = m_playerSquares[i].transform.position + startPlayerOffsetY*Vector3.up;
			m_AButtons[i].transform.position = pos;
			m_AButtons[i].SetColor(specialColor);
			m_defaultPlayerPositions[i] = m_playerSquares[i].transform.position;
			
			// Ready texts are created on every visit; OnFinish unregisters them and destroys them
			// three seconds later.
			m_readyText[i] = TwoSidedWithTextControl.GenerateObject(FontType.OpenSansLight);
			m_readyText[i].name = "ready text "+i;
			m_readyText[i].transform.position = m_playerSquares[i].transform.position + Vector3.down*0.2f;
			m_readyText[i].transform.localScale = Vector3.one*0.14f;
			
			m_readyText[i].SetText("READY!");
			m_readyText[i].SetTextColor(specialColor);
			
			// Kept so that OnFinish can stop them.
			m_appearReadyText[i] = m_readyText[i].RotateToShowText(TwoSidedMeshControl.RotateDirection.HorizontalUp);
			m_hideReadyText[i] = m_readyText[i].RotateToHideText(TwoSidedMeshControl.RotateDirection.HorizontalUp);
			
			changeColor.AddText(m_readyText[i].GetTextMesh());
			
			// Parented to the square so it follows the wobble; only its local position is
			// animated.
			m_scoreText[i] = TextObject.GenerateObject(FontType.OpenSansRegular).textMesh;
			m_scoreText[i].transform.localScale = Vector3.one*0.004f;
			m_scoreText[i].color = clearColor;
			m_scoreText[i].anchor = TextAnchor.LowerLeft;
			m_scoreText[i].text = string.Empty;
			m_scoreText[i].fontSize = 50;
			m_scoreText[i].name = "score text " + i;
			m_scoreText[i].transform.parent = m_playerSquares[i].transform;
			
			// Reused for both showing and hiding: PlayJoinAnimation, PlayLeftAnimation and
			// HideScores each retarget it with Set before running it, and it starts from the
			// text's current colour.
			m_appearScoreText[i] = new TextMeshColorInterpolation(m_scoreText[i], specialColor, 0.5f, Ease.InCirc);
			m_appearScoreText[i].useCurrentValueAsStart = true;

			changeColor.AddText(m_scoreText[i]);
			
			// Uses local positions from the square's centre; PlayJoinAnimation sets the real start
			// and end points.
			m_moveScoreText[i] = new PositionInterpolation(m_scoreText[i].transform, Vector3.zero, 0.5f, Ease.InCirc );
			m_moveScoreText[i].useLocalValues = true;
			
			m_appearList[i] = new ActionList();
			m_joinList[i] = new ActionParallelList();
			m_joinList[i].name = "Join list "+i;
			
			m_playing[i] = false;
			
			Action item2 = new PositionInterpolation(m_AButtons[i].transform, m_AButtons[i].transform.position + GameMenu.menuToPlayersTransition.exitDisplacement, GameMenu.menuToPlayersTransition.exitTime, Ease.InCirc );
			item2.SetDelay(0.12f);
			
			Action item3 = new PositionInterpolation( m_readyText[i].transform, m_readyText[i].transform.position+GameMenu.menuToPlayersTransition.exitDisplacement, GameMenu.menuToPlayersTransition.exitTime, Ease.InCirc );
			item3.SetDelay(0.12f);
			
			m_exitAnimation.AddWithDelay(item2, delay);
			m_exitAnimation.AddWithDelay(item3, delay);
			m_exitAnimation.AddWithDelay(new TextMeshColorAlphaInterpolation( m_scoreText[i], 0, 0.04f, Ease.InCirc ), delay);
			
			// Retargeted by MovePlayerToTeam, which starts it from its current value.
			m_playerMoveToTeamPosition[i] = new FloatInterpolation(0, 0, 0.3f, Ease.OutSin);
			
			// The team-bar animations move the ready text and the join icon 0.08 down, and back up
			// to the positions captured here. Because they start from the current value, either
			// one can reverse the other midway.
			Vector3 offsetOnShowTeamBars = Vector3.down*0.08f;
			float durationOnShowTeamBars = 0.2f;
			PositionInterpolation readyTextPos = new PositionInterpolation(m_readyText[i].transform, m_readyText[i].transform.position + offsetOnShowTeamBars, durationOnShowTeamBars, Ease.InCirc );
			readyTextPos.useCurrentValueAsStart = true;
			
			PositionInterpolation lifeIconposition = new PositionInterpolation(m_AButtons[i].transform, m_AButtons[i].transform.position + offsetOnShowTeamBars, durationOnShowTeamBars, Ease.InCirc);
			lifeIconposition.useCurrentValueAsStart = true;
			
			m_onShowTeamBars.Add(readyTextPos);
			m_onShowTeamBars.Add(lifeIconposition);
			
			PositionInterpolation readyTextPos2 = new PositionInterpolation(m_readyText[i].transform, m_readyText[i].transform.position, durationOnShowTeamBars, Ease.InCirc );
			readyTextPos2.useCurrentValueAsStart = true;
			
			PositionInterpolation lifeIconposition2 = new PositionInterpolation(m_AButtons[i].transform, m_AButtons[i].transform.position, durationOnShowTeamBars, Ease.InCirc);
			lifeIconposition2.useCurrentValueAsStart = true;
			
			m_onHideTeamBars.Add(readyTextPos2);
			m_onHideTeamBars.Add(lifeIconposition2);
			
			delay += delayBetweenPlayers;
		}
		
		// Join icons are hidden and deactivated 0.3 seconds into the exit.
		for ( int j = 0 ; j < m_AButtons.Length; ++j )
		{
			m_exitAnimation.AddWithDelay(new HideAndDeactivateAction(m_AButtons[j]), 0.3f);
		}
		
		// Picks the join icon that shows keyboard and mouse on desktop. It is icon 0 when the
		// starting player uses the keyboard, and otherwise the icon just after the last joystick.
		// With two joysticks and a gamepad start player, icon 2 shows the keyboard. With four or
		// more joysticks no icon is changed, which also keeps the index within the four icons.
		int playerCount = ReInput.controllers.GetControllerCount(ControllerType.Joystick);
		int gamepadToHide = playerCount;
		if (PlayerController.IsKeyboardController(startPlayerIndex))
		{
			gamepadToHide = 0;
		}
		
		// If it's a destop platform...
		if(PlatformUtils.IsDesktopPlatform() && playerCount < 4)
		{
			m_AButtons[gamepadToHide].SetSymbol(InterfaceManager.IconSet.KeyboardAndMouse, true);
		}
		
		Action startWords = new PositionInterpolation( m_startButton.transform, m_startButton.transform.position + GameMenu.menuToPlayersTransition.exitDisplacement, GameMenu.menuToPlayersTransition.exitTime, Ease.InCirc );
		startWords.SetDelay(0.17f);
		m_exitAnimation.Add(startWords);
		
		// Controllers beyond the fourth start unmapped.
		for (int i = 4; i < m_playerIndex.Length; ++i)
		{
			m_playerIndex[i] = -1;
		}
		
		// Clears all four squares with firstTime set, so the circle morph is skipped. Each call
		// lowers m_numPlayers, which goes negative; no square is playing yet, so participants
		// equal that negative count, and the >= 0 guard in PlayerLeft keeps the countdown stage
		// unchanged. Both counts are reset to zero just below.
		PlayerLeft(0, true);
		PlayerLeft(1, true);
		PlayerLeft(2, true);
		PlayerLeft(3, true);
		
		m_numPlayers = 0;
		m_numParticipants = 0;

		m_neededPlayersCountDown.UpdateForegroundText();
		m_neededPlayersCountDown.UpdateCountDown();
		m_playerLeftIconAnimation.Add(m_neededPlayersCountDown.Show());
		if ( !m_playerLeftIconAnimation.IsActive() )
		{
			m_playerLeftIconAnimation.ExecuteMolon();
		}
		
		m_playersHaveScores = false;
		
		bool somePlayerWants = false;
		// A leaderboard slot whose score is not -1 was occupied last time. When its stored gamepad
		// is not negative, it holds the controller index plus one, so gamepad-1 is joined through
		// JoinPlayerAction, staggered 0.11 seconds per slot (0, 0.11, 0.22, 0.33). When the stored
		// gamepad is negative, an AI is added at once if the mode allows AI.
		if ( Publishing.Get().content != Publishing.Content.TestEvent ) //not start for test event
		{
			ActionParallelList join = new ActionParallelList();
			for ( int i = 0; i < 4; ++i )
			{
				int gamepad = m_leaderboard.GetPlayerGamepad(i);
				if ( m_leaderboard.GetPlayerScore(i) != -1 )
				{
					bool joined = false;
					if (gamepad >= 0)
					{
						float delay2 = i*0.11f;
						join.AddWithDelay( new JoinPlayerAction(gamepad-1), delay2 );
						joined = true;
					}
					else if (GameMetaMode.current.allowsAI)
					{
						PlayerJoined(-2); //both for desktop or mobile
						joined = true;
					}

					somePlayerWants = true;
					// m_playersHaveScores controls whether PlayJoinAnimation writes the score
					// under each square.
					if ( m_leaderboard.GetPlayerScore(i) > 0 )//just finished game
					{
						m_playersHaveScores = true;
					}
				}
			}
			
			join.Execute();
		}

		// The clear-scores button appears only in competitive modes and only when someone was
		// re-joined; when nobody was, the controller in startPlayerIndex joins directly.
		if ( somePlayerWants )
		{
			if ( GameMetaMode.current.isCompetitive )
			{
				float centerPanel = w*0.95f;

				// Both side buttons sit at 95% of the screen width, at 17% of the height for reset
				// and 6.45% for AI, and each one's hide is added to the exit animation.
				m_resetButton.SetPosition2D(centerPanel, h*0.17f, 2.35f);
				m_resetButton.mode = ButtonIcon.Mode.Hold;
				m_resetButton.gameObject.SetActive(true);
				m_resetButton.Show().Execute();
				m_exitAnimation.Add(m_hideAndDeactivateResetButton);
			}
		}
		else
		{
			PlayerJoined(startPlayerIndex);
		}

		m_clearScoresAlpha = 0;
		
		if ( GameMetaMode.current.allowsAI )
		{
			float centerPanel = w*0.95f;
			m_manageAIButton.SetPosition2D(centerPanel, h*(0.0645f), 2.35f);
			m_manageAIButton.mode = ButtonIcon.Mode.Press;
			m_manageAIButton.gameObject.SetActive(true);
			m_manageAIButton.Show().Execute();
			m_exitAnimation.Add(m_hideAndDeactivateAIButton);
		}
		
		m_exitAnimation.Add(GameMenu.menuToPlayersTransition.destroyTexts);
		
		if ( m_firstTimeOnPlayerSelection )
		{
			m_firstTimeOnPlayerSelection = false;
		}
		
		++m_numTimesEnteredInPlayerSelection;
		m_showingSetupControllersHint = false;

		// m_started is set after base.OnStart, so controller events and TransformToIconSets switch
		// to animated icon swaps only once setup is finished.
		base.OnStart();
		m_started = true;
	}
	
	/// <summary>
	/// The start button becomes usable once participants reach the mode minimum: with a minimum of
	/// 2, one player keeps it hidden and a second makes it usable. Dropping below the minimum
	/// resets Step's 5 second pulse timer and stops the pulse from looping.
	/// </summary>
	public void UpdateShowCountDown()
	{
		m_showStartButton = m_numParticipants >= GameMetaMode.current.GetMinNumberOfPlayers();
		if ( !m_showStartButton )
		{
			m_enoughtPlayersAccumTime = 0;
			m_startButton.GetPulseHintAction().SetLooped(false);
		}
	}
	
	/// <summary>
	/// Recomputes the icon for each join button. Before OnStart finishes, the symbols are set
	/// immediately; afterwards, each button plays a swap animation unless it is already swapping.
	/// </summary>
	void TransformToIconSets()
	{
		UpdateIconsSets();

		if ( !m_started )
		{
			for (int i = 0; i < m_AButtons.Length; ++i)
			{
				InterfaceManager.IconSet iconSet = m_joinButtonsIconSet[i];
				m_AButtons[i].SetSymbol(iconSet, true);
			}
		}
		else
		{
			for (int i = 0; i < m_AButtons.Length; ++i)
			{
				InterfaceManager.IconSet iconSet = m_joinButtonsIconSet[i];
				if ( !m_AButtons[i].swappingIcon )
				{
					m_AButtons[i].GenerateSwapIconAction(iconSet).Execute();
				}
			}
		}
	}

	/// <summary>
	/// Decides which controller icon each join button shows, so that empty squares hint at the
	/// controllers that are connected but not yet used.
	/// </summary>
	void UpdateIconsSets()
	{
		//m_joinButtonsIconSet[0] is player A
		//determine who has the default and lock it
		InterfaceManager.IconSet defaultIconSet = InterfaceManager.Get().iconSet;
		if ( defaultIconSet == InterfaceManager.IconSet.KeyboardAndMouse)
		{
			defaultIconSet = InterfaceManager.IconSet.Xbox360Controller; //idk why but it seems it makes more sense
		}

		// Counts of controllers of each kind not yet claimed by a square; desktop platforms add
		// one keyboard.
		int numKeyboards = 0;
		if ( PlatformUtils.IsDesktopPlatform() )
		{
			numKeyboards = 1;
		}

		int x360Gamepads = GamePad.numXbox360Gamepads;
		int x1Gamepads = GamePad.numXboxOneGamepads;
		int ps4Gamepads = GamePad.numPlaystation4Gamepads;
		int ps3Gamepads = GamePad.numPlaystation3Gamepads;
		int sGamepads = GamePad.numSwitchJoyconGamepads;

		// A playing square with a Rewired player claims the icon for its own controller kind and
		// uses up one of that kind. An AI square keeps its icon or takes the interface default. An
		// empty square is reset to None so that the passes below can fill it.
		for (int i = 0; i < m_playerSquares.Length; ++i)
		{
			if (m_playing[i] )
			{
				Player rewiredPlayer = m_playerSquares[i].c_playerController.rewiredPlayer;

				if ( rewiredPlayer != null )
				{
					InterfaceManager.IconSet controllerType = m_playerSquares[i].c_playerController.GetIconSet();
					switch(controllerType)
					{
						case InterfaceManager.IconSet.KeyboardAndMouse:
							m_joinButtonsIconSet[i] = InterfaceManager.IconSet.KeyboardAndMouse;
							numKeyboards--;
							break;
						case InterfaceManager.IconSet.XboxOneController:
							m_joinButtonsIconSet[i] = InterfaceManager.IconSet.XboxOneController;
							x1Gamepads--;
							break;
						case InterfaceManager.IconSet.Xbox360Controller:
							m_joinButtonsIconSet[i] = InterfaceManager.IconSet.Xbox360Controller;
							x360Gamepads--;
							break;
						case InterfaceManager.IconSet.PlayStation4Controller:
							m_joinButtonsIconSet[i] = InterfaceManager.IconSet.PlayStation4Controller;
							ps4Gamepads--;
							break;
						case InterfaceManager.IconSet.PlayStation3Controller:
							m_joinButtonsIconSet[i] = InterfaceManager.IconSet.PlayStation3Controller;
							ps3Gamepads--;
							break;
						case InterfaceManager.IconSet.NintendoSwitchGeneric:
							m_joinButtonsIconSet[i] = InterfaceManager.IconSet.NintendoSwitchGeneric;
							sGamepads--;
							break;
					}
				}
				else if (m_joinButtonsIconSet[i] == InterfaceManager.IconSet.None )
				{
					m_joinButtonsIconSet[i] = InterfaceManager.Get().defaultIconSet;
				}
			}
			else
			{
				m_joinButtonsIconSet[i] = InterfaceManager.IconSet.None;
			}
		}

		// The passes below fill the remaining None squares in slot order, one controller kind per
		// pass, in an order set by the default icon family. All passes share p, which never moves
		// back, so each later kind can only fill later slots. Example with a PS4 default, one PS4
		// pad, one Xbox One pad, a desktop keyboard and nobody joined: slot 0 gets PS4, slot 1
		// Xbox One, slot 2 keyboard, and slot 3 the default.
		int p = 0;
		if ( defaultIconSet == InterfaceManager.IconSet.PlayStation4Controller || defaultIconSet == InterfaceManager.IconSet.PlayStation3Controller )
		{
			
			for ( ; p < m_playerSquares.Length && ps4Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.PlayStation4Controller;
					ps4Gamepads--;
				}
			}
			
			for ( ; p < m_playerSquares.Length && ps3Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.PlayStation3Controller;
					ps3Gamepads--;
				}
			}
			
			for ( ; p < m_playerSquares.Length && x1Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.XboxOneController;
					x1Gamepads--;
				}
			}
			
			for ( ; p < m_playerSquares.Length && x360Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.Xbox360Controller;
					x360Gamepads--;
				}
			}
		}
		else if ( defaultIconSet == 0 || defaultIconSet == InterfaceManager.IconSet.Xbox360Controller)
		{
			for ( ; p < m_playerSquares.Length && x1Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.XboxOneController;
					x1Gamepads--;
				}
			}

			for ( ; p < m_playerSquares.Length && x360Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.Xbox360Controller;
					x360Gamepads--;
				}
			}

			for ( ; p < m_playerSquares.Length && ps4Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.PlayStation4Controller;
					ps4Gamepads--;
				}
			}
			
			for ( ; p < m_playerSquares.Length && ps3Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.PlayStation3Controller;
					ps3Gamepads--;
				}
			}
		}
		else if ( defaultIconSet == InterfaceManager.IconSet.NintendoSwitchMainController )
		{
			for ( ; p < m_playerSquares.Length && x360Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.NintendoSwitchMainController;
					x360Gamepads--;
				}
			}

			for ( ; p < m_playerSquares.Length && x1Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.XboxOneController;
					x1Gamepads--;
				}
			}

			for ( ; p < m_playerSquares.Length && x360Gamepads > 0; ++p )
				{
					if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
					{	
						m_joinButtonsIconSet[p] = InterfaceManager.IconSet.Xbox360Controller;
						x360Gamepads--;
					}
				}
			
			for ( ; p < m_playerSquares.Length && ps4Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.PlayStation4Controller;
					ps4Gamepads--;
				}
			}
			
			for ( ; p < m_playerSquares.Length && ps3Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.PlayStation3Controller;
					ps3Gamepads--;
				}
			}
		}
		else if ( defaultIconSet == InterfaceManager.IconSet.NintendoSwitchGeneric )
		{
			for ( ; p < m_playerSquares.Length && x360Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.NintendoSwitchGeneric;
					x360Gamepads--;
				}
			}

			for ( ; p < m_playerSquares.Length && x1Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.XboxOneController;
					x1Gamepads--;
				}
			}

			for ( ; p < m_playerSquares.Length && x360Gamepads > 0; ++p )
				{
					if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
					{	
						m_joinButtonsIconSet[p] = InterfaceManager.IconSet.Xbox360Controller;
						x360Gamepads--;
					}
				}
			
			for ( ; p < m_playerSquares.Length && ps4Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.PlayStation4Controller;
					ps4Gamepads--;
				}
			}
			
			for ( ; p < m_playerSquares.Length && ps3Gamepads > 0; ++p )
			{
				if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
				{	
					m_joinButtonsIconSet[p] = InterfaceManager.IconSet.PlayStation3Controller;
					ps3Gamepads--;
				}
			}
		}
		else
		{
			Debug.LogError("Unexepected default icon set");
		}
		
		
		// The keyboard icon goes after all gamepads, and any square still None takes the default
		// set.
		for ( ; p < m_playerSquares.Length && numKeyboards > 0; ++p )
		{
			if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
			{	
				m_joinButtonsIconSet[p] = InterfaceManager.IconSet.KeyboardAndMouse;
				numKeyboards--;
			}
		}
			
		for ( ; p < m_playerSquares.Length; ++p )
		{
			if ( m_joinButtonsIconSet[p] == InterfaceManager.IconSet.None )
			{	
				m_joinButtonsIconSet[p] = defaultIconSet;
			}
		}
	}
	
	/// <summary>
	/// Per-frame loop. While the exit animation is idle, it replays queued joins and leaves, reads
	/// join, leave and AI input, moves the squares, handles the clear-scores hold and reacts to
	/// start input. Once the start press completes, it builds and starts the exit animation; after
	/// that it only advances that animation and returns Stopped when it ends.
	/// </summary>
	protected override ActionStatus Step()
	{
		if ( !m_exitAnimation.IsActive() )
		{
			// A join or leave that arrived while the square's join list was animating is replayed
			// once the list finishes, and only if it still matches m_playing, so a join followed
			// by a leave cancels out. While the replay waits, the running animation plays at
			// triple speed.
			for ( int i = 0; i < 4; ++i )
			{
				if ( m_actionStacked[i] != eStackedAction.None )
				{
					if ( !m_joinList[i].IsActive() )
					{
						m_joinList[i].timeFactor = 1;

						if ( m_actionStacked[i] == eStackedAction.Join && m_playing[i] )
						{
							PlayJoinAnimation(i);
						}
						else if ( m_actionStacked[i] == eStackedAction.Leave && !m_playing[i] )
						{
							PlayLeftAnimation(i, false);
						}

						m_actionStacked[i] = eStackedAction.None;
					}
					else
					{
						m_joinList[i].timeFactor = 3;
					}
				}
			}

			// Square index of the first joined player who pressed AddAI this frame; a press from
			// an unjoined controller leaves it at -1, so only joined players can manage AI.
			int keyboardJoined = -1;
			for (int i = 0; i < ReInput.players.playerCount; ++i)
			{
				int indexPlayers = m_playerIndex[i];
				// A controller whose square has a pending replay is ignored until that replay
				// plays.
				if ( indexPlayers == -1 || m_actionStacked[indexPlayers] == eStackedAction.None )
				{
					bool joinButton = ReInput.players.Players[i].GetButtonDown("PlayerJoin");
					if ( joinButton && m_playerIndex[i] == -1)
					{
						if ( m_numPlayers < PlayerManager.numPlayers )
						{
							PlayerJoined(i);
						}
					}
					else if ( ReInput.players.Players[i].GetButtonDown("PlayerLeft") )
					{
						// Leaving while the delayed start press is filling cancels the start and
						// restores full game volume, instead of removing the player.
						if ( m_startButton.delayPressStarted ) //left while starting
						{
							MusicManager.Get().SetGameVolume(1, 0.6f, Ease.InCubic);
							m_startButton.AbortPress();
						}
						else if ( m_playerIndex[i] != -1 ) //isn't first time
						{
							PlayerLeft(i, false);
						}
						else  //just left the context without joining... probably changed mode
						{
							// Backing out reverses the menu and stops this action, which OnFinish
							// then handles as a return to the menu; the SurvivalDemo distribution
							// stays on this screen.
							if ( Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo )
							{
								GameMenu.GetAction().SetReverse(true);
								GameMenu.menuToPlayersTransition.modeTextSlideAction.Stop();
								return ActionStatus.Stopped;
							}
						}
					}

					if ( keyboardJoined == -1 )
					{
						if ( ReInput.players.Players[i].GetButtonDown("AddAI") )
						{
							keyboardJoined = m_playerIndex[i];
						}
					}
				}
			}

			if ( GameMetaMode.current.allowsAI )
			{
				// A square is free when it is not playing and no leaderboard controller is stored
				// for it. While any square is free the button adds an AI; once none is free it
				// removes every AI square, which is found by a controller index of -2 or lower.
				bool allSquaresUsed = true;
				for (int i = 0; i < 4; ++i)
				{
					if ( !m_playing[i] && m_leaderboard.GetPlayerGamepad(i) < 0 )
					{
						allSquaresUsed = false;
					}
				}
				
				string newText = string.Empty;
				if ( allSquaresUsed )
				{
					LocalizationManager.TranslatedText text = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.ClearAI);
					newText = text.stringText;
				}
				else
				{
					LocalizationManager.TranslatedText text = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.AddAI);
					newText = text.stringText;
				}
				
				m_manageAIButton.SetSideText(newText, Horizontal.Left);
				
				if ( keyboardJoined >= 0 )
				{
					if ( !allSquaresUsed )
					{
						int playerJoined = PlayerJoined(-2);
					}
					else
					{
						// PlayerLeft sets each removed square's controller index to 0, so each AI
						// square is removed once.
						for (int i = 0; i < 4; ++i)
						{
							if ( m_playerSquares[i].GetControllerIndex() <= -2 )
							{
								PlayerLeft(m_playerSquares[i].GetControllerIndex(), false);
							}
						}
					}
				}
			}
			
			for (int i = 0; i < 5; ++i)  //one more if to make it blink
			{
				int index = m_playerIndex[i];
				
				if ( index == -1 )
				{
					continue;
				}
				
				int controllerIndex = m_playerSquares[index].GetControllerIndex();
				
				// Only squares driven by a human controller (index above 0) read movement. A stick
				// direction longer than about 0.32 (squared length 0.1) becomes the square's
				// speed, and the direction also feeds both hold timers.
				if ( controllerIndex > 0 )
				{
					Player rewiredPlayer = m_playerSquares[index].c_playerController.rewiredPlayer;

					Vector3 dir = m_playerSquares[index].c_playerController.GetMovement(m_playerSquares[index].c_playerMovement);
					if ( dir.sqrMagnitude > 0.1f )
					{
						m_playerSpeeds[index] = dir;
					}
					
					CheckHoldDirection(ref m_playerHeldUp[index], dir, Vector3.up);
					CheckHoldDirection(ref m_playerHeldDown[index], dir, Vector3.down);
				}
			}
			
			// The squares spring around their rest position. Each frame a square moves by 1% of
			// its speed and is kept within 0.02 of rest; its speed is pulled toward rest by 500·dt
			// times the offset, then damped by 10·dt. At 60 fps the damping removes about a sixth
			// of the speed each frame.
			for (int i = 0; i < PlayerManager.numPlayers; ++i)
			{
				m_playerSquares[i].transform.position += m_playerSpeeds[i]*0.01f;
				
				Vector3 returnMove = m_playerIdlePos[i] - m_playerSquares[i].transform.position;
				
				if ( returnMove.sqrMagnitude > Mathf.Pow(0.02f,2.0f) )
				{
					m_playerSquares[i].transform.position  = m_playerIdlePos[i] - returnMove.normalized*0.02f;
				}
				
				m_playerSpeeds[i] += returnMove*Time.deltaTime*500.0f;
				
				m_playerSpeeds[i] -= m_playerSpeeds[i]*Time.deltaTime*10;
			}

			
			// Runs only while the reset button's hide is not playing. A full hold hides the
			// button, fades every score out and restarts the leaderboard. A partial hold raises
			// m_clearScoresAlpha at once to the held percentage; otherwise the value decays by
			// 12·dt of itself, so the scores ease back after the button is released.
			if ( !m_resetButton.Hide().IsActive() )
			{
				if ( m_resetButton.heldPercentage >= 1 )
				{
					m_resetButton.Hide().Execute();

					HideScores().Execute();
					
					m_leaderboard.Restart();
					m_clearScoresAlpha = 0;
				}
				else if ( m_resetButton.mode == ButtonIcon.Mode.Hold )
				{
					if ( m_clearScoresAlpha < m_resetButton.heldPercentage )
					{
						m_clearScoresAlpha = m_resetButton.heldPercentage;
					}
					else
					{
						m_clearScoresAlpha -= m_clearScoresAlpha*12*Time.deltaTime ;
					}
					m_clearScoresAlpha = Mathf.Clamp01(m_clearScoresAlpha);
					
					
					// Each visible score fades toward alpha InQuad(1 - m_clearScoresAlpha), lerped
					// by 5·dt each frame, and while its move animation is idle it is lifted by up
					// to 0.15 above its resting spot.
					for ( int i = 0 ; i < 4; ++i)
					{
						if ( m_scoreText[i].color.a > 0 )
						{
							float scoreAlpha = 1 - m_clearScoresAlpha;
							Color oldColor = m_scoreText[i].color;
							Color newColor = new Color(oldColor.r, oldColor.g, oldColor.b, Easings.InQuad(scoreAlpha) );
							
							
							Color mixedColor = Color.Lerp(oldColor,newColor, Time.deltaTime*5);
							
							m_scoreText[i].color = mixedColor;
							
							if ( !m_moveScoreText[i].IsActive() )
							{
								m_scoreText[i].transform.localPosition = m_scoreTextOutsidePositions[i] + Vector3.up*0.15f*Easings.OutQuad(m_clearScoresAlpha);
							}
						}
					}
				}
			}
			
			
			// After five seconds with enough participants, the start button starts its pulse hint,
			// unless the exit has already begun.
			if ( m_showStartButton )
			{
				m_enoughtPlayersAccumTime += Time.deltaTime;
				if ( m_enoughtPlayersAccumTime > 5f && !m_startButton.GetPulseHintAction().isActive && !m_exitAnimation.isActive )
				{
					m_startButton.GetPulseHintAction().Execute();
				}
			}
			
			// A press with too few participants flashes the countdown in the attack colour and
			// shakes the start button with a sound; a shake already playing is not restarted. With
			// enough participants, the press only fades game music out over 0.3 seconds when the
			// expected level forces an existing song; the start itself waits for the delayed press
			// to complete.
			if ( MenuInput.GetButtonDown("StartGame") != -1 && !m_exitAnimation.isActive )
			{
				if ( !m_showStartButton )
				{
					m_neededPlayersCountDown.UpdateReactColor(StyleManager.Get().GetAttackColor());
					m_neededPlayersCountDown.ColorReact().Execute();
					
					if ( !m_shakeOnNotEnoughtPlayers.isActive )
					{
						m_shakeOnNotEnoughtPlayers.Execute();

						SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.CouldntStartGame);
					}
				}
				else
				{
					if ( LevelManager.expected != null &&
					     LevelManager.expected.hasDefaultSong &&
					     LevelManager.expected.forceSong &&
					     SongsLibrary.Get().DoesSongExists(LevelManager.expected.songDefault))
					{
						MusicManager.Get().SetGameVolume(0, 0.3f, Ease.OutQuad);
					}
				}
			}
			
			// Joined squares go into hanger for centring, their ready texts flip away, and the
			// start button ignores their controllers (controller index minus one). Empty squares
			// slide off, staggered by 0.03 seconds from a 0.04 second start. The match setup is
			// applied with the joined count, and the centring runs 0.2 seconds after the exit
			// time.
			if ( m_startButton.pressed && !m_exitAnimation.isActive ) //start game
			{
				List<PlayerStats> hanger = new List<PlayerStats>();
				float delay = 0;
				float delayBetweenPlayers = 0.03f;
				for ( int i = 0; i < PlayerManager.numPlayers; ++i )
				{
					if ( m_playing[i] )
					{
						m_startButton.AddIgnoredController(m_playerSquares[i].GetControllerIndex() - 1);
						hanger.Add(m_playerSquares[i]);
						
						m_exitAnimation.Add(m_readyText[i].RotateToHideText(TwoSidedMeshControl.RotateDirection.HorizontalDown));
					}
					else
					{
						m_exitAnimation.AddWithDelay( new PositionInterpolation( m_playerSquares[i].transform, m_playerSquares[i].transform.position+GameMenu.menuToPlayersTransition.exitDisplacement, GameMenu.menuToPlayersTransition.exitTime, Ease.InCirc ), 0.04f + delay);
					}
					delay += delayBetweenPlayers;
				}
				
				PlacePlayersOnCenter centering = new PlacePlayersOnCenter(hanger);

				if ( GameMode.current.lateMoveInPlayers )
				{
					centering.downOffset = -0.9f;
				}

				m_startButton.GetPulseHintAction().SetLooped(false);
				MenuButtonHints.main.GetButtonHint(MenuButtonHints.Hint.Back).putDownButtonAndHide.Execute();

				GameMetaMode.centerAction = centering;

				GameMetaMode.OverrideActivePlayers(hanger); //force inform of what players are active
				Game.matchSetup.numPlayers = hanger.Count;
				Game.matchSetup.Apply();
				m_exitAnimation.Add(new DelayedAction(centering, GameMenu.menuToPlayersTransition.exitTime + 0.2f));
				m_exitAnimation.Start();
			}
		}
		else
		{
			// When the exit animation ends, squares that are not joined (allowPaletteRotate is
			// false) are deactivated, and m_startingGame tells OnFinish that the game is starting
			// rather than the player backing out.
			ActionStatus animStatus = m_exitAnimation.Update();
			if ( animStatus == ActionStatus.Stopped )
			{
				for (int i = 0; i < 4; ++i)
				{
					if ( !m_playerSquares[i].allowPaletteRotate )
					{
						Game.playerManager.DeactivatePlayer(i);
					}
				}
				
				m_startingGame = true;
				return ActionStatus.Stopped;
			}
		}
		
		return ActionStatus.Started;
	}
	
	/// <summary>
	/// Accumulates how long the stick has been held along referenceDirection and decays otherwise.
	/// Off-axis input (dot below 0.76) loses 4·dt of the timer, and no input loses 6·dt. Between
	/// dot 0.76 and 0.94 the timer stays unchanged; above 0.94 it grows by dt·((dot-0.94)/0.06)²,
	/// so dot 1 adds full time and dot 0.97 adds a quarter.
	/// </summary>
	void CheckHoldDirection(ref float timeHeld, Vector3 inputDirection, Vector3 referenceDirection)
	{
		if ( inputDirection.sqrMagnitude > 0.1f )
		{
			float dot = Vector3.Dot( referenceDirection ,
			                        inputDirection);
			
			if ( dot < 0.76f  ) //45 deg
			{
				timeHeld -= timeHeld*Time.deltaTime*4; //4 seconds to reset
			}
			else
			{
				float addSize = Mathf.Max(dot - 0.94f, 0.0f )/0.06f;
				addSize *= addSize;
				timeHeld += Time.deltaTime*addSize;
			}
		}
		else
		{
			timeHeld -= timeHeld*Time.deltaTime*6;
		}
	}
	
	/// <summary>
	/// Runs on both ways out: a game start or a reversed menu. It stops and removes the per-visit
	/// objects and then starts the game only when the menu is not reversed.
	/// </summary>
	protected override void OnFinish()
	{
		Game.onNewLevelStarts.Dispatch();

		PoolPreloadManager.Get().generateEnabled = false;

		m_started = false;
		m_playerLeftIconAnimation.Stop();
		m_neededPlayersCountDown.Hide().Execute();
		// The countdown and start button are deactivated here only when a game is starting.
		if ( m_startingGame )
		{
			m_neededPlayersCountDown.gameObject.SetActive(false);
			m_startButton.gameObject.SetActive(false);
		}

		base.OnFinish();
		
		
		PlayerStats[] playerSquares = Game.playerManager.allPlayers;
		
		ChangeColorPaletteAction changeColor = ChangeColorPaletteAction.Get();
		
		for (int i = 0; i < m_appearReadyText.Length; ++i)
		{
			m_appearReadyText[i].Stop();
			m_hideReadyText[i].Stop();
		}
		
		for (int i = 0; i < m_appearScoreText.Length; ++i)
		{
			m_appearScoreText[i].Stop();
		}
		
		for (int i = 0; i < m_moveScoreText.Length; ++i)
		{
			m_moveScoreText[i].Stop();
		}
		
		// Every square's ready text flips down, whatever state the square is in.
		for (int i = 0; i < m_joinList.Length; ++i)
		{
			m_appearList[i].Stop();
			m_joinList[i].Stop();
			m_readyText[i].RotateToHideText(TwoSidedMeshControl.RotateDirection.HorizontalDown).Execute();
		}

		// When backing out, join icons that are not already hiding are hidden after a 0.6 second
		// wait, and timeFactor 2.6 speeds up that whole delayed action.
		if ( !m_startingGame)
		{
			ActionParallelList actionList = new ActionParallelList();
			
			for (int i = 0; i < m_AButtons.Length; ++i)
			{
				if ( !m_AButtons[i].Hide().isActive )
				{
					actionList.Add(new HideAndDeactivateAction(m_AButtons[i]));
				}
			}
			DelayedAction da = new DelayedAction(actionList, 0.6f);
			da.timeFactor = 2.6f;
			da.Execute();
			MenuButtonHints.main.GetButtonHint(MenuButtonHints.Hint.Back).putDownButtonAndHide.Execute();
		}
		
		// The ready and score texts are rebuilt on every OnStart, so here they are unregistered
		// from palette changes and destroyed after three seconds, leaving time for their hide
		// animations.
		for (int i = 0; i < m_readyText.Length; ++i)
		{
			changeColor.RemoveText(m_readyText[i].GetTextMesh());
			
			GameObject.Destroy(m_readyText[i].gameObject, 3);
		}
		
		for (int i = 0; i < m_scoreText.Length; ++i)
		{
			changeColor.RemoveText(m_scoreText[i]);
			GameObject.Destroy(m_scoreText[i].gameObject, 3);
		}

		// Returns both side buttons to Icon mode; the next OnStart sets Hold and Press again.
		m_resetButton.mode = ButtonIcon.Mode.Icon;
		m_manageAIButton.mode = ButtonIcon.Mode.Icon;
		
		// A forward exit records each player's team, applies the match setup for every player in
		// allPlayers, and starts the game; a reversed menu hides the side buttons instead.
		if ( !GameMenu.GetAction().IsReversed() )
		{
			for (int i = 0; i < playerSquares.Length; ++i)
			{
				PlayerStats p = playerSquares[i];

				m_latestTeams[p.GetPlayerIndex()] = p.GetTeamIfThereAreTeams();
			}

			Game.Get ().GetScenarioArea().SetGenerateModeGenerate();
			
			Game.Get().startMode = Game.StartMode.FromMenu;

			PlayerManager.main.PlacePlayerChunksOnTop();
			
			Game.matchSetup.numPlayers = playerSquares.Length;  //just catch active players
			Game.matchSetup.Apply();
			
			GameMode.current.levelScheduler.SetLastLevelPlayed(0, 2);
			
			Game.Get().StartGame().Execute();
			
			FastForwardIconManager.Get().SetTarget(Game.Get().StartGame());
		}
		else
		{
			m_hideAndDeactivateAIButton.Execute();
			m_hideAndDeactivateResetButton.Execute();
		}
		
		
		for (int i = 0; i < GameMenu.menuToPlayersTransition.modeTextList.Count; ++i)
		{
			changeColor.RemoveText(GameMenu.menuToPlayersTransition.modeTextList[i].GetTextMesh());
		}
		
		m_logo.winnerSquare.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Retargets every score's appear interpolation to transparent over 0.1 seconds and returns
	/// them together in a parallel list; the caller executes it.
	/// </summary>
	Action HideScores()
	{
		Color specialColor = StyleManager.Get().GetSpecialColor();
		Color clearColor = new Color(specialColor.r,specialColor.g,specialColor.b,0);
		
		ActionParallelList reverse = new ActionParallelList();
		for (int i = 0; i < 4; ++i)
		{
			m_appearScoreText[i].Set(clearColor, 0.1f, Ease.InCirc);
			reverse.Add(m_appearScoreText[i]);
		}
		return reverse;
	}
	
	/// <summary>
	/// For each team id from 0 to 3, gathers the playing squares on that team and recolours them. A
	/// lone player keeps its own colour, two players swap colours, three all take the special
	/// colour, and other sizes are left unchanged.
	/// </summary>
	void UpdatePlayerTeamColours()
	{
		for ( int i = 0; i <= 3; ++i )
		{
			List<PlayerStats> stats = new List<PlayerStats>();
			for (int ps = 0; ps < GameMode.current.GetMaxNumPlayers(); ++ps)
			{
				if ( m_playing[ps])
				{
					int team = m_playerSquares[ps].GetTeamIfThereAreTeams();
					
					if (team == i)
					{
						stats.Add(m_playerSquares[ps]);
					}
				}
			}
			
			switch(stats.Count)
			{
			case 1:
				stats[0].SetTeam(i, stats[0].GetOriginalColor());
				break;
			case 2:
				stats[0].SetTeam(i, stats[1].GetOriginalColor());
				stats[1].SetTeam(i, stats[0].GetOriginalColor());
				break;
			case 3:
				stats[0].SetTeam(i, StyleManager.Get().GetSpecialColor());
				stats[1].SetTeam(i, StyleManager.Get().GetSpecialColor());
				stats[2].SetTeam(i, StyleManager.Get().GetSpecialColor());
				break;
			}
		}
	}
	
	/// <summary>
	/// Starts the team-move value from wherever it currently is and heads toward the height of the
	/// square's team stripe, or toward 0 when the square has no team.
	/// </summary>
	void MovePlayerToTeam(int i)
	{
		float val = m_playerMoveToTeamPosition[i].val;
		m_playerMoveToTeamPosition[i].Stop();
		
		float posY = 0;
		if (m_playerSquares[i].GetTeamIfThereAreTeams() != -1)
		{
			posY = m_teamStripes[m_playerSquares[i].GetTeamIfThereAreTeams()].m_rectangle.transform.position.y;
		}
		m_playerMoveToTeamPosition[i].Set(val, posY);
		
		m_playerMoveToTeamPosition[i].Execute();
	}
	
	/// <summary>
	/// Counts team ids from 0 to maxNumTeams-1 for which some entry i of the active players list is
	/// on that team while m_playing[i] is set; each team is counted once because of the break.
	/// </summary>
	public int GetNumActiveTeams()
	{
		int teamsWithAObject = 0;
		List<PlayerStats>  activeStats = PlayerManager.main.activePlayers;
		for ( int j = 0 ; j < GameMode.current.maxNumTeams; ++j )
		{
			for (int i = 0; i < activeStats.Count; ++i)
			{
				if ( m_playing[i] && activeStats[i].GetTeam() == j ) //if i'ts active
				{
					++teamsWithAObject;
					break;
				}
			}
		}
		
		return teamsWithAObject;
	}
	
	/// <summary>
	/// Participants are teams when ShouldThereBeTeams holds, and joined players otherwise; for
	/// example, two players on team 0 and one on team 2 count as two participants.
	/// </summary>
	void UpdateParticipants()
	{
		if( ShouldThereBeTeams() )
		{
			m_numParticipants = GetNumActiveTeams();
		}
		else
		{
			m_numParticipants = m_numPlayers;
		}
	}
	
	/// <summary>
	/// Colours each stripe from the first playing square on its team, or dims it when no playing
	/// square is on that team.
	/// </summary>
	void UpdateTeamColours()
	{
		for (int i = 0; i < 3; ++i)
		{
			bool foundTeam = false;
			for (int k = 0; k < GameMode.current.GetMaxNumPlayers(); ++k)
			{
				if ( m_playing[k] && m_playerSquares[k].GetTeamIfThereAreTeams() == i ) //if i'ts active
				{
					m_teamStripes[i].SetPlayerColor(m_playerSquares[k].GetOriginalColor());
					foundTeam = true;
					break;
				}
			}
			
			if ( !foundTeam )
			{
				m_teamStripes[i].SetNoColor();
			}
		}
	}
	
	/// <summary>
	/// True only when some playing square has a team other than -1 and 1, and the teams read across
	/// all of the mode's squares, playing or not, are not all equal.
	/// </summary>
	bool ShouldThereBeTeams()
	{
		bool haveTeams = false;
		bool areAllSameTeam = true;

		int oldTeam = -1;
		for (int i = 0; i < GameMode.current.GetMaxNumPlayers(); ++i)
		{
			int newTeam = m_playerSquares[i].GetTeamIfThereAreTeams();
			if ( m_playing[i] && newTeam != -1 && newTeam != 1 ) //if i'ts active
			{
				haveTeams = true;
			}

			if ( oldTeam == -1 )
			{
				oldTeam = newTeam;
			}
			else if ( newTeam != oldTeam )
			{
				areAllSameTeam = false;
			}
		}

		return haveTeams && !areAllSameTeam;
	}
	
	/// <summary>
	/// Joins the controller only when it is not already mapped to a square.
	/// </summary>
	public void TryToJoinWithController(int gamepadIndex)
	{
		if (m_playerIndex[gamepadIndex] == -1)
		{
			PlayerJoined(gamepadIndex);
		}
	}
	
	/// <summary>
	/// Removes the controller's player only when the controller is mapped to a square.
	/// </summary>
	public void NotifyOfDisconnectedController(int gamepadIndex)
	{
		if (m_playerIndex[gamepadIndex] != -1)
		{
			PlayerLeft(gamepadIndex, false);
		}
	}

	/// <summary>
	/// Picks a square for a controller (gamepadIndex 0 or above) or for an AI (-2 or below) and
	/// returns the square's index, or -1 when no square fits. It then updates the mappings, ready
	/// text, counts, countdown and icons, and plays or queues the join animation.
	/// </summary>
	public int PlayerJoined(int gamepadIndex)
	{
		int index;
		bool found = false;

		int firstFree = -1; //when an AI joins when no one else is there we use the first free
		for (index = 0; index < GameMode.current.GetMaxNumPlayers(); ++index)
		{
			// For an AI, the id is reset to -2 at every slot and stepped down to -6 when that slot
			// already holds a playing AI, so only a free AI slot can match below.
			if ( gamepadIndex <= -2 )
			{
				gamepadIndex = -2;
				for (; m_leaderboard.GetPlayerGamepad(index) <= -2 && m_playing[index] && gamepadIndex > -6; --gamepadIndex)
				{
				}
			}

			// A human matches the slot whose stored gamepad minus one equals its controller; an AI
			// matches a slot whose stored id equals its own and that is not playing.
			if ( (gamepadIndex >= 0 && m_leaderboard.GetPlayerGamepad(index) - 1 == gamepadIndex )  ||
			    (gamepadIndex <= -2 && m_leaderboard.GetPlayerGamepad(index) == gamepadIndex  && !m_playing[index] ) )
			{
				found = true;
				
				break;
			}
			else if ( !m_playing[index] && firstFree == -1 )
			{
				if ( m_leaderboard.GetPlayerGamepad(index) == -1 ||
				    ( m_leaderboard.GetPlayerGamepad(index) <= -2 && gamepadIndex >= 0 ) )
				{
					firstFree = index;
				}
			}
		}
		
		if ( !found && firstFree != -1 )
		{
			found = true;
			index = firstFree;
		}

		if ( !found )
		{
			return -1;
		}

		// A human's square stores the controller index plus one, which leaves 0 to mean no
		// controller; the start button stops ignoring that controller.
		if ( gamepadIndex >= 0 )
		{
			m_playerIndex[gamepadIndex] = index;
			m_indexPlayers[index] = gamepadIndex;
			m_playerSquares[index].SetControllerIndex(gamepadIndex+1);
			m_playerSquares[index].c_playerController.OnControllerAssigned();

			m_startButton.RemoveIgnoredController(gamepadIndex);

			float targetWidth = 0.135f;
			LocalizationManager.TranslatedText readyText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Ready);
			m_readyText[index].SetText(readyText.stringText);
			
			float textHalfWidth = m_readyText[index].GetTextMesh().GetComponent<Renderer>().bounds.extents.x;
			
			// Text wider than 0.12 in half-width shrinks the scale by half the excess: a
			// half-width of 0.16 gives 0.135 - 0.02 = 0.115.
			float scale = targetWidth - Mathf.Max(textHalfWidth - 0.12f, 0)*0.5f;
			
			m_readyText[index].transform.localScale = Vector3.one*scale;
		}
		else
		{
			m_indexPlayers[index] = -1;
			m_numAIPlaying++;

			m_playerSquares[index].SetControllerIndex(gamepadIndex);

			float targetWidth = 0.135f;
			LocalizationManager.TranslatedText readyText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.AI);
			m_readyText[index].SetText(readyText.stringText);
			
			float textHalfWidth = m_readyText[index].GetTextMesh().GetComponent<Renderer>().bounds.extents.x;
			
			float scale = targetWidth - Mathf.Max(textHalfWidth - 0.12f, 0)*0.5f;
			
			m_readyText[index].transform.localScale = Vector3.one*scale;
		}

		m_numPlayers++;
		m_playerSquares[index].allowPaletteRotate = true;
		m_playing[index] = true;
        
		UpdateParticipants();

		// While participants are at or under the minimum, each join lowers the countdown stage by
		// one and queues an update behind any that is running.
		if ( m_numParticipants >= 0 && m_numParticipants <= GameMetaMode.current.GetMinNumberOfPlayers() )
		{
			m_neededPlayersCountDown.gameObject.SetActive(true); //just in case
			m_neededPlayersCountDown.currentStage--;


			if ( m_numParticipants == GameMetaMode.current.GetMinNumberOfPlayers() )
			{
				m_playerLeftIconAnimation.Add(m_neededPlayersCountDown.GenerateUpdateCountDown());
			}
			else
			{
				m_playerLeftIconAnimation.Add(m_neededPlayersCountDown.GenerateUpdateCountDown());
			}

			if ( !m_playerLeftIconAnimation.IsActive() )
			{
				m_playerLeftIconAnimation.ExecuteMolon();
			}
		}
        
		TransformToIconSets();

		// If the square's previous animation is still playing, the join is queued for Step to
		// replay, unless a leave is already queued.
		if ( m_joinList[index].IsActive() )
		{
			if ( m_actionStacked[index] != eStackedAction.Leave )
			{
				m_actionStacked[index] = eStackedAction.Join;
			}
			return index;
		}
		
		m_playerHeldUp[index] = 0;
		m_playerHeldDown[index] = 0;
		
		
		PlayJoinAnimation(index);
		return index;
	}
	
	/// <summary>
	/// Builds the square's join animation: the join icon hides, the ready text flips up, and the
	/// score fades and slides in, all in sequence, while the square changes shape and pulses in
	/// parallel.
	/// </summary>
	void PlayJoinAnimation(int i)
	{
		int gamepad = m_playerSquares[i].GetControllerIndex();
		int playerScore = m_leaderboard.GetPlayerScore(i);

		// The score is shown only after a finished game, for a slot that had a score and is
		// rejoined by the same controller, in a competitive mode.
		if ( m_playersHaveScores && playerScore != -1 &&
		     gamepad == m_leaderboard.GetPlayerGamepad(i) &&
		     GameMode.current.isCompetitive)
		{
			m_scoreText[i].text = string.Empty + playerScore;
		}
		else
		{
			m_scoreText[i].text = string.Empty;
		}
		
		Color specialColor = StyleManager.Get().GetSpecialColor();
		// The score text slides from the square's centre to local (0.6, 0.6, 0).
		m_scoreTextOutsidePositions[i] = new Vector3(1,1) * 0.6f;
		m_moveScoreText[i].Set(Vector3.zero, m_scoreTextOutsidePositions[i], 0.3f, Ease.OutBackLight);
		
		m_appearScoreText[i].Set(specialColor, 0.1f, Ease.InCirc);
		
		
		ActionParallelList putButtonDown = new ActionParallelList();
		putButtonDown.Add(new HideAndDeactivateAction(m_AButtons[i]));
		
		m_appearList[i].Clear();
		m_appearList[i].Add(putButtonDown);
		m_appearList[i].Add(m_readyText[i].RotateToShowText(TwoSidedMeshControl.RotateDirection.HorizontalUp));
		
		ActionParallelList showScores = new ActionParallelList();
		showScores.Add(m_appearScoreText[i]);
		showScores.Add(m_moveScoreText[i]);
		m_appearList[i].Add(showScores);
		
		m_joinList[i].Clear();
		m_joinList[i].Add(m_appearList[i]);
		m_joinList[i].Add(m_playerSquares[i].ConvertToSquaredShapeJump(0.2f));
		m_joinList[i].AddWithDelay(m_playerSquares[i].c_playerPulseEffects.PulseSubtleExecuteAction(), 0.3f);
		
		m_joinList[i].Execute();
		
		AudioSource pitchUp = SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.PlayerJoin);
		
		// Pans the sound by slot: -0.8, -0.4, 0 and 0.4 for slots 0 to 3.
		float xpos = i*0.4f-0.8f;
		pitchUp.panStereo = xpos;
		
		UpdateShowCountDown();
	}
		
	/// <summary>
	/// Frees the square used by a controller or an AI id and undoes what PlayerJoined set up. With
	/// firstTime set, the circle morph is skipped; OnStart uses this to clear every square.
	/// </summary>
	void PlayerLeft(int gamepadIndex, bool firstTime)
	{
		int i = -1;
		// An AI's square is found by matching its negative id against the playing squares'
		// controller indices.
		if ( gamepadIndex <= -2 )
		{
			--m_numAIPlaying;

			//search for the one with gamepadIndex
			i = 0;
			for (; i < 4; ++i)
			{
				if ( m_playing[i] && m_playerSquares[i].GetControllerIndex() == gamepadIndex )
				{
					break;
				}
			}
		}
		else
		{
			// A human is unmapped in both directions, and the square is told it lost its
			// controller.
			i = m_playerIndex[gamepadIndex];
			m_playerIndex[gamepadIndex] = -1;

			m_indexPlayers[i] = -1;
			m_playerSquares[i].c_playerController.OnControllerUnassigned();
		}
		
		m_numPlayers--;

		m_startButton.AddIgnoredController(gamepadIndex);

		m_playerSquares[i].SetControllerIndex(0);
		m_playerSquares[i].allowPaletteRotate = false;

		m_playing[i] = false;

		UpdateParticipants();
        
		// Each leave that takes participants below the minimum raises the countdown stage by one
		// and queues an update.
		if ( m_numParticipants >= 0 && m_numParticipants < GameMetaMode.current.GetMinNumberOfPlayers() )
		{
			m_neededPlayersCountDown.gameObject.SetActive(true); //just in case
			m_neededPlayersCountDown.currentStage++;

			m_playerLeftIconAnimation.Add(m_neededPlayersCountDown.GenerateUpdateCountDown());
			if ( !m_playerLeftIconAnimation.IsActive() )
			{
				m_playerLeftIconAnimation.ExecuteMolon();
			}
		}
		
		TransformToIconSets();

		// If the square is still animating, the leave is queued for Step, unless a join is already
		// queued.
		if ( m_joinList[i].IsActive() )
		{
			if ( m_actionStacked[i] != eStackedAction.Join )
			{
				m_actionStacked[i] = eStackedAction.Leave;
			}
			return;
		}

		AudioSource pitchUp = SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.PlayerLeft);
		
		float xpos = i*0.4f-0.8f;
		pitchUp.panStereo = xpos;
	
		PlayLeftAnimation(i, firstTime);
	}
	
	/// <summary>
	/// Returns a colour slightly off the background. Backgrounds whose channels sum to more than
	/// 100/255 lose 15/255 per channel, and darker ones gain 20/255: 0.2 grey becomes about 0.141,
	/// and 0.1 grey becomes about 0.178.
	/// </summary>
	Color GetInactiveColor()
	{
		Color clearColor = StyleManager.Get().GetBackgroundColour();
		
		if (clearColor.r + clearColor.g + clearColor.b > 100.0f/255.0f)
		{
			clearColor.r -= 15.0f/255.0f;
			clearColor.g -= 15.0f/255.0f;
			clearColor.b -= 15.0f/255.0f;
		}
		else
		{
			clearColor.r += 20.0f/255.0f;
			clearColor.g += 20.0f/255.0f;
			clearColor.b += 20.0f/255.0f;
		}
		
		return clearColor;
	}
	
	/// <summary>
	/// Hides the score, flips the ready text away, shows the join icon again after 0.2 seconds,
	/// and, unless firstTime is set, turns the square into a circle in the inactive colour.
	/// </summary>
	void PlayLeftAnimation(int i, bool firstTime)
	{
		Color specialColor = StyleManager.Get().GetSpecialColor();
		Color clearColor = new Color(specialColor.r,specialColor.g,specialColor.b,0);

		m_appearScoreText[i].Set(clearColor, 0.1f, Ease.InCirc);
		
		m_appearList[i].Clear();
		m_appearList[i].Add(m_appearScoreText[i]);
		m_appearList[i].Add(m_hideReadyText[i]);
		m_appearList[i].Add(new ExecuteAction(new ActivateAndShowAction(m_AButtons[i]) ));
		m_appearList[i].Add(new WaitAction(0.2f));
		m_appearList[i].Add(m_readyText[i].RotateToHideText(TwoSidedMeshControl.RotateDirection.HorizontalUp));

		m_joinList[i].Clear();
		m_joinList[i].Add(new ExecuteAction(m_appearList[i]));

		Color inactiveColor = GetInactiveColor();

		if ( !firstTime )
		{
			m_joinList[i].Add(m_playerSquares[i].ConvertToCircle(0.2f, inactiveColor));
		}

		m_joinList[i].Execute();

		UpdateShowCountDown();
	}
	
	/// <summary>
	/// Refreshes the join icons only while the screen is running.
	/// </summary>
	void OnControllerChanged(lemon.Event data)
	{
		if ( m_started )
		{
			TransformToIconSets();
		}
	}

	private static PlayerSelectionAction ms_instance = null;
	FlatHeroesLogo m_logo;

	
	TextMesh m_simple3DTextPrefab;
	
	ButtonIcon m_startButton;
	CountDownRoundedQuad m_neededPlayersCountDown;
	BuzzAction m_shakeOnNotEnoughtPlayers;

	/// <summary>
	/// Join-prompt icons, one per square, shown while the square is empty.
	/// </summary>
	ButtonIcon[] m_AButtons;
	Vector3[] m_defaultPlayerPositions;

	/// <summary>
	/// Icon set chosen for each join button by UpdateIconsSets; None marks a square that is still
	/// to be filled.
	/// </summary>
	InterfaceManager.IconSet[] m_joinButtonsIconSet;

	TwoSidedWithTextControl[] m_readyText;
	ActionList[] m_appearList;
	/// <summary>
	/// Built up during OnStart and Step, and run by Step once the start press completes; while it
	/// is active, Step ignores input.
	/// </summary>
	ActionParallelList m_exitAnimation;
	/// <summary>
	/// Per-square animation holder; while it is active, new joins and leaves for that square are
	/// queued in m_actionStacked.
	/// </summary>
	ActionParallelList[] m_joinList;

	Action[] m_appearReadyText;
	Action[] m_hideReadyText;
	TextMeshColorInterpolation[] m_appearScoreText;
	PositionInterpolation[] m_moveScoreText;




	/// <summary>
	/// How far the clear-scores hold has faded the scores, from 0 to 1.
	/// </summary>
	float m_clearScoresAlpha;
	StackAction m_playerLeftIconAnimation;

	FloatInterpolation[] m_playerMoveToTeamPosition;

	/// <summary>
	/// True for squares currently occupied by a human or an AI.
	/// </summary>
	bool[] m_playing;

	/// <summary>
	/// Thin horizontal bar behind the squares for one team; show, hide and thickness changes are
	/// queued on one StackAction so they do not overlap.
	/// </summary>
	class TeamStripe
	{
		public Rectangle m_rectangle;
		public Color m_stripeColor;
		bool m_visible;
		StackAction m_stackAction;
		ActionParallelList m_showAction;
		ActionList m_hideAction;
		ScaleInterpolation m_scaleUpAction;
		ScaleInterpolation m_scaleDownAction;
		
		public TeamStripe(float positionY)
		{
			m_rectangle = Rectangle.GenerateObject();
			m_rectangle.name = "scoreSquare";
			m_rectangle.Init();
			m_rectangle.transform.position = new Vector3(0, positionY, 0);
			m_rectangle.transform.localScale = Vector3.zero;
			
			Renderer renderer = m_rectangle.GetComponent<Renderer>();
			
			m_stackAction = new StackAction();

			m_showAction = new ActionParallelList();
			float scaleX = 3;
			float scaleY = 0.005f;
			float scaleY2 = 0.01f;
			// Showing grows the bar to a 3 by 0.005 line over 0.5 seconds and enables the
			// renderer; hiding shrinks it to zero and then disables the renderer.
			ScaleInterpolation scaleInterp = new ScaleInterpolation( m_rectangle.transform, new Vector3(scaleX,scaleY,1), 0.5f, Ease.InOutSin);
			scaleInterp.useCurrentValueAsStart = true;
			m_showAction.Add(scaleInterp);
			m_showAction.Add(new ActivateRenderer(renderer, true));

			// Thickening to 0.01 marks a team with players; the scale-down returns the bar to
			// 0.005.
			m_scaleUpAction = new ScaleInterpolation( m_rectangle.transform, new Vector3(scaleX,scaleY2,1), 0.2f, Ease.OutBack);
			m_scaleUpAction.useCurrentValueAsStart = true;
			m_scaleDownAction = new ScaleInterpolation( m_rectangle.transform, new Vector3(scaleX,scaleY,1), 0.2f, Ease.InOutSin);
			m_scaleDownAction.useCurrentValueAsStart = true;

			m_hideAction = new ActionList();
			ScaleInterpolation si = new ScaleInterpolation( m_rectangle.transform, Vector3.zero, 0.5f, Ease.InOutSin);
			si.useCurrentValueAsStart = true;
			m_hideAction.Add(si);
			m_hideAction.Add(new ActivateRenderer(renderer, false));
			
			m_visible = false;
			
			renderer.enabled = false;
		}
		
		public void SetPosZ(float posZ)
		{
			// Places the bar 0.01 further along z than the given depth.
			m_rectangle.transform.position = new Vector3(m_rectangle.transform.position.x, m_rectangle.transform.position.y,posZ + 0.01f);
		}
		
		/// <summary>
		/// Thins a visible bar, unless it is hiding, and tints it 90% of the way toward the
		/// background. The queue is cleared only when the show animation is not playing, so a
		/// running show finishes first.
		/// </summary>
		public void SetNoColor()
		{
			if ( !m_hideAction.isActive && m_visible )
			{
				m_scaleUpAction.Stop();
				if ( !m_showAction.isActive )
				{
					m_stackAction.Stop();
					m_stackAction.Clear();
				}
				m_stackAction.Add(m_scaleDownAction);
				m_stackAction.ExecuteMolon();
			}
			
			Color color = Color.Lerp(StyleManager.Get().GetSpecialColor(), StyleManager.Get().GetBackgroundColour(), 0.9f);
			m_rectangle.GetComponent<Renderer>().material.color = color;
		}
		
		/// <summary>
		/// Shows and thickens the bar, unless it is hiding, and tints it with the player's colour
		/// moved 35% toward the background.
		/// </summary>
		public void SetPlayerColor(Color playerColor)
		{
			if ( !m_hideAction.isActive )
			{
				ShowBar();

				m_scaleDownAction.Stop();
				if ( !m_showAction.isActive )
				{
					m_stackAction.Stop();
					m_stackAction.Clear();
				}
				m_stackAction.Add(m_scaleUpAction);
				m_stackAction.ExecuteMolon();
			}

			m_stripeColor = Color.Lerp(playerColor, StyleManager.Get().GetBackgroundColour(), 0.35f);
			m_rectangle.GetComponent<Renderer>().material.color = m_stripeColor;
		}
		
		public void ShowBar()
		{
			if (m_visible) return;
			
			m_visible = true;
			
			m_stackAction.Stop();
			m_stackAction.Clear();
			m_stackAction.Add(m_showAction);
			m_stackAction.Execute();
		}

		public void HideBar()
		{
			if (!m_visible) return;
			
			m_visible = false;
			
			m_stackAction.Stop();
			m_stackAction.Clear();
			m_stackAction.Add(m_hideAction);
			m_stackAction.Execute();
		}
	}

	/// <summary>
	/// Controller index to square slot, or -1.
	/// </summary>
	int[] m_playerIndex;
	/// <summary>
	/// Square slot to controller index, or -1 for an empty or AI square.
	/// </summary>
	int[] m_indexPlayers;

	/// <summary>
	/// Join or leave waiting for a square's join list to finish; Step replays it.
	/// </summary>
	enum eStackedAction
	{
		None,
		Join,
		Leave
	}
	eStackedAction[] m_actionStacked;

	Vector3[] m_playerSpeeds;
	float[] m_playerHeldUp;
	float[] m_playerHeldDown;
	Vector3[] m_playerIdlePos;
	/// <summary>
	/// Joined squares, humans and AI together.
	/// </summary>
	int m_numPlayers;
	/// <summary>
	/// Joined players, or active teams when ShouldThereBeTeams holds; compared with the mode
	/// minimum.
	/// </summary>
	int m_numParticipants;
	int m_numAIPlaying;
	bool m_showStartButton;
	bool m_started = false;
	float m_enoughtPlayersAccumTime;
	/// <summary>
	/// Set when the exit animation ends; OnFinish uses it to tell a game start apart from backing
	/// out.
	/// </summary>
	bool m_startingGame;
	/// <summary>
	/// Controller that joins automatically when nobody is re-joined from the leaderboard.
	/// </summary>
	public int startPlayerIndex;

	private Leaderboard m_leaderboard;

	int[] m_latestTeams;
	
	
	TextMesh[] m_scoreText;
	/// <summary>
	/// Resting local position of each score text, which the clear-scores hold lifts from.
	/// </summary>
	Vector3[] m_scoreTextOutsidePositions;



	ButtonIcon m_resetButton;
	ButtonIcon m_manageAIButton;
	HideAndDeactivateAction m_hideAndDeactivateResetButton;
	HideAndDeactivateAction m_hideAndDeactivateAIButton;
	
	bool m_playersHaveScores;
	
	int m_numTimesEnteredInPlayerSelection;
	int m_numTimesShownSetupControllersHint;
	bool m_showingSetupControllersHint;

	
	ActionParallelList m_onShowTeamBars;
	ActionParallelList m_onHideTeamBars;
	TeamStripe[] m_teamStripes;
	
	/// <summary>
	/// One-shot action that joins a controller through the instance, so that leaderboard re-joins
	/// can be staggered inside an ActionParallelList.
	/// </summary>
	class JoinPlayerAction : Action
	{
		public int gamepadIndex;
		
		public JoinPlayerAction(int gamepadIndex)
		{
			this.gamepadIndex = gamepadIndex;
		}
		
		protected override ActionStatus Step()
		{
			PlayerSelectionAction.Get().PlayerJoined(gamepadIndex);
			
			return ActionStatus.Stopped;
		}
	}
}
}
