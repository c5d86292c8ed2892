/*
 * Exercises the ad layer two ways: through the running game, where the AdTester scene and the
 * registered providers are driven by scripted clicks and waits, and in isolation, where a fresh
 * AdManager gets ScriptedProvider instances registered under chosen keys. ScriptedProvider answers
 * init, preloads and displays synchronously and keeps the last request token, so a test can later
 * fire the close or reward delegates for that same request itself. Outcome turns AdManager's three
 * ShowAd callbacks into strings, so each test can compare their exact order. Host.Step advances
 * frames and time, which makes deferred callbacks and timeouts observable.
 */
using System.Collections.Generic;
using System.Linq;
using Cydalor.Core.Ads;
using Cydalor.Core.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The ads: the AdTester screen and the providers through AdManager in the running game, and
/// AdManager's routing, init and close rules with a provider the test drives.
/// </summary>
public class AdsTests
{
    /// <summary>
    /// A provider whose init result, availability and ad events the test decides.
    /// </summary>
    class ScriptedProvider : AdProvider
    {
        /// <summary>
        /// Read inside Init, so it must be set before AdManager.Init runs; Provider sets it at
        /// construction.
        /// </summary>
        public bool InitSucceeds = true;
        public bool Available = true;
        public List<string> Shown = new List<string>();
        /// <summary>
        /// Token of the most recent display request; tests pass it back into adClosedDelegate and
        /// adRewardReceievedDelegate so the event matches the pending ad.
        /// </summary>
        public string Token;

        /// <summary>
        /// Reports its result synchronously through the base class delegates, so AdManager.Init has
        /// every provider's answer before it returns.
        /// </summary>
        public override void Init()
        {
            if (InitSucceeds)
            {
                initCompleteDelegate(this);
            }
            else
            {
                initFailedDelegate(this);
            }
        }

        public override bool IsAvailable()
        {
            return Available;
        }

        /// <summary>
        /// Every preload succeeds at once, echoing the request token back.
        /// </summary>
        public override void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams)
        {
            adPreloadSucceededDelegate(preloadRequestToken);
        }

