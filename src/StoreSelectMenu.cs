/*
 * Hub menu that leads to each store page. Every Open method hides this menu and, only once the
 * hide finishes, shows the target page with this menu as its back screen. The accessories,
 * players, pogos and powerups pages get no close screen but a close callback that hides the dimmer
 * and restarts the game, while the crystals page gets PlayScreenMenu as its close screen. Back and
 * the Escape key both run ReturnMenuAction, which the code that opens this menu must set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cydalor.Core.UI;

public class StoreSelectMenu : UIMenu {

	public System.Action ReturnMenuAction;

	public void OnMenuShow()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("MenuShow4");
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(0.5f, 0.5f);
	}

	public void OnMenuHide()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("MenuHide4",1f,1f,0.2f);
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(1f, 1f);
	}

	public void OpenAccessoriesMenu() {
		// A fresh callback is built on each call and is passed to the page as its CloseCallback
		// entry.
		Action closeAction = delegate {
			UIManager.Main.HideMenu<DimmerMenu>();
			GameManager.Main.RestartGame();
		};
		UIManager.Main.HideMenu<StoreSelectMenu>(delegate {
			UIManager.Main.ShowMenu<StoreAccessoriesMenu>(null, new Dictionary<string, object> {
				{ "BackScreen", GetType() },
				{ "CloseScreen", null },
				{ "CloseCallback", closeAction },
			});
		});
	}

	public void OpenBrainsMenu() {
		UIManager.Main.HideMenu<StoreSelectMenu>(delegate {
			// With no CloseCallback entry, the crystals page keeps no callback, because its
			// OnMenuShow resets it to null.
			UIManager.Main.ShowMenu<StoreBrainsMenu>(null, new Dictionary<string, object> {{"BackScreen", GetType()}, {"CloseScreen", typeof(PlayScreenMenu)}});
		});
	}
	
	public void OpenPlayersMenu() {
		Action closeAction = delegate {
			UIManager.Main.HideMenu<DimmerMenu>();
			GameManager.Main.RestartGame();
		};
		UIManager.Main.HideMenu<StoreSelectMenu>(delegate {
			UIManager.Main.ShowMenu<StorePlayersMenu>(null, new Dictionary<string, object> {
				{ "BackScreen", GetType() },
				{ "CloseScreen", null },
				{ "CloseCallback", closeAction },
			});
		});
	}

	public void OpenPogosMenu() {
		Action closeAction = delegate {
			UIManager.Main.HideMenu<DimmerMenu>();
			GameManager.Main.RestartGame();
		};
		UIManager.Main.HideMenu<StoreSelectMenu>(delegate {
			UIManager.Main.ShowMenu<StorePogosMenu>(null, new Dictionary<string, object> {
				{ "BackScreen", GetType() },
				{ "CloseScreen", null},
				{ "CloseCallback", closeAction },
			});
		});
	}
	
	public void OpenPowerUpsMenu() {
		Action closeAction = delegate {
			UIManager.Main.HideMenu<DimmerMenu>();
			GameManager.Main.RestartGame();
		};
		UIManager.Main.HideMenu<StoreSelectMenu>(delegate {
			UIManager.Main.ShowMenu<StorePowerUpsMenu>(null, new Dictionary<string, object> {
				{ "BackScreen", GetType() },
				{ "CloseScreen", null },
				{ "CloseCallback", closeAction },
			});
		});		
	}

	protected override void Update()
	{
		base.Update();
		
		// Escape is ignored while a MessageMenu is visible, so dismissing a message does not also
		// leave this menu.
		if (Input.GetKeyDown(KeyCode.Escape) && !UIManager.Main.GetMenu<MessageMenu>().IsVisible()){
			Back();
		}
	}

	public void Back() {
		ReturnMenuAction.Invoke();
	}
}
