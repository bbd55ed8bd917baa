/*
 * Hands out DelayedAction instances from a RoundListPool whose factory builds empty ones,
 * optionally filling in the wrapped action and the delay.
 */
namespace lemon
{
	public class RoundListDelayedActionPool : RoundListPool<DelayedAction>
	{
		public RoundListDelayedActionPool(int size) : base(size, () => new DelayedAction()) { }

		/// <summary>
		/// The caller sets the action and delayTime.
		/// </summary>
		public DelayedAction GetInstance()
		{
			return Next();
		}

		public DelayedAction GetInstance(Action action, float delay)
		{
			DelayedAction delayed = Next();
			delayed.SetAction(action);
			delayed.delayTime = delay;
			return delayed;
		}
	}
}
