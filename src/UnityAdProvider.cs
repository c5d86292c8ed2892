/*
 * Connects Unity Ads to the AdProvider callbacks. Init needs a configured Android game ID and a
 * supported platform; preloads succeed at once. Each show request looks up a zone ID for its ad
 * type and calls Advertisement.Show. The result comes back through AdResult, which reports it
 * against the single stored request token.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Advertisements;

using Cydalor.Core.Ads;
using Cydalor.Core.Analytics;
using Cydalor.Core.Async;
using Cydalor.Core.UI;

public class UnityAdProvider : AdProvider
{
    /// <summary>
    /// The current ad being requested
    /// </summary>
    private string currentRequestToken;

    #region AdProvider

    /// <summary>
    /// Initialize the provider, using AppConfig for keys specific to build configuration
    /// </summary>
    public override void Init()
    {
        // Initialize Unity Ads
        var gameId = AppConfig.Get<string>("Ads.Providers.UnityAd.AndroidGameID", null);
        Debug.Log("Unity Ads Supported: " + Advertisement.isSupported);

        // A missing game ID or an unsupported platform fails init; success is reported right after
        // Initialize is called.
        if (gameId != null && Advertisement.isSupported)
        {
            Advertisement.Initialize(gameId);
            initCompleteDelegate(this);
            return;
        }
        initFailedDelegate(this);
        return;
    }

    /// <summary>
    /// Both return true whatever Init did, so a request without a zone ID is only caught in
    /// HandleAdRequest.
    /// </summary>
    public override bool IsAvailable()
    {
        return true;
    }

    public override bool IsPreloaded(string adType)
    {
        return true;
    }

    public override void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams)
    {
        Debug.Log("HANDLING UNITY AD PRELOAD REQUEST" + adType);

        adPreloadSucceededDelegate(preloadRequestToken);
    }

    public override void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams)
    {
        Debug.Log("HANDLING UNITY AD SHOW REQUEST: " + adType);

        // For adType "Reward" this reads "Ads.Providers.UnityAd.Reward.AndroidZoneID"; if the key
        // is missing, the value is null and the request is reported unavailable.
        var zoneIdKey = string.Format("Ads.Providers.UnityAd.{0}.AndroidZoneID", adType);

        var zoneId = AppConfig.Get<string>(zoneIdKey, null);
        if (zoneId == null)
        {
            Debug.Log("NO ZONE ID: " + adType);
            adUnavailableDelegate(requestToken);
            return;
        }

        // The token is kept in a field because AdResult only receives the result and the params,
        // so results are reported for the latest request.
        currentRequestToken = requestToken;

        var options = new ShowOptions
            {
                resultCallback = (result) => AdResult(result, adRequestParams)
            };

        Advertisement.Show(zoneId, options);
    }

    private void AdResult(ShowResult result, Dictionary<string, object> adRequestParams)
    {
        Debug.Log("UNITY AD RESULT: " + result);
        switch (result)
        {
            case ShowResult.Failed:
                adUnavailableDelegate(currentRequestToken);
                break;
            case ShowResult.Skipped:
                adClosedDelegate(currentRequestToken, false, null);
                break;
            // Displayed is reported only for a finished ad, after the reward and before closed
            // with true.
            case ShowResult.Finished:
                adRewardReceievedDelegate(currentRequestToken, adRequestParams);
                adDisplayedDelegate(currentRequestToken);
                adClosedDelegate(currentRequestToken, true, null);
                break;
        }

        currentRequestToken = null;
    }

    #endregion
}
