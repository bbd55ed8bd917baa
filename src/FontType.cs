/// <summary>
/// Fonts a TextObject can load; None means no font is forced.
/// </summary>
public enum FontType
{
	None,
	OpenSansRegular,
	OpenSansLight,
	CorbertRegular,
	CorbertMedium,
	ProximaNova,
	ProximaNovaLight,
	NunitoLight,
	ComicSans
}
