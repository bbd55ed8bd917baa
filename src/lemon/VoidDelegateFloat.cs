/*
 * Callback type taking one float and returning nothing.
 */
namespace lemon
{
	public delegate void VoidDelegateFloat(float value);
}
