using System.Collections;
using Cydalor.Core.Ads;
using Cydalor.Core.Analytics;
using Cydalor.Core.UI;

/// <summary>
/// The Boot scene's flow: loads the player config, counts the boot, starts the services, ads and
/// analytics, runs the splash screens and then goes to Main.
/// </summary>
public class BootFlow : AppFlow
{
    protected override void Start()
    {
        base.Start();
        StartCoroutine(Boot());
    }

    private IEnumerator Boot()
    {
        PlayerConfig.Load();
        PlayerConfig.Set<int>("AppBootCount", PlayerConfig.Get<int>("AppBootCount", 0) + 1);

        UnlockablesService.Create().Activate();
        PowerupService.Create().Activate();
        PlayerLevelService.Create().Activate();

        // AdManager routes every ad type to "AdMob".
        AdManager.Main.RegisterAdProvider(new AdMobAdProvider(), "AdMob");
        AdManager.Main.RegisterAdProvider(new UnityAdProvider(), "UnityAd");
        AdManager.Main.Init(() => Logger.Log("Ads initialized"), () => Logger.Log("Ads failed to initialize"));

        Analytics.Main.RegisterProvider(new LogAnalyticsProvider());
        Analytics.Main.InitProviders(() => Logger.Log("Analytics initialized"), () => Logger.Log("Analytics failed to initialize"));

        yield return StartCoroutine(SplashScreenManager.Main.RunSplashScreens());

        SceneManager.Main.GoToScene("Main");
    }
}
