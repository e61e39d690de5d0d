// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): the SDK and its ad service can't be
// had here. Initialize makes it ready; Show answers with the result that a test has set, Finished
// by default.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;
        public static ShowResult nextResult = ShowResult.Finished; // host side: a test may set it

        public static void Initialize(string gameId, bool testMode) { initialized = true; }
        public static bool IsReady() => initialized;

        public static void Show(string placementId, ShowOptions options)
        {
            if (!initialized) return;
            options?.resultCallback?.Invoke(nextResult);
        }

        internal static void Reset() { initialized = false; nextResult = ShowResult.Finished; }
    }
}
