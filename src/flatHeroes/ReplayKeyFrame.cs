using System;

namespace flatHeroes
{
	/// <summary>
	/// One recorded event or sample at a replay time, in seconds of the ReplayManager clock.
	/// </summary>
	[Serializable]
	public class ReplayKeyFrame
	{
		public float m_time;

		public ReplayKeyFrame()
		{
		}

		protected ReplayKeyFrame(float time)
		{
			m_time = time;
		}

		/// <summary>
		/// The state between this frame and the next one, t going from 0 to 1. Frames that cannot be
		/// blended hold their value until the next frame is reached.
		/// </summary>
		public virtual ReplayKeyFrame InterpolateTo(ReplayKeyFrame next, float t)
		{
			return t < 1f ? this : next;
		}
	}
}
