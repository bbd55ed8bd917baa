namespace lemon
{
	/// <summary>
	/// Hands out empty ActionParallelLists in turn.
	/// </summary>
	public class RoundListActionParallelListPool : RoundListPool<ActionParallelList>
	{
		public RoundListActionParallelListPool(int size) : base(size, () => new ActionParallelList()) { }

		public ActionParallelList GetInstance()
		{
			ActionParallelList list = Next();
			list.Clear();
			return list;
		}
	}
}