        /// <summary>
        /// Records the type name and reports the ad as displayed right away, but never closes it;
        /// closing is left to the test.
        /// </summary>
        public override void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams)
        {
            Shown.Add(adType);
            Token = requestToken;
            adDisplayedDelegate(requestToken);
        }
    }

    class Outcome
    {
        public List<string> Calls = new List<string>();

        /// <summary>
        /// Each callback appends one entry, so "closed True" or "closed False" shows the rewarded
        /// flag AdManager passed on close.
        /// </summary>
        public void Show(AdManager ads, AdType type)
        {
            ads.ShowAd(type, () => Calls.Add("displayed"), (rewarded, parameters) => Calls.Add("closed " + rewarded), () => Calls.Add("unavailable"));
        }
    }

    /// <summary>
    /// The returned manager has providers registered but not initialized, so tests must call Init
    /// themselves.
    /// </summary>
    static AdManager NewAdManager(params KeyValuePair<string, ScriptedProvider>[] providers)
    {
        Game.Fresh();
        AdManager ads = new GameObject("Ads").AddComponent<AdManager>();
        foreach (KeyValuePair<string, ScriptedProvider> provider in providers)
        {
            ads.RegisterAdProvider(provider.Value, provider.Key);
        }
        return ads;
    }

    static KeyValuePair<string, ScriptedProvider> Provider(string key, bool initSucceeds = true)
    {
        return new KeyValuePair<string, ScriptedProvider>(key, new ScriptedProvider() { InitSucceeds = initSucceeds });
    }

    [Fact]
    public void AdTester_PreloadShowAndUnavailableThroughAdMob()
    {
        Game.ToPlayScreen();
        Game.Do("click TestAd.LoadScene");
        Assert.Equal("AdTester", Application.loadedLevelName);
        // The on-screen log is what this test reads; each button appends lines to it.
        Text log = Object.FindObjectsOfType<Text>().Single(t => t.name == "Log");

        // Preload, then show: the expected log holds the preload, display and close of one
        // interstitial.
        Game.Do("click TestAd.PreloadInterstitial");
        Game.Do("click TestAd.TestInterstitial");
        Game.Do("wait 0.1");
        Assert.Equal("Preloading: View\nPreload complete\nAd displayed\nAd closed", log.text);
        // Showing again without a new preload ends in "Ad unavailable", so one display uses up a
        // preloaded ad.
        Game.Do("click TestAd.TestInterstitial");
        Game.Do("wait 0.1");
        Assert.EndsWith("Ad closed\nAd unavailable", log.text);

        // Index 2 in the dropdown selects the rewarded type, as the "Preloading: Reward" line
        // confirms.
        Game.Do("select AdType 2");
        Game.Do("click TestAd.PreloadInterstitial");
        Game.Do("click TestAd.TestInterstitial");
        Game.Do("wait 0.1");
        Assert.EndsWith("Preloading: Reward\nPreload complete\nAd displayed\nAd closed", log.text);
        Assert.Contains("rewarded video ca-app-pub-3940256099942544/5224354917 shown", Game.Log.ToString());

        Game.Do("click TestAd.BackToMain");
        Assert.Equal("Main", Application.loadedLevelName);
    }

    [Fact]
    public void AdManager_UnityAdsAndMockProviderServeTheAdMobRoute()
    {
        Game.ToPlayScreen();
        AdManager ads = AdManager.Main;
        Outcome outcome = new Outcome();
        // The route key decides which requests a provider gets, so a UnityAdProvider registered
        // under "AdMob" serves the rewarded request.
        ads.UnregisterAdProvider("AdMob");
        UnityAdProvider unity = new UnityAdProvider();
        // Initialized by hand, since it joins a manager that has already run its init.
        unity.Init();
        ads.RegisterAdProvider(unity, "AdMob");
        outcome.Show(ads, AdType.Reward);
        Game.Do("wait 0.1");
        Assert.Equal(new[] { "displayed", "closed True" }, outcome.Calls);
        Assert.Contains("UnityAds: ad in zone rewardedVideo Finished", Game.Log.ToString());

        ads.UnregisterAdProvider("AdMob");
        // MockAdProvider shows its ad as a MessageMenu whose title names the type and route key.
        MockAdProvider mock = new MockAdProvider();
        mock.Init();
        ads.RegisterAdProvider(mock, "AdMob");
        outcome.Calls.Clear();
        outcome.Show(ads, AdType.Reward);
        Game.Do("wait 0.5");
        Assert.Equal("Mock Ad Type: 'Reward' [AdMob]", MessageMenu.Main.titleText.text);
        // The second button closes the mock ad, and the expected calls show it counts as rewarded.
        Game.Do("click MessageMenu.Button2Click");
        Game.Do("wait 0.5");
        Assert.Equal(new[] { "displayed", "closed True" }, outcome.Calls);
        Assert.False(Game.Visible<MessageMenu>());
    }

    [Fact]
    public void AdManager_BeforeInitAndWithoutProvidersEveryRequestFails()
    {
        AdManager ads = NewAdManager();
        List<string> calls = new List<string>();
        ads.PreloadAd(AdType.View, () => calls.Add("preloaded"), () => calls.Add("preload failed"));
        new Outcome() { Calls = calls }.Show(ads, AdType.View);
        Assert.False(ads.IsPreloaded(AdType.View));
        ads.Init(() => calls.Add("init"), () => calls.Add("init failed"));
        // With no providers and no Init, preload and show fail synchronously with no frame step,
        // and Init over zero providers reports failure.
        Assert.Equal(new[] { "preload failed", "unavailable", "init failed" }, calls);
    }

    [Theory]
    [InlineData(true, true, "init")]
    [InlineData(false, true, "init")]
    [InlineData(false, false, "init failed")]
    public void AdManager_InitSucceedsWhenAnyProviderDoes(bool first, bool second, string expected)
    {
        // Only init results vary; the rows show that one succeeding provider is enough.
        AdManager ads = NewAdManager(Provider("AdMob", first), Provider("UnityAd", second));
        List<string> calls = new List<string>();
        ads.Init(() => calls.Add("init"), () => calls.Add("init failed"));
        Assert.Equal(new[] { expected }, calls);
    }

    [Fact]
    public void AdManager_EveryTypeGoesToAdMobCallbacksWaitForTheFrame()
    {
        KeyValuePair<string, ScriptedProvider> other = Provider("UnityAd");
        AdManager ads = NewAdManager(other);
        ads.Init(() => { }, () => { });
        Outcome outcome = new Outcome();
        outcome.Show(ads, AdType.View);
        // With nothing under the "AdMob" key the request is unavailable even though another
        // provider is available, and that provider is never asked.
        Assert.Equal(new[] { "unavailable" }, outcome.Calls);
        Assert.Empty(other.Value.Shown);

        KeyValuePair<string, ScriptedProvider> admob = Provider("AdMob");
        ads = NewAdManager(admob, other);
        ads.Init(() => { }, () => { });
        outcome = new Outcome();
        // Boot and View both go to the provider under "AdMob".
        outcome.Show(ads, AdType.Boot);
        outcome.Show(ads, AdType.View);
        Assert.Equal(new[] { "Boot", "View" }, admob.Value.Shown);
        // The provider reported display synchronously, yet AdManager holds the displayed callbacks
        // until a frame passes.
        Assert.Empty(outcome.Calls);
        Host.Step(0.02f);
        Assert.Equal(new[] { "displayed", "displayed" }, outcome.Calls);

        // Availability is checked per request; when false, "unavailable" arrives without a frame
        // step.
        admob.Value.Available = false;
        outcome.Calls.Clear();
        outcome.Show(ads, AdType.View);
        Assert.Equal(new[] { "unavailable" }, outcome.Calls);
    }

    [Fact]
    public void AdManager_RewardedCloseBeforeRewardWaitsTwoSecondsOrForTheReward()
    {
        KeyValuePair<string, ScriptedProvider> admob = Provider("AdMob");
        AdManager ads = NewAdManager(admob);
        ads.Init(() => { }, () => { });
        ScriptedProvider provider = admob.Value;

        Outcome outcome = new Outcome();
        outcome.Show(ads, AdType.Reward);
        // A rewarded ad closed before its reward arrives: the close is held back.
        provider.adClosedDelegate(provider.Token, false, null);
        Host.Step(1.9f);
        Assert.Equal(new[] { "displayed" }, outcome.Calls);
        // The reward comes 1.9 s after the close, inside the two-second wait, so the next frame
        // reports the close as rewarded.
        provider.adRewardReceievedDelegate(provider.Token, null);
        Host.Step(0.02f);
        Assert.Equal(new[] { "displayed", "closed True" }, outcome.Calls);

        outcome = new Outcome();
        outcome.Show(ads, AdType.Reward);
        provider.adClosedDelegate(provider.Token, false, null);
        Host.Step(1.9f);
        Assert.Equal(new[] { "displayed" }, outcome.Calls);
        // 1.9 + 0.2 = 2.1 s without a reward passes the wait; the following frame delivers the
        // close as not rewarded.
        Host.Step(0.2f);
        Host.Step(0.02f);
        Assert.Equal(new[] { "displayed", "closed False" }, outcome.Calls);

        outcome = new Outcome();
        outcome.Show(ads, AdType.View);
        // A View ad has no reward to wait for, so its close goes out on the next frame.
        provider.adClosedDelegate(provider.Token, false, null);
        Host.Step(0.02f);
        Assert.Equal(new[] { "displayed", "closed False" }, outcome.Calls);
    }
}
