/*
 * Four compass directions in counterclockwise order from North; Count equals 4.
 */
namespace lemon
{
	public enum Direction
	{
		North,
		West,
		South,
		East,
		Count
	}
}
