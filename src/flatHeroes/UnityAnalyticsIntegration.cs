using UnityEngine.Analytics;
using System.Collections.Generic;

namespace flatHeroes
{
	/// <summary>
	/// Hands named events with their attributes to Unity's analytics service, and only when the
	/// player allowed statistics.
	/// </summary>
	public static class UnityAnalyticsIntegration
	{
		public static void CustomEvent(string eventName, Dictionary<string, object> attributes)
		{
			if (!GameStats.sendStats)
				return;
			Analytics.CustomEvent(eventName, attributes);
		}
	}
}
