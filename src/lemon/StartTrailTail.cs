/*
 * One-step action that clears the trail and starts it emitting, reporting Stopped after its single
 * Step.
 */
using UnityEngine;

namespace lemon
{
	public class StartTrailTail : Action 
	{
		private TrailTail m_trailTail;

		public StartTrailTail(TrailTail trailTail)
		{
			m_trailTail = trailTail;
		}

		protected override ActionStatus Step()
		{
			// Clear
			m_trailTail.ClearTrail();
			
			// Start emitting
			m_trailTail.StartEmitting();
			
			return ActionStatus.Stopped;
		}
	}
}
