/*
 * Plugin-wide constants: a version number and an error flag for result codes.
 */
namespace NexPlugin
{
	public static class Constants
	{
		public const int NP_VERSION = 110;

		/// <summary>
		/// Equals 0x80000000, the highest bit of a 32-bit unsigned value.
		/// </summary>
		public const uint QRESULT_ERROR_BIT = 2147483648u;
	}
}
