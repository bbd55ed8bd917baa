namespace lemon
{
	/// <summary>
	/// size entries holding the values 0..numValues-1 as evenly as possible (each value once when
	/// numValues equals size), in random order. GetNext walks the array in that order and shuffles
	/// it again when it starts over.
	/// </summary>
	public class RandomIndexArray
	{
		public int[] array;

		private int m_next;

		public RandomIndexArray(int size) : this(size, size) { }

		public RandomIndexArray(int size, int numValues)
		{
			array = new int[size];
			for (int i = 0; i < size; ++i)
				array[i] = i % numValues;
			Shuffle();
		}

		public int GetNext()
		{
			if (m_next >= array.Length)
			{
				Shuffle();
				m_next = 0;
			}
			return array[m_next++];
		}

		private void Shuffle()
		{
			for (int i = array.Length - 1; i > 0; --i)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				int tmp = array[i];
				array[i] = array[j];
				array[j] = tmp;
			}
		}
	}
}
