using UnityEngine;
using System.Collections.Generic;
using System.Text;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Sends named events with their attributes to the analytics service at
	/// Publishing.analyticsServiceUrl, as a form post through WWW, and only when the player allowed
	/// statistics. Without an address, or when the request fails, the event is dropped with a log
	/// line.
	/// </summary>
	public static class UnityAnalyticsIntegration
	{
		public static void CustomEvent(string eventName, Dictionary<string, object> attributes)
		{
			if (!GameStats.sendStats)
				return;
			string url = Publishing.Get().analyticsServiceUrl;
			if (string.IsNullOrEmpty(url))
			{
				Debug.Log("Analytics event not sent, no analytics address: " + eventName);
				return;
			}
			StringBuilder body = new StringBuilder("event=" + System.Uri.EscapeDataString(eventName));
			foreach (KeyValuePair<string, object> attribute in attributes)
				body.Append("&" + System.Uri.EscapeDataString(attribute.Key) + "=" + System.Uri.EscapeDataString(System.Convert.ToString(attribute.Value, System.Globalization.CultureInfo.InvariantCulture)));
			new SendAction(eventName, new WWW(url, Encoding.UTF8.GetBytes(body.ToString()))).Execute();
		}

		/// <summary>
		/// Waits for the answer and logs a failed send.
		/// </summary>
		class SendAction : Action
		{
			string m_eventName;
			WWW m_request;

			public SendAction(string eventName, WWW request)
			{
				m_eventName = eventName;
				m_request = request;
				timeMode = TimeMode.Real;
			}

			protected override ActionStatus Step()
			{
				if (!m_request.isDone)
					return ActionStatus.Running;
				if (m_request.error != null)
					Debug.LogWarning("Analytics event " + m_eventName + " not sent: " + m_request.error);
				return ActionStatus.Stopped;
			}
		}
	}
}
