/*
 * Parallel action that, on start, splits the trail at a point and hides the original. When the
 * split returns a second trail, that trail's inverse hide plays alongside. On finish, the second
 * trail is passed to RecycleTrailTail.
 */
using UnityEngine;

namespace lemon
{
	public class SplitAndHideTailAction : ActionParallelList
	{
		private TrailTail m_trailTail;
		private Vector3 m_splitPoint;
		/// <summary>
		/// -1 remains when the three-argument constructor is used, and it is passed to Split as is.
		/// </summary>
		private float m_expectedProgress = -1;
		private float m_hideTime;

		private TrailTail m_otherTrail;

		public SplitAndHideTailAction(TrailTail trailTail, Vector3 splitPoint, float hideTime)
		{
			m_trailTail = trailTail;
			m_splitPoint = splitPoint;
			m_hideTime = hideTime;
		}

		public SplitAndHideTailAction(TrailTail trailTail, Vector3 splitPoint, float expectedProgress, float hideTime)
		{
			m_trailTail = trailTail;
			m_splitPoint = splitPoint;
			m_expectedProgress = expectedProgress;
			m_hideTime = hideTime;
		}

		protected override void OnStart()
		{
			m_otherTrail = m_trailTail.Split(m_splitPoint, m_expectedProgress);

			Add(m_trailTail.GenerateHideTrailTail(m_hideTime));

			if (m_otherTrail != null) 
			{
				Add(m_otherTrail.GenerateInverseHideTrailTail(m_hideTime));
			}

			base.OnStart();
		}

		protected override void OnFinish ()
		{
			base.OnFinish ();

			m_trailTail.RecycleTrailTail(m_otherTrail);
		}
	}
}
