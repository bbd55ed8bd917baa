/*
 * Plays a MovieTexture in front of the main camera over a background that fades in, with a text
 * overlay that reappears in a loop. Init must be called after the inspector fields are set,
 * because it reads them to build the background, frame, overlay and message loop and to fill the
 * inherited show and hide lists. Show places the objects through OnMovieStart, fades in, plays the
 * movie, and starts the message loop and onShowTrailer. Hide stops playback, fades everything out,
 * and runs onHideTrailer. Update starts the hide automatically once playback ends, if enabled.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace lemon.video{
	public class FullScreenPlayer : LemonObject {
		
		
		private GameObject m_trailerQuadBackground;
		private lemon.graphic.MovieTextureFrame m_trailerQuad;
		
		private TextObject m_textOverlay;
		
		private bool m_moviePlaying = false;
		
		private ActionList m_showHideMessage;
		
		[Header("Movie")]
		public MovieTexture         movieToPlay;
		public bool                 looped          = false ;
		public int  previousVSync = 0;
		public bool automaticallyHideWhenStopPlaying = true;
		
		[Header("Show Animation")]
		public float showTime = 0.8f;
		public Vector3 offsetIn = Vector3.right * 3;
		public Ease easeShow = Ease.OutQuad;
		
		[Header("Show Animation")]
		public float hideTime = 0.4f;
		public Vector3 offsetOut = -Vector3.right * 3;
		public Ease easeHide = Ease.OutQuad;
		
		[Header("Text Overlay")]
		public string textOverlay = string.Empty;
		public Color textOverlayColor = Color.white;
		public float timeBetweenTextAppear = 5.0f;
		public float timeShowingText = 1.5f;

		/// <summary>
		/// Empty parallel lists that callers can fill. They run at the end of show and hide, and
		/// Init replaces whatever was assigned before it.
		/// </summary>
		public ActionParallelList onShowTrailer {
			get;
			set;
		}

		public ActionParallelList onHideTrailer {
			get;
			set;
		}
		
		/// <summary>
		/// Both of these read the frame built by Init, so they can only be used after Init.
		/// </summary>
		public bool isPlaying{
			get{
				return m_trailerQuad.movieTexture.isPlaying;
			}
		}
		
		public float volume{
			get{
				return m_trailerQuad.audioSource.volume;
			}
			set{
				m_trailerQuad.audioSource.volume = value;
			}
		}
		
		public static FullScreenPlayer GenerateGameObject() {
			GameObject go= new GameObject();
			FullScreenPlayer fullScreenPlayer = go.AddComponent<FullScreenPlayer>();
			
			return fullScreenPlayer;
		}
		
		void Start () {
			
		}
		
		public void Init () {
			
			m_trailerQuadBackground = GameObject.CreatePrimitive(PrimitiveType.Quad);
			
			m_trailerQuadBackground.GetComponent<Renderer>().material = new Material(ShaderUtils.diffuseMaterial);
			m_trailerQuadBackground.GetComponent<Renderer>().material.color = new Color(0, 0, 0,0);
			m_trailerQuadBackground.transform.SetParentAndReset( CameraUtils.main.transform);
			m_trailerQuadBackground.gameObject.SetActive(false);
			
			m_trailerQuad = lemon.graphic.MovieTextureFrame.GenerateGameObject(movieToPlay);
			m_trailerQuad.material.shader = ShaderUtils.unlit;
			// Queue 3000 is Unity's transparent render queue.
			m_trailerQuad.material.renderQueue = 3000;
			// The frame fades and moves in from offsetIn over showTime and out to offsetOut over
			// hideTime. The values are read here, so later changes to these fields have no effect.
			m_trailerQuad.GenerateFadeMovementShow3(showTime, hideTime, easeShow, easeHide, offsetIn, offsetOut);
			m_trailerQuad.color = new Color(1,1,1,0);
			m_trailerQuad.audioSource.enabled = true;
			m_trailerQuad.gameObject.SetActive(false);
			
			m_trailerQuad.GetQuadRenderer().sortingOrder = 10;
			
			m_textOverlay = TextObject.GenerateObject(FontType.OpenSansLight);
			m_textOverlay.name = "FullScreen Player Text Overlay";
			m_textOverlay.textMesh.anchor = TextAnchor.MiddleCenter;
			m_textOverlay.SetColor(textOverlayColor);
			m_textOverlay.text = textOverlay;
			m_textOverlay.GetComponent<Renderer>().sortingOrder = 11;
			
			
			m_textOverlay.transform.SetParentAndReset(m_trailerQuad.transform);
			
			m_textOverlay.transform.localPosition = new Vector3(0.0f ,0.196f ,-0.47f);
			m_textOverlay.transform.localScale = Vector3.one * 0.006f;
			
			m_textOverlay.GenerateFadeMovementShow(0.8f, 0.2f, Ease.OutBack, Ease.OutSin, Vector3.up * 0.05f );
			
			// Loops forever: wait timeBetweenTextAppear, show the text, wait timeShowingText, hide
			// it. Only the StopAction in the hide list ends it.
			m_showHideMessage = new ActionList();
			m_showHideMessage.SetLooped(true);
			
			m_showHideMessage.Add( new WaitAction(timeBetweenTextAppear ) );
			m_showHideMessage.Add( m_textOverlay.Show());
			m_showHideMessage.Add( new WaitAction(timeShowingText));
			m_showHideMessage.Add( m_textOverlay.Hide());
			
			

			onShowTrailer = new ActionParallelList();
			onShowTrailer.name = "On Show Trailer";

			m_show.Add( new DelegateAction( OnMovieStart ) );
			m_show.Add( new ActivateGameObject( m_trailerQuadBackground, true ));
			m_show.Add( new ColorAlphaMaterialInterpolation(m_trailerQuadBackground.GetComponent<Renderer>().material, 1, 1.2f, Ease.OutQuad));
			m_show.Add( new ActivateAndShowAction( m_trailerQuad )  );
			m_show.Add( new ActivateGameObject( m_trailerQuad.gameObject, true ));
			m_show.Add( m_trailerQuad.GetPlayAction() );
			m_show.Add( new ExecuteAction(m_showHideMessage) );
			m_show.Add( new ExecuteAction(onShowTrailer) );

			onHideTrailer = new ActionParallelList();
			onHideTrailer.name = "On Hide Trailer";

			m_hide.Add( new DelegateAction( OnMovieStop ) );
			
			m_hide.Add( new ColorAlphaMaterialInterpolation(m_trailerQuadBackground.GetComponent<Renderer>().material, 0, 0.4f, Ease.OutQuad));
			
			m_hide.Add( m_trailerQuad.GetStopAction() );
			m_hide.Add( m_trailerQuad.Hide() );
			// The frame is deactivated 0.01 s before its hide animation's length; with hideTime
			// 0.4 that is at 0.39 s.
			m_hide.AddWithDelay( new ActivateGameObject( m_trailerQuad.gameObject, false ), hideTime - 0.01f);
			m_hide.Add( new StopAction(m_showHideMessage));

			m_hide.Add( new ExecuteAction(onHideTrailer) );
		}
		
		void Update () {
			// Hides only when a show has marked the movie as playing, playback has ended, and
			// neither show nor hide is running. This keeps it from firing during the show before
			// playback starts, and from firing repeatedly while the hide is running.
			if( m_moviePlaying && automaticallyHideWhenStopPlaying && !m_trailerQuad.movieTexture.isPlaying && !m_hide.isActive && !m_show.isActive ){
				m_hide.Execute();
			}
		}
		
		protected void OnMovieStart () {
			m_moviePlaying = true;
			
			// The background is positioned in camera-local space, since Init parented it to the
			// camera. Reassigning Transform.parent keeps its world pose, so it is placed relative
			// to the camera at this moment but does not follow the camera afterwards.
			m_trailerQuadBackground.transform.localPosition = new Vector3 (0, 0, 4);
			m_trailerQuadBackground.transform.localScale = new Vector3(10.0f,10.0f,10.0f);
			m_trailerQuadBackground.transform.parent = this.transform;
			
			// The frame is laid out the same way: 1.08 units ahead of Camera.main at scale 0.58,
			// then moved under this object.
			m_trailerQuad.transform.SetParentAndReset( Camera.main.transform );
			m_trailerQuad.transform.transform.localPosition = new Vector3(0, 0, 1.08f);
			m_trailerQuad.transform.localScale = Vector3.one * 0.58f ;
			
			
			m_trailerQuad.transform.parent = this.transform;

			// A looping texture keeps playing, so the automatic hide in Update only fires when
			// looped is false.
			m_trailerQuad.movieTexture.loop = looped;
		}
		
		protected void OnMovieStop () {
			m_moviePlaying = false;
		}
	}
}
