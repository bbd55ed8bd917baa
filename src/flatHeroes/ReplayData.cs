namespace flatHeroes
{
	/// <summary>
	/// Base of every recorded data block. XmlSerializer writes public fields only, so each block
	/// copies its runtime frame lists into public arrays before writing and rebuilds them after reading.
	/// </summary>
	public abstract class ReplayData
	{
		public abstract void BeforeSerializeIn();

		public abstract void AfterSerializeOut();
	}
}
