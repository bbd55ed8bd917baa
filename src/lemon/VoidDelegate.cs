/*
 * Callback type with no parameters and no return value.
 */
namespace lemon
{
	public delegate void VoidDelegate();
}
