/*
 * Which side vibrates: All at 0, then Left and Right.
 */
namespace lemon
{
	public enum VibrateDeviceHD
	{
		All,
		Left,
		Right
	}
}
