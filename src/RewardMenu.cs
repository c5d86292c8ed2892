/*
 * Reward screen shown after a level. The player taps one of several boxes, the others play their
 * unselected tween, and the chosen box tweens and unwraps before the reward for the current level
 * is fetched. SetRewardState grants that reward at once as an unlock, crystals or powerups, fills
 * in the labels and enters a state for each reward type. Closing may first offer a reward ad when
 * one is preloaded on a supported platform and none has been watched.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Cydalor.Core.Utility;
using Cydalor.Core.UI;
using Cydalor.Core.Ads;

public class RewardMenu : UIMenu
{	
	public List<RewardBox> rewardBoxes = new List<RewardBox>();	
	public Tween selectedBoxTween = new Tween();	
	public float unwrapAnimDuration = 1.0f;
	/// <summary>
	/// This starts true so taps are ignored until OnMenuShow clears it; ChooseReward sets it again,
	/// so only the first tap after each show counts.
	/// </summary>
	private bool rewardChosen = true;
	[HideInInspector]
	public bool WatchedRewardAd;
	public tk2dTextMesh rewardName;
	public tk2dSprite rewardSprite;
	public tk2dTextMesh startPlayingWithText;
	public Transform rewardContainer;
	public tk2dTextMesh nextRewardPrice;	
	private GameObject spawnedRewardObject;	
	private PlayerLevelService playerLevelService;
	private UnlockablesService unlockablesService;
	private PowerupService powerupService;	
	private const float kIconBuffer = 0.0f;	
	private PlayerReward unlockedReward;

	protected override void Start()
	{
		base.Start();
		this.playerLevelService = this.GetContext().GetService<PlayerLevelService>();
		this.unlockablesService = this.GetContext().GetService<UnlockablesService>();
		this.powerupService = this.GetContext().GetService<PowerupService>();
	}

	public void OnMenuShow()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("GoalMenuShow3");
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(0.5f, 0.5f);
		this.rewardChosen = false;
		if (!this.WatchedRewardAd)
		{
			AdManager.Main.PreloadAd(AdType.Reward);
		}
	}

	public void OnMenuHide()
	{
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume(1f, 1f);
		if (this.spawnedRewardObject != null)
		{
			UnityEngine.Object.Destroy(this.spawnedRewardObject);
		}
	}
	
	public void ChooseReward(tk2dUIItem selectedItem)
	{
		if (this.rewardChosen)
		{
			return;
		}
		this.rewardChosen = true;
		base.StartCoroutine(this._ChooseReward(selectedItem));
	}

	private IEnumerator _ChooseReward(tk2dUIItem selectedItem)
	{		
		this.EnterState("SelectedBox");
		foreach (RewardBox rewardBox in this.rewardBoxes)
		{
			if (rewardBox.gameObject != selectedItem.gameObject)
			{
				rewardBox.PlayUnselectedAnim();
			}
		}		
		// The tween and the unwrap are awaited one after the other, so the reward is fetched only
		// after unwrapAnimDuration seconds of shaking.
		yield return base.StartCoroutine(selectedBoxTween.Play(selectedItem.gameObject).Wait());
		yield return base.StartCoroutine(selectedItem.GetComponent<RewardBox>().PlayUnwrapAnimation(this.unwrapAnimDuration));				
		PlayerReward reward = playerLevelService.GetRewardForCurrentLevel();
		this.EnterState("RewardedState");
		this.SetRewardState(reward);
	}

	public void CloseRewardMenu()
	{
		// The ad step is offered only when no ad was watched, one is preloaded, and the platform
		// is iPhone, Android or the macOS or Windows editor; otherwise the menu simply closes.
		if (!this.WatchedRewardAd && AdManager.Main.IsPreloaded(AdType.Reward) && (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.Android))
		{
			this.EnterState("RewardAdState");
			return;
		}
		this.Close();
	}

	public void CloseRewardMenuAndUseReward()
	{
		// This reads the reward stored by SetRewardState; only item rewards with an unlockable are
		// activated before closing.
		if (this.unlockedReward.type == PlayerReward.RewardType.Item && this.unlockedReward.unlockable != null)
		{
			this.unlockablesService.ActivateItem(this.unlockedReward.unlockable);
		}
		this.CloseRewardMenu();
	}

	public void SkipRewardAd()
	{
		this.Close();
	}

	public void WatchRewardAd()
	{
		UnityEngine.Debug.Log("WATCH REWARD AD");
		// Both the not-preloaded path and the ad manager's unavailable callback use this handler,
		// and dismissing its message closes the reward menu.
		AdManager.AdUnavailableDelegate adUnavailable = delegate
		{
			UIManager.Main.HideMenu<LoadingMenu>();
			UnityEngine.Debug.Log("UNAVAILABLE REWARD AD");
			MessageMenu.Main.ShowMessage("Ads Unavailable", "There currently are no reward ads\navailable to watch.\nPlease check back later.", "Ok", null, delegate
			{
				this.Close();
				MessageMenu.Main.HideMessage();
			}, null);
		};
		if (!AdManager.Main.IsPreloaded(AdType.Reward))
		{
			adUnavailable();
			return;
		}
		AdManager.Main.ShowAd(AdType.Reward, null, delegate(bool adRewarded, Dictionary<string, object> rewardParams)
		{
			UIManager.Main.HideMenu<LoadingMenu>();
			// A false adRewarded leaves WatchedRewardAd false, so the next show preloads again.
			this.WatchedRewardAd = adRewarded;
			this.Close();
		}, adUnavailable, null, new Dictionary<string, object>());
		// The loading menu appears after the ad is requested, and both ad callbacks hide it.
		UIManager.Main.ShowMenu<LoadingMenu>();
	}

	private void Close()
	{
		UIManager.Main.HideMenu<RewardMenu>();
	}

	private void SetRewardState(PlayerReward reward)
	{
		this.unlockedReward = reward;
		// The next level's brain requirement is shown whatever the reward type.
		int brainsRequired = playerLevelService.GetNextLevelRequirements().BrainsRequired;
		nextRewardPrice.text = brainsRequired.ToString();
		string text = string.Empty;
		if (reward.type == PlayerReward.RewardType.Item)
		{
			// Labels come from config templates with their placeholders replaced; for example, a
			// Brains reward of 50 with the default template reads "50 Brains".
			text = AppConfig.Get<string>("Gameplay.PlayerRewardLabel", "{name}");
			text = text.Replace("{name}", reward.unlockable.Name);
			this.startPlayingWithText.text = string.Format("Start playing with {0}?", reward.unlockable.Name);
			this.rewardSprite.SetSprite(reward.unlockable.SpriteName);
			unlockablesService.Unlock(reward.unlockable);
			this.EnterState("UnlockedItem");
		}
		else if (reward.type == PlayerReward.RewardType.Brains)
		{
			text = AppConfig.Get<string>("Gameplay.BrainsRewardLabel", "{amount} Brains");
			text = text.Replace("{amount}", reward.amount.ToString());
			rewardSprite.SetSprite("Pack1");
			// Brain rewards go into Inventory.Crystals, the same balance the store spends.
			Inventory.Crystals += reward.amount;
			this.EnterState("UnlockedCollectible");
		}
		else if (reward.type == PlayerReward.RewardType.Powerup)
		{
			text = AppConfig.Get<string>("Gameplay.PowerupsRewardLabel", "{amount} {name} Powerups");
			text = text.Replace("{amount}", reward.amount.ToString());
			text = text.Replace("{name}", reward.unlockable.Name);
			rewardSprite.SetSprite(reward.unlockable.SpriteName);
			// A powerup reward must carry an UnlockablePowerup; any other unlockable makes this
			// cast throw InvalidCastException.
			UnlockablePowerup unlockablePowerup = (UnlockablePowerup)reward.unlockable;
			this.powerupService.AddPowerups(unlockablePowerup.PowerupType, reward.amount);
			this.EnterState("UnlockedCollectible");
		}
		this.rewardName.text = text;
	}
}
