/*
 * Enumerates three states a button can be reported in.
 */
namespace flatHeroes
{
	public enum ButtonStatus
	{
		Down,
		Pressed,
		Up
	}
}
