/*
 * Names the three spatial axes, valued 0 to 2.
 */
namespace lemon
{
	public enum Axis
	{
		X,
		Y,
		Z
	}
}
