/*
 * Store grid tile that shows an unlockable's sprite and, when a highlight sprite is assigned,
 * turns it on only while the item is active.
 */
using Cydalor.Core;
using UnityEngine;

public class StoreItemTile : CoreBehaviour
{
	public IUnlockable unlockable;
	public tk2dSprite buttonSprite;
	public tk2dSprite highlightSprite;

	public virtual void Init(IUnlockable item)
	{
		Refresh(item);
	}

	/// <summary>
	/// Re-applied every frame, so the highlight follows equip changes without an explicit refresh.
	/// </summary>
	public void Update()
	{
		Refresh(unlockable);
	}

	public virtual void Refresh(IUnlockable item)
	{
		unlockable = item;
		buttonSprite.SetSprite(item.SpriteName);

		if (highlightSprite != null) {
			highlightSprite.gameObject.SetActive(item.Active);
		}
	}
}
