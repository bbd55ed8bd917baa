/*
 * Hands out WaitAction instances from a RoundListPool, setting their time on each request.
 */
namespace lemon
{
	public class RoundListWaitActionPool : RoundListPool<WaitAction>
	{
		public RoundListWaitActionPool(int size) : base(size, () => new WaitAction()) { }

		public WaitAction GetInstance(float time)
		{
			WaitAction wait = Next();
			wait.Set(time);
			return wait;
		}
	}
}
