/*
 * A presentation slide that keeps two independent step sequences, one for slide content and one
 * for demo content. Each executed step is paired with an undo action. contentType picks which
 * sequence NextStep and PreviousStep walk, and each sequence keeps its own position. Init must run
 * before anything else, because it creates the lists and the contentNode that every Create and
 * AddStep helper parents to. OnAdded links the slide to its Presentation and re-applies the title
 * layout, so a title created before the slide is added is still formatted.
 */
using lemon;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

namespace lemon.slide {
	public class Slide : LemonObject {

		public enum ContentType {
			Slide,
			Demo
		}

		public Presentation presentation { get; protected set;    }
        
        /// <summary>
        /// Each steps list and its unsteps list stay the same length because every AddStep overload
        /// appends to both. unsteps[i] reverses steps[i].
        /// </summary>
        private List<Action> m_slideSteps;
        private List<Action> m_slideUnsteps;
        private List<Action> m_demoSteps;
        private List<Action> m_demoUnsteps;

        /// <summary>
        /// Holds the index of the next step to run, which is also the number of steps already
        /// executed. It ranges from 0 to the list's Count.
        /// </summary>
        private int currentStepIndexSlide;
        private int currentStepIndexDemo;

		public ContentType contentType { get; private set; }

		public bool customFormat = false;

		public TextObject title;

		public Transform contentNode;
		
		public Color defaultTextColor = Color.black;

		/// <summary>
		/// Created lazily by the first movie passed to AddSteps and shared by every later movie on
		/// this slide.
		/// </summary>
		public GameObject m_movieBackgroundQuad = null;
	
		public virtual void Init() {

			contentType = ContentType.Slide;
			currentStepIndexSlide = 0;
			currentStepIndexDemo = 0;

            m_slideSteps = new List<Action>();
            m_slideUnsteps = new List<Action>();
            m_demoSteps = new List<Action>();
            m_demoUnsteps = new List<Action>();

            contentNode = new GameObject("content").transform;
			contentNode.SetParentAndReset(transform);
			// The content node sits half a unit forward of the slide's origin.
			contentNode.transform.localPosition =  Vector3.forward * 0.5f;
		}

		public TextObject CreateText(string name, FontType font){
			return CreateText(name, name, font);
		}
		
		/// <summary>
		/// Builds a centered, size-100 text at local scale 0.02 under contentNode. Its show/hide
		/// animation runs 0.2 s each way with InQuad easing, offset 0.08 units downward.
		/// </summary>
		public TextObject CreateText(string name, string key, FontType font) {
            TextObject textObj = TextObject.GenerateObject(font);
            
            textObj.name = name;
            textObj.text = name;
            textObj.textMesh.fontSize = 100;
            textObj.textMesh.alignment = TextAlignment.Center;
            textObj.textMesh.anchor = TextAnchor.MiddleCenter;
            
            textObj.SetOpaqueColor(defaultTextColor);

            textObj.transform.parent = contentNode;
            textObj.transform.localScale = Vector3.one * 0.02f;
            textObj.transform.localPosition = Vector3.zero;
            textObj.transform.localRotation = Quaternion.identity;

			
			const float TIME_SHOW = 0.2f;
			const float TIME_HIDE = 0.2f;
			const Ease EASE_SHOW = Ease.InQuad;
			const Ease EASE_HIDE = Ease.InQuad;
			Vector3 OFFSET = Vector3.down * 0.08f;
			textObj.GenerateFadeMovementShow2(TIME_SHOW, TIME_HIDE, EASE_SHOW, EASE_HIDE, OFFSET);
            
            return textObj;
		}

		public void OnAdded( Presentation presentation ){
			this.presentation = presentation;
			
			Format();
		}

		/// <summary>
		/// If a title already exists, an error is logged and the field is then overwritten with the
		/// new text object.
		/// </summary>
		public TextObject CreateTitle(string tittleText){
			if(title != null){
				Debug.LogError("Tittle already created");
			}

			// Uses the presentation's title font once the slide has been added, otherwise
			// OpenSansRegular. The title is shown immediately, not as a step.
			if (presentation != null) {
					
				title = CreateText(tittleText, presentation.titleFont);
			} else {
				title = CreateText(tittleText, FontType.OpenSansRegular);
			}
			title.ShowInmediate().Execute();

			FormatTitle();

			return title;
		}

