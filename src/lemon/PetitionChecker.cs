namespace lemon
{
	/// <summary>
	/// Tracks an asynchronous request: the requester sets state as it goes and fills result; the
	/// asker polls state until it is Succeeded or Failed.
	/// </summary>
	public class PetitionChecker<T>
	{
		public enum State
		{
			None,
			Processing,
			Succeeded,
			Failed
		}

		public State state = State.None;
		public T result;

		public PetitionChecker(T initialResult)
		{
			result = initialResult;
		}
	}
}
