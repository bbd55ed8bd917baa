/*
 * Three time modes, game, real and fixed, valued 0 to 2.
 */
namespace lemon
{
	public enum TimeMode
	{
		Game,
		Real,
		Fixed
	}
}
