using Cydalor.Core.UI;
using UnityEngine;

public class Setting : MonoBehaviour
{
	public tk2dSprite everyplayButton;
	public tk2dSprite soundButton;
	public tk2dSprite googlePlayServiceBTN;

	public Setting()
	{
	}

	/// <summary>
	/// The button states follow the saved sound choice and whether social services are already
	/// available at startup.
	/// </summary>
	public void Start()
	{
		PlayerConfig.LoadComplete += this.ReloadSettings;
		if (PlayerConfig.Get<int>("AudioMutedByPlayer", 0) >= 1)
		{
			SoundOFF();
		}
		if (SingletonBehaviour<SocialGameServices>.Main.IsAvailable())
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
		// Each handler swaps the sprite and points the button's press message at the opposite
		// handler, so one button toggles the setting.
		this.soundButton.spriteId = 101;
		tk2dUIItem component = this.soundButton.GetComponent<tk2dUIItem>();
		component.SendMessageOnDownMethodName = "SoundOFF";
		PlayerConfig.Set<int>("AudioMutedByPlayer", 0);
		GameManager.Main.Unmute();
	}

	public void SoundOFF()
	{
		this.soundButton.spriteId = 46;
		tk2dUIItem component = this.soundButton.GetComponent<tk2dUIItem>();
		component.SendMessageOnDownMethodName = "SoundON";
		GameManager.Main.Mute();
		PlayerConfig.Set<int>("AudioMutedByPlayer", 1);
	}

	public void GooglePlayServiceOn()
	{
		this.googlePlayServiceBTN.spriteId = 394;
		tk2dUIItem component = this.googlePlayServiceBTN.GetComponentInParent<tk2dUIItem>();
		component.SendMessageOnDownMethodName = "SignOut";
		Logger.Log("Play Services ON");
	}

	public void GooglePlayServiceOff()
	{
		this.googlePlayServiceBTN.spriteId = 395;
		tk2dUIItem component = this.googlePlayServiceBTN.GetComponentInParent<tk2dUIItem>();
		component.SendMessageOnDownMethodName = "SignIn";
		Logger.Log("Play Services OFF");
	}

	private void SignIn()
	{
		SingletonBehaviour<SocialGameServices>.Main.SignIn(delegate(bool status)
		{
			Debug.Log("SIGN IN COMPLETE: " + status);
			if (status)
			{
				this.GooglePlayServiceOn();
				// After sign-in or sign-out, player settings are reloaded, firing ReloadSettings
				// through LoadComplete.
				PlayerConfig.Load();
			}
		}, false);
	}

	private void SignOut()
	{
		SingletonBehaviour<SocialGameServices>.Main.SignOut(delegate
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
		// Without a configured leaderboard ID nothing happens; otherwise the player is signed in
		// first if needed and the board opens only after a successful sign-in.
		string value = AppConfig.Get<string>("App.MainLeaderboardIDAndroid", null);
		if (value != null)
		{
			if (!SingletonBehaviour<SocialGameServices>.Main.IsAvailable())
			{
				SingletonBehaviour<SocialGameServices>.Main.SignIn(delegate(bool status)
				{
					if (status)
					{
						this.GooglePlayServiceOn();
						SingletonBehaviour<SocialGameServices>.Main.ShowLeaderboard(value);
					}
				}, false);
				return;
			}
			SingletonBehaviour<SocialGameServices>.Main.ShowLeaderboard(value);
		}
	}

	public void ShowAchievements()
	{
		// Achievements follow the same rule: sign in first if needed, and show them only if
		// sign-in succeeds.
		if (!SingletonBehaviour<SocialGameServices>.Main.IsAvailable())
		{
			SingletonBehaviour<SocialGameServices>.Main.SignIn(delegate(bool status)
			{
				if (status)
				{
					this.GooglePlayServiceOn();
					SingletonBehaviour<SocialGameServices>.Main.ShowAchievements();
				}
			}, false);
			return;
		}
		SingletonBehaviour<SocialGameServices>.Main.ShowAchievements();
	}

	public void RestorePurchases()
	{
	}
}
