// Stand-in for Steamworks.NET's CallResult<T>: receives the result of one asynchronous Steam call when SteamAPI.RunCallbacks runs.
namespace Steamworks
{
	internal interface IPendingCallResult
	{
		// Hands over the result if it has finished; false while it is still waiting.
		bool TryDeliver();
	}

	public sealed class CallResult<T> : IPendingCallResult
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		private APIDispatchDelegate m_func;
		private SteamAPICall_t m_call;
		private bool m_waiting;

		public static CallResult<T> Create(APIDispatchDelegate func = null)
		{
			return new CallResult<T> { m_func = func };
		}

		// A new call replaces the one this CallResult was waiting for.
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null) m_func = func;
			if (m_waiting) SteamAPI.TakeResult(m_call, out _);
			m_call = hAPICall;
			m_waiting = hAPICall.m_SteamAPICall != 0;
			if (m_waiting) SteamAPI.Wait(this);
		}

		bool IPendingCallResult.TryDeliver()
		{
			if (!m_waiting) return true;
			if (!SteamAPI.TakeResult(m_call, out object result)) return false;
			m_waiting = false;
			m_func?.Invoke((T)result, false);
			return true;
		}
	}
}
