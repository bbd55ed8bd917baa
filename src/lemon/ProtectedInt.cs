namespace lemon
{
	/// <summary>
	/// An int kept in memory mixed with a per-instance key, so a memory scanner cannot find the
	/// shown score; val reads and writes the plain value.
	/// </summary>
	public class ProtectedInt
	{
		private int m_key;
		private int m_stored;

		public ProtectedInt(int value)
		{
			m_key = new System.Random().Next();
			val = value;
		}

		public int val
		{
			get { return m_stored ^ m_key; }
			set { m_stored = value ^ m_key; }
		}
	}
}
