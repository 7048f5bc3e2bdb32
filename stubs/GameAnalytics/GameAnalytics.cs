// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): each call is recorded and written to the log.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        /// <summary>Every call, one line each (for tests).</summary>
        public static readonly List<string> Sent = new List<string>();

        public static void Initialize() { Record("Initialize"); }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01) =>
            Record("NewProgressionEvent " + progressionStatus + " " + progression01);

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score) =>
            Record("NewProgressionEvent " + progressionStatus + " " + progression01 + " score=" + score);

        private static void Record(string line)
        {
            Sent.Add(line);
            Debug.Log("[GameAnalytics] " + line);
        }
    }
}
