/*
 * Opens each store from the play screen with seeded saved values and checks buying, equipping and
 * moving between menus through inventory, saved PlayerDef keys and menu text. ToStore turns the
 * tutorial off, marks inventory quantities initialized and appends the test's own pairs, then
 * opens one store from the select menu. The last two tests skip the menus and drive an
 * UnlockablesService built by Service on freshly reset saves.
 */
using System.Linq;
using Cydalor.Core;
using Cydalor.Core.UI;
using PlayServices;
using UnityEngine;
using Xunit;

/// <summary>
/// The stores, played through the example's Main scene, and the unlockables rules they rest on.
/// </summary>
public class StoreTests
{
    static void ToStore(string open, params object[] saved)
    {
        // The fixed pairs come first and the caller's pairs follow, so the list stays in key,
        // value order.
        Game.ToPlayScreen(Game.Values(new object[] { "DisableTutorialText", true, "InventoryQuantitiesInitialized", true }.Concat(saved).ToArray()));
        Game.Do("click PlayScreenMenu.OpenStoreMenu");
        Game.WaitFor(() => Game.Visible<StoreSelectMenu>(), 2f);
        Game.Do("click StoreSelectMenu." + open);
        Game.Do("wait 0.5");
    }

    [Fact]
    public void Stores_BuyPlayerShortForPogoBrainsStoreAndBackCloseRestarts()
    {
        // 600 crystals: Gilda at 500 leaves 100.
        ToStore("OpenPlayersMenu", "Crystals", 600);
        StorePlayersMenu players = Game.Menu<StorePlayersMenu>();
        UnlockableItemDetailsPanel details = players.GetComponentInChildren<UnlockableItemDetailsPanel>();
        Assert.Equal("Hubo", details.nameText.text);
        Assert.Equal("Active", details.costText.text);
        // Showing an active accessory must leave the action button enabled.
        details.DisplayItem(CoreContext.Instance.GetService<UnlockablesService>().GetUnlockables(UnlockableType.Accessory).First(u => u.Active));
        Assert.True(details.btn.enabled);
        Assert.Equal("Swiped left: Gilda.", Game.Do("swipe left"));
        Assert.Equal("500", details.costText.text);

        Game.Do("click StorePlayersMenu.ActionSelectedItem");
        Assert.Equal(100, Inventory.Crystals);
        Assert.Equal("100", players.balanceText.text);
        Assert.Equal("Gilda", Game.Saved<string>("PlayerDef-PlayerId"));
        Assert.False(Game.Saved<bool>("Gilda-Locked"));
        Assert.Contains("BuyAZombie", GamesClient.UnlockedAchievements);

        Game.Do("click StorePlayersMenu.Back");
        Game.WaitFor(() => Game.Visible<StoreSelectMenu>(), 2f);
        Game.Do("click StoreSelectMenu.OpenPogosMenu");
        Game.Do("wait 0.5");
        Game.Do("swipe left");
        // The next pogo costs more than the 100 left, so buying it opens the brains store and
        // leaves crystals unchanged.
        Game.Do("click StorePogosMenu.ActionSelectedItem");
        Game.WaitFor(() => Game.Visible<StoreBrainsMenu>(), 2f);
        Assert.Equal(100, Inventory.Crystals);
        Game.Do("click StoreBrainsMenu.Back");
        Game.WaitFor(() => Game.Visible<StorePogosMenu>(), 2f);

        // Closing the store starts a run wearing the bought Gilda, while the pogo stays
        // DefaultPogo.
        Game.Do("click StorePogosMenu.Close");
        Game.WaitFor(() => Player.Main != null && GameManager.Main.IsPlaying(), 5f);
        Assert.Equal("Gilda", Player.Main.PlayerDef.player.Id);
        Assert.Equal("DefaultPogo", Player.Main.PlayerDef.pogo.Id);
    }

    [Fact]
    public void StoreAccessories_RemoveUseBuyAndNoneClearsEverySlot()
    {
        ToStore("OpenAccessoriesMenu", "Crystals", 600);
        UnlockableItemDetailsPanel details = Game.Menu<StoreAccessoriesMenu>().GetComponentInChildren<UnlockableItemDetailsPanel>();
        Assert.Equal("Yellow Goggles", details.nameText.text);
        // The default goggles are worn, so the action is Remove; one click clears the slot, the
        // next equips them again.
        Assert.Equal("Remove", details.costText.text);
        Game.Do("click StoreAccessoriesMenu.ActionSelectedItem");
        Assert.Null(Game.Saved<string>("PlayerDef-GogglesId"));
        Assert.Equal("Use", details.costText.text);
        Game.Do("click StoreAccessoriesMenu.ActionSelectedItem");
        Assert.Equal("YellowGoggles", Game.Saved<string>("PlayerDef-GogglesId"));

        Game.Do("swipe left");
        // PartyHat costs 150, taking 600 down to 450, and fills the hat slot without touching
        // goggles.
        Game.Do("click StoreAccessoriesMenu.ActionSelectedItem");
        Assert.Equal(450, Inventory.Crystals);
        Assert.Equal("PartyHat", Game.Saved<string>("PlayerDef-HatId"));
        Assert.Equal("YellowGoggles", Game.Saved<string>("PlayerDef-GogglesId"));

        Game.Do("swipe right");
        Game.Do("swipe right");
        Assert.Equal("None", details.nameText.text);
        // Choosing None clears both hat and goggles.
        Game.Do("click StoreAccessoriesMenu.ActionSelectedItem");
        Assert.Null(Game.Saved<string>("PlayerDef-HatId"));
        Assert.Null(Game.Saved<string>("PlayerDef-GogglesId"));
    }

