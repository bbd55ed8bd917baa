using System.Collections.Generic;

namespace flatHeroes
{
	/// <summary>
	/// Frames in recording order with a read cursor that replaying moves forward.
	/// </summary>
	public class ReplayKeyFrameList<T> where T : ReplayKeyFrame
	{
		protected List<T> m_keyframes = new List<T>();
		protected int m_cursor;

		public List<T> keyframes { get { return m_keyframes; } }

		public void Clear()
		{
			m_keyframes.Clear();
			m_cursor = 0;
		}

		public void StartFromBeginning()
		{
			m_cursor = 0;
		}

		public T[] ToArray()
		{
			return m_keyframes.ToArray();
		}

		/// <summary>
		/// A list missing from the file reads as null and gives an empty list.
		/// </summary>
		public void FromArray(T[] frames)
		{
			m_keyframes = frames != null ? new List<T>(frames) : new List<T>();
			m_cursor = 0;
		}
	}
}
