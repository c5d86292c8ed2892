/*
 * Announces a reached distance goal and pays its crystal reward. ShowGoalMenu fills in the texts
 * and, when ads are enabled for the player, first tries a reward ad: when the ad callback fires,
 * the reward is paid directly without showing the menu, while no available ad shows the menu for
 * collection by hand. Collect adds the reward and, after the menu hides, may show a rating prompt
 * once per player after a configured number of app boots; every path ends by opening the game-over
 * menu.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using Cydalor.Core.Analytics;
using Cydalor.Core.UI;
using Cydalor.Core.Ads;

public class GoalMenu : UIMenu
{
    /// <summary>
    /// Static instance set in Awake, holding whichever instance awoke last.
    /// </summary>
    public static GoalMenu Main;

    public tk2dTextMesh previousGoalText;
    public tk2dTextMesh nextGoalText;
    public tk2dTextMesh goalRewardText;

    /// <summary>
    /// The goal whose reward Collect pays; it is set in ShowGoalMenu, so Collect depends on that
    /// call having been made first.
    /// </summary>
    private Goal passedGoal;

    protected override void Awake()
    {
        base.Awake();
        Main = this;
    }

    public void OnMenuShow()
    {
        MasterAudio.PlaySound("GoalMenuShow3");

        // Music fades to 0.26 over 0.30 seconds; OnMenuHide restores it to 0.41, not to full
        // volume.
        MasterAudio.FadeAllPlaylistsToVolume(0.26f, 0.30f);
    }

    public void OnMenuHide()
    {
        // Un-Dim playlists
        MasterAudio.FadeAllPlaylistsToVolume(0.41f, 0.30f);
    }

    public void ShowGoalMenu(float currentScore, Goal previousGoal, Goal nextGoal)
    {
        previousGoalText.text = string.Format("{0}m", previousGoal.targetScore.ToString());

        // previousGoal is dereferenced without a check, while a null nextGoal blanks the next-goal
        // text.
        if (nextGoal != null)
        {
            nextGoalText.text = string.Format("Next Goal: {0}!", nextGoal.targetScore.ToString());
        }
        else
        {
            nextGoalText.text = string.Empty;
        }

        goalRewardText.text = previousGoal.reward.ToString();
        passedGoal = previousGoal;

        if (PlayerConfig.Get<bool>("AdsEnabled", true)) {
            // The ad callback ignores adRewarded and always preloads the next ad and collects the
            // reward.
            AdManager.Main.ShowAd(AdType.Reward, null, (adRewarded, rewardParams) =>
            {
                AdManager.Main.PreloadAd(AdType.Reward);
                Collect();
            }, () =>
            {
                // Just show the menu
                UIManager.Main.ShowMenu<GoalMenu>();
                AdManager.Main.PreloadAd(AdType.Reward);
            });
        } else
        {
            UIManager.Main.ShowMenu<GoalMenu>();
        }
    }

    public void Collect()
    {
        // The reward is added before any hide: a balance of 100 with a reward of 50 becomes 150.
        Inventory.Crystals += passedGoal.reward;
        System.Action goToBackground = () => {
            int numBootsUntilShowRatingPrompt = AppConfig.Get<int>("General.NumBootsUntilShowRatingPrompt", 3);
            bool playerHasSeenRatingPrompt = PlayerConfig.Get<bool>("PlayerHasSeenRatingPrompt", false);
            int appBootCount = PlayerConfig.Get<int>("AppBootCount", 0);
            // The flag is saved before the prompt is shown, so the prompt appears once; with the
            // default threshold of 3, a boot count of 3 shows it and a count of 2 skips it.
            if (!playerHasSeenRatingPrompt && appBootCount >= numBootsUntilShowRatingPrompt) {
                PlayerConfig.Set<bool>("PlayerHasSeenRatingPrompt", true); 

                // rest of rating prompt code
                string title = AppConfig.Get<string>("General.Rating.PromptTitle", "Rating Prompt Title");
                string msg = AppConfig.Get<string>("General.Rating.PromptMessage", "Rating Prompt Message");
                string yesText = AppConfig.Get<string>("General.Rating.ButtonConfirm", "Yes");
                string noText = AppConfig.Get<string>("General.Rating.ButtonReject", "No");

                Analytics.Main.LogEvent("SawRatingPrompt");

                MessageMenu.Main.ShowMessage(title, msg, yesText, noText, () =>
                {
                    Analytics.Main.LogEvent("AcceptedRatingPrompt");
                    Platform.Main.ShowReviewUI();
                    MessageMenu.Main.HideMessage();
                    UIManager.Main.ShowMenu<GameOverMenu>();
                }, () =>
                {
                    Analytics.Main.LogEvent("RejectedRatingPrompt");
                    MessageMenu.Main.HideMessage();
                    UIManager.Main.ShowMenu<GameOverMenu>();
                });
            } else {
                UIManager.Main.ShowMenu<GameOverMenu>();
            }
        };
        // When the menu is visible the follow-up runs after it hides; on the ad path the menu was
        // never shown, so it runs immediately.
        if (UIManager.Main.GetMenu<GoalMenu>().IsVisible()) {
            UIManager.Main.HideMenu<GoalMenu>(goToBackground);
        } else {
            goToBackground();
        }
    }
}
