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
    /// <summary>
    /// What both kinds of ad share: one with a unit id loads at once when asked; shown, it plays to
    /// its end once.
    /// </summary>
    public abstract class Ad
    {
        protected string adUnitId;
        private bool loaded;
        private readonly string kind;

        public event EventHandler OnAdLoaded;
        public event EventHandler OnAdFailedToLoad;
        public event EventHandler OnAdOpening;
        public event EventHandler OnAdClosed;

        protected Ad(string kind)
        {
            this.kind = kind;
        }

        protected void Load()
        {
            loaded = !string.IsNullOrEmpty(adUnitId);
            if (!loaded)
            {
                OnAdFailedToLoad?.Invoke(this, EventArgs.Empty);
                return;
            }
            Debug.Log("GoogleMobileAds: " + kind + " " + adUnitId + " loaded");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Debug.Log("GoogleMobileAds: " + kind + " " + adUnitId + " shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Played();
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the ad has played, before it closes.
        /// </summary>
        protected virtual void Played()
        {
        }
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId) : base("interstitial")
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }
    }

    /// <summary>
    /// Playing the video to its end earns the reward.
    /// </summary>
    public class RewardBasedVideoAd : Ad
    {
        private static RewardBasedVideoAd instance;

        public event EventHandler OnAdRewarded;

        private RewardBasedVideoAd() : base("rewarded video")
        {
        }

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
            Load();
        }

        protected override void Played()
        {
            OnAdRewarded?.Invoke(this, EventArgs.Empty);
        }
    }
}
