/*
 * One-step action that stops the trail emitting, clearing it first only when clear is true, and
 * reports Stopped after its single Step.
 */
using UnityEngine;

namespace lemon
{
	public class StopTrailTail : Action 
	{
		private TrailTail m_trailTail;
		private bool m_clear;

		public StopTrailTail(TrailTail trailTail, bool clear = false)
		{
			m_trailTail = trailTail;
			m_clear = clear;
		}

		protected override ActionStatus Step()
		{
			// Clear			
			if (m_clear)
			{
				m_trailTail.ClearTrail();
			}

			// Stop emitting
			m_trailTail.StopEmitting();

			return ActionStatus.Stopped;
		}
	}
}
