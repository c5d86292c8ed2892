/*
 * Builds the end-of-run screen: on show it fills in the score, best score, crystal balance and the
 * number collected this run, hides the in-game HUD behind the dimmer, and offers one promotional
 * unlockable from UnlockablesService. The same promotional item is kept across shows while it
 * stays locked and is replaced once bought. From here the player can restart, return to the main
 * menu, open the store, share a link whose text comes from config with score placeholders filled
 * in, or buy the promoted item; lacking crystals sends them to the crystal store with a way back
 * here.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Cydalor.Core.Analytics;
using Cydalor.Core.Ads;
using Cydalor.Core.UI;

public class GameOverMenu : UIMenu
{
    public tk2dTextMesh currentScoreValue, scoreBest;
    public tk2dTextMesh currentBalance;
    public tk2dTextMesh collectedText;

    public tk2dTextMesh nextGoalScore, nextGoalReward;
    public tk2dSprite nextGoalRewardIcon;

    public tk2dTextMesh promotionalItemText, promotionalItemPriceText;
    public tk2dSprite promotionalItemButtonIcon;
    public Transform promotionalItemButton;
    public MeshRenderer everyplaySprite;

    public GameObject shareVideoButton, shareScreenshotButton;

	public StorePlayerSample promoItemSample;
    /// <summary>
    /// The item on offer; kept between shows while it stays locked so the offer does not change
    /// each time, set in OnMenuShow and read by BuyPromotionalItem.
    /// </summary>
    public IUnlockable _promotionalItem;

    /// <summary>
    /// Fetched from the context on every show, so BuyPromotionalItem relies on OnMenuShow having
    /// run first.
    /// </summary>
    UnlockablesService _unlockablesService;

    private bool IsEveryplaySupported
    {
        get
        {
            return false;
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        // Escape restarts only while no message dialog is visible, so dismissing a message does
        // not also restart the run.
        if (Input.GetKeyDown(KeyCode.Escape) && !UIManager.Main.GetMenu<MessageMenu>().IsVisible())
        {
            Restart();
        }
    }

    public void OnMenuShow()
    {
        var shareButtonTitle = shareVideoButton.GetComponentInChildren<tk2dTextMesh>();
        if (shareButtonTitle != null)
        {
            // The share button label comes from config; a null config value becomes empty text.
            shareButtonTitle.text = AppConfig.Get<string>("General.Sharing.EveryPlayShareButtonText", "Share Video") ?? string.Empty;
        }

        _unlockablesService = GetContext().GetService<UnlockablesService>();

        // The video share button is always hidden here, and screenshot sharing is shown instead.
        shareVideoButton.SetActive(false);
        shareScreenshotButton.SetActive(true);

        // Play show menu sound
        MasterAudio.PlaySoundAndForget("MenuShow4");
        // Dim playlists
        MasterAudio.FadeAllPlaylistsToVolume(0.5f, 0.5f);

        // Update the text meshes
        currentBalance.text = Inventory.Crystals.ToString();
        collectedText.text = GameManager.Main.NumBrainsCollectedThisRun.ToString();

        // Set the text for the promotional item
        if (_promotionalItem == null || !_promotionalItem.Locked)
        {
        	// A new item is picked when none is held or the held one is no longer locked, for
        	// example after it was bought on the previous show; the service may return null, which
        	// the else branch handles.
        	_promotionalItem = _unlockablesService.GetPromotionalItem();
        }

        if (_promotionalItem != null)
        {
            var playerDef = _unlockablesService.GetPlayerDefinition();
            // The item is set on the player definition so the preview sample shows the player with
            // the promoted item applied.
            playerDef.SetItem( _promotionalItem );
            promoItemSample.DisplayItem(playerDef);
            promotionalItemButton.gameObject.SetActive(true);
            promotionalItemPriceText.text = _promotionalItem.Cost.ToString();

            // The wording depends on affordability: with 120 crystals and a cost of 100 the
            // "enough" text is shown, and with 80 the makeover text is shown.
            if (_promotionalItem != null && Inventory.Crystals >= _promotionalItem.Cost)
            {
                promotionalItemText.text = string.Format("You have enough brains to buy this \n {0}", _promotionalItem.Name +"!");
            }
            else
            {
                promotionalItemText.text = string.Format("You need a little makeover so,\n get this {0}", _promotionalItem.Name +"!");
            }
        }
        else
        {
            // With nothing left to promote, the sample shows the current player definition and the
            // buy button is hidden.
            promoItemSample.DisplayItem(_unlockablesService.GetPlayerDefinition());
            promotionalItemText.text = string.Format("You've unlocked everything!\nWay to go!");
            promotionalItemButton.gameObject.SetActive(false);
        }

        UIManager.Main.ShowMenu<DimmerMenu>();
        UIManager.Main.HideMenu<GameUIMenu>();

        // The tutorial overlay is hidden only when it is currently visible.
        if (UIManager.Main.GetMenu<TutorialOverlayMenu>().isVisible)
        {
            UIManager.Main.HideMenu<TutorialOverlayMenu>();
        }

        SetCurrentScoreText();
    }

    public void OnMenuHide()
    {
        // Play hide sound
        MasterAudio.PlaySoundAndForget("MenuHide4", 1, 1f, 0.2f);

        // Un-Dim playlists
        MasterAudio.FadeAllPlaylistsToVolume(1f, 1.0f);
    }

    void CrystalsUpdated()
    {
        currentBalance.text = Inventory.Crystals.ToString();
    }

    public void GoToMainMenu()
    {
        // Returning to the main menu waits until this menu has finished hiding.
        UIManager.Main.HideMenu<GameOverMenu>(() =>
        {
            GameManager.Main.ReturnToMainMenu();
        });
    }

	public void SetCurrentScoreText() 
	{
		// Set current score in game over
		int distanceTravelled = GameManager.Main.GetDistanceTravelledDisplay();
		currentScoreValue.text = distanceTravelled.ToString();

        scoreBest.text = GameManager.Main.GetBestScore().ToString();
	}
	
    public void OpenStoreMenu()
    {
        UIManager.Main.HideMenu<GameOverMenu>(() =>
        {
            StoreSelectMenu storeMenu = UIManager.Main.GetMenu<StoreSelectMenu>();
            // The store gets a return action that hides the store and reopens this menu, so
            // backing out of the store leads here.
            storeMenu.ReturnMenuAction = () =>
            {
                // return to this menu
                UIManager.Main.HideMenu<StoreSelectMenu>(() =>
                {
                    UIManager.Main.ShowMenu<GameOverMenu>();
                });
            };
            UIManager.Main.ShowMenu<StoreSelectMenu>();
        });
    }

    public void Restart()
    {
        // The dimmer hides at once, while input is re-enabled and the run restarts only after this
        // menu's hide completes.
        UIManager.Main.HideMenu<DimmerMenu>();
        UIManager.Main.HideMenu<GameOverMenu>(() =>
        {
            PlayerController.Main.EnableInput();
            GameManager.Main.RestartGame();
        });
    }

    public void EveryplayShare()
    {
    }
    public void EveryplyCommunity()
    {
    }

    public void Share() {
        Analytics.Main.LogEvent("Shared", Analytics.MakeParams("DistanceTravelled", GameManager.Main.GetDistanceTravelledDisplay().ToString()));

        string suffix = "WinPhone";

        // Config keys are built as General.Sharing.<suffix>.ShareTitle, .ShareMessage and
        // .ShareLink; placeholders are filled in only in the title and message.
        string title = ReplaceShareVariables(AppConfig.Get<string>("General.Sharing." + suffix + ".ShareTitle", string.Empty));
        string msg = ReplaceShareVariables(AppConfig.Get<string>("General.Sharing." + suffix + ".ShareMessage", string.Empty));
        string link = AppConfig.Get<string>("General.Sharing." + suffix + ".ShareLink", string.Empty);

        Platform.Main.ShareLink(link, title, msg);
    }

    string ReplaceShareVariables(string message)
    {
        // Each placeholder is replaced literally: with a distance of 250 and a best of 400, "Ran
        // {score}m, best {highScore}m" becomes "Ran 250m, best 400m"; text without placeholders is
        // returned unchanged.
        message = message.Replace("{score}", GameManager.Main.GetDistanceTravelledDisplay().ToString());
        message = message.Replace("{highScore}", GameManager.Main.GetBestScore().ToString());
        return message;
    }

    public void BuyPromotionalItem()
    {
        // On purchase it deducts the cost, unlocks and activates the item, refreshes the balance
        // and hides the buy button; because the item is now unlocked, the next OnMenuShow picks a
        // different one.
        if(Inventory.Crystals >= _promotionalItem.Cost)
        {
            Inventory.Crystals-=(_promotionalItem.Cost);
            _unlockablesService.Unlock(_promotionalItem);
			currentBalance.text = Inventory.Crystals.ToString();        
            promotionalItemButton.gameObject.SetActive(false);
            promotionalItemText.text = string.Format("Congratulations!\nYou bought a {0}!", _promotionalItem.Name);
            _unlockablesService.ActivateItem(_promotionalItem);
        }
        else
        {
            // GetType() makes this menu both the menu to hide and the store's back and close
            // target.
            UIManager.Main.HideMenu(GetType(), () =>
            {
                UIManager.Main.ShowMenu<StoreBrainsMenu>(null, new Dictionary<string, object> { { "BackScreen", GetType() }, { "CloseScreen", GetType() } });
            });
        }
    }
}
