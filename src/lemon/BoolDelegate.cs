/*
 * Callback type taking no arguments and returning a bool.
 */
namespace lemon
{
	public delegate bool BoolDelegate();
}
