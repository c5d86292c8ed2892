/*
 * Store page for accessories, built on the shared unlockables store menu, covering the hat,
 * goggles and backpack slots. GetPlayerDefinition builds a preview by loading the saved player
 * definition and putting the selected accessory into its own slot. ActionSelectedItem either buys
 * a locked item or toggles an owned one in its slot, then saves the definition and refreshes the
 * detail panel. When the player cannot afford an item, this menu hides and opens the crystals
 * store with itself as both back and close screen, so leaving that store returns here.
 */
using System.Collections.Generic;
using Cydalor.Core.UI;

public class StoreAccessoriesMenu : BaseUnlockablesStoreMenu
{
	// ====== GUI EVENT HANDLING ==================================

	protected override void OnMenuShow(object args)
	{
		// Base setup runs first; the sound and the drop to half playlist volume follow, and
		// OnMenuHide restores full volume.
		base.OnMenuShow(args);
		
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("MenuShow4");
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(0.5f, 0.5f);
	}

	public void OnMenuHide()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("MenuHide4",1f,1f,0.2f);
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(1f, 1f);
	}

	protected override UnlockableType GetUnlockableType()
	{
		return UnlockableType.Accessory;
	}

	protected override PlayerDefinition GetPlayerDefinition()
	{
		PlayerDefinition result = unlockablesService.GetPlayerDefinition();

		// The "None" item clears all three slots at once, while any other accessory replaces only
		// its own slot and leaves the others worn.
		if (selectedItem.Id == "None") {
			result.hat = null;
			result.goggles = null;
			result.backpack = null;
		} else {
			// An item that is not an accessory leaves the loaded definition unchanged.
			UnlockableAccessory accessory = selectedItem as UnlockableAccessory;
			if (accessory != null) {
				switch (accessory.Slot) {
				case AccessorySlot.Hat:
					result.hat = selectedItem;
					break;
				case AccessorySlot.Eyeware:
					result.goggles = selectedItem;
					break;
				case AccessorySlot.Backpack:
					result.backpack = selectedItem;
					break;
				}
			}
		}
		
		return result;
	}

	protected override IUnlockable GetCurrentlyActiveItem()
	{
		// Checks goggles, then hat, then backpack, so only one worn item is reported even when
		// several are worn; returns null when nothing is worn.
		PlayerDefinition playerDefiniton = unlockablesService.GetPlayerDefinition();

		if (playerDefiniton.goggles != null) {
			return playerDefiniton.goggles;
		} else if (playerDefiniton.hat != null) {
			return playerDefiniton.hat;
		} else if (playerDefiniton.backpack != null) {
			return playerDefiniton.backpack;
		}

		return null;
	}
	
	public override void ActionSelectedItem()
	{
		if (selectedItem.Locked) {
			// attempt to purchase the item
			if (Inventory.Crystals >= selectedItem.Cost) {
				// For example, a balance of 120 and a cost of 50 leaves 70 before the item is
				// unlocked.
				Inventory.Crystals -= selectedItem.Cost;
				unlockablesService.Unlock(selectedItem);
				// The saved definition is the preview, so the bought accessory is worn right away
				// in its slot.
				unlockablesService.SavePlayerDefinition(GetPlayerDefinition());
				itemPanel.DisplayItem(selectedItem);
				balanceText.text = Inventory.Crystals.ToString();
				
				Cydalor.Core.Analytics.Analytics.Main.LogEvent("PurchasedAccessories", Cydalor.Core.Analytics.Analytics.MakeParams("ItemName", selectedItem.Id));
			} else {
				// not enough crystals, take the user to the crystals store
				UIManager.Main.HideMenu(GetType(),
				                        delegate {
					// move over to brains store
					UIManager.Main.ShowMenu<StoreBrainsMenu>(null, new Dictionary<string, object>
					                                         { { "BackScreen", GetType() },
						{ "CloseScreen", GetType() },
						{ "PageArgs", pageArgs } });
				});
			}
		} else {
			// Owned items are equipped directly on the saved definition rather than through the
			// preview.
			PlayerDefinition playerDef = unlockablesService.GetPlayerDefinition();

			// deselect
			if (selectedItem.Id == "None") {
				playerDef.hat = null;
				playerDef.goggles = null;
				playerDef.backpack = null;
			} else {
				// toggle the item in its own slot
				UnlockableAccessory accessory = (UnlockableAccessory) selectedItem;
				switch (accessory.Slot) {
				case AccessorySlot.Hat:
					// Choosing the worn item again clears its slot, and choosing a different item
					// of the same slot replaces the one worn there.
					playerDef.hat = (playerDef.hat == selectedItem) ? null : selectedItem;
					break;
				case AccessorySlot.Eyeware:
					playerDef.goggles = (playerDef.goggles == selectedItem) ? null : selectedItem;
					break;
				case AccessorySlot.Backpack:
					playerDef.backpack = (playerDef.backpack == selectedItem) ? null : selectedItem;
					break;
				}
			}

			// The save happens before the panel refresh, so the button label reflects the new
			// Active state.
			unlockablesService.SavePlayerDefinition(playerDef);
			itemPanel.DisplayItem(selectedItem);
			playerSample.DisplayItem(playerDef);
		}
	}
}
