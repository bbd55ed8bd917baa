namespace flatHeroes
{
	/// <summary>
	/// Continuous samples (positions, velocities): reading gives the state at any time, blended
	/// between the two frames around it.
	/// </summary>
	public class ReplayKeyFrameListProgress<T> : ReplayKeyFrameList<T> where T : ReplayKeyFrame
	{
		/// <summary>
		/// A frame closer than minInterval seconds to the last one is dropped.
		/// </summary>
		public void AddProgressFrame(T keyFrame, float minInterval)
		{
			int count = m_keyframes.Count;
			if (count > 0 && keyFrame.m_time - m_keyframes[count - 1].m_time < minInterval)
			{
				return;
			}
			m_keyframes.Add(keyFrame);
		}

		/// <summary>
		/// Null when empty. Before the first frame it gives the first one and after the last frame the
		/// last one.
		/// </summary>
		public T GetNextFrameProgress(float time)
		{
			int count = m_keyframes.Count;
			if (count == 0)
			{
				return null;
			}

			while (m_cursor < count - 1 && m_keyframes[m_cursor + 1].m_time <= time)
			{
				m_cursor++;
			}

			T current = m_keyframes[m_cursor];
			if (m_cursor == count - 1 || time <= current.m_time)
			{
				return current;
			}

			T next = m_keyframes[m_cursor + 1];
			float span = next.m_time - current.m_time;
			float t = span > 0f ? (time - current.m_time) / span : 1f;
			return (T)current.InterpolateTo(next, t);
		}
	}
}
