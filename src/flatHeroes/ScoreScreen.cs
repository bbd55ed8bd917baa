/*
 * Builds the end-of-match score screen as a singleton action list that switches the game to the
 * menu state and then runs a nested transition action. The transition's constructor starts a
 * coroutine that creates the title, buttons, score bars, bullet bars, score texts and vibration
 * actions over several frames, all hidden under one parent node, and then reports the score screen
 * as loaded. When the transition starts, it freezes the players, sorts the teams by score, places
 * each team's bars and players, and executes one chained animation that ends with the buttons
 * appearing. Step polls the hold buttons every frame and stores whether to restart or go to the
 * menu. OnFinish reads that choice to fade everything out and chain either the menu transition or
 * a new match.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
	/// <summary>
	/// Singleton action list whose only instance comes from Create; the static mode property reads
	/// and writes through that instance.
	/// </summary>
	public class ScoreScreen : ActionList
	{
		/// <summary>
		/// Stays null until Create runs, and Get returns it as is, so Get and the mode property
		/// need Create to have run first.
		/// </summary>
		private static ScoreScreen ms_instance = null;

		/// <summary>
		/// Display mode of the score texts: Points and Seconds pick the number format, and Points
		/// also turns on bullet bars outside party meta mode.
		/// </summary>
		private GameHUD.Mode m_mode;
		
		/// <summary>
		/// Order matters: the game state becomes Menu before the transition runs. Building the
		/// transition here also starts its loading coroutine, so calling Create is what begins the
		/// load.
		/// </summary>
		private ScoreScreen()
		{
			name = "score screen stage";

			Add(new Game.SetStateAction(Game.State.Menu));
			Add(new GameToScoreScreenTransitionAction(Game.Get().GetLeaderboard()));
		}
		
		/// <summary>
		/// Runs the score screen itself: it is prepared ahead of time, animated in by OnStart,
		/// polled by Step until a hold completes, and torn down by OnFinish according to the stored
		/// choice.
		/// </summary>
		private class GameToScoreScreenTransitionAction : ActionList
		{
			/// <summary>
			/// Main animation chain built in OnStart; it is also handed to the fast-forward icon.
			/// </summary>
			private ActionList m_actionList;

			private ActionParallelList m_appearButtons;
			/// <summary>
			/// Set in OnStart and reused in OnFinish so both walk the same number of active
			/// players.
			/// </summary>
			private int m_numActivePlayers;

			private TextMesh m_titleText;
			private TextMeshColorInterpolation m_titleTextColor;

			/// <summary>
			/// The bar arrays are indexed by player index; each contour holds the geometry whose
			/// height its HeightInterpolation animates.
			/// </summary>
			private QuadRoundedCornersContour[] m_scoreBarQuadrilateral;
			private Shape[] m_scoreBars;
			private QuadRoundedCornersContour.HeightInterpolation[] m_scoreBarsScale;
			private PositionInterpolation[] m_scoreBarsPosition;

			private QuadRoundedCornersContour[] m_scoreBarBulletQuadrilateral;
			private Shape[] m_scoreBarsBullets;
			private QuadRoundedCornersContour.HeightInterpolation[] m_scoreBarsBulletsScale;

			/// <summary>
			/// OnStart indexes the score texts by rank in the sorted team list, not by player
			/// index.
			/// </summary>
			private TextMesh[] m_scoreText;
			private TextMeshColorInterpolation[] m_scoreTextColor;

			/// <summary>
			/// Per-player group that grows the bar, raises its center and, half a grow time later,
			/// grows the bullet bar.
			/// </summary>
			private ActionParallelList[] m_scaleBarAction;

			private Leaderboard m_leaderboard;
			/// <summary>
			/// Parent of the title, bars and texts, so activating or deactivating it shows or hides
			/// all of them at once; players are parented to it while it slides.
			/// </summary>
			private GameObject m_movingNode;
			private PositionInterpolation m_movingNodePosition;

			private ButtonIcon m_nextButton;
			private ButtonIcon m_retryButton;
			private ButtonIcon m_menuButton;

			/// <summary>
			/// Duration of a full bar's growth, set during loading.
			/// </summary>
			private float m_growAnimationTime;

			/// <summary>
			/// Strong rotor at once and weak rotor 0.07 seconds later; the controller index is set
			/// while the winning square sequences are built.
			/// </summary>
			private ActionParallelList m_gamepadVibrate;
			private GamePadVibrateAction m_gamepadVibrateStrong;
			private GamePadVibrateAction m_gamepadVibrateWeak;

			/// <summary>
			/// Written by Step when a hold completes and read by OnFinish to choose the exit path.
			/// </summary>
			private eChoosenOptionOnFinish m_choosenOptionOnFinish = eChoosenOptionOnFinish.Menu;

			private enum eChoosenOptionOnFinish
			{
				Restart,
				Menu,
			};

			/// <summary>
			/// Loading is not awaited: construction returns while the coroutine keeps building
			/// objects on later frames.
			/// </summary>
			public GameToScoreScreenTransitionAction(Leaderboard leaderboard)
			{
				new CoroutineAction(ParallelLoad(leaderboard)).Execute();
			}

			/// <summary>
			/// Each yield return null hands control back, so creation spreads over several frames.
			/// Everything is created transparent, inactive or parked away, and the node is
			/// deactivated at the end, so nothing shows until OnStart.
			/// </summary>
			private IEnumerator ParallelLoad(Leaderboard leaderboard)
			{
				int numPlayers = PlayerManager.numPlayers;
				
				// The grow time follows that sound entry's length and falls back to 0.7 seconds
				// when the length is zero.
				float lenght = SoundLibrary.Get().soundEffects[88].lenght;
				if(lenght == 0f)
					m_growAnimationTime = 0.7f;
				else
					m_growAnimationTime = lenght;

				m_scoreBars = new Shape[numPlayers];
				m_scoreBarQuadrilateral = new QuadRoundedCornersContour[numPlayers];
				m_scoreBarsScale = new QuadRoundedCornersContour.HeightInterpolation[numPlayers];
				m_scoreBarsPosition = new PositionInterpolation[numPlayers];

				m_scaleBarAction = new ActionParallelList[numPlayers];

				m_scoreBarBulletQuadrilateral = new QuadRoundedCornersContour[numPlayers];
				m_scoreBarsBullets = new Shape[numPlayers];
				m_scoreBarsBulletsScale = new QuadRoundedCornersContour.HeightInterpolation[numPlayers];

				m_scoreText = new TextMesh[numPlayers];
				m_scoreTextColor = new TextMeshColorInterpolation[numPlayers];

				m_titleText = GamePrefabs.Get().GenerateTextMeshCorbetRegular();
				// Zero alpha so the title stays invisible until OnStart fades it in.
				m_titleText.color = new Color(0f, 0f, 0f, 0f);
				var matchScoresText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.MatchScores);
				m_titleText.text = matchScoresText.stringText;
				LocalizationManager.Get().AddTranslatedTextMesh(m_titleText, LocalizationManager.FlatHeroesText.MatchScores);
				m_titleText.fontSize = 100;
				m_titleText.transform.localScale = Vector3.one * 0.01f;
				ChangeColorPaletteAction.Get().AddText(m_titleText);

				m_titleTextColor = new TextMeshColorInterpolation(m_titleText, Color.white, 0f, Ease.Linear);

				// Each button fires only after being held for 0.4 seconds, and starts inactive
				// until the appear actions at the end of OnStart show it.
				m_nextButton = ButtonIcon.Get(GamePad.Xbox360Button.A, "__", "Next");
				var nextRoundText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.NextRound);
				m_nextButton.SetSideText(nextRoundText.stringText);
				LocalizationManager.Get().AddTranslatedTextMesh(m_nextButton.GetSideText(), LocalizationManager.FlatHeroesText.NextRound);
				m_nextButton.transform.localScale = Vector3.one * 0.04f;
				m_nextButton.mode = ButtonIcon.Mode.Hold;
				m_nextButton.holdTime = 0.4f;
				m_nextButton.SetColor(StyleManager.Get().GetSpecialColor());
				m_nextButton.useReactColor = true;
				m_nextButton.gameObject.SetActive(false);
				ChangeColorPaletteAction.Get().AddButton(m_nextButton);

				// This side text is replaced in OnStart by the current meta mode's restart text.
				m_retryButton = ButtonIcon.Get(GamePad.Xbox360Button.X, "R", "Retry");
				var restartText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Restart);
				m_retryButton.SetSideText(restartText.stringText);
				m_retryButton.transform.localScale = Vector3.one * 0.04f;
				m_retryButton.mode = ButtonIcon.Mode.Hold;
				m_retryButton.holdTime = 0.4f;
				m_retryButton.SetColor(StyleManager.Get().GetSpecialColor());
				m_retryButton.useReactColor = true;
				m_retryButton.gameObject.SetActive(false);
				ChangeColorPaletteAction.Get().AddButton(m_retryButton);

				m_menuButton = ButtonIcon.Get(GamePad.Xbox360Button.Y, "Esc", "Menu");
				var menuText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Menu);
				m_menuButton.SetSideText(menuText.stringText);
				LocalizationManager.Get().AddTranslatedTextMesh(m_menuButton.GetSideText(), LocalizationManager.FlatHeroesText.Menu);
				m_menuButton.transform.localScale = Vector3.one * 0.04f;
				m_menuButton.SetColor(StyleManager.Get().GetSpecialColor());
				m_menuButton.mode = ButtonIcon.Mode.Hold;
				m_menuButton.holdTime = 0.4f;
				m_menuButton.useReactColor = true;
				m_menuButton.gameObject.SetActive(false);
				ChangeColorPaletteAction.Get().AddButton(m_menuButton);

				// A controller connecting or disconnecting can change the most common controller
				// type, so the button icons get refreshed.
				GamePad.onControllerConected.Subscribe(OnControllerChanged);
				GamePad.onControllerDisconected.Subscribe(OnControllerChanged);

				// First yield: the title and buttons exist before any bar is built.
				yield return null;

				m_leaderboard = leaderboard;

				m_movingNode = new GameObject("scoreScreenNode");
				m_movingNodePosition = new PositionInterpolation(m_movingNode.transform, Vector3.zero, 0f, Ease.Linear);
				// OnStart moves the node back to the origin before the slide runs, so the slide
				// starts there.
				m_movingNodePosition.useCurrentValueAsStart = true;

				m_titleText.transform.parent = m_movingNode.transform;

				// Score texts use the Comic Sans prefab when that style flag is on, otherwise the
				// Corbet one.
				TextMesh simple3DTextPrefab = StyleManager.useComicSansWithoutControl ? GamePrefabs.Get().textMeshComicSans : GamePrefabs.Get().textMeshCorbetRegular;
				Shader opaqueDiffuseShader = Shader.Find("Diffuse");

				// Each pass builds one slot's score bar, bullet bar and score text, yielding
				// between them.
				for(int i = 0; i < 4; i++)
				{
					QuadRoundedCornersContour quadrillateral = new QuadRoundedCornersContour();
					quadrillateral.width = 0.15f;
					// Zero height keeps the bar invisible until its HeightInterpolation grows it.
					quadrillateral.height = 0f;
					quadrillateral.cornerRadius = StyleManager.scoreBarsRoundness;
					quadrillateral.numSegmentsPerCorner = 4;
					m_scoreBarQuadrilateral[i] = quadrillateral;

					yield return null;

					m_scoreBars[i] = Shape.GenerateGameObject();
					m_scoreBars[i].name = "score bar " + i.ToString();
					m_scoreBars[i].SetOutContour(quadrillateral);
					m_scoreBars[i].transform.localScale = Vector3.one;
					// Parked at x = 1000 until OnStart moves it under its team.
					m_scoreBars[i].transform.position = Vector3.right * 1000f;
					m_scoreBarsScale[i] = new QuadRoundedCornersContour.HeightInterpolation(quadrillateral, 0f, 0f);
					m_scoreBarsPosition[i] = new PositionInterpolation(m_scoreBars[i].transform, Vector3.zero, 0f);
					m_scoreBarsPosition[i].useCurrentValueAsStart = true;
					m_scoreBars[i].transform.parent = m_movingNode.transform;

					// Registered with the Player1 color type; OnStart switches it to the owning
					// player's type.
					ChangeColorPaletteAction.Get().m_styleSwaper.AddObject(m_scoreBars[i].GetComponent<Renderer>(), Palette.ColorType.Player1);

					quadrillateral = new QuadRoundedCornersContour();
					quadrillateral.width = 0.15f;
					quadrillateral.height = 0f;
					// Only the bottom corners are rounded, so the bullet bar has a rounded base
					// and square top.
					quadrillateral.cornerDownLeftRadius = StyleManager.scoreBarsRoundness;
					quadrillateral.cornerDownRightRadius = StyleManager.scoreBarsRoundness;
					quadrillateral.cornerTopLeftRadius = 0f;
					quadrillateral.cornerTopRightRadius = 0f;
					quadrillateral.numSegmentsPerCorner = 4;
					m_scoreBarBulletQuadrilateral[i] = quadrillateral;

					m_scoreBarsBullets[i] = Shape.GenerateGameObject();
					m_scoreBarsBullets[i].name = "bullets bar " + i.ToString();
					m_scoreBarsBullets[i].SetOutContour(quadrillateral);
					m_scoreBarsBullets[i].transform.position = Vector3.right * 1000f;
					m_scoreBarsBullets[i].GetComponent<Renderer>().material.shader = opaqueDiffuseShader;
					m_scoreBarsBulletsScale[i] = new QuadRoundedCornersContour.HeightInterpolation(quadrillateral, 0f, 0f);
					m_scoreBarsBullets[i].transform.parent = m_movingNode.transform;

					ChangeColorPaletteAction.Get().m_styleSwaper.AddObject(m_scoreBarsBullets[i].GetComponent<Renderer>(), Palette.ColorType.Special);

					yield return null;

					m_scoreText[i] = UnityEngine.Object.Instantiate(simple3DTextPrefab);
					m_scoreText[i].color = new Color(0f, 0f, 0f, 0f);
					m_scoreText[i].text = string.Empty;
					m_scoreText[i].fontSize = 60;
					m_scoreText[i].transform.localScale = Vector3.one * 0.01f;
					m_scoreTextColor[i] = new TextMeshColorInterpolation(m_scoreText[i], Color.white, 0f, Ease.Linear);
					m_scoreText[i].transform.parent = m_movingNode.transform;
					ChangeColorPaletteAction.Get().AddText(m_scoreText[i]);

					m_scaleBarAction[i] = new ActionParallelList();
					m_scaleBarAction[i].Add(m_scoreBarsScale[i]);
					m_scaleBarAction[i].Add(m_scoreBarsPosition[i]);
					// With the 0.7 second fallback grow time, the bullet bar starts growing 0.35
					// seconds after the score bar.
					m_scaleBarAction[i].AddWithDelay(m_scoreBarsBulletsScale[i], m_growAnimationTime * 0.5f);

					yield return null;
				}

				m_gamepadVibrate = new ActionParallelList();
				m_gamepadVibrate.timeMode = TimeMode.Real;
				m_gamepadVibrateStrong = new GamePadVibrateAction(0, VibrateRotor.Strong, 1f, 0.6f, 0.2f, Ease.OutCirc);
				m_gamepadVibrateWeak = new GamePadVibrateAction(0, VibrateRotor.Weak, 1f, 0.6f, 0.13f, Ease.OutCirc);
				m_gamepadVibrate.Add(m_gamepadVibrateStrong);
				m_gamepadVibrate.Add(new DelayedAction(m_gamepadVibrateWeak, 0.07f));

				// Reports this preparation as done to ParallelLoadManager.
				ParallelLoadManager.Get().SetLoaded(ParallelLoadManager.ItemsToLoad.ScoreScreen);

				yield return null;

				// Deactivating the node hides every child created above until OnStart reactivates
				// it.
				m_movingNode.gameObject.SetActive(false);
			}

			/// <summary>
			/// Runs when the transition starts: it awards the party point, freezes the game, lays
			/// out bars and players per team, then builds the animation chain and executes it.
			/// </summary>
			protected override void OnStart ()
			{
				// In party meta mode the display is forced to Points, and the match winner gets a
				// point before any score is read below.
				if(GameMetaMode.current == Game.partyMetaMode)
				{
					ScoreScreen.mode = GameHUD.Mode.Points;

					PlayerStats matchWinner = GetMatchWinner();
					Game.partyMetaMode.AddPointToPlayerScore(matchWinner.GetPlayerIndex());
				}

				PoolPreloadManager.Get().generateEnabled = true;

				// The game is deactivated and put in the Results state; Step's button holds later
				// move it on.
				Game.Get().Deactivate().Execute();
				Game.Get().SetState(Game.State.Results);

				var activePlayers = PlayerManager.main.activePlayers;
				m_leaderboard.Setup();
				
				m_numActivePlayers = activePlayers.Count;

				Color originalColor = StyleManager.Get().GetSpecialColor();
				Color transparentColor = new Color(originalColor.r, originalColor.g, originalColor.b, 0f);

				// Bars are reset to zero height and recolored per player; the palette swapper's
				// color type is the player index cast to Palette.ColorType.
				for(int i = 0; i < m_numActivePlayers; i++)
				{
					activePlayers[i].Freeze();
					activePlayers[i].c_playerSymbolsManager.Show();

					int playerIndex = activePlayers[i].GetPlayerIndex();
					m_scoreBarQuadrilateral[playerIndex].height = 0f;

					m_scoreBars[playerIndex].GetComponent<Renderer>().material.color = activePlayers[i].GetOriginalColor();

					ChangeColorPaletteAction.Get().m_styleSwaper.ChangeColorToSwap(m_scoreBars[playerIndex].GetComponent<Renderer>(), (Palette.ColorType)activePlayers[i].GetPlayerIndex());
				}
				
				CameraManager.Get().ResetCameraOffset();
				Camera cam = Camera.main;

				m_movingNode.gameObject.SetActive(true);
				m_movingNode.transform.position = Vector3.zero;
				
				// Title at horizontal center and 90% of screen height, 2 units in front of the
				// camera.
				Vector3 titlePosition = cam.ScreenToWorldPoint(new Vector3(0.5f * UnityEngine.Screen.width, 0.9f * UnityEngine.Screen.height, 2f));
				m_titleText.transform.position = titlePosition;
				
				// Next and Retry share one spot; the conditional appear action is given both and
				// shows one of them. Menu sits lower, at 8.5% of the height.
				Vector2 buttonsPosition = new Vector2(UnityEngine.Screen.width * 0.95f, UnityEngine.Screen.height * 0.1905f);
				m_nextButton.SetPosition2D(buttonsPosition.x, buttonsPosition.y);
				m_retryButton.SetPosition2D(buttonsPosition.x, buttonsPosition.y);
				m_menuButton.SetPosition2D(UnityEngine.Screen.width * 0.95f, UnityEngine.Screen.height * 0.085f);
				m_retryButton.SetSideText(GameMetaMode.current.GetRestartText());

				// All three buttons show symbols for the controller type most common among active
				// players.
				InterfaceManager.IconSet iconSet = PlayerManager.main.ActivePlayersMostCommonControllerType();
				m_nextButton.SetSymbol(iconSet, true);
				m_retryButton.SetSymbol(iconSet, true);
				m_menuButton.SetSymbol(iconSet, true);

				// Indexed by player index, so they have four slots.
				PositionInterpolation[] playersOffset = new PositionInterpolation[4];
				ScaleInterpolation[] playerScale = new ScaleInterpolation[4];

				// Only configured here: the 0.1 unit slide to the left runs when showScoreStuff
				// executes.
				m_movingNodePosition.Set(-Vector3.right * 0.1f, 0.5f, Ease.InOutCubic);

				GameMode.Team[] teams = GameMode.current.teams;
				List<GameMode.Team> teamsSorted = new List<GameMode.Team>();
				// Empty teams are dropped, the rest sorted highest score first; the first member
				// of the top team receives the winning squares.
				for(int i = 0; i < teams.Length; i++)
				{
					if(teams[i].Count > 0)
						teamsSorted.Add(teams[i]);
				}
				teamsSorted.Sort((GameMode.Team a, GameMode.Team b) =>
				{
					return CompareTeamScores(a, b);
				});
				GameMode.current.FindWinningSquaresAndGiveToTeam(teamsSorted[0][0].GetTeam());


				// Offsets in world units, except teamsCenter, whose height uses barPositionY as a
				// screen fraction: 0.5 - 0.17 = 0.33 of screen height.
				float defaultPlayerScale = 0.1f;
				float teamSpacingX = 0.3f;
				float barPositionY = -0.05f - 0.12f;
				float playerSpacingY = -0.05f;
				float scorePositionY = -0.1f;
				Vector3 teamsCenter = cam.ScreenToWorldPoint(new Vector3(0.5f * UnityEngine.Screen.width, (0.5f + barPositionY) * UnityEngine.Screen.height, 2f));

				Vector3[] teamPosition = new Vector3[m_numActivePlayers];
				ActionParallelList globalSequence = new ActionParallelList();
				
				float initialScorebarHeight = 0.08f;
				float maxScore = GameMetaMode.current.GetMaxScore();

				ActionParallelList barsFillingActions = new ActionParallelList();
				ActionParallelList[] barsFillingIndividualActions = new ActionParallelList[m_numActivePlayers];
				int kill = 0;
				// Visible world height at depth 2; a bar for a full maxScore is 55% of it.
				float screenTop = cam.ScreenToWorldPoint(new Vector3(0, UnityEngine.Screen.height, 2f)).y;
				float screenBottom = cam.ScreenToWorldPoint(new Vector3(0, 0, 2f)).y;
				float maxBarHeight = (screenTop - screenBottom) * 0.55f;
				// kill and kills both count the players handled so far across all teams; kill
				// indexes the filling actions and kills staggers the icon switch.
				int kills = 0;
				for(int i = 0; i < teamsSorted.Count; i++)
				{
					GameMode.Team team = teamsSorted[i];
					// Teams are spaced 0.3 apart around the center: with three teams the offsets
					// are -0.3, 0 and 0.3.
					teamPosition[i] = teamsCenter + new Vector3(-teamSpacingX * (teamsSorted.Count - 1) * 0.5f + teamSpacingX * i, barPositionY, 0f);
					
					float scoreBarPositionDisplacement = 0f;
					float originalScore = GameMetaMode.current.GetInitialScore(team[0]);
					float teamScore = GameMetaMode.current.GetTeamOfPlayerScore(team[0]);
					// Score is initial minus current team score, scaled by maxScore: a score of 5
					// with maxScore 10 gives half of maxBarHeight.
					float teamScorebarHeight = maxBarHeight * (originalScore - teamScore) / maxScore;
					// Each extra teammate shrinks the spacing by 0.025: one player gives 0.1, two
					// give 0.075, four give 0.025.
					float individualPlayerScale = defaultPlayerScale - 0.025f * (team.Count - 1);
					for(int p = 0; p < team.Count; p++)
					{
						PlayerStats playerStats = team[p];
						
						int playerIndex = playerStats.GetPlayerIndex();
						
						// scoreBarPositionDisplacement grows by each player's bar height, so
						// teammates' bars stack upward from the team base.
						m_scoreBars[playerIndex].transform.position = teamPosition[i] + Vector3.up * (playerSpacingY + scoreBarPositionDisplacement);
						// The bullet bar is offset a tiny step along -Z from the score bar so the
						// two are not at one depth.
						m_scoreBarsBullets[playerIndex].transform.position = teamPosition[i] + Vector3.up * (playerSpacingY + scoreBarPositionDisplacement) - Vector3.forward * 0.0002f;

						if(playerStats.IsAlive())
							globalSequence.Add(new ActivateRenderer(playerStats.GetTwoSidedMesh().GetFrontRenderer(), true));
						ActionParallelList setModeActionList = new ActionParallelList();
						setModeActionList.Add(new SetPlayerModeAction(playerStats, PlayerStats.Mode.Icon));
						// Icon switch delays grow with the players handled so far: 0.1, 0.4, 0.7
						// seconds and so on.
						globalSequence.AddWithDelay(setModeActionList, 0.3f * kills + 0.1f);
						globalSequence.Add(new DelegateAction(playerStats.Reparent));

						// Teammates are centered on the team position: two players with spacing
						// 0.075 sit at -0.0375 and +0.0375.
						Vector3 position = teamPosition[i] + Vector3.right * ((p - (team.Count-1) * 0.5f) * individualPlayerScale);
						playersOffset[playerIndex] = new PositionInterpolation(playerStats.transform, position, 0.5f, Ease.Explosion);
						// Move and scale start together, 0.3 seconds later for each team rank.
						globalSequence.AddWithDelay(playersOffset[playerIndex], (i+1) * 0.3f);
						
						// 20% of the base height plus 80% divided by team size: one player gives
						// 0.08, two give 0.048.
						float desiredScale = (0.2f * initialScorebarHeight) + (initialScorebarHeight / team.Count) * 0.8f;
						playerScale[playerIndex] = new ScaleInterpolation(playerStats.transform, Vector3.one * desiredScale, 0.5f, Ease.InOutCirc);
						globalSequence.AddWithDelay(playerScale[playerIndex], (i+1) * 0.3f);

						float originalPlayerInitialScore = GameMetaMode.current.GetInitialScore(playerStats);
						float playerScore = GameMetaMode.current.GetPlayerIndividualScore(playerStats);
						float playerScoreRatio = (originalPlayerInitialScore - playerScore) / maxScore;
						float playerScorebarHeight = maxBarHeight * playerScoreRatio;

						// This player's share of the team bar, with the divisor floored at 0.01; a
						// player with half the team's height grows in half the grow time, so all
						// bars in a stack grow at one rate.
						float bodyFactor = playerScorebarHeight / Mathf.Max(teamScorebarHeight, 0.01f);

						m_scoreBars[playerIndex].transform.localScale = new Vector3(1f, 1f, 1f);
						m_scoreBarsScale[playerIndex].Set(0f, playerScorebarHeight, m_growAnimationTime*bodyFactor, Ease.OutQuad);

						// Raises the bar's center by half its target height over the same time as
						// its growth.
						m_scoreBarsPosition[playerIndex].Set(m_scoreBars[playerIndex].transform.position + Vector3.up * playerScorebarHeight * 0.5f, m_growAnimationTime*bodyFactor, Ease.OutQuad);

						float scoreBulletsBarHeight = 0f;
						// Bullet bars get a height only in Points mode outside party meta mode,
						// from bullet kills scaled like the score.
						if(ScoreScreen.mode == GameHUD.Mode.Points && GameMetaMode.current != Game.partyMetaMode)
							scoreBulletsBarHeight = maxBarHeight * playerStats.GetKills(PlayerStats.KillCause.Bullet) / maxScore;
						
						m_scoreBarBulletQuadrilateral[playerIndex].height = 0f;

						m_scoreBarsBullets[playerIndex].transform.localScale = new Vector3(1f, 1f, 1f);
						// The bullet bar's center is half its own height above the score bar's
						// starting position.
						m_scoreBarsBullets[playerIndex].transform.position = m_scoreBars[playerIndex].transform.position + Vector3.up * scoreBulletsBarHeight * 0.5f - Vector3.forward * 0.00001f;
						m_scoreBarsBullets[playerIndex].color = StyleManager.currentPalette.special;
						m_scoreBarsBulletsScale[playerIndex].Set(0f, scoreBulletsBarHeight, m_growAnimationTime*bodyFactor*0.5f, Ease.OutQuad);

						// Set again for every player with the same values: the title fades from
						// transparent to the special color over 0.2 seconds.
						m_titleTextColor.Set(transparentColor, originalColor, 0.2f, Ease.InCirc);

						barsFillingIndividualActions[kill] = new ActionParallelList();
						Transform target = playerStats.transform;
						// The player rises from its slot by the whole team bar height over one
						// grow time, staying on top of the stack.
						PositionInterpolation pInterpolation = new PositionInterpolation(target, position, position + Vector3.up * teamScorebarHeight, m_growAnimationTime, Ease.OutQuad);
						barsFillingIndividualActions[kill].Add(pInterpolation);
						// Each stacked bar starts when the rising player reaches its bottom: with
						// a team height of 0.4 and 0.1 already stacked below, the delay is a
						// quarter of the grow time.
						barsFillingIndividualActions[kill].AddWithDelay(m_scaleBarAction[playerIndex], m_growAnimationTime * scoreBarPositionDisplacement / Mathf.Max(teamScorebarHeight, 0.01f));
						// The top-ranked team always plays the fill sound; other teams play it
						// only for a player with a positive score, passing ratio times grow time
						// as the last argument.
						if(i == 0)
							barsFillingIndividualActions[kill].Add(new SoundLibrary.PlaySoundActionDeprecated(SoundLibrary.EffectList.FillBar));
						else if(playerScoreRatio > 0f)
							barsFillingIndividualActions[kill].Add(new SoundLibrary.PlaySoundActionDeprecated(SoundLibrary.EffectList.FillBar, 0f, playerScoreRatio * m_growAnimationTime));

						// Each team's fill begins 0.3 seconds after the previous team's.
						barsFillingActions.AddWithDelay(barsFillingIndividualActions[kill], i * 0.3f);

						scoreBarPositionDisplacement += playerScorebarHeight;
						kill++;
						kills++;
					}
					// The score text sits 0.1 below the team base and fades in with that team's
					// fill.
					m_scoreText[i].transform.position = teamPosition[i] + Vector3.up * scorePositionY;
					
					m_scoreTextColor[i].Set(transparentColor, originalColor, 0.5f, Ease.InCirc);
					barsFillingActions.AddWithDelay(m_scoreTextColor[i], i * 0.3f);

					// Points shows whole numbers and Seconds one decimal, so 6.47 becomes "6" or
					// "6.5"; other modes show nothing.
					if(ScoreScreen.mode == GameHUD.Mode.Points)
						m_scoreText[i].text = (GameMetaMode.current.GetInitialScore(team[0]) - GameMetaMode.current.GetTeamOfPlayerScore(team[0])).ToString("0");
					else if (ScoreScreen.mode == GameHUD.Mode.Seconds)
						m_scoreText[i].text = (GameMetaMode.current.GetInitialScore(team[0]) - GameMetaMode.current.GetTeamOfPlayerScore(team[0])).ToString("0.0");
					else
						m_scoreText[i].text = string.Empty;
				}

				ActionParallelList winnerSquaresActionList = new ActionParallelList();

				WinerSquare[] winningSquares = Game.Get().GetWinningSquares();
				int winingTeamAmmount = teamsSorted[0].Count;

				// Squares without a target are skipped; each other square is scaled up, flown to
				// its player's leaderboard slot and turned into a leaderboard point, 0.1 seconds
				// after the previous one.
				for(int i = 0; i < winningSquares.Length; i++)
				{
					WinerSquare winnerSquare = winningSquares[i];
					Transform targetCapsule = winnerSquare.m_target;

					if(targetCapsule == null)
						continue;

					PlayerStats player = targetCapsule.GetComponent<PlayerStats>();

					float desiredScale = (0.2f * initialScorebarHeight) + (initialScorebarHeight / winingTeamAmmount) * 0.8f;
					// Dividing by the default player scale makes the square grow in proportion to
					// the winning team's icon size.
					float alwaysBiggerScale = desiredScale / PlayerStats.defaultScale;
					WinnerSquareSetScaleAction setSquareSize = new WinnerSquareSetScaleAction(winnerSquare, winnerSquare.GetScale() * alwaysBiggerScale, 0.5f, Ease.InOutCirc);
					globalSequence.Add(setSquareSize);

					ActionParallelList sequence = new ActionParallelList();
					
					Vector3 desiredSquarePosition = m_leaderboard.GetPlayerSquarePosition(player.GetPlayerIndex());
					// The target position is pushed 0.015 along z from the leaderboard slot.
					desiredSquarePosition.z = desiredSquarePosition.z + 0.015f;
					PositionInterpolation positionLerp = new PositionInterpolation(winnerSquare.transform, desiredSquarePosition, 1f, Ease.InBackLight);
					positionLerp.useCurrentValueAsStart = true;

					sequence.Add(positionLerp);
					sequence.Add(new RotationInterpolationEuler(winnerSquare.transform, new Vector3(0f, 0f, -180f), 1f, Ease.OutCirc));

					// The player's controller index minus one is used as the gamepad index.
					m_gamepadVibrateWeak.SetGamePadIndex(player.GetControllerIndex() - 1);
					m_gamepadVibrateStrong.SetGamePadIndex(player.GetControllerIndex() - 1);
					// Vibration fires 0.9 seconds in, just before the 1 second move ends.
					sequence.AddWithDelay(new ExecuteAction(m_gamepadVibrate), 0.9f);

					WinnerSquareSetFollowPlayerAction followAction = new WinnerSquareSetFollowPlayerAction(winnerSquare, false);
					WinnerSquareSetTargetAction setNewTargetAction = new WinnerSquareSetTargetAction(winnerSquare, null);

					// Order: show, stop following the player, move and rotate, clear the target,
					// hide, play the sound, then add the point on the leaderboard.
					ActionList finishSequence = new ActionList();
					finishSequence.Add(winnerSquare.Show());
					finishSequence.Add(followAction);
					finishSequence.Add(sequence);
					finishSequence.Add(setNewTargetAction);
					finishSequence.Add(new ActivateGameObject(winnerSquare.gameObject, false));
					finishSequence.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.GainWinnerSquare));
					finishSequence.Add(m_leaderboard.GetAddPointToPlayerAction(player.GetPlayerIndex()));

					winnerSquaresActionList.AddWithDelay(finishSequence, i * 0.1f);
				}

				// Players are parented to the moving node so they slide with the bars, then
				// restored with Reparent.
				ActionParallelList teleportToMovingNode = new ActionParallelList();
				ActionParallelList removeFromMovingNode = new ActionParallelList();
				for(int i = 0; i < m_numActivePlayers; i++)
				{
					teleportToMovingNode.Add(new SetParentAction(activePlayers[i].transform, m_movingNode.transform));
					removeFromMovingNode.Add(new DelegateAction(activePlayers[i].Reparent));
				}

				ActionParallelList showScoreStuff = new ActionParallelList();
				showScoreStuff.Add(m_movingNodePosition);
				showScoreStuff.Add(m_leaderboard.GetAppearAction());

				m_appearButtons = new ActionParallelList();
				Action conditionalButton = new IsPartyModeConditinalAction(new ActivateAndShowAction(m_nextButton), new ActivateAndShowAction(m_retryButton));
				m_appearButtons.Add(conditionalButton);
				m_appearButtons.Add(new ActivateAndShowAction(m_menuButton));

				// Runs in order: players turn to icons, the title fades in, bars fill, a short
				// wait, the slide with the leaderboard appearing, winning squares, leaderboard
				// sort, unlock check, and finally the buttons, so the buttons show only after
				// everything else.
				m_actionList = new ActionList();
				m_actionList.Add(globalSequence);
				m_actionList.Add(m_titleTextColor);
				m_actionList.Add(barsFillingActions);
				m_actionList.Add(new WaitAction(0.1f));
				m_actionList.Add(teleportToMovingNode);
				m_actionList.Add(showScoreStuff);
				m_actionList.Add(removeFromMovingNode);
				m_actionList.Add(winnerSquaresActionList);
				m_actionList.Add(m_leaderboard.GetSortAction());
				m_actionList.Add(UnlockableManager.checkUnlocksAndShowMessageAction);
				m_actionList.Add(m_appearButtons);

				m_actionList.timeFactor = 1f;
				m_actionList.Execute();
				// The fast-forward icon is pointed at this chain.
				FastForwardIconManager.Get().SetTarget(m_actionList);

				// The palette helper goes to loader mode; Step updates it every frame and OnFinish
				// hides its loaders.
				ChangePaletteHelper.Get().mode = ChangePaletteHelper.Mode.Loader;
				ChangePaletteHelper.Get().Reset();

				base.OnStart ();
			}

			/// <summary>
			/// Compares only the next button's icon set; when it differs, all three buttons swap
			/// icons 0.1 seconds apart.
			/// </summary>
			private void UpdateButtonsIconSet()
			{
				var iconSet = PlayerManager.main.ActivePlayersMostCommonControllerType();

				if(m_nextButton.currentIconSet != iconSet)
				{
					ActionParallelList sequence = new ActionParallelList();
					sequence.Add(m_nextButton.GenerateSwapIconAction(iconSet));
					sequence.AddWithDelay(m_retryButton.GenerateSwapIconAction(iconSet), 0.1f);
					sequence.AddWithDelay(m_menuButton.GenerateSwapIconAction(iconSet), 0.2f);
					sequence.Execute();
				}
			}

			/// <summary>
			/// Handler for both controller events; it does nothing while this action is not active.
			/// </summary>
			public void OnControllerChanged(lemon.Event lemonEvent)
			{
				if (isActive)
				{
					UpdateButtonsIconSet();
				}
			}

			/// <summary>
			/// Polled every frame: it returns Stopped to end the screen when a hold completes, and
			/// Started to keep waiting.
			/// </summary>
			protected override ActionStatus Step ()
			{
				ChangePaletteHelper.Get().Update();

				// Next and Retry take the same restart path: load the next level with generation
				// on, and record Restart for OnFinish.
				if(m_nextButton.heldPercentage >= 1f)
				{
					Game.Get().startMode = Game.StartMode.FromMenu;
					Game.Get().GetScenarioArea().SetGenerateModeGenerate();
					GameMode.current.levelScheduler.LoadNextLevel(GameManagersSet.main);

					m_choosenOptionOnFinish = eChoosenOptionOnFinish.Restart;
					GameStats.OnMatchRestarted(false, this);

					return ActionStatus.Stopped;
				}
				
				if(m_retryButton.heldPercentage >= 1f)
				{
					Game.Get().startMode = Game.StartMode.FromMenu;
					Game.Get().GetScenarioArea().SetGenerateModeGenerate();
					GameMode.current.levelScheduler.LoadNextLevel(GameManagersSet.main);

					m_choosenOptionOnFinish = eChoosenOptionOnFinish.Restart;
					GameStats.OnMatchRestarted(false, this);

					return ActionStatus.Stopped;
				}

				// The music value falls from 1 to 0 as the menu button is held.
				MusicManager.gamePlayExperience = Mathf.Clamp01(1f - m_menuButton.heldPercentage);
				// && binds tighter than ||: this leaves on a full menu hold, or when the content
				// is a test event, or the demo in showcase mode, and the test event manager asks
				// for the automatic return to the menu.
				if(m_menuButton.heldPercentage >= 1f || (Publishing.Get().content == Publishing.Content.TestEvent || Publishing.Get().content == Publishing.Content.DaDemo && DaDemoSettings.Get().content == DaDemoSettings.Content.ShowCaseEvent) && TestEventManager.Get().ShouldAutoGoToMenu())
				{
					m_choosenOptionOnFinish = eChoosenOptionOnFinish.Menu;
					GameStats.OnMatchAbort(false, this);

					return ActionStatus.Stopped;
				}

				return ActionStatus.Started;
			}

			/// <summary>
			/// Builds the exit: everything fades and shrinks together, then the node is deactivated
			/// and either the menu transition or a new match follows.
			/// </summary>
			protected override void OnFinish ()
			{
				base.OnFinish ();

				PoolPreloadManager.Get().generateEnabled = false;

				ActionParallelList setAllActiveHeroesAway = new ActionParallelList();

				List<PlayerStats> activePlayers = PlayerManager.main.activePlayers;
				for(int i = 0; i < m_numActivePlayers; i++)
				{
					int playerIndex = activePlayers[i].GetPlayerIndex();
					// The bullet bar interpolation's end height is set to zero.
					m_scoreBarsBulletsScale[playerIndex].end = 0f;

					Color c = m_scoreText[i].color;
					m_scoreTextColor[i].Set(new Color(c.r, c.g, c.b, 0f), 0.5f, Ease.InBack);

					Vector3 barScale = m_scoreBars[playerIndex].transform.localScale;
					Vector3 bulletsBarScale = m_scoreBarsBullets[playerIndex].transform.localScale;

					// Bars collapse to zero width and keep their height.
					setAllActiveHeroesAway.Add(new ScaleInterpolation(m_scoreBars[playerIndex].transform, new Vector3(0f, barScale.y, 1f), 0.3f, Ease.InBack));
					// The delay applies to the whole parallel list and is set again on every pass.
					setAllActiveHeroesAway.SetDelay(0.2f);
					setAllActiveHeroesAway.Add(new ScaleInterpolation(m_scoreBarsBullets[playerIndex].transform, new Vector3(0f, bulletsBarScale.y, 1f), 0.18f, Ease.InBack));
					setAllActiveHeroesAway.Add(m_scoreTextColor[i]);

					if(m_choosenOptionOnFinish == eChoosenOptionOnFinish.Menu)
					{
						float leave = 0.4f;
						Action moveDown = new PositionInterpolation(activePlayers[i].transform, activePlayers[i].transform.position - Vector3.down * leave, 0.5f, Ease.InQuad);
						moveDown.SetDelay(0.3f);
					}
				}

				// The title fades to zero alpha and keeps its color.
				Color tc = m_titleText.color;
				m_titleTextColor.Set(new Color(tc.r, tc.g, tc.b, 0f), 0.5f, Ease.InCirc);
				setAllActiveHeroesAway.Add(m_titleTextColor);
				setAllActiveHeroesAway.Add(new HideAndDeactivateAction(m_nextButton));
                setAllActiveHeroesAway.Add(new HideAndDeactivateAction(m_retryButton));
                setAllActiveHeroesAway.Add(new HideAndDeactivateAction(m_menuButton));
				setAllActiveHeroesAway.Add(ChangePaletteHelper.Get().GetHideLoadersAction());
				setAllActiveHeroesAway.Add(m_leaderboard.GetDisappearAction());

				ActionList finishSequence = new ActionList();
				finishSequence.Add(setAllActiveHeroesAway);
				finishSequence.Add(new ActivateGameObject(m_movingNode, false));

				switch(m_choosenOptionOnFinish)
				{
				case eChoosenOptionOnFinish.Menu:
					// Menu path: the menu transition brings back all players, not only the active
					// ones, followed by the game menu.
					GoMenuTransitionAction goMenuAction = new GoMenuTransitionAction(Intro.Get().animatedTitleLogo, Game.playerManager.allPlayers, GoMenuTransitionAction.ComeFrom.Game);
					goMenuAction.titleAppearDelay = 0.3f;
					goMenuAction.delayBetweenPlayerBring = 0.1f;
					finishSequence.Add(goMenuAction);
					finishSequence.Add(GameMenu.GetAction());
					break;
				case eChoosenOptionOnFinish.Restart:
					// Restart path: centering runs in parallel with the fade-out, and the meta
					// mode gets it as its center action before the match is set up and started.
					PlacePlayersOnCenter place = new PlacePlayersOnCenter();
					setAllActiveHeroesAway.Add(place);

					GameMetaMode.startMode = GameMetaMode.Startmode.RestartFromScoreScreen;
					GameMetaMode.centerAction = place;
					GameMetaMode.current.SetupMatch();

					finishSequence.Add(Game.Get().StartGame());
					break;
				}

				finishSequence.Execute();
			}

			private int CompareScores(PlayerStats a, PlayerStats b)
			{
				float aScore = GameMetaMode.current.GetInitialScore(a) - GameMetaMode.current.GetTeamOfPlayerScore(a);
				float bScore = GameMetaMode.current.GetInitialScore(b) - GameMetaMode.current.GetTeamOfPlayerScore(b);

				if(aScore < bScore)
					return 1;
				else if(aScore > bScore)
					return -1;
				else
					return 0;
			}

			/// <summary>
			/// Descending comparator: the higher score sorts first. A team's score is read from its
			/// first member, and empty teams compare equal.
			/// </summary>
			private int CompareTeamScores(GameMode.Team a, GameMode.Team b)
			{
				if(a.Count == 0 || b.Count == 0)
					return 0;
				
				float aScore = GameMetaMode.current.GetInitialScore(a[0]) - GameMetaMode.current.GetTeamOfPlayerScore(a[0]);
				float bScore = GameMetaMode.current.GetInitialScore(b[0]) - GameMetaMode.current.GetTeamOfPlayerScore(b[0]);

				if(aScore < bScore)
					return 1;
				else if(aScore > bScore)
					return -1;
				else
					return 0;
			}

			/// <summary>
			/// Linear scan over the active players; strict greater-than keeps the earlier player on
			/// a tie. Needs at least one active player.
			/// </summary>
			private PlayerStats GetMatchWinner()
			{
				List<PlayerStats> players = PlayerManager.main.activePlayers;
				PlayerStats matchWinner = players[0];
				float winnerValue = GameMode.current.GetInitialScore(matchWinner) - GameMode.current.GetTeamOfPlayerScore(matchWinner);

				for(int i = 1; i < PlayerManager.main.numActivePlayers; i++)
				{
					float foundValue = GameMode.current.GetInitialScore(players[i]) - GameMode.current.GetTeamOfPlayerScore(players[i]);
					if(foundValue > winnerValue)
					{
						matchWinner = players[i];
						winnerValue = foundValue;
					}
				}

				return matchWinner;
			}
		}

		/// <summary>
		/// Stored on the singleton instance, so it needs Create to have run.
		/// </summary>
		public static GameHUD.Mode mode
		{
			get
			{
				return Get().m_mode;
			}

			set
			{
				Get().m_mode = value;
			}
		}

		/// <summary>
		/// Later calls keep the first instance.
		/// </summary>
		public static void Create()
		{
			if(ms_instance == null)
				ms_instance = new ScoreScreen();
		}

		public static ScoreScreen Get()
		{
			return ms_instance;
		}
	}
}