		public TextList CreateTextList( string titleText ) {


			TextList textList = TextList.GenerateObject( titleText, 1 );
			textList.transform.SetParentAndReset(contentNode);

			return textList;
		}

		/// <summary>
		/// The colour is always applied. Position, scale, font size, alignment and anchor are
		/// applied only once a presentation is known, which is why OnAdded calls this again.
		/// </summary>
		protected virtual void FormatTitle(){
			
			if (title == null) {
				return;
			}

			title.SetOpaqueColor(defaultTextColor);

			if( presentation == null ) {
				return;
			}

			title.transform.localPosition = presentation.titlePosition ;
			title.transform.localScale = Vector3.one * presentation.titleSizeScale;
			title.textMesh.fontSize = presentation.titleFontSize;
			title.textMesh.alignment = presentation.tittleAligment;
			title.textMesh.anchor = presentation.titleAnchor;

		}
		
		private void Format(){
			FormatTitle();
		}

		/// <summary>
		/// A step added without an undo gets Action.dummy, so going back past it only moves the
		/// index.
		/// </summary>
		protected void AddStepSlide( Action stepAction ){
			AddStepSlide(stepAction, Action.dummy);
		}

		protected void AddStepSlide( Action stepAction, Action unstep){
            this.m_slideSteps.Add( stepAction );
            this.m_slideUnsteps.Add( unstep );
        }
		
		protected void AddStepDemo( Action stepAction ){
			AddStepDemo(stepAction, Action.dummy);
		}

		protected void AddStepDemo( Action stepAction,Action unstep ){
			this.m_demoSteps.Add( stepAction );
			this.m_demoUnsteps.Add( unstep );
		}
		
		/// <summary>
		/// A list whose title text is empty contributes no title step. For example, a titled list
		/// with three elements adds four steps, each undone by the matching Hide.
		/// </summary>
		public void AddStepsSlide( TextList textList ){

			if (textList.title.text != string.Empty) {
				AddStepSlide(textList.Show(), textList.Hide());
			}

			for( int i = 0; i < textList.elements.Count; ++i ){
				AddStepSlide(textList.elements[i].Show(), textList.elements[i].Hide() );
			}
		}
		
		public void AddSteps(lemon.graphic.MovieTextureFrame movieTextureFrame){
			AddSteps(movieTextureFrame, Action.dummy, Action.dummy);
		}

