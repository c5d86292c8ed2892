/*
 * Builds the Main scene's UI tree in code. A UIManager root sits 1000 units up, with one child per
 * menu type created through Menu. Under each menu are the texts, sprites and buttons whose
 * references are stored in the menu's fields. Build fixes two orderings: the play screen's Setting
 * is handed to PlaygameServices, and MessageMenu is added last. Parts that a menu shows or hides
 * by state are wrapped in child objects marked through States.
 */
using Cydalor.Core.UI;
using UnityEngine;
using static Build;

/// <summary>
/// The Main scene's UI: the UIManager with every menu, each field the menus read wired and each
/// button named "&lt;MenuType&gt;.&lt;Method&gt;". The UI sits far above the level, so store previews
/// never meet level objects; menus are hidden by the UIManager at start (only LoadingMenu starts
/// visible).
/// </summary>
public static class MainMenus
{
    public static void Build()
    {
        // Placed at y 1000 and with no parent; every menu becomes a child of this transform.
        Transform ui = Add<UIManager>("UI", null, 0f, 1000f).transform;

        // Only LoadingMenu passes true, so it alone starts visible.
        Text("Loading", Menu<LoadingMenu>(ui, true).transform, "Loading...");
        Sprite("Dim", Menu<DimmerMenu>(ui).transform, "Dimmer");
        Sprite("Dim", Menu<FullDimmerMenu>(ui).transform, "Dimmer");
        // The play screen returns its Setting so that the services toggle can be placed under it
        // and the leaderboard and achievement buttons can send to it.
        Setting setting = PlayScreen(ui);
        PlaygameServices(ui, setting);

        TutorialMenu tutorial = Menu<TutorialMenu>(ui);
        Text("Hint", tutorial.transform, "Touch the right side to lean forward,\nthe left side to lean back.");
        Button(tutorial, "GotIt", tutorial.transform, "Got it");
        TutorialOverlayMenu overlay = Menu<TutorialOverlayMenu>(ui);
        // TutorialControl goes on the guide text itself.
        Text("Guide", overlay.transform, "Hold right to go!").gameObject.AddComponent<TutorialControl>();

        GameUI(ui);
        PowerUps(ui);
        Pause(ui);
        Continue(ui);
        GameOver(ui);
        Reward(ui);
        Goal(ui);
        FullGame(ui);
        OvertiltWarningMenu overtilt = Menu<OvertiltWarningMenu>(ui);
        overtilt.overleanMessage = Text("Message", overtilt.transform);
        Button(overtilt, "Close", overtilt.transform, "Ok");

        StoreSelect(ui);
        ItemStore<StorePlayersMenu>(ui, Prefabs.StoreTile, true);
        ItemStore<StorePogosMenu>(ui, Prefabs.StoreTile, true);
        ItemStore<StoreAccessoriesMenu>(ui, Prefabs.StoreTile, true);
        ItemStore<StorePowerUpsMenu>(ui, Prefabs.StoreTilePowerup, false);
        Brains(ui);
        // Last, so it updates after the menus under it: their Escape sees the message still open
        // and leaves it to the message.
        Message(ui);
    }

    static T Menu<T>(Transform ui, bool startsVisible = false) where T : UIMenu
    {
        // Each menu object is named after its type, which gives the "<MenuType>" part of the
        // button names.
        T menu = Add<T>(typeof(T).Name, ui);
        menu.startsVisible = startsVisible;
        return menu;
    }

    static void Message(Transform ui)
    {
        MessageMenu menu = Menu<MessageMenu>(ui);
        menu.titleText = Text("Title", menu.transform);
        menu.messageText = Text("Message", menu.transform);
        // Buttons with a null caption get a separate "Label" text whose reference the menu keeps,
        // so it can set the caption itself.
        menu.button1 = Button(menu, "Button1Click", menu.transform, null).gameObject;
        menu.button1Text = Text("Label", menu.button1.transform);
        menu.button2 = Button(menu, "Button2Click", menu.transform, null).gameObject;
        menu.button2Text = Text("Label", menu.button2.transform);
    }

    static Setting PlayScreen(Transform ui)
    {
        PlayScreenMenu menu = Menu<PlayScreenMenu>(ui);
        Text("Title", menu.transform, "Bounce as far as you can!");
        Button(menu, "StartGame", menu.transform, "Play");
        Button(menu, "OpenStoreMenu", menu.transform, "Store");

        Setting setting = Add<Setting>("Settings", menu.transform);
        // The sound toggle starts on the "SoundOn" art while its down method is "SoundOFF".
        setting.soundButton = Sprite("Sound", setting.transform, "SoundOn");
        SettingButton(setting.soundButton, setting, "SoundOFF");
        setting.googlePlayServiceBTN = Sprite("PlayServices", setting.transform, "PlayServicesOff");
        SettingButton(setting.googlePlayServiceBTN, setting, "SignIn");
        return setting;
    }

