// Stand-in for the analytics library (GameAnalyticsSDK): every event is printed through Debug.Log.
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    public enum GAErrorSeverity
    {
        Undefined,
        Debug,
        Info,
        Warning
    }

    public static class GameAnalytics
    {
        public static void Initialize()
        {
            UnityEngine.Debug.Log("GameAnalytics: Initialize");
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            UnityEngine.Debug.Log("GameAnalytics: progression " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            UnityEngine.Debug.Log("GameAnalytics: progression " + progressionStatus + " " + progression01 + " score " + score);
        }

        public static void NewDesignEvent(string eventName)
        {
            UnityEngine.Debug.Log("GameAnalytics: design " + eventName);
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
            UnityEngine.Debug.Log("GameAnalytics: error " + severity + " " + message);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            // Only a log line is written and the receipt is ignored, whereas the GameAnalytics SDK
            // sends the receipt and signature to its servers for validation.
            UnityEngine.Debug.Log("GameAnalytics: business " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType + " transaction " + signature);
        }
    }
}
