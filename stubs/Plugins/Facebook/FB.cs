// Stand-in for the Facebook SDK for Unity's FB entry points. Init completes locally (no login is
// asked for), app events and purchases are taken and sent nowhere, and no deep link is ever found.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            if (callback != null) callback(new NoAppLinkResult());
        }

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
        {
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
        }

        // The answer when the app was not opened through a link: every field empty.
        private sealed class NoAppLinkResult : IAppLinkResult
        {
            public string Error { get { return null; } }
            public IDictionary<string, object> ResultDictionary { get { return new Dictionary<string, object>(); } }
            public string RawResult { get { return string.Empty; } }
            public bool Cancelled { get { return false; } }
            public string Url { get { return string.Empty; } }
            public string TargetUrl { get { return string.Empty; } }
            public string Ref { get { return string.Empty; } }
            public IDictionary<string, object> Extras { get { return new Dictionary<string, object>(); } }
        }
    }
}