    /// <summary>
    /// Setting swaps the method its toggle buttons send on down, so they send on down only.
    /// </summary>
    static void SettingButton(tk2dSprite sprite, Setting setting, string method)
    {
        tk2dUIItem item = sprite.gameObject.AddComponent<tk2dUIItem>();
        // Named "Setting.<method>" to fit the "<MenuType>.<Method>" scheme. Commands.Name rebuilds
        // the name from the current down method, because Setting changes that method.
        sprite.gameObject.name = "Setting." + method;
        item.sendMessageTarget = setting.gameObject;
        item.SendMessageOnDownMethodName = method;
    }

    /// <summary>
    /// The services panel, toggled from the play screen, with the leaderboard and achievements. Its
    /// Toggle shows and hides it in place, so it stays active and its panel comes and goes.
    /// </summary>
    static void PlaygameServices(Transform ui, Setting setting)
    {
        PlaygameServicesMenu menu = Menu<PlaygameServicesMenu>(ui);
        // The menu stays active while hidden; only its panel comes and goes.
        menu.disableOnHide = false;
        // The toggle lives under the play screen's Setting but sends to this menu.
        Button(menu, "Toggle", setting.transform, "Play services");
        GameObject panel = Obj("Panel", menu.transform);
        // The panel is marked to show in MenuShow and to hide in MenuHide.
        States(panel, "MenuShow", true, "MenuHide", false);
        // These two buttons send to Setting, not to the services menu.
        Button(setting, "ShowLeaderboard", panel.transform, "Leaderboard");
        Button(setting, "ShowAchievements", panel.transform, "Achievements");
    }

    static void GameUI(Transform ui)
    {
        GameUIMenu menu = Menu<GameUIMenu>(ui);
        menu.heartContainer = Obj("Hearts", menu.transform, -10f, 8f).transform;
        // Reads Prefabs.Heart when this runs, so it holds whatever Prefabs.Register set before
        // then.
        menu.heartPrefab = Prefabs.Heart;
        menu.numCrystalsText = Text("Brains", menu.transform);
        menu.distanceTravelledText = Text("Distance", menu.transform);
        menu.pauseButtonsGameObject = Button(menu, "PlayPause", menu.transform, "Pause").gameObject;

        ScoreBar bar = Add<ScoreBar>("ScoreBar", menu.transform, 0f, 8f);
        bar.nextUnlockText = Text("NextUnlock", bar.transform);
        bar.brainsLevelSprite = Add<tk2dClippedSprite>("Fill", bar.transform);
        // The fill bar is a clipped sprite 6 wide and 0.5 high; ScoreBar keeps it together with
        // its end cap.
        bar.brainsLevelSprite.size = new Vector2(6f, 0.5f);
        bar.brainsLevelSpriteEndCap = Sprite("EndCap", bar.transform, "BarEndCap");
        menu.scoreBar = bar;
    }

    static void PowerUps(Transform ui)
    {
        PowerUpMenu menu = Menu<PowerUpMenu>(ui);
        Button(menu, "UseMultiplier", menu.transform, "Multiplier");
        Button(menu, "UseHighJump", menu.transform, "High jump");
        Button(menu, "UseHeadStart", menu.transform, "Head start");
    }

    static void Pause(Transform ui)
    {
        PauseMenu menu = Menu<PauseMenu>(ui);
        Text("Title", menu.transform, "Paused");
        Button(menu, "Close", menu.transform, "Resume");
        Button(menu, "Restart", menu.transform, "Restart");
        Button(menu, "GoToMainMenu", menu.transform, "Main menu");
        // The full-game button also carries a StoreItem with purchase id "fullgame".
        Button(menu, "Purchase", menu.transform, "Get the full game").gameObject.AddComponent<StoreItem>().purchaseID = "fullgame";
    }

