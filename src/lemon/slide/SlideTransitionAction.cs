/*
 * An abstract parallel action that hides slideA and brings in slideB. It holds a leave list and a
 * bring list, and the bring list is wrapped in a DelayedAction so it starts bringDelay seconds
 * after the leave list. Subclasses fill both lists. SetSlides must be called before Execute;
 * OnStart activates B and runs A's Hide and B's Show, and OnFinish deactivates A.
 */
using lemon;
using UnityEngine;

namespace lemon.slide{
	public abstract class SlideTransitionAction : ActionParallelList{

		public Slide slideA;
		public Slide slideB;

		protected ActionParallelList m_leaveSlideA;
		protected ActionParallelList m_bringSlideB;
		
		private DelayedAction m_bringDelay;

		/// <summary>
		/// Reads and writes the delay stored on the wrapper around the bring list.
		/// </summary>
		public float bringDelay{
			get{
				return m_bringDelay.delayTime;
			}
			set{
				m_bringDelay.delayTime = value;
			}
		}

		public SlideTransitionAction(){
			
			m_leaveSlideA = new ActionParallelList();
			m_bringSlideB = new ActionParallelList();
			
			m_bringDelay = new DelayedAction(m_bringSlideB,0);
			
			Add(m_leaveSlideA);
			Add(m_bringDelay);
		}
		
		public virtual void SetSlides( Slide slideA, Slide slideB ){
			this.slideA = slideA;
			this.slideB = slideB;
		}

		protected override void OnStart ()
		{
			DebugTools.Assert(slideA != null && slideB != null, "SetSlides need to be called beforie use the action" );
			
			slideB.gameObject.SetActive(true);

			slideA.Hide().Execute();
			slideB.Show().Execute();
			
			base.OnStart ();
		}
		
		protected override void OnFinish ()
		{
			slideA.gameObject.SetActive(false);
			
			base.OnFinish ();
		}

	}
}
