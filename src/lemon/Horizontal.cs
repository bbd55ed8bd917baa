/*
 * Horizontal sides with Left at 0 and Right set to 2, leaving 1 unnamed.
 */
namespace lemon
{
	public enum Horizontal
	{
		Left,
		Right = 2
	}
}
