// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): each event is written to the log.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType { Source, Sink }
    public enum GAProgressionStatus { Start, Complete, Fail }

    /// <summary>
    /// Events only go to the log here, whereas the real SDK queues them and sends them to the
    /// GameAnalytics servers.
    /// </summary>
    public static class GameAnalytics
    {
        static void Log(string kind, string fields) { Debug.Log("[GameAnalytics] " + kind + " " + fields); }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Log("business", "currency=" + currency + " amount=" + amount + " itemType=" + itemType + " itemId=" + itemId + " cartType=" + cartType);
        }

        public static void NewDesignEvent(string eventName) { Log("design", eventName); }
        public static void NewDesignEvent(string eventName, float eventValue) { Log("design", eventName + " value=" + eventValue); }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Log("resource", flowType + " currency=" + currency + " amount=" + amount + " itemType=" + itemType + " itemId=" + itemId);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Log("progression", progressionStatus + " " + progression01);
        }
    }
}
