// Stand-in for Unity Ads 1.x (UnityEngine.Advertisements). Ads are not supported here: never
// initialised, never ready, and a Show reports Failed.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public enum DebugLevel
        {
            None
        }

        public static bool isSupported
        {
            get { return false; }
        }

        public static bool isInitialized
        {
            get { return false; }
        }

        public static string version
        {
            get { return "1.x stand-in"; }
        }

        public static DebugLevel debugLevel { get; set; }

        public static void Initialize(string appId, bool testMode)
        {
        }

        public static bool IsReady()
        {
            return false;
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed);
        }
    }

    public class ShowOptions
    {
        public string gamerSid { get; set; }
        public Action<ShowResult> resultCallback { get; set; }
    }

    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