    static void Continue(Transform ui)
    {
        ContinueMenu menu = Menu<ContinueMenu>(ui);
        Text("Title", menu.transform, "Continue?");
        // The pay button has no caption; the price text and heart icon are placed inside it
        // instead.
        tk2dUIItem pay = Button(menu, "Continue", menu.transform, null);
        menu.continuePriceText = Text("Price", pay.transform);
        menu.continueIcon = Sprite("Icon", pay.transform, "HeartIcon");
        // The ad button and the skip button each show or hide according to their own state names.
        States(Button(menu, "WatchRewardAd", menu.transform, "Watch an ad").gameObject, "ShowingAdButton", true, "NotShowingAdButton", false);
        States(Button(menu, "SkipAndOpenGameOver", menu.transform, "No thanks").gameObject, "RestartButtonShowing", true, "RestartButtonNotShowing", false);
    }

    static void GameOver(Transform ui)
    {
        GameOverMenu menu = Menu<GameOverMenu>(ui);
        Transform t = menu.transform;
        Text("Title", t, "Game over");
        menu.currentScoreValue = Text("Score", t);
        menu.scoreBest = Text("Best", t);
        menu.currentBalance = Text("Balance", t);
        menu.collectedText = Text("BrainsThisRun", t);
        menu.promotionalItemText = Text("Promotion", t);
        menu.promotionalItemButton = Button(menu, "BuyPromotionalItem", t, "Buy").transform;
        menu.promotionalItemPriceText = Text("Price", menu.promotionalItemButton);
        menu.promotionalItemButtonIcon = Sprite("Icon", menu.promotionalItemButton, "BrainIcon");
        // The game-over menu has its own player preview, used for the promoted item.
        menu.promoItemSample = Sample(t);
        menu.shareVideoButton = Button(menu, "EveryplayShare", t, "").gameObject;
        menu.shareScreenshotButton = Button(menu, "Share", t, "Share").gameObject;
        Button(menu, "Restart", t, "Restart");
        Button(menu, "GoToMainMenu", t, "Main menu");
        Button(menu, "OpenStoreMenu", t, "Store");
    }

    static StorePlayerSample Sample(Transform parent)
    {
        // The preview sits at (6, -2) within its menu, and its spawn point is at the preview's
        // origin.
        StorePlayerSample sample = Add<StorePlayerSample>("PlayerSample", parent, 6f, -2f);
        Prefabs.SpawnPoint<SpawnPoint>("SpawnPoint", sample.transform, 0f, 0f);
        return sample;
    }

    /// <summary>
    /// The boxes show on each opening; the chosen reward, the item's use-now choice and the
    /// reward-ad offer show in the states RewardMenu enters.
    /// </summary>
    static void Reward(Transform ui)
    {
        RewardMenu menu = Menu<RewardMenu>(ui);
        Text("Title", menu.transform, "Level up! Pick a box");

        GameObject boxes = Obj("Boxes", menu.transform);
        // The boxes show when the menu opens and hide once a reward is chosen.
        States(boxes, "MenuShow", true, "RewardedState", false);
        for (int i = 1; i <= 3; i++)
        {
            // The box is its own button: ChooseReward finds the RewardBox on the tapped item.
            tk2dUIItem button = Button(menu, "ChooseReward", boxes.transform, null, "RewardMenu.Box" + i);
            // With x = 4(i - 2), the three boxes sit at -4, 0 and 4.
            button.transform.localPosition = new Vector3(4f * (i - 2), 0f, 0f);
            RewardBox box = button.gameObject.AddComponent<RewardBox>();
            box.boxBreak = Prefabs.BoxBreak;
            Sprite("Sprite", box.transform, "RewardBox");
            menu.rewardBoxes.Add(box);
        }

        GameObject reward = Obj("Reward", menu.transform);
        // The reward panel is hidden on opening, shown in RewardedState and hidden again in
        // RewardAdState.
        States(reward, "MenuShow", false, "RewardedState", true, "RewardAdState", false);
        menu.rewardContainer = reward.transform;
        menu.rewardName = Text("RewardName", reward.transform);
        menu.rewardSprite = Sprite("RewardIcon", reward.transform, "");
        menu.nextRewardPrice = Text("NextRewardBrains", reward.transform);
        Button(menu, "CloseRewardMenu", reward.transform, "Collect");

        GameObject item = Obj("Item", reward.transform);
        // The use-now choice shows only for UnlockedItem and stays hidden for UnlockedCollectible.
        States(item, "MenuShow", false, "UnlockedItem", true, "UnlockedCollectible", false);
        menu.startPlayingWithText = Text("StartPlayingWith", item.transform);
        Button(menu, "CloseRewardMenuAndUseReward", item.transform, "Use it now");

        GameObject ad = Obj("RewardAd", menu.transform);
        // The ad offer shows only in RewardAdState.
        States(ad, "MenuShow", false, "RewardAdState", true);
        Text("Offer", ad.transform, "Watch an ad for another reward?");
        Button(menu, "WatchRewardAd", ad.transform, "Watch");
        Button(menu, "SkipRewardAd", ad.transform, "Skip");
    }

