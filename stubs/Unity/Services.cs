// Stand-ins for the services and devices that the engine's plug-ins reach: ads, analytics,
// vibration and tweens. Each prints a line; the video ad is always ready and always watched.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Console.WriteLine("analytics: " + customEventName);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool ready;

        public static void Initialize(string gameId, bool testMode) => ready = true;
        public static bool IsReady(string placementId) => ready;
        public static bool isReady(string placementId) => ready;

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("video ad shown");
            options.resultCallback(ShowResult.Finished);
        }
    }
}

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

        public InterstitialAd(string adUnitId)
        {
        }

        /// <summary>
        /// AdLoaded is raised at once inside LoadAd, and AdFailedToLoad is never raised; the real
        /// SDK loads asynchronously and reports either event later.
        /// </summary>
        public void LoadAd(AdRequest request) => AdLoaded?.Invoke(this, EventArgs.Empty);
        public void Show() => Console.WriteLine("interstitial ad shown");
    }
}

public static class Vibration
{
    public static void Vibrate(long milliseconds) => Console.WriteLine("vibrate " + milliseconds + " ms");
}

public static class iTween
{
    public static void ShakePosition(UnityEngine.GameObject target, Hashtable args) => Console.WriteLine("shake " + target.name);
}
