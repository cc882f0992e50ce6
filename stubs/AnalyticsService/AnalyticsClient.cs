// Stand-in for the analytics service's client (AnalyticsService): the real one posts events to the service with the
// game's keys. Nothing leaves the machine here: it keeps its keys and records, in order, each event it would send.
using System.Collections.Generic;

namespace AnalyticsService
{
    public class AnalyticsClient
    {
        private readonly List<AnalyticsRecord> m_Sent = new List<AnalyticsRecord>();

        public AnalyticsClient(string gameKey, string secretKey)
        {
            GameKey = gameKey;
            SecretKey = secretKey;
        }

        public string GameKey { get; private set; }
        public string SecretKey { get; private set; }

        /// <summary>Every event sent so far, oldest first.</summary>
        public IReadOnlyList<AnalyticsRecord> Sent
        {
            get { return m_Sent; }
        }

        /// <summary>Sends one event (recorded only); the parameters are copied.</summary>
        public void Send(string eventName, IDictionary<string, object> parameters)
        {
            m_Sent.Add(new AnalyticsRecord(eventName, new Dictionary<string, object>(parameters)));
        }
    }
}
