/*
 * Names of colour palettes, with values implicit in declaration order from 0.
 */
namespace flatHeroes
{
	public enum PaletteName
	{
		Prototype5,
		NeonPunk,
		Chik,
		The80s,
		Neat,
		SoftCold,
		Vintage,
		PlayTime,
		FastFlow,
		Tropical,
		Yumi,
		EmoKid,
		Play,
		Vanilla,
		Aprils1s,
		Imperial,
		Winter,
		IceCream,
		Fall,
		Emo,
		Minimal,
		The90s,
		Excitement,
		BlackAndWhite,
		flat,
		HotLine,
		ThisBoy,
		HappyPixels,
		superHOT,
		SoloKatana,
		Steampunk,
		Ovall4,
		Violet,
		Rio,
		NeatNaitPinkTheme,
		Black,
		Tropical2,
		OlliOlli,
		Erwin3,
		OlliOlli2,
		FlatUIColors,
		OceansFive,
		/// <summary>
		/// Equals 42, the palette count, so inserting a member mid-list shifts every later value
		/// and Count.
		/// </summary>
		Count
	}
}
