/*
 * Shows a short hint for switching colour palette: the shared background plane slides left to
 * reveal a panel in the background colour of the palette returned by GetPreviousAvailablePalette,
 * with a button icon, then slides back. Create makes the single instance and Get returns it, or
 * null before Create. The sequence is built once: move out, wait, move back, then park the plane
 * at (-1000, -1000, 0) and deactivate the panel. OnStart sizes and places the plane, panel and
 * icon from the camera on each run. OnStop schedules the panel's deactivation and hides the icon,
 * and Abort cuts the wait short.
 */
using UnityEngine;

using Rewired;
using lemon;
using lemon.flat;
using static lemon.GamePad;

namespace flatHeroes {
	public class PaletteChangeHint:ActionList {

		public static PaletteChangeHint ms_instance = null;

		GameObject m_backPannel;

		ButtonIcon m_buttonIcon;

		public float showTime = 2.5f;
		WaitAction m_waitTime;

		HideAndDeactivateAction m_hideButton;

		DelayedAction m_desactiveBackPannel;

		PositionInterpolation m_moveOut;
		PositionInterpolation m_moveBack;

		Vector2 m_initialPlaneSize;

		/// <summary>
		/// Private, so instances come only from Create.
		/// </summary>
		private PaletteChangeHint()
		{
			name = "palette change hint";
			m_backPannel = GameObject.CreatePrimitive(PrimitiveType.Quad);
			m_backPannel.name = "hint new background";
			ChangeColorPaletteAction.Get().AddBackgroundObject(m_backPannel.gameObject);
			m_backPannel.gameObject.SetActive(false);

			Transform _planeTransform = ChangeColorPaletteAction.Get().backgroundPlane;

			float _hintPlaneZpos = -Camera.main.transform.position.z + 0.1f;
			m_initialPlaneSize = CameraUtils.GetAreaSizeWRONG(Camera.main, _hintPlaneZpos) *0.51f;
			// Placeholder target; OnStart replaces m_moveBack.end with the plane's start position.
			Vector3 _toBackPos = Vector3.forward*_hintPlaneZpos;

			m_buttonIcon = ButtonIcon.GenerateGameObject("ChangePaletteLeft");
			m_buttonIcon.name = "Change Palette Hint Button";
			// The same icon covers several controllers and a keyboard key.
			m_buttonIcon.AddXboxSymbols(Xbox360Button.LB);
			m_buttonIcon.AddPlayStationSymbols(PS4Button.L1);
			m_buttonIcon.AddSymbol(KeyCode.LeftControl);
			m_buttonIcon.AddSymbol(SwitchMainControllerButton.L);
			m_buttonIcon.AddSymbol(SwitchJoyConButton.SL);
			m_buttonIcon.mode = ButtonIcon.Mode.Press;
			m_buttonIcon.gameObject.SetActive(false);
			m_buttonIcon.transform.localScale = Vector3.one * 0.32f;
			InterfaceManager.Get().RegisterButton(m_buttonIcon);

			float _transitionTime = 0.2f;
			m_moveOut = new PositionInterpolation(_planeTransform, Vector3.zero, _transitionTime, Ease.OutCubic);
			m_moveOut.useCurrentValueAsStart = true;

			// The plane's right-side contour radius goes from -200 to -60 while sliding out and
			// back to -200 when returning.
			QuadCircledContour.SideRadiusInterpolation _backRadiusOut = new QuadCircledContour.SideRadiusInterpolation(ChangeColorPaletteAction.Get().backgroundPlaneContour, QuadCircledContour.Side.Right, -200, -60.0f, _transitionTime, Ease.OutBackLight);
			QuadCircledContour.SideRadiusInterpolation _backRadiusIn = new QuadCircledContour.SideRadiusInterpolation(ChangeColorPaletteAction.Get().backgroundPlaneContour, QuadCircledContour.Side.Right,-200, _transitionTime, Ease.InBack);

			ActionParallelList _actionMoveOut = new ActionParallelList();

			_actionMoveOut.Add(m_moveOut);
			_actionMoveOut.Add(_backRadiusOut);
			_actionMoveOut.AddWithDelay(new ActivateAndShowAction(m_buttonIcon), 0);

			m_moveBack = new PositionInterpolation(_planeTransform, _toBackPos, 0.4f, Ease.InBackSuperLight);
			m_moveBack.useCurrentValueAsStart = true;

			m_hideButton = new HideAndDeactivateAction(m_buttonIcon);

			ActionParallelList _actionMoveBack = new ActionParallelList();
			_actionMoveBack.Add(m_hideButton);
			// The radius change starts 0.1 s into the return and the plane move 0.2 s in.
			_actionMoveBack.AddWithDelay(_backRadiusIn, 0.1f);
			_actionMoveBack.AddWithDelay(m_moveBack, _transitionTime );

			// Placeholder duration; OnStart sets it to showTime.
			m_waitTime = new WaitAction(_transitionTime);

			// init code
			ActionParallelList _initAction = new ActionParallelList();
			SetPositionAction _planeInitPos = new SetPositionAction(_planeTransform, new Vector3(-1000,-1000,0), false);

			_initAction.Add(_planeInitPos);

			_initAction.Add(new ActivateGameObject(m_backPannel.gameObject, false));

			Add(_actionMoveOut);
			Add(m_waitTime);
			Add(_actionMoveBack);
			Add(_initAction);

			// Used by OnStop to deactivate the panel 0.2 s later.
			m_desactiveBackPannel = new DelayedAction(new ActivateGameObject(m_backPannel.gameObject, false), 0.2f);
		}

