/*
 * Callback type taking one bool and returning nothing.
 */
namespace lemon
{
	public delegate void VoidDelegateBool(bool value);
}
