/*
 * Vertical sides with Top at 0 and Down set to 2, leaving 1 unnamed.
 */
namespace lemon
{
	public enum Vertical
	{
		Top,
		Down = 2
	}
}