		/// <summary>
		/// Adds exactly two slide steps for one movie. Step one enlarges and plays the movie; its
		/// undo returns it to the original layout and stops it. Step two pauses and returns it; its
		/// undo enlarges it again and resumes playing. Each of the four states starts by stopping
		/// the other three, so only one transition drives the frame at a time.
		/// </summary>
		public void AddSteps(lemon.graphic.MovieTextureFrame movieTextureFrame, Action introduce, Action restore){

			const float distance = 3.2f;
			const float time = 0.4f;
			const float titleOffset = 0;

			float z = movieTextureFrame.transform.position.z + distance;

			// The visible area is measured 3.2 units beyond the frame's world z, at the depth
			// where the background is meant to fill the view.
			Vector2 fullAreaSize = CameraUtils.GetAreaSize2(presentation.presentationCamera, z);

			// When the camera is narrower than the movie, the frame is sized from the area width,
			// otherwise from the height. For example, with area width 8 and movie aspect 16/9 the
			// uniform scale is 8 / (16/9) = 4.5.
			bool isFullSize = presentation.presentationCamera.aspect < movieTextureFrame.aspectRatio;

			if( m_movieBackgroundQuad == null ){
				m_movieBackgroundQuad = GameObject.CreatePrimitive(PrimitiveType.Quad);
				m_movieBackgroundQuad.name = "Slides Movie Background";
				m_movieBackgroundQuad.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
				m_movieBackgroundQuad.GetComponent<Renderer>().material.color = new Color(0.2f,0.2f,0.2f, 0);
				m_movieBackgroundQuad.transform.SetParentAndReset(contentNode);
			}

			// The frame is centered on x and y but keeps its current local depth.
			PositionInterpolation normalPosition = new PositionInterpolation(movieTextureFrame.transform, new Vector3( 0 ,0, movieTextureFrame.transform.localPosition.z )  , time, Ease.OutQuad );
			normalPosition.useCurrentValueAsStart = true;

			PositionInterpolation enlargePosition = new PositionInterpolation(contentNode.transform, new Vector3( -titleOffset ,0, 0 )  , time, Ease.OutQuad );
			enlargePosition.useCurrentValueAsStart = true;
			
			Vector3 targetScale = (isFullSize) ? new Vector3( fullAreaSize.x / movieTextureFrame.aspectRatio, fullAreaSize.x * movieTextureFrame.inverseAspectRatio, 1):  new Vector3(fullAreaSize.y, fullAreaSize.y, 1);
			ScaleInterpolation normalScale = new ScaleInterpolation(movieTextureFrame.transform, targetScale, time, Ease.OutQuad );
			normalScale.useCurrentValueAsStart = true;

			ActionParallelList showEffectAction = new ActionParallelList();
			showEffectAction.Add( new ActivateGameObject(m_movieBackgroundQuad.gameObject, true));
			// The dark background is placed 0.1 units behind the frame and scaled to 1.1 times the
			// area, so its edges stay out of view.
			showEffectAction.Add( new SetPositionAction( m_movieBackgroundQuad.transform, Vector3.forward  * (movieTextureFrame.transform.localPosition.z + 0.1f), true ));
			showEffectAction.Add( new SetScaleAction( m_movieBackgroundQuad.transform, new Vector3(fullAreaSize.x * 1.1f , fullAreaSize.y * 1.1f , 1 )));
			showEffectAction.Add( new ColorAlphaMaterialInterpolation(m_movieBackgroundQuad.GetComponent<Renderer>().material, 1, time, Ease.OutQuad));

			ActionList hideEffectAction = new ActionList();
			hideEffectAction.Add( new ColorAlphaMaterialInterpolation(m_movieBackgroundQuad.GetComponent<Renderer>().material, 0, time, Ease.OutQuad));
			hideEffectAction.Add( new ActivateGameObject(m_movieBackgroundQuad.gameObject, false));

			// The frame's original local position and scale are captured now, when the step is
			// added, so the frame should already be in its resting layout at that moment.
			PositionInterpolation toOriginPosition = new PositionInterpolation(movieTextureFrame.transform,
																				movieTextureFrame.transform.localPosition,
			                                                                   time, Ease.OutQuad );
			toOriginPosition.useCurrentValueAsStart = true;
			PositionInterpolation contentOriginPosition = new PositionInterpolation(contentNode.transform, new Vector3( -titleOffset ,0, 0 )  ,time, Ease.OutQuad );
			contentOriginPosition.useCurrentValueAsStart = true;
			ScaleInterpolation toOriginScale = new ScaleInterpolation(movieTextureFrame.transform,
			                                                          movieTextureFrame.transform.localScale,
			                                                          time, Ease.OutQuad );
			toOriginScale.useCurrentValueAsStart = true;

			ActionParallelList showEnlargedAction        = new ActionParallelList();
			ActionParallelList movieHideAction           = new ActionParallelList();
			ActionParallelList pausedAction              = new ActionParallelList();
			ActionParallelList showNormalAction          = new ActionParallelList();
			
			// Any still-running transition is cancelled first, so a quick next/previous cannot
			// leave two animations fighting over the frame.
			showEnlargedAction.Add( new StopAction( movieHideAction));
			showEnlargedAction.Add( new StopAction( pausedAction));
			showEnlargedAction.Add( new StopAction( showNormalAction));


			showEnlargedAction.Add( new ActivateGameObject( movieTextureFrame.gameObject, true));
			showEnlargedAction.Add( normalPosition );
			showEnlargedAction.Add( normalScale );
			showEnlargedAction.Add( movieTextureFrame.Show( ) );
			showEnlargedAction.Add( movieTextureFrame.GetPlayAction( ) );
			
			showEnlargedAction.Add( showEffectAction );
			showEnlargedAction.Add( title.Hide() );
			showEnlargedAction.Add( introduce );
			
			movieHideAction.Add( new StopAction( showEnlargedAction));
			movieHideAction.Add( new StopAction( pausedAction));
			movieHideAction.Add( new StopAction( showNormalAction));
			
			
			movieHideAction.Add( toOriginPosition );
			movieHideAction.Add( toOriginScale );
			movieHideAction.Add( movieTextureFrame.Hide( ) );
			movieHideAction.Add( movieTextureFrame.GetStopAction( ) );

			movieHideAction.Add( hideEffectAction );
			movieHideAction.Add( title.Show() );

			movieHideAction.Add( restore );

			
			pausedAction.Add( new StopAction( showEnlargedAction));
			pausedAction.Add( new StopAction( movieHideAction));
			pausedAction.Add( new StopAction( showNormalAction));
			
			pausedAction.Add( toOriginPosition );
			pausedAction.Add( toOriginScale );
			pausedAction.Add( movieTextureFrame.GetPauseAction( ));
			
			pausedAction.Add( hideEffectAction );
			pausedAction.Add( title.Show() );
			
			pausedAction.Add( restore );
			
			
			
			showNormalAction.Add( new StopAction( showEnlargedAction));
			showNormalAction.Add( new StopAction( movieHideAction));
			showNormalAction.Add( new StopAction( pausedAction));
			
			showNormalAction.Add( normalPosition );
			showNormalAction.Add( normalScale );
			showNormalAction.Add( movieTextureFrame.GetPlayAction( ));
			
			showNormalAction.Add( showEffectAction );
			showNormalAction.Add( title.Hide() );
			showNormalAction.Add( introduce );

			
			// The pairs are enlarge/return-and-stop, then pause-and-return/enlarge-again.
			AddStepSlide ( showEnlargedAction , movieHideAction );
			AddStepSlide ( pausedAction       , showNormalAction  );		
		}


