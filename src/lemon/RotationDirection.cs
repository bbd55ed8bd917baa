/*
 * Two rotation senses, clockwise at 0 and counterclockwise at 1.
 */
namespace lemon
{
	public enum RotationDirection
	{
		ClockWise,
		CounterClockWise
	}
}
