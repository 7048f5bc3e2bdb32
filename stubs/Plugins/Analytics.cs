// Stand-in for the Facebook.Unity (FB) and Firebase.Analytics SDKs: each call is recorded and written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        /// <summary>Everything sent, one line each (for tests).</summary>
        public static readonly List<string> Sent = new List<string>();

        public static bool IsInitialized { get; private set; }

        /// <summary>Initialises at once and then calls onInitComplete.</summary>
        public static void Init(string appId, InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            // The onHideUnity argument is never called here, unlike the real SDK, which calls it
            // when its own dialogs cover or uncover the game.
            IsInitialized = true;
            Record("Init " + appId);
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { Record("ActivateApp"); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Record("LogAppEvent " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + Format(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Record("LogPurchase " + logPurchase + " " + currency + Format(parameters));
        }

        internal static string Format(IEnumerable<KeyValuePair<string, object>> parameters) =>
            parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";

        private static void Record(string line)
        {
            Sent.Add(line);
            Debug.Log("[Facebook] " + line);
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>Every event logged, one line each (for tests).</summary>
        public static readonly List<string> Sent = new List<string>();

        public static void LogEvent(string name) { Record(name); }

        public static void LogEvent(string name, string parameterName, int parameterValue) { Record(name + " {" + parameterName + "=" + parameterValue + "}"); }

        private static void Record(string line)
        {
            Sent.Add(line);
            Debug.Log("[Firebase] LogEvent " + line);
        }
    }
}
