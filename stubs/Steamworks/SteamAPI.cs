// Stand-in for Steamworks.NET's SteamAPI: finished asynchronous calls wait here until RunCallbacks hands them to their CallResults.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamAPI
	{
		private static ulong s_nextCall = 1;
		private static readonly Dictionary<ulong, object> s_results = new Dictionary<ulong, object>();
		private static readonly List<IPendingCallResult> s_waiting = new List<IPendingCallResult>();

		public static void RunCallbacks()
		{
			IPendingCallResult[] waiting = s_waiting.ToArray();
			s_waiting.Clear();
			foreach (IPendingCallResult r in waiting)
				if (!r.TryDeliver() && !s_waiting.Contains(r)) s_waiting.Add(r);
		}

		/// <summary>
		/// Every call here is already finished when it is issued, unlike Steam, where it finishes
		/// later on its servers.
		/// </summary>
		internal static SteamAPICall_t Complete(object result)
		{
			ulong id = s_nextCall++;
			s_results[id] = result;
			return new SteamAPICall_t(id);
		}

		internal static void Wait(IPendingCallResult callResult)
		{
			if (!s_waiting.Contains(callResult)) s_waiting.Add(callResult);
		}

		internal static bool TakeResult(SteamAPICall_t call, out object result)
		{
			return s_results.Remove(call.m_SteamAPICall, out result);
		}
	}
}
