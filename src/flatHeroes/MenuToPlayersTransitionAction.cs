/*
 * Animates the title logo and four player blocks between the menu and the player-selection screen,
 * and plays the same sequence in either direction. The constructor builds the sequence once: show
 * the title, wait, run a parallel group (shape change, four block moves, title move), then toggle
 * the title. Each time the action starts, OnStart checks whether the game menu's action is
 * reversed and fills in positions, scales, delays and colours for that direction. Going in, it
 * saves the title position, block scale and block positions for the reversed run, and creates text
 * objects for the selected menu options; going out, it executes hideTexts.
 */
using System.Collections.Generic;
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes {
	public class MenuToPlayersTransitionAction : ActionList {

		/// <summary>
		/// Offset and duration of the upward slide each mode text makes before its object is
		/// destroyed.
		/// </summary>
		public Vector3 exitDisplacement = Vector3.up *1.0f;
		public float exitTime = 0.4f;
		FlatHeroesLogo m_titleLogo;
		PlayerStats[] m_playerSquares;

		/// <summary>
		/// Filled on the way in and set back to null on the way out; while null, a reversed start
		/// skips restoring block positions.
		/// </summary>
		Vector3[] m_previousPositions;
		Vector3 m_previousTitlepos;
		Vector3 m_previousSquareScale;

		PositionInterpolation m_titlePositionAction;
		PositionInterpolation[] m_playerSquaresMoveToPos;
		ScaleInterpolation[] m_playerSquaresScaleDown;

		/// Holds the actions that swch the player circle squares upon clicking to enter and exit
		Action[] m_convertPlayersToCircles;
		Action[] m_convertPlayersToSquares;

		// callled to hide the title logo at the end of the in sequence
		ActivateGameObject m_activeDeactiveTitle;

		/// <summary>
		/// Entries of m_colorActionsIn are filled only when geometry shaders are unavailable and
		/// otherwise stay null, so every write to them is guarded by the same flag.
		/// </summary>
		LemonObject.ColorObjectInterpolation[] m_colorActionsIn;
		LemonObject.ColorObjectInterpolation[] m_colorActionsOut;


		/// This action holds the player circles transition in and out
		WrapAction m_transitionAction;

		/// Private action list for the transitions between players and menu
		public ActionParallelList m_transitionIn;
		/// <summary>
		/// Each list holds four shape conversions; OnStart points m_transitionAction at one of
		/// them, so one slot of the parallel group runs the circle conversion going in and the
		/// square conversion going out.
		/// </summary>
		public ActionParallelList m_transitionOut;

		public List<TwoSidedWithTextControl> modeTextList;
		public ActionParallelList modeTextSlideAction;
		public ActionParallelList hideTexts ;
		public ActionParallelList destroyTexts  ;

		/// <summary>
		/// Indices 0 to 3 of playerSquares are read, so it needs at least four entries.
		/// </summary>
		public MenuToPlayersTransitionAction(FlatHeroesLogo titleLogo, PlayerStats[] playerSquares) {
			m_titleLogo = titleLogo;
			m_playerSquares = playerSquares;

			// The zero target is a placeholder; OnStart replaces it through Set before every run.
			m_titlePositionAction = new PositionInterpolation(	m_titleLogo.transform, Vector3.zero, 0.1f, Ease.InCirc);
			m_titlePositionAction.useCurrentValueAsStart = true;
			m_titlePositionAction.useLocalValues = false;
			m_titlePositionAction.name = "move title position";

			m_playerSquaresMoveToPos = new PositionInterpolation[4];
			m_playerSquaresScaleDown = new ScaleInterpolation[4];
			m_convertPlayersToCircles = new Action[4];
			m_convertPlayersToSquares = new Action[4];
			m_colorActionsIn = new LemonObject.ColorObjectInterpolation[4];
			m_colorActionsOut = new LemonObject.ColorObjectInterpolation[4];
			m_transitionAction = new WrapAction();
			m_transitionIn = new ActionParallelList();
			m_transitionOut = new ActionParallelList();
			destroyTexts = new ActionParallelList();
			hideTexts = new ActionParallelList();
			hideTexts.name = "Hide Player Selection Texts";



			// Runs the wrapped shape conversion, the four block moves and the title move together.
			ActionParallelList _moveBlocksActions = new ActionParallelList();
			_moveBlocksActions.Add(m_transitionAction);

			float _transitionTime = 0.7f;
			float _transitionDelay = 0.0f;
			float _transitionDelayStep = 0.1f;
			for (int _i = 0; _i < 4; _i++) {
				m_playerSquaresMoveToPos[_i] = new PositionInterpolation(m_playerSquares[_i].transform, Vector3.zero, _transitionTime, Ease.InOutBackLight);
				m_playerSquaresScaleDown[_i] = new ScaleInterpolation(m_playerSquares[_i].transform, Vector3.zero, _transitionTime, Ease.InCirc);

				// Without geometry shaders, the circle conversion also hands back a colour
				// interpolation whose end colour OnStart sets.
				if (lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable) {
					m_convertPlayersToCircles[_i] = m_playerSquares[_i].ConvertToCircle(_transitionTime);
				} else {
					m_convertPlayersToCircles[_i] = m_playerSquares[_i].ConvertToCircle(_transitionTime,Color.black, out m_colorActionsIn[_i]);
				}

				// The square conversion always outputs a colour action; the reversed run sets its
				// end to the player's palette colour.
				m_convertPlayersToSquares[_i] = m_playerSquares[_i].ConvertToSquaredShape(_transitionTime, 0.1f, false, out m_colorActionsOut[_i]);

				_moveBlocksActions.Add(m_playerSquaresMoveToPos[_i]);
				m_transitionIn.Add(m_convertPlayersToCircles[_i]);

				m_transitionOut.Add(m_convertPlayersToSquares[_i]);
				_transitionDelay += _transitionDelayStep;
			}

			_moveBlocksActions.Add(m_titlePositionAction);


			// Its active flag is set in OnStart: false going in hides the title at the end, true
			// going out shows it again.
			m_activeDeactiveTitle = new ActivateGameObject(m_titleLogo.gameObject, false);

			Add(new ActivateGameObject(m_titleLogo.gameObject, true));
			Add(new WaitAction(0.35f));
			Add(_moveBlocksActions);
			Add(m_activeDeactiveTitle);

			// In DaDemo content the sequence also ends by hiding the logo's text label, in both
			// directions.
			if (Publishing.Get().content == Publishing.Content.DaDemo) {
				Add(new ActivateGameObject(m_titleLogo.textLabel.gameObject, false));
			}
		}

		/// <summary>
		/// Shifts the background towards a dimmer tone: grey (0.5, 0.5, 0.5) sums to 1.5, above
		/// 100/255 ≈ 0.39, so each channel drops by 15/255 to about 0.44; dark (0.1, 0.1, 0.1) sums
		/// to 0.3, so each rises by 20/255 to about 0.18. No clamping is applied.
		/// </summary>
		private Color GetInactiveColor() {
			Color _ret = StyleManager.currentPalette.background;

			if (_ret.r + _ret.g + _ret.b > 100 / 255f) { 
				_ret.r -= 15 / 255f;
				_ret.g -= 15 / 255f;
				_ret.b -= 15 / 255f;
			} else {
				_ret.r += 20 / 255f;
				_ret.g += 20 / 255f;
				_ret.b += 20 / 255f;
			}
			return _ret;
		}



		/// <summary>
		/// Every target is set before base.OnStart, so the child actions start with this run's
		/// values.
		/// </summary>
		protected override void OnStart() {
			Color _inactivePlayerColour = GetInactiveColor();
			Color _textColour = StyleManager.currentPalette.special;
			Camera _camera = Camera.main;
			float _width = _camera.pixelWidth;
			float _height = _camera.pixelHeight;
			float _posMargin = 0.25f;
			float _posRatio = 0.5f;
			float _zScreen = 2.35f; // This depends on the screen so that blocks are to the right of name
			// The line's ends lie at 25% and 75% of screen width, at half height and 2.35 units in
			// front of the camera.
			Vector3 _leftPos = _camera.ScreenToWorldPoint(new Vector3(_posMargin * _width, _posRatio * _height, _zScreen));
			Vector3 _rightPos = _camera.ScreenToWorldPoint(new Vector3((1 - _posMargin) * _width, _posRatio * _height, _zScreen));

			Vector3[] _toPosition = new Vector3[4];
			Vector3[] _fromPosition = new Vector3[4];


			// Slots beyond this count are parked off-screen, so the count must not exceed four.
			int _numPlayers = GameMode.current.GetMaxNumPlayers();
			float _transitionDelay = 0;

			// Transition Into Game
			if (!GameMenu.GetAction().IsReversed()) {
				float _delayStep = 0.05f;

				m_transitionAction.action = m_transitionIn;

				m_previousPositions = new Vector3[4];
				for (int _i = 0; _i < 4; _i++) {
					// Delays are staggered: blocks 0 to 3 start after 0, 0.05, 0.10 and 0.15 s.
					m_playerSquaresMoveToPos[_i].SetDelay(_transitionDelay);
					m_playerSquaresScaleDown[_i].SetDelay(_transitionDelay);
					m_convertPlayersToCircles[_i].SetDelay(_transitionDelay);
					if (!lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable) {
						m_colorActionsIn[_i].end = _inactivePlayerColour;
					}
					_transitionDelay += _delayStep;
				}

				// Active blocks are spread evenly from left to right: with 3 players t is 0, 0.5,
				// 1. A single player is centred, avoiding a division by zero.
				for (int _i = 0; _i < _numPlayers; _i++) {
					_fromPosition[_i] = m_playerSquares[_i].transform.position;
					if (_numPlayers == 1) {
						_toPosition[_i] = Vector3.Lerp(_leftPos, _rightPos, 0.5f);
					} else {
						_toPosition[_i] = Vector3.Lerp(_leftPos, _rightPos, 1.0f * _i / (_numPlayers - 1));
					}
					m_previousPositions[_i] = m_playerSquares[_i].transform.position;
				}
				// Unused slots start, end and are remembered at (1000, 1000, 1000), far outside
				// the view.
				for (int _i = _numPlayers; _i < 4; _i++) {
					_fromPosition[_i] = Vector3.one * 1000;
					_toPosition[_i] = Vector3.one * 1000;
					m_previousPositions[_i] = Vector3.one * 1000;
				}
				m_activeDeactiveTitle.active = false;
			} else if (m_previousPositions != null) {
				// Transition Out Of Game

				float _delayStep = 0.1f;



				// in reverse, the transition Out  needs to go first
				m_transitionAction.action = m_transitionOut;

				// Looping from 3 down makes block 3 start first and block 0 after 0.3 s.
				for (int _i = 3; _i >= 0; _i--) {
					m_playerSquaresMoveToPos[_i].SetDelay(_transitionDelay);
					m_playerSquaresScaleDown[_i].SetDelay(_transitionDelay);
					m_convertPlayersToCircles[_i].SetDelay(_transitionDelay);
					m_colorActionsOut[_i].end = StyleManager.currentPalette.players[_i];
					_transitionDelay += _delayStep;
				}

				// Active blocks return to the positions saved on the way in.
				for (int _i = 0; _i < 4; _i++) {
					_fromPosition[_i] = m_playerSquares[_i].transform.position;
					_toPosition[_i] = m_previousPositions[_i];
				}
				// Unused slots jump from the parking spot back to their saved, also parked,
				// position.
				for (int _i = _numPlayers; _i < 4; _i++) {
					_fromPosition[_i] = Vector3.one * 1000;
					_toPosition[_i] = m_previousPositions[_i];
				}
				// Cleared so a second reversed start without a forward run in between skips this
				// branch.
				m_previousPositions = null;
				m_activeDeactiveTitle.active = true;
			}

			// Common to in and out

			
			Vector3 _titleTarget;

			// When we move to the sleection sreen, we need to hide the title logo 
			// and scale down the player squares
			Vector3 _sourceScale;
			Vector3 _targetScale;


			// Reversed: the title returns to its saved spot and blocks grow from 0.2 back to their
			// saved scale.
			if (GameMenu.GetAction().IsReversed() ) {
				_titleTarget = m_previousTitlepos;

				_sourceScale = Vector3.one * 0.2f;
				_targetScale = m_previousSquareScale;
			} else {
				// Block 0's scale stands for all four blocks.
				_sourceScale = m_playerSquares[0].transform.localScale;
				// backup these for the transition back
				m_previousTitlepos = m_titleLogo.transform.position;
				m_previousSquareScale = m_playerSquares[0].transform.localScale;

				// Actual new ttile and player squares positions for entering selection screen
				_titleTarget = m_titleLogo.transform.position + Vector3.up * 0.35f;
				_targetScale = Vector3.one * 0.2f;

				// SurvivalDemo raises the title by one unit from its local position instead.
				if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo) {
					_titleTarget = m_titleLogo.transform.localPosition + Vector3.up * 1;
				}
			}


			// Set the destinattions for the animations
			m_titlePositionAction.Set(_titleTarget, 0.3f, Ease.InOutSin);

			// Each block is snapped to its start first; the 0.2 s duration replaces the 0.7 s
			// given in the constructor.
			for (int _i = 0; _i < 4; _i++) {
				m_playerSquares[_i].transform.position = _fromPosition[_i];
				m_playerSquaresMoveToPos[_i].Set(_fromPosition[_i], _toPosition[_i], 0.2f, Ease.OutBackLight);
				((Interpolation<Vector3>)m_playerSquaresScaleDown[_i]).Set(_sourceScale, _targetScale, 0.2f, Ease.OutBackLight);
			}


			for (int _i = 0; _i < 4; _i++) {
				m_playerSquares[_i].SetTeam(-1, Color.black);
			}

			if (!GameMenu.GetAction().IsReversed()) {
				// Creates animated TwoSidedWithTextControls for sliding text in and out

				modeTextList = new List<TwoSidedWithTextControl>();


				// One floating text is made per selected menu option.
				List<string> _selectedOPtions = GameMenu.GetSelectedMenuOptions();

				// The first text sits at 20% width and 76% height; _aspac adds each text's width
				// so the next one follows to its right.
				Vector3 _centerLeft = _camera.ScreenToWorldPoint(new Vector3(0.2f * _width, 0.76f * _height, 2.191f));
				float _aspac = 0;

				modeTextSlideAction = new ActionParallelList();

				// Emptied so texts from an earlier forward run are not hidden or destroyed again;
				// destroyTexts first stops any slide still running.
				hideTexts.Clear();
				destroyTexts.Clear();
				destroyTexts.Add(new StopAction(modeTextSlideAction));

				float _delay = 0.8f;

				for (int _i = 0; _i < _selectedOPtions.Count; _i++) {
					TwoSidedWithTextControl _tswt = TwoSidedWithTextControl.GenerateObject(FontType.OpenSansLight);
					_tswt.name = "modeText";
					_tswt.transform.position = _centerLeft + _aspac * Vector3.right;
					// Later texts are smaller and fainter: scale 0.15, 0.10, about 0.083 and alpha
					// 1, 0.7, 0.4 for options 0, 1, 2.
					_tswt.transform.localScale = Vector3.one * (0.05f + 0.1f / (_i+1));
					_tswt.SetText(_selectedOPtions[_i]);
					_tswt.GetTextMesh().anchor = TextAnchor.MiddleLeft;
					_tswt.GetTextMesh().color = new Color(_textColour.r, _textColour.g, _textColour.b, 1 - 0.3f*_i);

					ChangeColorPaletteAction.Get().AddText(_tswt.GetTextMesh());

					// Gimmick to sort-of-rotate the extra text in
					ActionList _exitAction = new ActionList();
					// Runs on its own right away: waits 0.8 + 0.2·i s, then rotates the text.
					_exitAction.Add(new WaitAction(0.2f*_i + _delay));
					_exitAction.Add(_tswt.Rotate(TwoSidedMeshControl.RotateDirection.HorizontalDown));
					_exitAction.Execute();

					// Captured before later texts are moved back to their slide start.
					Vector3 _posTarget = _tswt.transform.position;

					// Move in from back, but not the first one
					if (_i != 0) {
						Vector3 _posSource = _tswt.transform.position - Vector3.right * 0.2f;
						ActionParallelList _textsIn = new ActionParallelList();
						// Slides 0.2 units from the left and fades alpha from 0 to 1 − 0.2·i over
						// 0.1 s, after 0.8 + 0.5·i s.
						_textsIn.Add(new PositionInterpolation(_tswt.transform, _posSource, _posTarget, 0.1f, Ease.OutSin));
						_textsIn.Add(new TextMeshColorAlphaInterpolation(_tswt.GetTextMesh(), 0, 1- 0.2f * _i, 0.1f, Ease.OutSin));

						// Animation Stuffs
						_textsIn.SetDelay(_i * 0.5f + _delay);
						modeTextSlideAction.Add(_textsIn);

						// position the TextMesh out of the camera, the animation will move it back
						_tswt.transform.position = _posSource;
						_tswt.GetTextMesh().color = new Color(_textColour.r, _textColour.g, _textColour.b,0);
					}

					modeTextList.Add(_tswt);

					// Measured at the final position; the width plus a 0.01 gap advances _aspac.
					Bounds _b = _tswt.GetTextMesh().GetComponent<Renderer>().bounds;

					_aspac += (_b.max.x - _b.min.x + 0.01f);

					// The destroy action is commmon
					Action _destroy = new DestroyGameObject(_tswt.gameObject);
					
					// Rises by exitDisplacement over exitTime, then destroys the text; this list
					// instance is shared with hideTexts.
					ActionList _animOpt2List = new ActionList();
					_animOpt2List.Add(new PositionInterpolation(_tswt.transform, _posTarget, _posTarget + exitDisplacement, exitTime, Ease.InCirc));
					_animOpt2List.Add(_destroy);
					destroyTexts.Add(_animOpt2List);

					// Exit Seq
					ActionList _exitActionList = new ActionList();
					// Hiding rotates the text first, then runs the same rise-and-destroy list.
					_exitActionList.Add(new RotateTwoSidedAction(_tswt, TwoSidedMeshControl.RotateDirection.HorizontalDown));
					_exitActionList.Add(_animOpt2List);
					hideTexts.Add(_exitActionList);


				}

				modeTextSlideAction.Execute();

			} else {

				// The reversed run hides the texts built on the last forward run.
				hideTexts.Execute();
			}
			base.OnStart();
		}

	}
}
