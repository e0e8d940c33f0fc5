// Stand-in for the GameAnalytics and Facebook SDKs (analytics services): each keeps and logs the events sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Fail
    }

    public static class GameAnalytics
    {
        internal static readonly List<string> events = new List<string>();

        /// <summary>
        /// Events are only listed and logged; nothing is sent to the service.
        /// </summary>
        public static void Initialize()
        {
            events.Clear();
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression)
        {
            Record("progression " + status + " " + progression);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record("design " + eventName + " " + eventValue);
        }

        static void Record(string gaEvent)
        {
            events.Add(gaEvent);
            Debug.Log("analytics: " + gaEvent);
        }
    }
}

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        internal static readonly List<string> events = new List<string>();

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Calls back at once, where the Facebook SDK initialises asynchronously.
        /// </summary>
        public static void Init(InitDelegate onInitComplete)
        {
            events.Clear();
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            Record("activate app");
        }

        public static void LogAppEvent(string logEvent)
        {
            Record(logEvent);
        }

        static void Record(string fbEvent)
        {
            events.Add(fbEvent);
            Debug.Log("facebook: " + fbEvent);
        }
    }
}
