/*
 * Title screen. Starting a game or opening the store sets blockButtons, so further taps are
 * ignored until the menu is shown again. The store route hides this screen behind a loading menu
 * and registers a return action that undoes those steps in reverse. Escape asks through a native
 * Android alert whether to quit.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using Prime31;
using Cydalor.Core.Ads;
using Cydalor.Core.UI;
using Cydalor.Core.Analytics;

public class PlayScreenMenu : UIMenu
{	
	private bool blockButtons;

	public void OnMenuShow()
	{
		this.blockButtons = false;
	}

	public void StartGame()
	{
		if (this.blockButtons)
		{
			return;
		}
		// First launch is logged only while the saved flag is still 0; the flag is then set to 1
		// on every start.
		if (PlayerConfig.Get<int>("HavePlayedBefore", 0) == 0)
		{
			Analytics.Main.LogEvent("GameFirstLaunch");
		}
		PlayerConfig.Set<int>("HavePlayedBefore", 1);
		this.blockButtons = true;
		GameManager.Main.StartGame();
	}

	public void OpenStoreMenu()
	{
		if (this.blockButtons)
		{
			return;
		}
		this.blockButtons = true;
		UIManager.Main.ShowMenu<LoadingMenu>(delegate
		{
			UIManager.Main.HideMenu<PlayScreenMenu>(delegate
			{
				StoreSelectMenu menu = UIManager.Main.GetMenu<StoreSelectMenu>();						
				// The return action is stored before the store is shown, so the store can bring
				// this screen back through another loading menu.
				menu.ReturnMenuAction = delegate
				{
					UIManager.Main.ShowMenu<LoadingMenu>(delegate
					{						
						UIManager.Main.HideMenu<StoreSelectMenu>(delegate
						{
							UIManager.Main.ShowMenu<PlayScreenMenu>(delegate
							{								
								UIManager.Main.HideMenu<LoadingMenu>();
							});
						});
					});
				};
				UIManager.Main.ShowMenu<StoreSelectMenu>(delegate
				{
					UIManager.Main.HideMenu<LoadingMenu>();
				}); 
			});
		});
	}
	
	protected override void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			string title = "Exit";
			string message = "Are you sure you would like to exit?";
			EtceteraAndroid.showAlert(title, message, "Ok", "Cancel");
			EtceteraAndroidManager.alertButtonClickedEvent += this.OnAlertButtonClicked;
		}		
	}

	private void OnAlertButtonClicked(string buttonText)
	{
		// The handler unsubscribes on any button press, and only "Ok" quits the application.
		EtceteraAndroidManager.alertButtonClickedEvent -= this.OnAlertButtonClicked;
		if (buttonText == "Ok")
		{
			Application.Quit();
		}
	}
}
