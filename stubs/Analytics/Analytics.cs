// Stand-in for the engine's analytics service (not the service itself): events are written to the log.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
	}

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			List<string> pairs = new List<string>();
			if (eventData != null)
			{
				foreach (KeyValuePair<string, object> pair in eventData)
				{
					pairs.Add(pair.Key + "=" + pair.Value);
				}
			}
			Debug.Log("Analytics event " + customEventName + " {" + string.Join(", ", pairs) + "}");
			return AnalyticsResult.Ok;
		}
	}
}
