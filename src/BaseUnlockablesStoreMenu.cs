/*
 * Store screen for one kind of unlockable, where subclasses supply the kind, the player definition
 * to preview and the item currently in use. Start builds one tile per unlockable from the service.
 * Showing the menu reads optional navigation targets from an args dictionary, then a coroutine
 * waits a frame, scrolls to the active item's tile and displays it. Scroll-list selection events,
 * subscribed while enabled, feed SelectItem, which keeps selectedItem and refreshes the details
 * panel and the player preview. ActionSelectedItem buys a locked item or applies an unlocked one,
 * and Back and Close hide this menu before opening the stored screen or running the stored
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Cydalor.Core.Utility;
using Cydalor.Core.UI;
using Cydalor.Core.Event;
using Cydalor.Core.Analytics;

public abstract class BaseUnlockablesStoreMenu : UIMenu
{	
	public PagedScrollArea playerScrollList;
	public tk2dTextMesh balanceText;	
	public GameObject storeItemPrefab;
	/// <summary>
	/// Holds the last non-null item passed to SelectItem; ActionSelectedItem reads it with no null
	/// check, so an item must have been selected first.
	/// </summary>
	protected IUnlockable selectedItem;
	protected UnlockablesService unlockablesService;
	protected StorePlayerSample playerSample;
	protected UnlockableItemDetailsPanel itemPanel;
	private bool fadedClose;
	/// <summary>
	/// These are the menu types opened after Close and Back; they come from the show args and stay
	/// unchanged when a show has no args.
	/// </summary>
	private Type closeScreen;
	private Type backScreen;
	private Action closeCallback;
	private Action backCallback;
	private EventHandle<ScrollPageSelectedItemEvent> selectedHandle;
	private EventHandle<ScrollPageDeselectedItemEvent> deselectedHandle;
	/// <summary>
	/// The show args are kept so the crystal store opened from ActionSelectedItem can hand them
	/// back under "PageArgs".
	/// </summary>
	protected object pageArgs;

	protected override void Start()
	{
		base.Start();
		unlockablesService = this.GetContext().GetService<UnlockablesService>();		
		itemPanel = base.GetComponentInChildren<UnlockableItemDetailsPanel>();
		playerSample = base.GetComponentInChildren<StorePlayerSample>();
		// Tiles are added in the order the service returns them, and Init relies on that order
		// when it counts its way to the index to scroll to.
		List<IUnlockable> unlockables = unlockablesService.GetUnlockables(GetUnlockableType());		
		foreach (IUnlockable unlockable in unlockables)
		{
			this.playerScrollList.AddItem(this.CreatePlayerStoreTile(unlockable));
		}
	}

	protected override void OnEnable()
	{
		// The subscriptions are tied to enable and disable, so the handles stored here are the
		// ones that OnDisable removes.
		if (this.playerScrollList != null && this.playerScrollList.GetEventDispatcher() != null)
		{
			this.selectedHandle = this.playerScrollList.GetEventDispatcher().Subscribe<ScrollPageSelectedItemEvent>(new Action<ScrollPageSelectedItemEvent>(this.OnSelected));
			this.deselectedHandle = this.playerScrollList.GetEventDispatcher().Subscribe<ScrollPageDeselectedItemEvent>(new Action<ScrollPageDeselectedItemEvent>(this.OnDeselected));
		}
	}

	protected override void OnDisable()
	{
		if (this.playerScrollList != null && this.playerScrollList.GetEventDispatcher() != null)
		{
			this.playerScrollList.GetEventDispatcher().Unsubscribe<ScrollPageSelectedItemEvent>(this.selectedHandle);
			this.playerScrollList.GetEventDispatcher().Unsubscribe<ScrollPageDeselectedItemEvent>(this.deselectedHandle);
		}
	}

	protected virtual void OnMenuShow()
	{
		// The parameterless show takes the same path with null args, which keeps the close and
		// back targets from earlier shows.
		this.OnMenuShow(null);
	}

	protected virtual void OnMenuShow(object args)
	{
		pageArgs = args;
		// closeCallback is reset on every show, while the screens, fadedClose and backCallback are
		// only replaced when args are given.
		this.closeCallback = null;
		if (args != null)
		{
			Dictionary<string, object> dictionary = (Dictionary<string, object>)args;
			// When args is non-null it must be a Dictionary<string, object> holding both
			// "CloseScreen" and "BackScreen". A missing key throws KeyNotFoundException, and any
			// other args type fails the cast.
			this.closeScreen = (Type)dictionary["CloseScreen"];
			this.backScreen = (Type)dictionary["BackScreen"];
			if (dictionary.ContainsKey("FadedClose"))
			{
				this.fadedClose = (bool)dictionary["FadedClose"];
			}
			else
			{
				this.fadedClose = false;
			}
			if (dictionary.ContainsKey("CloseCallback"))
			{
				this.closeCallback = (Action)dictionary["CloseCallback"];
			}
			if (dictionary.ContainsKey("BackCallback"))
			{
				this.backCallback = (Action)dictionary["BackCallback"];
			}
		}
		base.StartCoroutine(this.Init());
	}

	protected abstract UnlockableType GetUnlockableType();
	protected abstract PlayerDefinition GetPlayerDefinition();
	protected abstract IUnlockable GetCurrentlyActiveItem();
	/// <summary>
	/// If no tile matches the active item, or there is no active item, the index stays 0 and the
	/// list scrolls to the first tile. For example, with tiles A, B, C and active item B, the list
	/// scrolls to index 1. A null service means Start has not assigned it yet, and the coroutine
	/// stops without touching the list.
	/// </summary>
	private IEnumerator Init()
	{
		yield return null;
		if (unlockablesService == null)
		{
			yield break;
		}

		IUnlockable activeItem = this.GetCurrentlyActiveItem();
		int selectedItemIndex = 0;
		int index = 0;
		foreach (tk2dUILayout layout in this.playerScrollList.Items)
		{
			StoreItemTile tile = layout.GetComponent<StoreItemTile>();
			if (activeItem != null && tile.unlockable.Id.Equals(activeItem.Id))
			{
				selectedItemIndex = index;
			}
			index++;
		}
		// This guards the empty list: with zero tiles, even index 0 is not scrolled to.
		if (this.playerScrollList.Items.Count > selectedItemIndex)
		{
			this.playerScrollList.ScrollToItem(selectedItemIndex);
		}
		this.balanceText.text = Inventory.Crystals.ToString();
		// With a null active item, SelectItem leaves selectedItem and the panel as they were but
		// still refreshes the player preview.
		this.SelectItem(activeItem);
	}

	private void OnSelected(ScrollPageSelectedItemEvent evt)
	{
		StoreItemTile tile = evt.item.GetComponent<StoreItemTile>();
		this.SelectItem(tile.unlockable);
	}

	protected void SelectItem(IUnlockable item)
	{
		if (item != null)
		{
			this.selectedItem = item;
			this.itemPanel.DisplayItem(this.selectedItem);
		}

		PlayerDefinition playerDefinition = this.GetPlayerDefinition();
		if (playerSample != null && playerDefinition != null)
		{
			playerSample.DisplayItem(playerDefinition);
		}
	}

	private void OnDeselected(ScrollPageDeselectedItemEvent evt)
	{
	}

	/// <summary>
	/// There are three outcomes. An affordable locked item is paid for and unlocked. An
	/// unaffordable locked item swaps this menu for the crystal store. An unlocked item is applied
	/// by saving the player definition. For example, 120 crystals and a cost of 100 leave 20 on the
	/// balance label.
	/// </summary>
	public virtual void ActionSelectedItem()
	{
		if (selectedItem.Locked)
		{
			if (Inventory.Crystals >= selectedItem.Cost)
			{
				if (this.selectedItem is UnlockablePogo)
				{
					SocialGameServices.Main.LogAchievement("BuyAPogo");
				}

				if (this.selectedItem is UnlockablePlayer)
				{
					SocialGameServices.Main.LogAchievement("BuyAZombie");
				}

				if (this.selectedItem is UnlockableAccessory)
				{
					// This count is kept in player config, so the achievement is logged on the
					// 10th accessory bought and again on each later one.
					int numAccessoriesBought = PlayerConfig.Get<int>("NumAccessoriesBought", 0);
					numAccessoriesBought++;
					PlayerConfig.Set<int>("NumAccessoriesBought", numAccessoriesBought);

					if (numAccessoriesBought >= 10)
					{
						SocialGameServices.Main.LogAchievement("BuyAccessories");
					}
				}

				// Spend Coins

				int numSpent = PlayerConfig.Get<int>("NumCoinsSpent", 0);
				// The counter rises by one per purchase whatever the cost, so the check below
				// first passes on the 10001st purchase.
				numSpent += 1; 
				PlayerConfig.Set<int>("NumCoinsSpent", numSpent);

				if (numSpent > 10000)
				{
					SocialGameServices.Main.LogAchievement("SpendCoins");
				}

				// sub crystals
				Inventory.Crystals -= selectedItem.Cost;
				// The cost has already been deducted; the unlock and the save of the subclass's
				// player definition follow in that order.
				this.unlockablesService.Unlock(selectedItem);
				this.unlockablesService.SavePlayerDefinition(this.GetPlayerDefinition());
				this.itemPanel.DisplayItem(selectedItem);
				this.balanceText.text = Inventory.Crystals.ToString();
				Analytics.Main.LogEvent("PurchasedOtherItem", Analytics.MakeParams(new string[]
				{
					"ItemName",selectedItem.Id
				}));
			}
			else
			{
				// The return trip is passed as show args: the crystal store gets this menu type as
				// both back and close target, plus the current pageArgs.
				UIManager.Main.HideMenu(base.GetType(), delegate
				{
					UIManager.Main.ShowMenu<StoreBrainsMenu>(null, new Dictionary<string, object>
					{
						{
							"BackScreen",
							base.GetType()
						},
						{
							"CloseScreen",
							base.GetType()
						},
						{
							"PageArgs",
							this.pageArgs
						}
					});
				});
			}
		}
		else
		{
			this.unlockablesService.SavePlayerDefinition(this.GetPlayerDefinition());
			this.itemPanel.DisplayItem(selectedItem);			
		}
	}

	protected override void Update()
	{
		base.Update();
		// Escape acts as Back unless a message dialog is on screen.
		if (Input.GetKeyDown(KeyCode.Escape) && !UIManager.Main.GetMenu<MessageMenu>().IsVisible())
		{
			this.Back();
		}
	}

	public void Back()
	{
		// The hide finishes first. Then a stored back screen takes priority and receives
		// backCallback through ShowMenu; otherwise the callback is run here.
		UIManager.Main.HideMenu(base.GetType(), delegate
		{
			if (this.backScreen != null)
			{
				UIManager.Main.ShowMenu(this.backScreen, this.backCallback, null);
				return;
			}
			if (this.backCallback != null)
			{
				this.backCallback();
			}
		}, null);
	}

	public void Close()
	{
		// Close follows the same order as Back, using the close screen and closeCallback.
		UIManager.Main.HideMenu(base.GetType(), delegate
		{
			if (this.closeScreen != null)
			{
				UIManager.Main.ShowMenu(this.closeScreen, this.closeCallback, null);
				return;
			}
			if (this.closeCallback != null)
			{
				this.closeCallback();
			}
		}, null);
	}

	public tk2dUILayout CreatePlayerStoreTile(IUnlockable item)
	{
		// Each tile is a new prefab instance, initialised with its item and placed at the world
		// origin. Its layout is what the scroll area stores, and Init looks StoreItemTile up on
		// that layout.
		GameObject tileObject = UnityEngine.Object.Instantiate(this.storeItemPrefab) as GameObject;
		StoreItemTile tile = tileObject.GetComponent<StoreItemTile>();
		tile.Init(item);
		tile.transform.position = Vector3.zero;
		return tile.GetComponent<tk2dUILayout>();
	}
}
