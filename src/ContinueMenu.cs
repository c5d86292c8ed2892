/*
 * Lets the player resume a run that just ended: a stored life gives a free continue, otherwise
 * crystals are charged at the GameManager's price, or a reward ad can be watched up to a
 * configured number of times. OnMenuShow picks the price label, the icon and which buttons appear
 * from the same Lives check that Continue repeats on click, so the option shown matches what a
 * click does. rewardAdsUsed is reset only when the player gives up and the game-over menu opens.
 * Declining a reward ad also leads there.
 */
using System.Collections.Generic;
using UnityEngine;
using Cydalor.Core.Ads;
using Cydalor.Core.Analytics;
using Cydalor.Core.UI;
using DarkTonic.MasterAudio;

public class ContinueMenu : UIMenu
{
    public tk2dTextMesh continuePriceText;
    public tk2dSprite continueIcon;

    /// <summary>
    /// Counts reward-ad continues in the current run; it is compared with
    /// General.MaxRewardAdContinues (default 3) in OnMenuShow, raised only when an ad is actually
    /// rewarded, and reset in SkipAndOpenGameOver.
    /// </summary>
    private int rewardAdsUsed;

    public void OnMenuShow()
    {
        // Play show menu sound
        MasterAudio.PlaySoundAndForget("MenuShow4");
        // Dim playlists
        MasterAudio.FadeAllPlaylistsToVolume(0.5f, 0.5f);

        // With a stored life the continue costs nothing, so the ad button is hidden because it is
        // not needed.
        if (Inventory.Lives > 0)
        {
            continuePriceText.text = "Free";
            UIManager.Main.GetMenu<ContinueMenu>().EnterNotShowingAdButtonState();
        }
        else
        {
            continuePriceText.text = GetContinuePrice().ToString();

            // The ad button needs all three conditions: the cap is not reached, a reward ad is
            // already preloaded, and the platform is iPhone, Android or a Windows/macOS editor.
            // For example, with the default cap of 3 and rewardAdsUsed at 3, no ad is offered even
            // if one is loaded.
            bool isAdAvailable = rewardAdsUsed < AppConfig.Get("General.MaxRewardAdContinues", 3) && AdManager.Main.IsPreloaded(AdType.Reward) && (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.Android);
            if (isAdAvailable)
            {
                UIManager.Main.GetMenu<ContinueMenu>().EnterShowingAdButtonState();
            }
            else
            {
                UIManager.Main.GetMenu<ContinueMenu>().EnterNotShowingAdButtonState();
            }
        }

        continueIcon.SetSprite(GetContinueSpriteName());
        continueIcon.transform.localScale = GetContinueSpriteScale();

        int freeLivesUsed = PlayerConfig.Get("FreeLivesUsed", 0);
        // Hides the restart button, which forces the free continue, while the player has a life
        // and has used fewer than Gameplay.NumForcedFreeContinues (default 15). For example, 14
        // used with 1 life hides it, and 15 used shows it; with no lives it is always shown.
        if (freeLivesUsed < AppConfig.Get("Gameplay.NumForcedFreeContinues", 15) && Inventory.Lives > 0)
        {
            EnterState("RestartButtonNotShowing");
        }
        else
        {
            EnterState("RestartButtonShowing");
        }
    }

    public void OnMenuHide()
    {
        // Play hide sound
        MasterAudio.PlaySoundAndForget("MenuHide4", 1, 1f, 0.2f);
        // Un-Dim playlists
        MasterAudio.FadeAllPlaylistsToVolume(1f, 1f);
    }

    /// <summary>
    /// Skip and open menu
    /// </summary>
    public void SkipAndOpenGameOver()
    {
        // Resets the ad allowance so the next run's continue menu starts fresh; the game-over menu
        // opens only once this menu's hide has finished.
        rewardAdsUsed = 0;
        UIManager.Main.HideMenu<ContinueMenu>(() =>
        {
            UIManager.Main.ShowMenu<GameOverMenu>();
        });
    }

