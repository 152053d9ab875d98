// Stand-in for the GameAnalytics SDK's event API (GameAnalyticsSDK): a design event is printed.
namespace GameAnalyticsSDK {
    public static class GameAnalytics {
        public static void NewDesignEvent(string eventName, float eventValue) {
            System.Console.WriteLine("design event " + eventName + " " + eventValue);
        }
    }
}
