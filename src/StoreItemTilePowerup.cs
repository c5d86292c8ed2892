/*
 * Powerup tile whose Init sets the sprite and shows the owned count from PowerupService; an item
 * that is not a powerup leaves the tile unchanged.
 */
using Cydalor.Core;

public class StoreItemTilePowerup : StoreItemTile
{
	public tk2dTextMesh quantityText;

	public override void Init(IUnlockable item)
	{
		UnlockablePowerup powerupItem = item as UnlockablePowerup;

		if (powerupItem != null) {
			unlockable = item;
			buttonSprite.SetSprite(item.SpriteName);
			
			PowerupService powerupService = GetContext().GetService<PowerupService>();
			quantityText.text = powerupService.GetPowerupQuantity(powerupItem.PowerupType).ToString();
		}
	}
}
