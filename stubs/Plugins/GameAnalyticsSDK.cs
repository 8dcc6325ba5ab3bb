// Stand-in for the analytics SDK (GameAnalyticsSDK): a progression event goes through the
// project's GA_Progression to a wrapper that prints it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        public static void Initialize() => Debug.Log("[GameAnalytics] initialised");

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01) =>
            Events.GA_Progression.NewEvent(progressionStatus, progression01, null);
    }
}

namespace GameAnalyticsSDK.Wrapper
{
    public static class GA_Wrapper
    {
        /// <summary>
        /// Both wrapper methods only log; fields are ignored and nothing is sent, unlike the real
        /// SDK, which queues events for the GameAnalytics servers.
        /// </summary>
        public static void AddProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, IDictionary<string, object> fields) =>
            Debug.Log("[GameAnalytics] progression " + progressionStatus + " " + string.Join("/", new[] { progression01, progression02, progression03 }.Where(p => p != null)));

        public static void AddProgressionEventWithScore(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score, IDictionary<string, object> fields) =>
            Debug.Log("[GameAnalytics] progression " + progressionStatus + " " + string.Join("/", new[] { progression01, progression02, progression03 }.Where(p => p != null)) + " score " + score);
    }
}
