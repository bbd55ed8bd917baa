/*
 * Callback type taking one int and returning nothing.
 */
namespace lemon
{
	public delegate void VoidDelegateInt(int value);
}
