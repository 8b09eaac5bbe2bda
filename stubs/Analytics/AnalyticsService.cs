// Stand-in for the outside analytics service the game reports to (AnalyticsService, and AnalyticsApi,
// the calls it is told of). Nothing is sent anywhere: it records each call it is told of, in order.
using System.Collections.Generic;

namespace Tools.Runtime.DataStructures
{
    public enum AnalyticsApi
    {
        NetworkJoinGameSync,
        NetworkJoinGameUnsync
    }

    public class AnalyticsService
    {
        /// <summary>Stand-in-only: the calls told so far.</summary>
        public readonly List<AnalyticsApi> Called = new List<AnalyticsApi>();

        public void OnCalled(AnalyticsApi api) => Called.Add(api);
    }
}
