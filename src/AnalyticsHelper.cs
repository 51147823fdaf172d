using System.Collections.Generic;
using System.Linq;

/*
 * Game analytics. The analytics service is outside the game and is not contacted: an event and its
 * data (as text) are only written to the log.
 */
public static class AnalyticsHelper
{
	public static void CustomEvent(AnalyticsEvent analyticsEvent)
	{
		CustomEventString(analyticsEvent, new Dictionary<string, object>());
	}

	public static void CustomEventString(AnalyticsEvent analyticsEvent, Dictionary<string, object> data)
	{
		string values = data == null ? string.Empty : string.Join(", ", data.Select(entry => entry.Key + "=" + entry.Value));
		Helper.LogBuild("Analytics (not sent): " + analyticsEvent + " " + values);
	}
}