    [Fact]
    public void StorePowerUps_BuyPackAddsItsQuantityOrSendsToBrainsStore()
    {
        ToStore("OpenPowerUpsMenu", "Crystals", 150);
        Assert.Equal("Brain Multiplier", Game.Menu<StorePowerUpsMenu>().GetComponentInChildren<UnlockableItemDetailsPanel>().nameText.text);
        // 150 crystals: the multiplier pack costs 100 and gives 3; the second buy, with 50 left,
        // opens the brains store and keeps the quantity at 3.
        Game.Do("click StorePowerUpsMenu.ActionSelectedItem");
        Assert.Equal(50, Inventory.Crystals);
        Assert.Equal(3, CoreContext.Instance.GetService<PowerupService>().GetPowerupQuantity(PowerupType.Multiplier));
        Assert.Equal("3", Game.Menu<StorePowerUpsMenu>().GetComponentsInChildren<StoreItemTilePowerup>().Single(t => t.unlockable.Id == "MultiplierPack").quantityText.text);

        Game.Do("click StorePowerUpsMenu.ActionSelectedItem");
        Game.WaitFor(() => Game.Visible<StoreBrainsMenu>(), 2f);
        Assert.Equal(3, CoreContext.Instance.GetService<PowerupService>().GetPowerupQuantity(PowerupType.Multiplier));
    }

    static UnlockablesService Service()
    {
        UnlockablesService service = UnlockablesService.Create();
        // The service is activated before any call; each test resets saves with Game.Fresh first.
        service.Activate();
        return service;
    }

    [Fact]
    public void UnlockablesService_DefaultOutfitOnceThenSlotsAsSaved()
    {
        Game.Fresh();
        UnlockablesService service = Service();
        // Fresh saves give Hubo, DefaultPogo and YellowGoggles with no hat.
        PlayerDefinition outfit = service.GetPlayerDefinition();
        Assert.Equal("Hubo", outfit.player.Id);
        Assert.Equal("DefaultPogo", outfit.pogo.Id);
        Assert.Equal("YellowGoggles", outfit.goggles.Id);
        Assert.Null(outfit.hat);

        IUnlockable hat = service.GetUnlockables(UnlockableType.Accessory).First(u => u.Id == "PartyHat");
        // Activating the hat and then saving with goggles cleared must read back as hat only.
        service.ActivateItem(hat);
        outfit = service.GetPlayerDefinition();
        outfit.goggles = null;
        service.SavePlayerDefinition(outfit);
        outfit = service.GetPlayerDefinition();
        Assert.Equal("PartyHat", outfit.hat.Id);
        Assert.Null(outfit.goggles);
        Assert.True(hat.Active);

        // An unknown player id makes the next read throw MissingReferenceException.
        PlayerConfig.Set("PlayerDef-PlayerId", "Nobody");
        Assert.Throws<MissingReferenceException>(() => service.GetPlayerDefinition());
    }

    [Fact]
    public void UnlockablesService_RewardsOnlyGiftableLockedItemsPromotionAnyLocked()
    {
        Game.Fresh();
        UnlockablesService service = Service();
        // Thirty draws check that Item rewards come only from locked items that can be unlocked.
        for (int i = 0; i < 30; i++)
        {
            IUnlockable reward = service.GetRandomUnlockableItem(PlayerReward.RewardType.Item);
            Assert.True(reward.Locked && reward.CanBeUnlocked);
        }
        Assert.IsType<UnlockablePowerup>(service.GetRandomUnlockableItem(PlayerReward.RewardType.Powerup));
        Assert.Null(service.GetRandomUnlockableItem(PlayerReward.RewardType.Brains));

        foreach (UnlockableType type in new[] { UnlockableType.Player, UnlockableType.Pogo, UnlockableType.Accessory })
        {
            foreach (IUnlockable item in service.GetUnlockables(type).Where(u => u.Id != "DragonHat"))
            {
                service.Unlock(item);
            }
        }
        // With everything but DragonHat unlocked no Item reward remains, so DragonHat cannot be
        // given as a reward, yet it is still the promotional item.
        Assert.Null(service.GetRandomUnlockableItem(PlayerReward.RewardType.Item));
        Assert.Equal("DragonHat", service.GetPromotionalItem().Id);
    }
}
