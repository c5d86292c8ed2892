/*
 * Runs the real start-up: Game.Start loads the Boot scene, whose splash screens and service set-up
 * lead into Main, and the tests check what exists once Main is reached. They also check how the
 * play screen appears on a first boot and on a later one, with Game.DataPath carrying saved values
 * from one start to the next.
 */
using Cydalor.Core;
using Cydalor.Core.Ads;
using Cydalor.Core.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The start: the boot flow through the splash screen into Main, and the play screen.
/// </summary>
public class BootTests
{
    [Fact]
    public void Boot_SplashServicesAdsAnalyticsAndBootCountThenMain()
    {
        Game.Start();
        Game.Do("wait 1");
        Assert.Equal("Boot", Application.loadedLevelName);
        // One second in, the game is still in Boot with the first splash screen showing.
        Assert.True(SplashScreenManager.Main.splashScreens[0].gameObject.activeInHierarchy);

        Game.WaitFor(() => Application.loadedLevelName == "Main", 6f);
        // The boot counter is saved once per boot, so a first start saves 1.
        Assert.Equal(1, Game.Saved<int>("AppBootCount"));
        CoreContext context = CoreContext.Instance;
        Assert.NotNull(context.GetService<UnlockablesService>());
        Assert.NotNull(context.GetService<PowerupService>());
        Assert.NotNull(context.GetService<PlayerLevelService>());
        Assert.True(AdManager.Main.IsProviderRegistered("AdMob"));
        Assert.True(AdManager.Main.IsProviderRegistered("UnityAd"));
        Assert.Contains("Ads initialized", Game.Log.ToString());
        Assert.Contains("Analytics initialized", Game.Log.ToString());
    }

    [Fact]
    public void Boot_FlowWokenOutsideBootReloadsBoot()
    {
        Game.Fresh();
        Scenes.Register();
        Prefabs.Register();
        // Main is loaded directly after scenes and prefabs are registered by hand; the expected
        // scene shows the flow sends the game back to Boot.
        Host.LoadLevel("Main");
        Game.Do("wait 0.1");
        Assert.Equal("Boot", Application.loadedLevelName);
    }

    [Fact]
    public void PlayScreen_LoadingThenPlayMenuAfterOneAndAHalfSeconds()
    {
        Game.Start();
        Game.WaitFor(() => Application.loadedLevelName == "Main", 6f);
        // 1.4 s after Main the loading menu still shows; by 1.6 s the play menu does.
        Game.Do("wait 1.4");
        Assert.True(Game.Visible<LoadingMenu>());
        Assert.False(Game.Visible<PlayScreenMenu>());
        Game.Do("wait 0.2");
        Assert.True(Game.Visible<PlayScreenMenu>());
        // A first boot shows no house ad.
        Assert.DoesNotContain("Showing house ad", Game.Log.ToString());

        // Booted before, with ads on: the boot ad plays first, then the play menu.
        string data = Game.DataPath;
        // Starting again on the same data path makes this the second boot, and the house ad plays
        // before the play menu.
        Game.Start(null, data);
        Game.WaitFor(() => Game.Visible<PlayScreenMenu>(), 10f);
        Assert.Equal(2, Game.Saved<int>("AppBootCount"));
        Assert.Contains("House ad closed, show play menu", Game.Log.ToString());
    }
}
