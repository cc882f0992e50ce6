// Stand-in for the analytics service's client (AnalyticsService): one event as the client would have sent it.
using System.Collections.Generic;

namespace AnalyticsService
{
    public class AnalyticsRecord
    {
        public AnalyticsRecord(string eventName, Dictionary<string, object> parameters)
        {
            EventName = eventName;
            Parameters = parameters;
        }

        public string EventName { get; private set; }
        public Dictionary<string, object> Parameters { get; private set; }
    }
}
