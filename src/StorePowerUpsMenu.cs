using System.Linq;
using System.Collections.Generic;
using Cydalor.Core.UI;

/// <summary>
/// Powerup pack store. Packs are bought repeatedly and never unlocked or worn.
/// </summary>
public class StorePowerUpsMenu : BaseUnlockablesStoreMenu
{
	/// <summary>
	/// Chosen powerup to highlight on opening. When no PowerupType argument is given, the value
	/// from an earlier opening, or the enum default, is used.
	/// </summary>
	private PowerupType _initialPowerupType;
	
	protected override void OnMenuShow(object args)
	{

		base.OnMenuShow(args);
		
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("MenuShow4");
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(0.5f, 0.5f);
		
		// we want to select the powerup we are viewing!
		Dictionary<string,object> argsValue = args as Dictionary<string,object>;
		// Set after base.OnMenuShow, so anything the base runs during that call still sees the
		// previous value.
		if (argsValue != null && argsValue.ContainsKey("PowerupType")) {
			_initialPowerupType = (PowerupType)argsValue["PowerupType"];
		}
	}
	
	public void OnMenuHide()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("MenuHide4",1f,1f,0.2f);
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(1f, 1f);
	}

	protected override UnlockableType GetUnlockableType()
	{
		return UnlockableType.Powerup;
	}

	/// <summary>
	/// Powerups change nothing on the character, so there is no outfit to save or preview.
	/// </summary>
	protected override PlayerDefinition GetPlayerDefinition()
	{
		return null;
	}
	
	protected override IUnlockable GetCurrentlyActiveItem()
	{
		List<IUnlockable> unlockables = unlockablesService.GetUnlockables(GetUnlockableType());
		// First throws when no powerup of the chosen type is loaded, and the cast throws if any
		// item in the list is not a powerup.
		return unlockables.Cast<UnlockablePowerup>().Where(delegate(UnlockablePowerup p) 
		                                                   {return p.PowerupType == _initialPowerupType;}).First();
	}

	public virtual void ActionSelectedItem()
	{
		if (selectedItem is UnlockablePowerup)
		{
			// Each purchase adds one pack of Quantity powerups for Cost crystals; for example Cost
			// 50 and Quantity 3 turns 120 crystals into 70 and adds 3.
			if (Inventory.Crystals >= selectedItem.Cost)
			{
				Inventory.Crystals -= selectedItem.Cost;
				balanceText.text = Inventory.Crystals.ToString();
				
				UnlockablePowerup powerupSelectedItem = (UnlockablePowerup) selectedItem;
				
				//Analytics to see which powerups people are buying
				Cydalor.Core.Analytics.Analytics.Main.LogEvent("PurchasedPowerup", Cydalor.Core.Analytics.Analytics.MakeParams("ItemName", selectedItem.Id));
				
				// add the powerups that we want to our inventory!
				PowerupService powerupService = GetContext().GetService<PowerupService>();
				powerupService.AddPowerups(powerupSelectedItem.PowerupType, powerupSelectedItem.Quantity);
				
				// refresh all of the items so that we can have update quantities in the store
				foreach (tk2dUILayout item in playerScrollList.Items) {
					// Init again rather than Refresh, because only the powerup Init rereads the
					// owned amount.
					StoreItemTile tile = item.GetComponent<StoreItemTile>();
					tile.Init(tile.unlockable);
				}
			} else // send the player to the store to buy/gift for more crystals
			{
				// present the player with a view to purchase more crystals
				UIManager.Main.HideMenu(GetType(),
				                        delegate {
					// The crystal store returns to this menu on back or close, with the same page
					// arguments.
					UIManager.Main.ShowMenu<StoreBrainsMenu>(null, new Dictionary<string, object>{{"BackScreen", GetType()},{"CloseScreen", GetType()},{"PageArgs", pageArgs}});
				});
			}
		}
	}
}