		public static void Create() {
			if (ms_instance == null) {
				ms_instance = new PaletteChangeHint();
			}
		}

		public static PaletteChangeHint Get() {
			return ms_instance;
		}

		/// <summary>
		/// Example: a visible width of 10 gives _ot = 1.4; the plane moves 1.4 left and the
		/// 1.68-wide panel is centred at x = 5 − 0.81 = 4.19, so its right edge lands just past the
		/// screen edge.
		/// </summary>
		protected override void OnStart() {
			Camera _camera = Camera.main;
			Vector3 _planePosition = new Vector3(0, 0, 0.1f);
			Palette _nextPal = StyleManager.Get().GetPreviousAvailablePalette();
			// Distance from the camera to the plane, used to size the visible area.
			float _planeZPosition = _planePosition.z - _camera.transform.position.z;
			Vector2 _areaSize = CameraUtils.GetAreaSize(_camera, _planeZPosition);


			float _ot =_areaSize.x*0.14f;
			Transform _planeTransform = ChangeColorPaletteAction.Get().backgroundPlane;
			QuadCircledContour _planeCircContour = ChangeColorPaletteAction.Get().backgroundPlaneContour;
			_planeCircContour.width = _areaSize.x * 1.01f;
			_planeCircContour.height = _areaSize.y*1.01f;
			_planeTransform.position = _planePosition;
			_planeTransform.GetComponent<Renderer>().material.color = StyleManager.Get().GetBackgroundColour();

			m_moveOut.end = _planeTransform.position + Vector3.left * _ot;
			m_moveBack.end = _planeTransform.position;

			float _backPannelPerspectiveAdjust = 0.02f;
			Vector2 _backPannelAreaSize = CameraUtils.GetAreaSize(_camera, _planeZPosition + _backPannelPerspectiveAdjust);
			m_backPannel.gameObject.SetActive( true);
			m_backPannel.transform.localScale = new Vector3(_ot * 1.2f, _backPannelAreaSize.y * 1.01f , 1);
			m_backPannel.transform.position = _planePosition + Vector3.right*(_backPannelAreaSize.x*0.5f - m_backPannel.transform.localScale.x*0.48f) + Vector3.forward*_backPannelPerspectiveAdjust;
			m_backPannel.GetComponent<Renderer>().material.color = _nextPal.background;

			m_waitTime.waitTime = showTime;

			float _buttonIconDistance = 5;
			
			// Places the icon at 94% of screen width and 42% of its height, 5.001 units in front
			// of the camera.
			Vector3 _buttonTargetPos =  _camera.ScreenToWorldPoint(new Vector3(
				_camera.pixelWidth*(0.94f),
				_camera.pixelHeight*0.42f,
				_buttonIconDistance + 0.001f));

			m_buttonIcon.color = _nextPal.special;
			m_buttonIcon.transform.position = _buttonTargetPos;
			// Replaces the 0.32 scale set in the constructor.
			m_buttonIcon.transform.localScale = Vector3.one * 0.1f;
			m_buttonIcon.gameObject.SetActive(true);

			base.OnStart();
		}

		protected override void OnStop() {
			m_desactiveBackPannel.Execute();
			base.OnStop();

			m_hideButton.Execute();
		}

		/// <summary>
		/// Only while running; ending the wait early moves straight on to the move-back step.
		/// </summary>
		public  void Abort()  {
			if (this.IsActive()) {
				m_waitTime.Abort();
			}

		}
	}
}
