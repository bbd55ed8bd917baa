/*
 * Two modes, lock or unlock a script, valued 0 and 1.
 */
namespace lemon
{
	public enum LockMode
	{
		LockScript,
		UnlockScript
	}
}
