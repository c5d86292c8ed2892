/*
 * Pause overlay. Showing it plays a sound, mutes playlists, puts the game UI into its boards state
 * and closes the tutorial overlay, or failing that the powerup menu. Hiding it restores playlists
 * unless the game is muted. Each way out hides this menu first and unpauses in the hide callback,
 * so play resumes only after the menu is gone.
 */
using UnityEngine;
using Cydalor.Core.UI;

public class PauseMenu : UIMenu
{
	protected override void Start()
	{
		base.Start();
	}

	public void OnMenuShow()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("MenuShow4");
		DarkTonic.MasterAudio.MasterAudio.MuteAllPlaylists();
		UIManager.Main.GetMenu<GameUIMenu>().EnterShowingBoardsState();
		if (UIManager.Main.GetMenu<TutorialOverlayMenu>().isVisible)
		{
			UIManager.Main.HideMenu<TutorialOverlayMenu>();
			// Returning here leaves the powerup menu alone whenever the tutorial overlay was
			// showing.
			return;
		}
		if (UIManager.Main.GetMenu<PowerUpMenu>().isVisible)
		{
			UIManager.Main.HideMenu<PowerUpMenu>();
		}
	}

	public void OnMenuHide()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("MenuHide4", 1f, 1f, 0.2f, null);
		if (!GameManager.Main.IsMuted())
		{
			DarkTonic.MasterAudio.MasterAudio.UnmuteAllPlaylists();
		}
	}

	protected override void Update()
	{
		base.Update();
		// Escape only closes the menu when the game is paused and no message dialog is up.
		if (GameManager.Main.IsPaused() && Input.GetKeyDown(KeyCode.Escape) && !UIManager.Main.GetMenu<MessageMenu>().IsVisible())
		{
			this.Close();
		}
	}

	public void GoToMainMenu()
	{
		UIManager.Main.HideMenu<PauseMenu>(delegate
		{
			GameManager.Main.UnPauseGame();
			GameManager.Main.ReturnToMainMenu();
		});
	}

	public void Restart()
	{
		UIManager.Main.HideMenu<DimmerMenu>();
		UIManager.Main.HideMenu<PauseMenu>(delegate
		{
			GameManager.Main.UnPauseGame();
			// Player input is switched back on before RestartGame, inside the same callback.
			PlayerController.Main.EnableInput();
			GameManager.Main.RestartGame();
		});
	}

	private void Close()
	{
		UIManager.Main.HideMenu<DimmerMenu>();
		UIManager.Main.HideMenu<PauseMenu>(delegate
		{
			GameManager.Main.UnPauseGame();
			UIManager.Main.ShowMenu<GameUIMenu>();
		});
	}

	private void Purchase(tk2dUIItem uiItem)
	{
		StoreItem storeItem = uiItem.GetComponent<StoreItem>();
		if (storeItem)
		{
			// A successful purchase closes back to the game UI, a cancel does nothing, and a
			// failure shows config texts or their defaults.
			PurchaseManager.Main.Purchase(storeItem.purchaseID, delegate(PurchaseItem item)
			{
				this.Close();
			}, delegate(PurchaseItem item)
			{
			}, delegate(PurchaseItem item, string errorMessage)
			{
				string title = AppConfig.Get<string>("Store.PurchaseFailedMessageTitle", "Purchase Failed");
				string message = AppConfig.Get<string>("Store.GenericPurchaseErrorMessage", "Purchase Failed");
				MessageMenu.Main.ShowMessage(title, message);
			});
		}
	}
}
