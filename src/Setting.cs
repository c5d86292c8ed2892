/*
 * Settings panel buttons. The sound and social-service toggles swap their sprite and rewire the
 * button's down message to the opposite method, so each press flips the state. The sound choice is
 * saved in player config and applied through GameManager, and signing in or out reloads player
 * config. Leaderboard and achievements sign in first when services are unavailable and open their
 * view only after a successful sign-in.
 */
using Cydalor.Core.UI;
using UnityEngine;

public class Setting : MonoBehaviour
{
	public tk2dSprite everyplayButton;
	public tk2dSprite soundButton;
	public tk2dSprite googlePlayServiceBTN;

	/// <summary>
	/// The button states follow the saved sound choice and whether social services are already
	/// available at startup.
	/// </summary>
	public void Start()
	{
		// This subscription is paired with the unsubscribe in OnDestroy.
		PlayerConfig.LoadComplete += this.ReloadSettings;
		// Only the muted case is applied at start; an unmuted save leaves the sound button as it
		// was set up.
		if (PlayerConfig.Get<int>("AudioMutedByPlayer", 0) >= 1)
		{
			SoundOFF();
		}
		if (SocialGameServices.Main.IsAvailable())
		{
			GooglePlayServiceOn();
			return;
		}
		GooglePlayServiceOff();
	}

	private void OnDestroy()
	{
		PlayerConfig.LoadComplete -= this.ReloadSettings;
	}

	public void OpenEveryplayCommunity()
	{
	}

	public void SoundON()
	{
		this.soundButton.spriteId = 101;
		// The down message names the method the next press calls, so the button alternates between
		// SoundOFF and SoundON.
		this.soundButton.GetComponent<tk2dUIItem>().SendMessageOnDownMethodName = "SoundOFF";
		PlayerConfig.Set<int>("AudioMutedByPlayer", 0);
		GameManager.Main.Unmute();
	}

	public void SoundOFF()
	{
		this.soundButton.spriteId = 46;
		this.soundButton.GetComponent<tk2dUIItem>().SendMessageOnDownMethodName = "SoundON";
		GameManager.Main.Mute();
		PlayerConfig.Set<int>("AudioMutedByPlayer", 1);
	}

	public void GooglePlayServiceOn()
	{
		this.googlePlayServiceBTN.spriteId = 394;
		// The message is set on the tk2dUIItem found on this sprite or one of its parents, and
		// that item calls the private SignIn and SignOut methods by name.
		this.googlePlayServiceBTN.GetComponentInParent<tk2dUIItem>().SendMessageOnDownMethodName = "SignOut";
		Logger.Log("Play Services ON");
	}

	public void GooglePlayServiceOff()
	{
		this.googlePlayServiceBTN.spriteId = 395;
		this.googlePlayServiceBTN.GetComponentInParent<tk2dUIItem>().SendMessageOnDownMethodName = "SignIn";
		Logger.Log("Play Services OFF");
	}

	private void SignIn()
	{
		SocialGameServices.Main.SignIn(delegate(bool status)
		{
			Debug.Log("SIGN IN COMPLETE: " + status);
			if (status)
			{
				this.GooglePlayServiceOn();
				// Player config is reloaded only after a successful sign-in; a failed one leaves
				// the button unchanged.
				PlayerConfig.Load();
			}
		}, false);
	}

	private void SignOut()
	{
		SocialGameServices.Main.SignOut(delegate
		{
			this.GooglePlayServiceOff();
			PlayerConfig.Load();
		});
	}

	private void ReloadSettings()
	{
		Debug.Log("Settings Reloaded");
	}

	public void ShowLeaderboard()
	{
		// If no leaderboard id is configured, nothing happens.
		string leaderboardId = AppConfig.Get<string>("App.MainLeaderboardIDAndroid", null);
		if (leaderboardId != null)
		{
			if (!SocialGameServices.Main.IsAvailable())
			{
				// The leaderboard opens only if this sign-in succeeds; otherwise the call ends
				// quietly.
				SocialGameServices.Main.SignIn(delegate(bool status)
				{
					if (status)
					{
						this.GooglePlayServiceOn();
						SocialGameServices.Main.ShowLeaderboard(leaderboardId);
					}
				}, false);
				return;
			}
			SocialGameServices.Main.ShowLeaderboard(leaderboardId);
		}
	}

	public void ShowAchievements()
	{
		if (!SocialGameServices.Main.IsAvailable())
		{
			SocialGameServices.Main.SignIn(delegate(bool status)
			{
				if (status)
				{
					this.GooglePlayServiceOn();
					SocialGameServices.Main.ShowAchievements();
				}
			}, false);
			return;
		}
		SocialGameServices.Main.ShowAchievements();
	}

	public void RestorePurchases()
	{
	}
}