    static void Goal(Transform ui)
    {
        GoalMenu menu = Menu<GoalMenu>(ui);
        menu.previousGoalText = Text("PassedGoal", menu.transform);
        menu.nextGoalText = Text("NextGoal", menu.transform);
        menu.goalRewardText = Text("Reward", menu.transform);
        Button(menu, "Collect", menu.transform, "Collect");
    }

    static void FullGame(Transform ui)
    {
        GetFullGameMenu menu = Menu<GetFullGameMenu>(ui);
        menu.trialMessageTextMesh = Text("Message", menu.transform);
        // Deals is a plain sprite whose GameObject the menu keeps; it is not a button here.
        menu.dealsButton = Sprite("Deals", menu.transform, "DealsButton").gameObject;
        Button(menu, "BuyFullGame", menu.transform, "Buy");
        Button(menu, "CloseGetFullGameMenu", menu.transform, "Close");
    }

    static void StoreSelect(Transform ui)
    {
        StoreSelectMenu menu = Menu<StoreSelectMenu>(ui);
        Text("Title", menu.transform, "Store");
        Button(menu, "OpenPlayersMenu", menu.transform, "Characters");
        Button(menu, "OpenPogosMenu", menu.transform, "Pogos");
        Button(menu, "OpenAccessoriesMenu", menu.transform, "Accessories");
        Button(menu, "OpenPowerUpsMenu", menu.transform, "Powerups");
        Button(menu, "OpenBrainsMenu", menu.transform, "Brains");
        Button(menu, "Back", menu.transform, "Back");
    }

    /// <summary>
    /// An item store: the paged scroll list of tiles, the details panel with its action button
    /// and, for wearable items, the player preview.
    /// </summary>
    static void ItemStore<T>(Transform ui, GameObject tile, bool sample) where T : BaseUnlockablesStoreMenu
    {
        T menu = Menu<T>(ui);
        Transform t = menu.transform;
        menu.balanceText = Text("Balance", t);
        menu.storeItemPrefab = tile;

        // The list sits 4 below the menu centre, and the details panel is placed beside it as a
        // sibling.
        menu.playerScrollList = Add<PagedScrollArea>("ScrollList", t, 0f, -4f);
        // The scrollable area goes on the list's own object, where Commands.Swipe finds it through
        // GetComponentInChildren.
        tk2dUIScrollableArea area = menu.playerScrollList.gameObject.AddComponent<tk2dUIScrollableArea>();
        area.ContentLayoutContainer = Add<tk2dUILayout>("Content", area.transform);
        // Two tile widths visible, so Value k/(n-1) puts tile k on the list's own position.
        area.VisibleAreaLength = 2f;

        // A sibling of the list under the menu, which is the place where Commands.Swipe looks it
        // up through the list's parent.
        UnlockableItemDetailsPanel panel = Add<UnlockableItemDetailsPanel>("Details", t, 4f, 0f);
        panel.nameText = Text("Name", panel.transform);
        panel.descriptionText = Text("Description", panel.transform);
        panel.descriptionSubText = Text("SubDescription", panel.transform);
        panel.btn = Button(menu, "ActionSelectedItem", panel.transform, null);
        panel.costText = Text("Cost", panel.btn.transform);
        panel.btnIcon = Sprite("BrainIcon", panel.btn.transform, "BrainIcon");
        panel.btnBackgroundSprite = Sprite("Background", panel.btn.transform, "Greenbtn");
        // Only wearable stores get the preview; the powerup store passes false.
        if (sample)
        {
            Sample(t);
        }

        Button(menu, "Back", t, "Back");
        Button(menu, "Close", t, "Close");
    }

    static void Brains(Transform ui)
    {
        StoreBrainsMenu menu = Menu<StoreBrainsMenu>(ui);
        Text("Title", menu.transform, "Brains");
        menu.currencyBalance = Text("Balance", menu.transform);
        // The ad offer text is added to the list the menu switches off when ads are removed.
        menu.disabledWhenRemovingAds.Add(Text("AdOffer", menu.transform, "Watch ads to earn brains").gameObject);
        Button(menu, "Back", menu.transform, "Back");
        Button(menu, "Close", menu.transform, "Close");
    }
}
