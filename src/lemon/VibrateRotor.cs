/*
 * Picks the strong or weak rotor, valued 0 and 1.
 */
namespace lemon
{
	public enum VibrateRotor
	{
		Strong,
		Weak
	}
}
