namespace lemon
{
	/// <summary>
	/// Base of what an Event carries in its data; handlers cast it to the type the dispatcher set.
	/// </summary>
	public class EventData
	{
	}
}
