/*
 * Easing curve identifiers, valued implicitly in declaration order, starting with Linear at 0.
 */
namespace lemon
{
	public enum Ease
	{
		Linear,
		InQuad,
		OutQuad,
		InOutQuad,
		InQuadCubic,
		OutQuadCubic,
		InCubic,
		OutCubic,
		InOutCubic,
		InQuartic,
		OutQuartic,
		InOutQuartic,
		InQuintic,
		OutQuintic,
		InOutQuintic,
		InSin,
		OutSin,
		InOutSin,
		InCirc,
		OutCirc,
		InOutCirc,
		InBackSuperLight,
		OutBackSuperLight,
		InOutBackSuperLight,
		InBackSuperSuperLight,
		OutBackSuperSuperLight,
		OutBackSuperSuperSuperLight,
		InOutBackSuperSuperLight,
		InBackLight,
		OutBackLight,
		InOutBackLight,
		InBack,
		OutBack,
		InOutBack,
		InBackStrong,
		InBackSuperStrong,
		OutBackStrong,
		OutBackSuperStrong,
		InOutBackStrong,
		CenterQuad,
		CenterQuartic,
		Explosion,
		InBackOutQuad,
		/// <summary>
		/// Equals 43, the number of curves, so inserting a member anywhere shifts every later
		/// value, including Count.
		/// </summary>
		Count
	}
}
