/*
 * Winding order values, with NONE as a third state beside the two orientations.
 */
namespace csDelaunay
{
	public enum Winding
	{
		CLOCKWISE,
		COUNTERCLOCKWISE,
		NONE
	}
}
