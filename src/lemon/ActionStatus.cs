/*
 * Three lifecycle states of an action, valued 0 to 2.
 */
namespace lemon
{
	public enum ActionStatus
	{
		Started,
		Paused,
		Stopped
	}
}
