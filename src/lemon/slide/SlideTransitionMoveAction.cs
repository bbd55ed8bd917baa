/*
 * A transition that slides slideA out and slideB in together over 0.4 s, across 10 units by
 * default: A moves from the origin to the left while B comes in from the right. The interpolations
 * have no target until SetSlides assigns the slides' transforms and the Show action B runs
 * alongside its move. The time and ease setters change both moves, and the getters read the
 * move-in.
 */
using lemon;
using UnityEngine;

namespace lemon.slide{
	public class SlideTransitionMoveAction : SlideTransitionAction {
		
		private PositionInterpolation m_moveOut;
		private PositionInterpolation m_moveIn;
		private WrapAction 			  m_showB;
		
		public SlideTransitionMoveAction():base() {
			
			float distanceFallback = 10.0f;
			m_moveOut = new PositionInterpolation(null, Vector3.zero, Vector3.left * distanceFallback, 0.4f, Ease.OutQuad);
			m_moveIn = new PositionInterpolation(null,  Vector3.right * distanceFallback, Vector3.zero, 0.4f, Ease.OutQuad);
			m_showB = new WrapAction();
			
			m_leaveSlideA.Add( m_moveOut );
			             
			m_bringSlideB.Add( m_moveIn );
			m_bringSlideB.Add( m_showB );

			bringDelay = 0;
		}
		
		public float time {
			get {
				return m_moveIn.time;
			}
			
			set {
				m_moveOut.time = value;
				m_moveIn.time = value;
			}
		}
		
		public Ease ease {
			get {
				return m_moveIn.ease;
			}
			
			set {
				m_moveOut.ease = value;
				m_moveIn.ease = value;
			}
		}
		
		public override void SetSlides (Slide slideA, Slide slideB)	{
			base.SetSlides (slideA, slideB);
			
			m_moveOut.target = slideA.transform;
			m_moveIn.target = slideB.transform;
			
			m_showB.action = slideB.Show();
		}
		
		/// <summary>
		/// The move-out goes from zero to distance and the move-in from -distance to zero. For
		/// example, passing Vector3.left * 10 reproduces the default layout.
		/// </summary>
		public void SetDistance( Vector3 distance ){
			m_moveOut.Set( Vector3.zero, distance);
			m_moveIn.Set( -distance, Vector3.zero);
		}
	}
}
