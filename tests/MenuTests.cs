/*
 * Plays the menus around a run through scripted commands. Tests reach a screen with Game.ToRun or
 * Game.ToPlayScreen, often with saved values seeded. They then click named menu actions, press
 * keys and wait on conditions with time limits. They check menu text, saved values, inventory,
 * service state and the log the host records. The order of steps matters: a menu must be visible
 * before its action is clicked, and the waits stand in for the transitions between menus. The
 * billing answer is switched on only around one purchase click and switched back right after.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cydalor.Core.Ads;
using Cydalor.Core.UI;
using DarkTonic.MasterAudio;
using PlayServices;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// The menus around a run: game over, pause, powerups, rewards, trial, settings, goals, warnings
/// and messages, played through the example's Main scene.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Forces a crash and waits up to six seconds for the continue menu; several tests end a run
    /// this way.
    /// </summary>
    static void CrashToContinueMenu()
    {
        Player.Main.Crash(CrashReason.ForcedCrash);
        Game.WaitFor(() => Game.Visible<ContinueMenu>(), 6f);
    }

    [Fact]
    public void GameOver_ScoreBalanceBuyPromotedShareStoreRestart()
    {
        // Game.Values takes name and value pairs that seed the saved state before the run starts.
        Game.ToRun(Game.Values("FreeLivesUsed", 15, "InventoryQuantitiesInitialized", true, "Crystals", 2000));
        // Driving on until the distance passes 30 gives the score and collected count real values;
        // the count is asserted to be above zero.
        Game.Drive(10f, () => GameManager.Main.distanceTravelled > 30f);
        CrashToContinueMenu();
        Game.Do("wait 0.5");
        Game.Do("click ContinueMenu.SkipAndOpenGameOver");
        Game.WaitFor(() => Game.Visible<GameOverMenu>(), 2f);

        GameOverMenu menu = Game.Menu<GameOverMenu>();
        Assert.Equal(GameManager.Main.GetDistanceTravelledDisplay().ToString(), menu.currentScoreValue.text);
        Assert.Equal(Game.Saved<int>("HighestScore").ToString(), menu.scoreBest.text);
        Assert.Equal(Inventory.Crystals.ToString(), menu.currentBalance.text);
        Assert.Equal(GameManager.Main.NumBrainsCollectedThisRun.ToString(), menu.collectedText.text);
        Assert.True(GameManager.Main.NumBrainsCollectedThisRun > 0);

        IUnlockable promoted = menu._promotionalItem;
        Assert.True(promoted.Locked);
        int crystals = Inventory.Crystals;
        Game.Do("click GameOverMenu.BuyPromotionalItem");
        Assert.False(promoted.Locked);
        Assert.True(promoted.Active);
        // Buying the promotional item unlocks and activates it, and the crystal balance drops by
        // exactly its Cost.
        Assert.Equal(crystals - promoted.Cost, Inventory.Crystals);

        Game.Do("click GameOverMenu.Share");
        // The share text is built from the score shown on the menu.
        Assert.Contains("Device: share My best pogo run: I bounced " + menu.currentScoreValue.text + "m", Game.Log.ToString());

        Game.Do("click GameOverMenu.OpenStoreMenu");
        Game.WaitFor(() => Game.Visible<StoreSelectMenu>(), 2f);
        Game.Do("click StoreSelectMenu.Back");
        Game.WaitFor(() => Game.Visible<GameOverMenu>(), 2f);
        // After the round trip through the store, the menu's promotional item must be a locked one
        // again.
        Assert.True(menu._promotionalItem.Locked);

        Game.Do("click GameOverMenu.Restart");
        Game.WaitFor(() => GameManager.Main.IsPlaying() && Player.Main != null, 6f);
        Assert.Equal(0, GameManager.Main.GetDistanceTravelledDisplay());
        // Restart starts a fresh run at zero distance with five lives.
        Assert.Equal(5, Inventory.Lives);
    }

    [Fact]
    public void Pause_ButtonAndEscapeResumeRestartMainMenuUnpaidPurchase()
    {
        Game.ToRun();
        Game.Drive(10f, () => Game.Visible<GameUIMenu>());
        // Escape toggles between the pause menu and the game UI, pausing and resuming the run.
        Game.Do("press Escape");
        Assert.True(Game.Visible<PauseMenu>());
        Assert.True(GameManager.Main.IsPaused());
        Game.Do("press Escape");
        Game.WaitFor(() => Game.Visible<GameUIMenu>(), 2f);
        Assert.False(GameManager.Main.IsPaused());

        Game.Do("click GameUIMenu.PlayPause");
        Assert.True(Game.Visible<PauseMenu>());
        // In a trial build with no billing answer set, the purchase fails with a message and the
        // pause menu stays open under it.
        Game.Do("click PauseMenu.Purchase");
        Assert.True(Game.Visible<MessageMenu>());
        Assert.Equal("Purchase Failed", MessageMenu.Main.titleText.text);
        Assert.True(BuildConfig.IsTrial());
        Game.Do("click MessageMenu.Button1Click");
        Game.WaitFor(() => !Game.Visible<MessageMenu>(), 2f);
        Game.Do("click PauseMenu.Close");
        Game.WaitFor(() => Game.Visible<GameUIMenu>(), 2f);
        Assert.False(GameManager.Main.IsPaused());

        // Going to the background pauses the run too.
        Host.SetApplicationPaused(true);
        Assert.True(Game.Visible<PauseMenu>());
        Player before = Player.Main;
        Game.Do("click PauseMenu.Restart");
        // The wait requires a different Player instance, so a restart that reused the old player
        // would time out.
        Game.WaitFor(() => GameManager.Main.IsPlaying() && Player.Main != null && Player.Main != before, 6f);
        Assert.False(GameManager.Main.IsPaused());

        Game.Drive(10f, () => Game.Visible<GameUIMenu>());
        Game.Do("click GameUIMenu.PlayPause");
        Game.Do("click PauseMenu.GoToMainMenu");
        Game.WaitFor(() => Game.Visible<PlayScreenMenu>(), 3f);
        // Leaving for the main menu ends the run without leaving it paused.
        Assert.False(GameManager.Main.IsPlaying());
        Assert.False(GameManager.Main.IsPaused());
    }

    [Fact]
    public void PauseMenu_PurchasePaidByTestClosesAndResumes()
    {
        Game.ToRun();
        Game.Drive(10f, () => Game.Visible<GameUIMenu>());
        // The billing answer is true only for this click and is reset right after, so later
        // purchases fail as in the pause test.
        Billing.SetAnswerForTests(true);
        Game.Do("click GameUIMenu.PlayPause");
        Game.Do("click PauseMenu.Purchase");
        Billing.SetAnswerForTests(false);
        Game.WaitFor(() => !Game.Visible<PauseMenu>(), 2f);
        Assert.False(GameManager.Main.IsPaused());
        Assert.False(Game.Visible<MessageMenu>());
    }

    [Fact]
    public void Powerups_BarUsesStockNoneLeftOpensStoreBarHides()
    {
        // Seeds one high jump and two multipliers, and no head starts.
        Game.ToRun(Game.Values("Powerups-HighJump", 1, "Powerups-Multiplier", 2));
        PowerupService service = Cydalor.Core.CoreContext.Instance.GetService<PowerupService>();
        Assert.True(Game.Visible<PowerUpMenu>());

        Game.Do("click PowerUpMenu.UseHighJump");
        Assert.Equal(0, service.GetPowerupQuantity(PowerupType.HighJump));
        // Using the only high jump leaves zero in stock and sets the player's force to 22.5.
        Assert.Equal(22.5f, Player.Main.force);
        Game.Do("click PowerUpMenu.UseMultiplier");
        Assert.Equal(1, service.GetPowerupQuantity(PowerupType.Multiplier));
        // One of the two multipliers is used, leaving one, and the crystal multiplier becomes 2.
        Assert.Equal(2, Inventory.CrystalsMultiplier);

        // With no head start in stock, the click opens the store, pauses the run and hides the
        // bar.
        Game.Do("click PowerUpMenu.UseHeadStart");
        Game.WaitFor(() => Game.Visible<StorePowerUpsMenu>(), 2f);
        Assert.True(GameManager.Main.IsPaused());
        Assert.False(Game.Visible<PowerUpMenu>());
        Game.Do("click StorePowerUpsMenu.Close");
        Game.WaitFor(() => Game.Visible<PowerUpMenu>(), 2f);
        Assert.False(GameManager.Main.IsPaused());

        // Left alone, the bar hides by itself within four seconds and the game UI stays up.
        Game.WaitFor(() => !Game.Visible<PowerUpMenu>(), 4f);
        Assert.True(Game.Visible<GameUIMenu>());

        // The next run starts with none used, so two there leave the bar up.
        service.AddPowerups(PowerupType.HighJump, 1);
        service.AddPowerups(PowerupType.HeadStart, 1);
        Game.Do("click GameUIMenu.PlayPause");
        Game.Do("click PauseMenu.Restart");
        Game.WaitFor(() => Game.Visible<PowerUpMenu>(), 6f);
        Game.Do("click PowerUpMenu.UseHighJump");
        Game.Do("click PowerUpMenu.UseHeadStart");
        Assert.True(Game.Visible<PowerUpMenu>());
    }

    [Fact]
    public void LevelUpReward_BoxRewardAdSecondRewardUseNowRatingPrompt()
    {
        Game.ToRun(Game.Values("PlayerLevel-Brains", 24, "NumRewardsReceived", 1));
        Game.Drive(10f, () => Game.Saved<int>("PlayerLevel") == 1);
        Player.Main.Crash(CrashReason.ForcedCrash);
        Game.WaitFor(() => Game.Visible<RewardMenu>(), 5f);
        Game.Do("wait 0.5");

        Game.Do("click RewardMenu.Box1");
        Game.WaitFor(() => Game.Menu<RewardMenu>().CurrentState == "UnlockedCollectible", 5f);
        PowerupService powerups = Cydalor.Core.CoreContext.Instance.GetService<PowerupService>();
        // Box 1 gives two powerups in total, counted over all three types.
        Assert.Equal(2, new[] { PowerupType.HeadStart, PowerupType.HighJump, PowerupType.Multiplier }.Sum(powerups.GetPowerupQuantity));

        Game.Do("click RewardMenu.CloseRewardMenu");
        // Closing the reward moves the menu to its reward-ad state instead of leaving it.
        Assert.Equal("RewardAdState", Game.Menu<RewardMenu>().CurrentState);
        Game.Do("click RewardMenu.WatchRewardAd");
        // Watching the ad raises the level to 2 and shows the reward menu again.
        Game.WaitFor(() => Game.Saved<int>("PlayerLevel") == 2 && Game.Visible<RewardMenu>(), 5f);
        Game.Do("wait 0.5");
        Game.Do("click RewardMenu.Box2");
        Game.WaitFor(() => Game.Menu<RewardMenu>().CurrentState == "UnlockedItem", 5f);
        UnlockablesService unlockables = Cydalor.Core.CoreContext.Instance.GetService<UnlockablesService>();
        // Looks across the three unlockable types for the one whose name matches the shown reward;
        // Single throws if none or more than one matches.
        IUnlockable item = unlockables.GetUnlockables(UnlockableType.Accessory).Concat(unlockables.GetUnlockables(UnlockableType.Pogo)).Concat(unlockables.GetUnlockables(UnlockableType.Player))
            .Single(u => u.Name != null && Game.Menu<RewardMenu>().rewardName.text == u.Name);
        Assert.False(item.Locked);

        Game.Do("click RewardMenu.CloseRewardMenuAndUseReward");
        Assert.True(item.Active);
        Game.WaitFor(() => Game.Visible<MessageMenu>(), 3f);
        Assert.Equal("Enjoying the game?", MessageMenu.Main.titleText.text);
        // Answering the rating message with the second button saves HasRatedApp and shows the
        // review prompt.
        Game.Do("click MessageMenu.Button2Click");
        Assert.True(Game.Saved<bool>("HasRatedApp"));
        Assert.Contains("Device: review prompt shown", Game.Log.ToString());
        Game.WaitFor(() => Game.Visible<ContinueMenu>(), 2f);
        // The received-rewards count rises from the seeded 1 to 2.
        Assert.Equal(2, Game.Saved<int>("NumRewardsReceived"));
    }

    [Fact]
    public void Trial_PastTrialDistanceGetFullGameBuyKeepsTrialEndsRun()
    {
        Game.ToRun(Game.Values("Powerups-HeadStart", 1));
        Game.Do("click PowerUpMenu.UseHeadStart");
        Game.Do("wait 3");
        // The head start carries the run past 240 in three seconds, where the trial menu is
        // expected.
        Assert.True(GameManager.Main.distanceTravelled > 240f);
        Game.Drive(5f, () => Game.Visible<GetFullGameMenu>());
        Assert.True(Game.Visible<GetFullGameMenu>());
        Assert.True(GameManager.Main.IsPaused());
        Assert.True(GameManager.Main.HasPassedTrialDistance());
        Assert.Equal(AppConfig.Get<string>("Trial.ReachedMaxDistanceMessage"), Game.Menu<GetFullGameMenu>().trialMessageTextMesh.text);

        Game.Do("click GetFullGameMenu.BuyFullGame");
        Assert.Contains("Device: store page opened", Game.Log.ToString());
        Game.WaitFor(() => !GameManager.Main.IsPlaying(), 2f);
        Assert.Contains("Crashed {Reason=TrialEnded", Game.Log.ToString());
        Assert.True(BuildConfig.IsTrial());
        // Splitting on the phrase gives one more piece than the number of times it appears, so
        // more than 3 pieces means at least three refusals.
        Assert.True(Game.Log.ToString().Split("Licensing: licence refused").Length > 3);
    }

    [Fact]
    public void Settings_SoundPersistedSignInOutServicesMenu()
    {
        Game.ToPlayScreen();
        // Muting is saved in memory, applied to the mixer and written to PlayerConfig.json under
        // the data path.
        Game.Do("click Setting.SoundOFF");
        Assert.Equal(1, Game.Saved<int>("AudioMutedByPlayer"));
        Assert.True(MasterAudio.MixerMuted);
        Assert.Contains("\"AudioMutedByPlayer\": 1", File.ReadAllText(Path.Combine(Game.DataPath, "PlayerConfig.json")));
        // A second boot on the same data keeps the sound off until it is turned on.
        Game.Start(null, Game.DataPath);
        Game.Do("wait 6");
        Assert.True(MasterAudio.MixerMuted);
        Game.Do("click Setting.SoundON");
        Assert.Equal(0, Game.Saved<int>("AudioMutedByPlayer"));
        Assert.False(MasterAudio.MixerMuted);

        Game.Do("click Setting.SignIn");
        Assert.True(GamesClient.IsSignedIn);
        Game.Do("click Setting.SignOut");
        Assert.False(GamesClient.IsSignedIn);

        Game.Do("click PlaygameServicesMenu.Toggle");
        Assert.True(Game.Visible<PlaygameServicesMenu>());
        // The test signed out just before, yet showing the leaderboard leaves it signed in.
        Game.Do("click Setting.ShowLeaderboard");
        Assert.True(GamesClient.IsSignedIn);
        Assert.Contains("leaderboard CgkIbestdistance shown", Game.Log.ToString());
        Game.Do("click Setting.ShowAchievements");
        Assert.Contains("GamesClient: achievements shown", Game.Log.ToString());
        Game.Do("click PlaygameServicesMenu.Toggle");
        Assert.False(Game.Menu<PlaygameServicesMenu>().IsVisible());
    }

    [Fact]
    public void GoalMenu_ShowCollectRatingPromptThenGameOverWithAdFirst()
    {
        Game.ToRun(Game.Values("AppBootCount", 2, "AdsEnabled", false));
        Player.Main.Crash(CrashReason.ForcedCrash);
        int crystals = Inventory.Crystals;
        // The first goal's third argument is the crystal reward collected below: 5 here, then 10
        // from the second goal, for 15 in all.
        GoalMenu.Main.ShowGoalMenu(30f, new Goal(25f, 25f, 5), new Goal(50f, 50f, 10));
        Game.WaitFor(() => Game.Visible<GoalMenu>(), 2f);
        Assert.Equal("25m", GoalMenu.Main.previousGoalText.text);
        Assert.Equal("Next Goal: 50!", GoalMenu.Main.nextGoalText.text);

        Game.Do("click GoalMenu.Collect");
        Assert.Equal(crystals + 5, Inventory.Crystals);
        Game.WaitFor(() => Game.Visible<MessageMenu>(), 2f);
        // Collecting also shows the rating prompt and marks it as seen.
        Assert.True(Game.Saved<bool>("PlayerHasSeenRatingPrompt"));
        Game.Do("click MessageMenu.Button1Click");
        Assert.Contains("Device: review prompt shown", Game.Log.ToString());
        Game.WaitFor(() => Game.Visible<GameOverMenu>(), 2f);

        // With ads on, the reward ad plays and its close collects at once.
        PlayerConfig.Set("AdsEnabled", true);
        // The reward ad is preloaded before the goal menu opens, so it can play at once and its
        // close collects the 10 crystals.
        Game.WaitFor(() => AdManager.Main.IsPreloaded(AdType.Reward), 2f);
        GoalMenu.Main.ShowGoalMenu(60f, new Goal(50f, 50f, 10), null);
        Game.Do("wait 0.5");
        Assert.Equal(crystals + 15, Inventory.Crystals);
        Assert.False(Game.Visible<GoalMenu>());
    }

    [Fact]
    public void OvertiltWarning_MessageShownRuleCloseResumes()
    {
        Game.ToRun();
        OvertiltWarningMenu menu = Game.Menu<OvertiltWarningMenu>();
        // The warning can be shown before it has been shown. After it is shown it cannot, and it
        // is still blocked right after close. It becomes available again after 1.1 seconds.
        Assert.True(menu.CanShowOverleanMessage());

        GameManager.Main.PauseGame();
        UIManager.Main.ShowMenu<OvertiltWarningMenu>();
        Game.Do("wait 0.5");
        Assert.True(Game.Visible<OvertiltWarningMenu>());
        Assert.Equal(AppConfig.Get<string>("Gameplay.OverleanTutorialMessage"), menu.overleanMessage.text);
        Assert.False(menu.CanShowOverleanMessage());

        Game.Do("click OvertiltWarningMenu.Close");
        Assert.False(GameManager.Main.IsPaused());
        Assert.False(menu.CanShowOverleanMessage());
        Game.Do("wait 1.1");
        Assert.True(menu.CanShowOverleanMessage());
    }

    [Fact]
    public void MessagesAndExit_EscapeAnswersMessagesAndAsksToExit()
    {
        Game.ToPlayScreen();
        MessageMenu.Main.ShowMessage("Note", "One button");
        Game.Do("wait 0.5");
        // A one-button message hides its second button, and Escape closes it.
        Assert.False(MessageMenu.Main.button2.activeSelf);
        Game.Do("press Escape");
        Game.WaitFor(() => !Game.Visible<MessageMenu>(), 2f);
        Game.Do("alert Cancel");

        string answered = null;
        MessageMenu.Main.ShowMessage("Question", "Two buttons", "Yes", "No", () => answered = "Yes", () => answered = "No");
        Game.Do("wait 0.5");
        Assert.Equal("Question", MessageMenu.Main.titleText.text);
        Game.Do("press Escape");
        // Escape answers a two-button message with its second callback.
        Assert.Equal("No", answered);
        Game.Do("alert Cancel");
        // Answering Cancel keeps the game running.
        Assert.False(Host.QuitRequested);

        // With no message open, Escape raises the Exit alert, and answering Ok requests quit.
        Game.Do("press Escape");
        Assert.Equal("Exit", EtceteraAndroid.PendingAlert.title);
        Game.Do("alert Ok");
        Assert.True(Host.QuitRequested);
    }
}
