namespace flatHeroes
{
	/// <summary>
	/// What every palette has, whatever colours it holds: its name.
	/// </summary>
	[System.Serializable]
	public class PaletteBase
	{
		public string name = string.Empty;
	}
}
