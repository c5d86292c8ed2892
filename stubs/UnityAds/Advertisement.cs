// Stands in for Unity Ads (UnityEngine.Advertisements): once initialised, a shown ad plays to its
// end and answers Finished. No network.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        private static string gameId;

        public static bool isSupported
        {
            // Only Android counts as supported in this stub; in Unity Ads, iOS is supported as
            // well.
            get { return Application.platform == RuntimePlatform.Android; }
        }

        public static void Initialize(string gameId)
        {
            Advertisement.gameId = gameId;
            Debug.Log("UnityAds: initialised game " + gameId);
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            ShowResult result = gameId != null ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("UnityAds: ad in zone " + zoneId + " " + result);
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(result);
            }
        }
    }
}
