// Stand-in for Unity's Analytics service (UnityEngine.Analytics): a custom event is logged with its name and attributes, not sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string line = "Analytics event: " + customEventName;
			foreach (KeyValuePair<string, object> attribute in eventData)
				line += " " + attribute.Key + "=" + attribute.Value;
			Debug.Log(line);
		}
	}
}
