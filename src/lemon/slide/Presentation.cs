/*
 * Runs a slide deck seen through its own camera. Init builds the presentation camera, a slides
 * parent two units in front of it and the transition actions. UpdatePresentation, which is
 * protected so a subclass drives it, reads keyboard, mouse and Rewired input to step within a
 * slide, move between slides or toggle between slide and demo mode. Slides join through Add and
 * are navigated by index. An optional background camera is shown on a CameraOutputFrame placed
 * bakgroundDistance in front of the presentation camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using lemon;
using Rewired;
using lemon.graphic;

namespace lemon.slide
{
	public abstract class Presentation : LemonObject
	{
		public enum SlideTransitionModes
		{
			MoveLeft,
			MoveUp
		}

		public FontType titleFont = FontType.OpenSansLight;
		public Vector3 titlePosition = Vector3.up * 0.947f;
		public float titleSizeScale = 0.02f;
		public int titleFontSize = 100;
		public TextAnchor titleAnchor = TextAnchor.MiddleCenter;
		public TextAlignment tittleAligment = TextAlignment.Center;
		public Color titleColor = Color.black;
		public Transform slidesParent;

		public bool startSlides = true;
		
		/// <summary>
		/// True while the slides are moved out of view in demo mode; it switches which Rewired
		/// actions UpdatePresentation reads and blocks slide navigation.
		/// </summary>
		protected bool m_hided { get; private set; }
		
		protected Slide m_currentSlide;

		private List<Slide> m_slides = new List<Slide>();
		/// <summary>
		/// -1 means no slide has been shown yet; UpdatePresentation moves it to 0 on the first
		/// qualifying frame.
		/// </summary>
		private int m_currentSlideIndex = -1;
		
		private PositionInterpolationRelative m_hideAction;
		private PositionInterpolationRelative m_unhideAction;

		public Action toggleModeAction { get; private set; }

		public Camera presentationCamera;

		private Camera m_bakgroundCamera;
		private CameraOutputFrame m_backgroundCameraFrame; 
		
		/// <summary>
		/// This default reaches the camera's far clip plane only once SetBackgroundDistance runs.
		/// </summary>
		private float m_bakgroundDistance = 20f;
		
		public Camera bakgroundCamera
		{
			get
			{
				return m_bakgroundCamera;	
			}
			set
			{
				SetBackgroundCamera(value);
			}
		}
		public float bakgroundDistance
		{
			get
			{
				return m_bakgroundDistance;	
			}
			set
			{
				SetBackgroundDistance(value);
			}
		}

		/// <summary>
		/// Available only after a background camera has been set, since SetBackgroundCamera creates
		/// the frame.
		/// </summary>
		public RenderTexture gameRenderTexture { get { return m_backgroundCameraFrame.renderTexture; } }
		
		
		private Presentation.SlideTransitionModes m_transitionMode;
		public Presentation.SlideTransitionModes transitionMode
		{ 
			get { return m_transitionMode; }
			set {
				SetTransitionMode(value);
			}
		}		

		private SlideTransitionAction m_nextSlideTransition;
		private SlideTransitionAction m_previousTransition;
		
		private void Start ()
		{
			Init ();
		}

		public virtual void Init ()
		{
			m_hided = false;
			
			GameObject cameraObject = new GameObject ("presentation camera");
			presentationCamera = cameraObject.AddComponent<Camera> ();
			presentationCamera.depth = 0f;
			presentationCamera.renderingPath = RenderingPath.Forward;
			presentationCamera.backgroundColor = Color.gray;
			presentationCamera.clearFlags = CameraClearFlags.SolidColor;
			
			slidesParent = new GameObject("Slides Parent").transform;
			slidesParent.parent = presentationCamera.transform;
			slidesParent.ResetLocal();
			slidesParent.transform.localPosition = Vector3.forward * 2f;
			
			float deslocation = 6f;
			// Hide and unhide are relative moves of equal size, so one of each returns the slides
			// parent to its start.
			m_hideAction = new PositionInterpolationRelative(slidesParent, Vector3.down * deslocation, 0.4f, Ease.OutQuad);
			m_unhideAction = new PositionInterpolationRelative(slidesParent, Vector3.up * deslocation, 0.4f, Ease.OutQuad);
			
			// Applies the mode chosen before Init, or MoveLeft by default, so both transition
			// actions exist before any navigation.
			SetTransitionMode(m_transitionMode);
			
			toggleModeAction = new DelegateAction(TogglePresentation);
		}
		
		public int Add(Slide slide)
		{
			m_slides.Add (slide);
			slide.transform.parent = slidesParent;
			slide.transform.ResetLocal ();
			// World position, not local: the slide is parked 100 units to the right; the first
			// slide is later set to local zero in UpdatePresentation.
			slide.transform.position = Vector3.right * 100f;

			slide.OnAdded( this );
			
			return m_slides.Count - 1;
		}
		
		//////////////////////////////////	
		#region Background
		protected void SetBackgroundCamera(Camera camera)
		{
			// The first call builds the frame at the camera's pixel size; later calls reuse it and
			// clear the old camera's target texture before handing the frame the new camera.
			if(m_backgroundCameraFrame == null)
			{
				m_backgroundCameraFrame = CameraOutputFrame.GenerateGameObject(camera, camera.pixelWidth, camera.pixelHeight);
				m_backgroundCameraFrame.name = "camera background frame";
			}
			else
			{
				if(m_bakgroundCamera != null)
				{
					m_bakgroundCamera.targetTexture = null;
				}
				m_backgroundCameraFrame.SetCamera(camera);
			}
			
			m_bakgroundCamera = camera;
			
			UpdateBackground();
		}
		
		protected void SetBackgroundDistance(float distance)
		{
			m_bakgroundDistance = distance;

			// The extra 0.1 keeps a frame placed at exactly that distance inside the far clip
			// range.
			presentationCamera.farClipPlane = m_bakgroundDistance + 0.1f;
			
			UpdateBackground();
		}
		
		public void UpdateBackground()
		{
			if(m_bakgroundCamera != null)
			{
				m_backgroundCameraFrame.transform.parent = presentationCamera.transform;
				m_backgroundCameraFrame.transform.ResetLocal();
				m_backgroundCameraFrame.transform.localPosition = Vector3.forward * m_bakgroundDistance;
				
				// Uniform scale matched to the view height at that distance: orthographicSize is
				// half the view height, and for perspective the y of GetAreaSize2 is used.
				if(presentationCamera.orthographic)
				{
					m_backgroundCameraFrame.transform.localScale = Vector3.one * presentationCamera.orthographicSize * 2f;
				}
				else
				{
					m_backgroundCameraFrame.transform.localScale = Vector3.one * CameraUtils.GetAreaSize2(presentationCamera, m_bakgroundDistance).y;
				}
			}
		}

		#endregion

		/////////////////////////////////////
		#region Transition
		private void SetTransitionMode(Presentation.SlideTransitionModes transitionMode)
		{
			m_transitionMode = transitionMode;
			// MoveLeft keeps the action's own time and ease with a 10-unit move; MoveUp sets 4.4
			// units, 0.8 seconds and OutCubic.
			switch(m_transitionMode)
			{
			case Presentation.SlideTransitionModes.MoveLeft:
				SlideTransitionMoveAction nextMove = new SlideTransitionMoveAction();
				nextMove.SetDistance(Vector3.left * 10f);
				m_nextSlideTransition = nextMove;
				
				SlideTransitionMoveAction prevMove = new SlideTransitionMoveAction();;
				prevMove.SetDistance(Vector3.right * 10f);
				m_previousTransition = prevMove;
				break;
				
			case Presentation.SlideTransitionModes.MoveUp:
				SlideTransitionMoveAction nextMove2 = new SlideTransitionMoveAction();
				nextMove2.SetDistance(Vector3.up * 4.4f);
				nextMove2.time = 0.8f;
				nextMove2.ease = Ease.OutCubic;
				m_nextSlideTransition = nextMove2;
				
				SlideTransitionMoveAction prevMove2 = new SlideTransitionMoveAction();;
				prevMove2.SetDistance(Vector3.down * 4.4f);
				prevMove2.time = 0.8f;
				prevMove2.ease = Ease.OutCubic;
				m_previousTransition = prevMove2;
				break;
			}
		}
		#endregion


		/////////////////////////////////
		#region User Input
		protected void UpdatePresentation()
		{
			
			if(m_slides.Count == 0)
			{
				return;
			}
			
			// The first slide appears only after three seconds of real time since startup; until
			// then each call returns. startSlides picks which hook runs, but m_hided is left
			// unchanged.
			if(m_currentSlideIndex == -1)
			{
				if(Time.realtimeSinceStartup < 3)
				{
					return;
				}
				
				if(startSlides)
				{
					OnSlidesUnhide();
				}else{
					OnSlidesHide();
				}
				
				m_currentSlideIndex = 0;
				m_slides[0].transform.localPosition = Vector3.zero;
				m_slides[0].gameObject.SetActive(true);
				m_slides[0].Show().Execute();
			}
			
			// Cached before navigation, so a step input in the same frame goes to the slide that
			// was current when the frame began.
			m_currentSlide = m_slides[m_currentSlideIndex];
			Player rewiredPlayer = ReInput.players.GetPlayer(0);

			bool nextItemInput = Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0);
			bool previousItemInput = Input.GetKeyDown(KeyCode.Backspace) || Input.GetMouseButtonDown(1);

			if(!m_hided)
			{
				// A tap of NextItem steps an item; holding it for 0.6 seconds also makes
				// NextSlideInput report a slide change.
				nextItemInput |= rewiredPlayer.GetButtonDown("NextItem");
				previousItemInput |= rewiredPlayer.GetButtonDown("PreviousItem");

				if(NextSlideInput(rewiredPlayer))
				{
					NextSlide();
				}
				else if(PreviousSlideInput(rewiredPlayer))
				{
					PreviousSlide();
				}

			}else{

				// In demo mode only the Demo item actions are read and slide navigation is
				// skipped.
				nextItemInput |= rewiredPlayer.GetButtonDown("NextItemDemo");
				previousItemInput |= rewiredPlayer.GetButtonDown("PreviousItemDemo");

			}

			if(Input.GetKeyDown(KeyCode.Escape) || rewiredPlayer.GetButtonDown("TogglePresention"))
			{
				TogglePresentation();
			}

			// Next wins when both item inputs fire in one frame.
			if(nextItemInput)
			{
				m_currentSlide.NextStep();
			}
			else if(previousItemInput)
			{
				m_currentSlide.PreviousStep();
			}
		}

		private bool NextSlideInput(Player rewiredPlayer)
		{
			bool showNextAux = rewiredPlayer.GetButtonTimedPressDown("NextItem", .6f);
			return Input.GetKeyDown(KeyCode.RightArrow) || rewiredPlayer.GetButtonDown("NextSlide") || showNextAux;
		}

		private bool PreviousSlideInput(Player rewiredPlayer)
		{
			bool showPreviusAux = rewiredPlayer.GetButtonTimedPressDown("PreviousItem", .6f);
			return Input.GetKeyDown(KeyCode.LeftArrow) || rewiredPlayer.GetButtonDown("PreviousSlide") || showPreviusAux;
		}
		#endregion

		public void TogglePresentation()
		{
			// Each direction waits until the opposite relative move has finished, so a toggle
			// mid-animation is ignored and the moves never overlap.
			if(m_hided == false && !m_unhideAction.isActive)
			{
				m_currentSlide.SetContentType(Slide.ContentType.Demo);
				m_hideAction.ExecuteNow();
				m_hided = true;
				OnSlidesHide();

			}else if(m_hided == true && !m_hideAction.isActive)
			{
				m_currentSlide.SetContentType(Slide.ContentType.Slide);
				m_unhideAction.ExecuteNow();
				m_hided = false;
				OnSlidesUnhide();

			}
		}
		
		/////////////////////////////////
		#region Slide Types	
		protected virtual void OnSlidesHide(){}
		
		protected virtual void OnSlidesUnhide(){}
		#endregion
		
		///////////////////////////////////
		#region Slide Management
		public void NextSlide()
		{
			// Refuses at the last slide or while either transition runs; with 3 slides at index 2,
			// 2+1 >= 3 returns. The index advances before the transition starts.
			if(m_currentSlideIndex+1 >= m_slides.Count || 
			   m_nextSlideTransition.isActive || 
			   m_previousTransition.isActive)
			{
				return;
			}

			Slide currentSlide = m_slides[m_currentSlideIndex];
			Slide nextSlide = m_slides[++m_currentSlideIndex];
			
			m_nextSlideTransition.SetSlides( currentSlide, nextSlide);
			m_nextSlideTransition.ExecuteNow();

			OnNextSlide(currentSlide, nextSlide);
		}
		
		///////////////
		
		public void PreviousSlide()
		{
			// At index 0 the check 0-1 < 0 returns, so there is no wrap-around.
			if(m_currentSlideIndex-1 < 0 || 
			   m_previousTransition.isActive || 
			   m_nextSlideTransition.isActive)
			{
				return;
			}

			Slide currentSlide = m_slides[m_currentSlideIndex];
			Slide nextSlide = m_slides[--m_currentSlideIndex];
			
			m_previousTransition.SetSlides( currentSlide, nextSlide);
			m_previousTransition.ExecuteNow();

			OnPreviousSlide(currentSlide, nextSlide);
		}

		/// <summary>
		/// Runs after the transition has started, with the slide being left passed first.
		/// </summary>
		protected virtual void OnNextSlide(Slide currentSlide, Slide nextSlide)
		{

		}

		protected virtual void OnPreviousSlide(Slide currentSlide, Slide previusSlide)
		{

		}
		#endregion
	}
}
