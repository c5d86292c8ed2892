using System;
using System.Collections.Generic;

using admob;

using GoogleMobileAds;
using GoogleMobileAds.Api;

using Cydalor.Core.Ads;
using Cydalor.Core.Analytics;
using Cydalor.Core.Async;
using Cydalor.Core.UI;

/// <summary>
/// Ad provider backed by Google Mobile Ads. Interstitials are recreated on every preload; the
/// rewarded ad is a single shared instance whose events report against whichever request token is
/// current.
/// </summary>
public class AdMobAdProvider : AdProvider
{
    /// <summary>
    /// Is AdMob initialized
    /// </summary>
    private bool isInit = false;

    /// <summary>
    /// The current interstitial ad managed by this provider
    /// </summary>
    private InterstitialAd interstitialAd;

    /// <summary>
    /// The current rewarded ad managed by this provider
    /// </summary>
    private RewardBasedVideoAd rewardAd;

    /// <summary>
    /// Did the user receive the reward
    /// </summary>
    private bool rewardRecieved = false;

    /// <summary>
    /// The token of the current requested ad
    /// </summary>
    private string currentRequestToken;

    /// <summary>
    /// The current requested ad params
    /// </summary>
    private Dictionary<string, object> currentRequestParams;


    #region AdProvider

    /// <summary>
    /// Initialize the provider, using AppConfig for keys specific to build configuration
    /// </summary>
    public override void Init()
    {
        // Initialize AdMob
        var appId = AppConfig.Get("Ads.AdMob.Android.AppId", string.Empty);
        var interstitialId = AppConfig.Get("Ads.AdMob.Android.Interstitial", string.Empty);

        // The app id and interstitial unit id must both be set; if either is empty, the provider
        // reports init failure and stays unavailable.
        if (string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(interstitialId))
        {
            Logger.Err(string.Format("AdMob failed to initialize. banner:{0}, interstitial:{1}", appId, interstitialId));
            initFailedDelegate(this);
            return;
        }

        Admob.Instance().initAdmob(appId, interstitialId);

        isInit = true;

        // Rewarded handlers are attached once here, so they read currentRequestToken at fire time
        // rather than capturing a token.
        rewardAd = RewardBasedVideoAd.Instance;
        rewardAd.OnAdLoaded += (sender, args) => adPreloadSucceededDelegate(currentRequestToken);
        rewardAd.OnAdFailedToLoad += (sender, args) => adPreloadFailedDelegate(currentRequestToken);
        rewardAd.OnAdRewarded += (sender, reward) =>
            {
                Logger.Log("AdMob received reward");
                // The reward is forwarded before the flag is set, so the close handler can report
                // whether a reward arrived during this showing.
                adRewardReceievedDelegate(currentRequestToken, currentRequestParams);
                rewardRecieved = true;
            };
        rewardAd.OnAdOpening += (sender, args) => adDisplayedDelegate(currentRequestToken);
        rewardAd.OnAdClosed += (sender, args) =>
        {
            Logger.Log("AdMob close reward " + rewardRecieved);
            adClosedDelegate(currentRequestToken, rewardRecieved, null);
            // Reset after close so the next showing starts without a reward.
            rewardRecieved = false;
        };

        initCompleteDelegate(this);
    }

    /// <summary>
    /// True only after Init passed its config checks; a failed Init leaves this false.
    /// </summary>
    public override bool IsAvailable()
    {
        return isInit;
    }

