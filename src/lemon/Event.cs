using System.Collections.Generic;

namespace lemon
{
	/// <summary>
	/// A hook that handlers subscribe to; Dispatch calls them in subscription order with this
	/// event as caller, so they can read data. As an action it dispatches when it runs, so it can
	/// sit in action lists.
	/// </summary>
	public class Event : Action
	{
		public EventData data;

		private List<EventDelegate> m_delegates = new List<EventDelegate>();

		public void Subscribe(EventDelegate handler)
		{
			m_delegates.Add(handler);
		}

		public void Unsubscribe(EventDelegate handler)
		{
			m_delegates.Remove(handler);
		}

		public void Dispatch()
		{
			// A copy, so a handler that subscribes while dispatching is called from the next one.
			EventDelegate[] handlers = m_delegates.ToArray();
			for (int i = 0; i < handlers.Length; ++i)
			{
				handlers[i](this);
			}
		}

		protected override ActionStatus Step()
		{
			Dispatch();
			return ActionStatus.Stopped;
		}
	}
}