		public void AddSteps(LemonObject lemonObject){
			AddStepSlide( lemonObject.Show() , lemonObject.Hide() );
		}

		/// <summary>
		/// The hook runs only when the type actually changes, and it runs before the field is
		/// updated, so overrides still see the previous type.
		/// </summary>
		public void SetContentType( ContentType contentType ){
			
			if (this.contentType != contentType) {
				switch (contentType) {
				case ContentType.Demo:
					OnShowDemo();
					break;
				case ContentType.Slide:
					OnShowSlide();
					break;
				default:
					Debug.LogError("Unrecognized content type");
					break;
				}
				
			}
			
			this.contentType = contentType ;
		}
		
		/// <summary>
		/// Runs the step at the active sequence's index and advances that sequence only. It returns
		/// false without doing anything once all steps have run; with three steps and index 3, it
		/// returns false.
		/// </summary>
		public bool NextStep(){

            List<Action> steps = null;
            int index = 0;
            
			switch ( contentType ) {
			case ContentType.Slide:
                steps = m_slideSteps;
                index = currentStepIndexSlide;
				break;
			case ContentType.Demo:
				steps = m_demoSteps;
				index = currentStepIndexDemo;
				break;
			}

            if (index < steps.Count) {
				
                steps[index].Execute();
				
				switch ( contentType ) {
				case ContentType.Slide:
					currentStepIndexSlide++;
					break;
				case ContentType.Demo:
					currentStepIndexDemo++;
					break;
				}
                return true;
            }else{
                return false;
            }
        }
        
        /// <summary>
        /// Moves the index back first, then runs the undo paired with the last executed step. From
        /// index 2 it runs unsteps[1] and leaves the index at 1. At index 0 it returns false.
        /// </summary>
        public bool PreviousStep(){

            List<Action> unsteps = null;
            int index = 0;
            
			switch ( contentType ) {
			case ContentType.Slide:
				unsteps = m_slideUnsteps;
				index = currentStepIndexSlide;
				break;
			case ContentType.Demo:
				unsteps = m_demoUnsteps;
				index = currentStepIndexDemo;
				break;
			}
			
			if (index > 0) {
				index--;

				unsteps[index].Execute();
				
				switch ( contentType ) {
				case ContentType.Slide:
					currentStepIndexSlide--;
					break;
				case ContentType.Demo:
					currentStepIndexDemo--;
					break;
				}
				return true;
			}else{
				return false;
			}
        }

		protected virtual void OnShowDemo(){}
		protected virtual void OnShowSlide(){}
	}
}
