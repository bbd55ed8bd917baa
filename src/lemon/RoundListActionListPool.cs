namespace lemon
{
	/// <summary>
	/// Hands out empty ActionLists in turn.
	/// </summary>
	public class RoundListActionListPool : RoundListPool<ActionList>
	{
		public RoundListActionListPool(int size) : base(size, () => new ActionList()) { }

		public ActionList GetInstance()
		{
			ActionList list = Next();
			list.Clear();
			return list;
		}
	}
}
