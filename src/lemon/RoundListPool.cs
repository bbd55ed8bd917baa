namespace lemon
{
	/// <summary>
	/// A fixed ring of pre-made instances handed out in turn: after the last one the first comes
	/// back, even if it is still running, so the ring must be as large as the number of instances
	/// alive at once.
	/// </summary>
	public class RoundListPool<T>
	{
		private T[] m_items;
		private int m_next;

		public RoundListPool(int size, System.Func<T> create)
		{
			m_items = new T[size];
			for (int i = 0; i < size; ++i)
				m_items[i] = create();
		}

		protected T Next()
		{
			T item = m_items[m_next];
			m_next = (m_next + 1) % m_items.Length;
			return item;
		}
	}
}
