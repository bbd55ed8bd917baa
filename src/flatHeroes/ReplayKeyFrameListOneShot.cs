namespace flatHeroes
{
	/// <summary>
	/// Frames that fire once: each is handed out a single time, when the clock reaches it.
	/// </summary>
	public class ReplayKeyFrameListOneShot<T> : ReplayKeyFrameList<T> where T : ReplayKeyFrame
	{
		public void AddFrame(T keyFrame)
		{
			m_keyframes.Add(keyFrame);
		}

		/// <summary>
		/// The next frame due at or before time, or null when none is due. Several frames due at once
		/// come out one per call.
		/// </summary>
		public T GetNextFrameOneShot(float time)
		{
			while (m_cursor < m_keyframes.Count && m_keyframes[m_cursor] == null)
			{
				m_cursor++;
			}
			if (m_cursor < m_keyframes.Count && m_keyframes[m_cursor].m_time <= time)
			{
				return m_keyframes[m_cursor++];
			}
			return null;
		}
	}
}