    /// <summary>
    /// Pay to continue button clicked
    /// </summary>
    public void Continue()
    {
        // The same GameManager price that OnMenuShow displays when the player has no lives.
        int continuePrice = GameManager.Main.GetContinuePrice();

        // A life takes precedence: if one exists it is spent even when crystals would also cover
        // the price.
        if (Inventory.Lives > 0 || Inventory.Crystals >= continuePrice)
        {
            UIManager.Main.HideMenu<DimmerMenu>();
            UIManager.Main.HideMenu<ContinueMenu>();
            ContinueSource continueSource = ContinueSource.Paid;
            if (Inventory.Lives > 0)
            {
                Inventory.Lives--;
                continueSource = ContinueSource.Free;
                // Each free continue raises the persisted FreeLivesUsed counter, which drives the
                // restart-button rule in OnMenuShow.
                int freeLivesUsed = PlayerConfig.Get("FreeLivesUsed", 0);
                PlayerConfig.Set("FreeLivesUsed", freeLivesUsed + 1);
            }
            else
            {
                Inventory.Crystals -= continuePrice;
            }

            GameManager.Main.ContinueGame(continueSource);
            PlayerController.Main.EnableInput();
        }
        else
        {
            // Not enough crystals: the store opens after this menu hides, and both its back and
            // close targets point at ContinueMenu so the player returns here.
            UIManager.Main.HideMenu<ContinueMenu>(() =>
            {
                UIManager.Main.ShowMenu<StoreBrainsMenu>(null, 
                    new Dictionary<string, object> { { "BackScreen", typeof(ContinueMenu) }, { "CloseScreen", typeof(ContinueMenu) } });
            });
        }
    }

    /// <summary>
    /// Watch ad to continue button
    /// </summary>
    public void WatchRewardAd()
    {
        // Shared fallback used when no ad is preloaded and passed to ShowAd as its unavailable
        // callback; it hides the loading menu and requests a new preload so a later attempt may
        // find one.
        AdManager.AdUnavailableDelegate noAdAvailable = () =>
        {
            MessageMenu.Main.ShowMessage("Ads Unavailable", "There currently are no reward ads\navailable to watch.\nPlease check back later.", "Ok", null, () =>
            {
                MessageMenu.Main.HideMessage();
            });

            UIManager.Main.HideMenu<LoadingMenu>();
            AdManager.Main.PreloadAd(AdType.Reward);
        };

        if (!AdManager.Main.IsPreloaded(AdType.Reward))
        {
            noAdAvailable();
        }
        else
        {
            // A rewarded ad continues the run with the AdReward source and counts toward the cap;
            // an unrewarded one gives up to game over, which resets the count. Either way the
            // loading menu is hidden and the next reward ad is preloaded.
            AdManager.Main.ShowAd(AdType.Reward, null, (adRewarded, rewardParams) =>
            {
                if (adRewarded)
                {
                    rewardAdsUsed++;
                    UIManager.Main.HideMenu<DimmerMenu>();
                    UIManager.Main.HideMenu<ContinueMenu>();
                    GameManager.Main.ContinueGame(ContinueSource.AdReward);
                    PlayerController.Main.EnableInput();
                }
                else
                {
                    SkipAndOpenGameOver();
                }

                UIManager.Main.HideMenu<LoadingMenu>();
                AdManager.Main.PreloadAd(AdType.Reward);
            }, noAdAvailable);
        }
    }

    public void EnterShowingAdButtonState()
    {
        EnterState("ShowingAdButton");
    }

    public void EnterNotShowingAdButtonState()
    {
        EnterState("NotShowingAdButton");
    }

    string GetContinueSpriteName()
    {
        if (Inventory.Lives > 0)
            return "HeartIcon";
        else
            return "BrainIcon";
    }

    /// <summary>
    /// Returns 1 when a life is available, otherwise the crystal price from GameManager.
    /// </summary>
    int GetContinuePrice()
    {
        if (Inventory.Lives > 0)
            return 1;
        else
            return GameManager.Main.GetContinuePrice();
    }

    /// <summary>
    /// The heart icon used with lives is shrunk to 0.4 scale, and the brain icon is shown at full
    /// size; both come from the same Lives check as the sprite name.
    /// </summary>
    Vector3 GetContinueSpriteScale()
    {
        if (Inventory.Lives > 0)
            return new Vector3(0.4f, 0.4f, 0.4f);
        else
            return Vector3.one;
    }
}
