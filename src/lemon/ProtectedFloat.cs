namespace lemon
{
	/// <summary>
	/// A float kept in memory with its bits mixed with a per-instance key; val reads and writes
	/// the plain value.
	/// </summary>
	public class ProtectedFloat
	{
		private int m_key;
		private int m_stored;

		public ProtectedFloat(float value)
		{
			m_key = new System.Random().Next();
			val = value;
		}

		public float val
		{
			get { return System.BitConverter.Int32BitsToSingle(m_stored ^ m_key); }
			set { m_stored = System.BitConverter.SingleToInt32Bits(value) ^ m_key; }
		}
	}
}
