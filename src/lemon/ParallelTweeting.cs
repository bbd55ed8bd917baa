/*
 * Shows a logo with a spinning loading ring while a PetitionChecker<int> is still processing, then
 * animates it away. The constructor builds every object once: the logo starts at zero scale and
 * inactive, the ring is parented to it, and two parallel lists are prepared for moving in and
 * hiding. Each start activates the logo and runs the move-in list. Step keeps the action running
 * while that list is active or the checker is Processing, and OnFinish runs the hide list.
 */
using UnityEngine;
using System;

namespace lemon{
	public class ParallelTweeting : Action{
		private PetitionChecker<int> m_tweetPetitionChecker;
		private ImageObject3DQuad m_twitterLogo;
		private Circle m_loadCircle;
		private ActionParallelList m_moveToPlaceAction;
		private ActionParallelList m_hide;
		PositionInterpolation m_positionInterpolation;

		/// <summary>
		/// Every action here is set to TimeMode.Real, matching the unscaled clock that Step reads.
		/// </summary>
		public ParallelTweeting( PetitionChecker<int> tweetPetitionChecker, Vector3 initPosition, Color color ){
			
			timeMode = TimeMode.Real;

			Texture2D texture = (Resources.Load("twitterLogo") as Texture2D);
			m_twitterLogo = ImageObject3DQuad.GenerateObject(texture, true);
			m_twitterLogo.name = "twitter logo";
			m_twitterLogo.transform.localScale = Vector3.one * 0.0f;
			m_twitterLogo.GetComponent<Renderer>().sortingOrder = 50;
			m_twitterLogo.gameObject.SetActive(false);

			m_loadCircle = Circle.GenerateGameObject();
			m_loadCircle.space = Mathf.PI*2;
			m_loadCircle.inRadius = 0.47f;
			m_loadCircle.outRadius = 0.52f;
			m_loadCircle.Init();
			m_loadCircle.GetComponent<Renderer>().sortingOrder = 51;
			m_loadCircle.transform.SetParentAndReset(m_twitterLogo.transform);

			// The endpoints given here do not survive, because the constructor ends by calling
			// Set, which replaces start, end, time and ease.
			m_positionInterpolation = new PositionInterpolation(m_twitterLogo.transform, Vector3.zero, Vector3.zero, 0.3f, Ease.OutCirc);

			m_moveToPlaceAction = new ActionParallelList();
			m_moveToPlaceAction.timeMode = TimeMode.Real;
			// The logo scales from 0 to 0.05 over 0.8 s after a 0.5 s delay, so the pop-in ends at
			// 1.3 s. The move to the corner starts later, at 1.8 s.
			m_moveToPlaceAction.AddWithDelay ( new ScaleInterpolation( m_twitterLogo.transform, 0, 0.05f, 0.8f, Ease.OutBackLight) , 0.5f);
			m_moveToPlaceAction.AddWithDelay ( m_positionInterpolation , 1.8f);

			m_hide = new ActionParallelList();
			m_hide.timeMode = TimeMode.Real;
			// The ring's space eases to a full 2π over 0.5 s. The logo then starts shrinking from
			// its current scale at 0.3 s and is deactivated at 1 s, after both animations (0.3 +
			// 0.5 = 0.8 s) have ended.
			m_hide.Add ( new Circle.SpaceInterpolation(m_loadCircle, Mathf.PI*2, 0.5f, Ease.InBack ));
			ScaleInterpolation scaleOut = new ScaleInterpolation( m_twitterLogo.transform, 0, 0.5f, Ease.InBack);
			scaleOut.useCurrentValueAsStart = true;
			m_hide.AddWithDelay (  scaleOut , 0.3f);
			m_hide.AddWithDelay (  new ActivateGameObject(m_twitterLogo.gameObject, false), 1f);

			Set( tweetPetitionChecker, initPosition, color );
		}
		
		~ParallelTweeting(){
			GameObject.Destroy(m_twitterLogo.gameObject);
		}

		/// <summary>
		/// Can be called again to reuse the same objects for a new checker. The corner target is
		/// recomputed from the current main camera on each call.
		/// </summary>
		public void Set( PetitionChecker<int> tweetPetitionChecker, Vector3 initPosition, Color color ){
			m_tweetPetitionChecker = tweetPetitionChecker;
			m_loadCircle.color = color;

			float size = 40;
			Camera cam = Camera.main;
			// The target is 40 pixels in from the right edge and 40 up from the bottom, 2 units in
			// front of the camera. On a 1920×1080 view this is screen point (1880, 40, 2).
			Vector3 position  =  cam.ScreenToWorldPoint( new Vector3(cam.pixelWidth - size, size, 2));

			m_positionInterpolation.Set( initPosition, position, 0.5f, Ease.OutSin);

			m_twitterLogo.transform.position = initPosition;
		}

		protected override void OnStart ()
		{
			m_twitterLogo.gameObject.SetActive(true);
			m_moveToPlaceAction.Execute();
		}
		
		protected override ActionStatus Step ()
		{
			// While the entrance is still playing, the action keeps running whatever the checker's
			// state is, so the logo always finishes moving in before it can hide.
			if (m_moveToPlaceAction.isActive) {
				return ActionStatus.Started;
			}

			if (m_tweetPetitionChecker.state == PetitionChecker<int>.State.Processing ) {
				float target = Mathf.Lerp( Mathf.PI * 1.8f , Mathf.PI*0.3f , Mathf.Repeat(Time.realtimeSinceStartup,1) );
				m_loadCircle.space = Mathf.Lerp( m_loadCircle.space , target, Time.unscaledDeltaTime * 2);
				
				// The ring spins at 500 degrees per second around z, on unscaled time.
				m_loadCircle.transform.Rotate( new Vector3(0,0,Time.unscaledDeltaTime*500) );
				
				return ActionStatus.Started;
			}else{
				// Any state other than Processing ends the action, and OnFinish then starts the
				// hide.
				return ActionStatus.Stopped;
			}
		}
		
		protected override void OnFinish ()
		{
			m_hide.Execute();
		}

	}
}