    public override void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams)
    {
        var typeBoot = AdType.Boot.ToString();
        var typeInter = AdType.View.ToString();
        var typeReward = AdType.Reward.ToString();
        // Boot and View both map to an interstitial. Any other type than these and Reward gets no
        // callback at all.
        if (adType.Equals(typeBoot) || adType.Equals(typeInter))
        {
            this.PreloadInterstitial(preloadRequestToken, adType, typeBoot, typeInter);
        }

        if (adType.Equals(typeReward))
        {
            PreloadRewardedVideo(preloadRequestToken, adType);
        }
    }

    private AdRequest GetAdRequest()
    {
        AdRequest.Builder builder = new AdRequest.Builder();
        return builder.Build();
    }

    private void PreloadInterstitial(string preloadRequestToken, string adType, string typeBoot, string typeInter)
    {
        string platform = "Android";

        // Boot uses the "House" unit; View uses the "Interstitial" unit, e.g.
        // "Ads.AdMob.Android.House".
        var zoneStr = adType.Equals(typeBoot) ? "House" : "Interstitial";

        var configKeyPath = string.Format("Ads.AdMob.{0}.{1}", platform, zoneStr);
        var adUnitId = AppConfig.Get(configKeyPath, string.Empty);

        // A missing unit id is reported as unavailable instead of a preload failure.
        if (string.IsNullOrEmpty(adUnitId))
        {
            adUnavailableDelegate(preloadRequestToken);
            return;
        }
        Logger.Log("Preload Interstital id: " + adUnitId);
        // Replaces any earlier interstitial, so only the latest preload can be shown or checked by
        // IsPreloaded.
        interstitialAd = new InterstitialAd(adUnitId);

        // Register for ad events.
        interstitialAd.OnAdFailedToLoad += (sender, args) => adPreloadFailedDelegate(preloadRequestToken);
        interstitialAd.OnAdLoaded += (sender, args) => adPreloadSucceededDelegate(preloadRequestToken);

        // Load an interstitial ad.
        interstitialAd.LoadAd(GetAdRequest());
    }

    private void PreloadRewardedVideo(string preloadRequestToken, string adType)
    {
        string platform = "Android";

        var configKeyPath = string.Format("Ads.AdMob.{0}.Rewarded", platform);
        var adUnitId = AppConfig.Get(configKeyPath, string.Empty);

        if (string.IsNullOrEmpty(adUnitId))
        {
            adUnavailableDelegate(preloadRequestToken);
            return;
        }

        Logger.Log("Preload Reward id: " + adUnitId);
        // The shared rewarded handlers report load results against this token.
        currentRequestToken = preloadRequestToken;
        rewardAd.LoadAd(this.GetAdRequest(), adUnitId);
    }

    public override bool IsPreloaded(string adType)
    {
        var typeBoot = AdType.Boot.ToString();
        var typeInter = AdType.View.ToString();
        var typeReward = AdType.Reward.ToString();
        if (adType.Equals(typeBoot) || adType.Equals(typeInter))
        {
            return interstitialAd != null && interstitialAd.IsLoaded();
        }
        else if (adType.Equals(typeReward))
        {
            return rewardAd != null && rewardAd.IsLoaded();
        }

        return false;
    }

    /// <summary>
    /// Handle an ad request and direct it to any lower level SDKs / providers required.
    /// If the ad cannot be shown, the request is reported as unavailable.
    /// </summary>
    /// <param name="requestToken">The token of the request.</param>
    /// <param name="adType">The requested ad type.</param>
    /// <param name="adRequestParams">The parameters of the request.</param>
    public override void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams)
    {
        var success = false;
        var typeBoot = AdType.Boot.ToString();
        var typeInter = AdType.View.ToString();
        var typeReward = AdType.Reward.ToString();
        if (adType.Equals(typeBoot) || adType.Equals(typeInter))
        {
            if (interstitialAd != null && interstitialAd.IsLoaded())
            {
                // These handlers are added on each show and capture this request's token, so a
                // rewarded preload meanwhile cannot take over their reports.
                interstitialAd.OnAdOpening += (sender, args) => adDisplayedDelegate(requestToken);
                interstitialAd.OnAdClosed += (sender, args) => adClosedDelegate(requestToken, false, null);
                interstitialAd.Show();
                success = true;
            }
        }
        else if (adType.Equals(typeReward))
        {
            if (this.IsPreloaded(adType))
            {
                // Stored before showing because the open, close and reward handlers read these
                // fields when they fire.
                currentRequestToken = requestToken;
                currentRequestParams = adRequestParams;
                // Cleared before showing so a reward from an earlier showing cannot carry into
                // this close report.
                rewardRecieved = false;
                rewardAd.Show();
                success = true;
            }
        }

        // Any type that matched no branch, or an ad that was not loaded, is reported as
        // unavailable.
        if (!success)
        {
            adUnavailableDelegate(requestToken);
        }
    }

    #endregion
}
