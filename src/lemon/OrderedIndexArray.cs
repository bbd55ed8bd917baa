namespace lemon
{
	/// <summary>
	/// count values spread evenly from min (inclusive) to max (exclusive), handed out in order by
	/// GetNext, starting over after the last.
	/// </summary>
	public class OrderedIndexArray
	{
		public int[] array;

		private int m_next;

		public OrderedIndexArray(int count, int min, int max)
		{
			array = new int[count];
			for (int i = 0; i < count; ++i)
				array[i] = min + (i * (max - min)) / count;
		}

		public int GetNext()
		{
			if (m_next >= array.Length)
				m_next = 0;
			return array[m_next++];
		}
	}
}
