// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): progression events are logged and recorded.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete
    }

    public static class GameAnalytics
    {
        // Every event sent, e.g. "Undefined:MainMenu:PlayBtnClick" or "Start:GameStart"; hosts and tests may clear it.
        public static readonly List<string> Events = new List<string>();

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01)
        {
            Send(status + ":" + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02)
        {
            Send(status + ":" + progression01 + ":" + progression02);
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03)
        {
            Send(status + ":" + progression01 + ":" + progression02 + ":" + progression03);
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, int score)
        {
            Send(status + ":" + progression01 + ":" + progression02 + " score " + score);
        }

        static void Send(string e)
        {
            Events.Add(e);
            Debug.Log("[analytics] " + e);
        }
    }
}

namespace GameAnalyticsSDK.Events
{
    // The SDK's per-category senders live here; the game only imports the namespace.
    public static class GA_Progression
    {
    }
}
