// Stands in for Google Mobile Ads (GoogleMobileAds.Api): interstitial and rewarded video ads. An ad
// with a unit id loads at once when asked; shown, it opens, rewards a rewarded ad, and closes.
// No network.
using System;
using UnityEngine;

/// <summary>
/// The ad request. It lives in the global namespace because its one caller also imports the
/// game's own Cydalor.Core.Ads.AdRequest, and a global type is found before either import.
/// </summary>
public class AdRequest
{
    public class Builder
    {
        public AdRequest Build()
        {
            return new AdRequest();
        }
    }
}

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;

        public event EventHandler OnAdLoaded;
        public event EventHandler OnAdFailedToLoad;
        public event EventHandler OnAdOpening;
        public event EventHandler OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            if (string.IsNullOrEmpty(adUnitId))
            {
                OnAdFailedToLoad?.Invoke(this, EventArgs.Empty);
                return;
            }
            loaded = true;
            Debug.Log("GoogleMobileAds: interstitial " + adUnitId + " loaded");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// Plays the loaded ad to its end; an interstitial shows once.
        /// </summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Debug.Log("GoogleMobileAds: interstitial " + adUnitId + " shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private string adUnitId;
        private bool loaded;

        public event EventHandler OnAdLoaded;
        public event EventHandler OnAdFailedToLoad;
        public event EventHandler OnAdOpening;
        public event EventHandler OnAdRewarded;
        public event EventHandler OnAdClosed;

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RewardBasedVideoAd();
                }
                return instance;
            }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            loaded = !string.IsNullOrEmpty(adUnitId);
            if (!loaded)
            {
                OnAdFailedToLoad?.Invoke(this, EventArgs.Empty);
                return;
            }
            Debug.Log("GoogleMobileAds: rewarded video " + adUnitId + " loaded");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// Plays the loaded video to its end, which earns the reward.
        /// </summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Debug.Log("GoogleMobileAds: rewarded video " + adUnitId + " shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
