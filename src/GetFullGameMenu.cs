/*
 * Shows the trial upsell: on show it logs a view, mutes music, dims the screen, and chooses a
 * message by whether the run is over, the trial distance has been passed, or the game was just
 * paused. Closing it, through the buy button or Escape, unpauses the game and then either opens
 * game over, crashes the player when the trial limit is reached, or resumes play.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using Cydalor.Core.Analytics;
using Cydalor.Core.UI;

public class GetFullGameMenu : UIMenu
{
    public tk2dTextMesh trialMessageTextMesh;
    public GameObject dealsButton;
    protected override void Start()
    {
        base.Start();

        if (dealsButton != null) {
            // The deals button is destroyed at start when the offer wall is disabled in config,
            // which defaults to enabled.
            if (!AppConfig.Get<bool>("Ads.Settings.OfferWall.Enabled", true)) {
                Destroy(dealsButton);
            }
        }
    }

    public void OnMenuShow()
    {
        Analytics.Main.LogEvent("ViewedBuyFullGameMenu");

        MasterAudio.PlaySound("MenuShow4");
        // Mute playlists
        MasterAudio.MuteAllPlaylists();
        // Forces a garbage collection on every show.
        System.GC.Collect();
        
        UIManager.Main.ShowMenu<DimmerMenu>();
        UIManager.Main.GetMenu<GameUIMenu>().EnterShowingBoardsState();

        if (trialMessageTextMesh != null) {
            string msg = null;
            // A finished run gets the continue message, and during play the trial-limit or pause
            // message is chosen; a missing config value leaves the text empty.
            if (!GameManager.Main.IsPlaying()) {
                msg = AppConfig.Get<string>("Trial.ContinueMessage");
            } else {
                if (GameManager.Main.HasPassedTrialDistance()) {
                    msg = AppConfig.Get<string>("Trial.ReachedMaxDistanceMessage");
                } else {
                    msg = AppConfig.Get<string>("Trial.PauseMenuMessage");
                }
            }
            trialMessageTextMesh.text = msg ?? string.Empty;
        }
    }

    public void OnMenuHide()
    {
        MasterAudio.PlaySound("MenuHide4", 1, 1f, 0.35f);

        MasterAudio.UnmuteAllPlaylists();
    }

    public void BuyFullGame()
    {
        Analytics.Main.LogEvent("ClickedBuyFullGameButton");
        Platform.Main.OpenMarketplacePage();
        // Opens the marketplace page, then closes exactly as Escape does.
        CloseGetFullGameMenu();
    }

    protected override void Update()
    {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Escape) && !UIManager.Main.GetMenu<MessageMenu>().IsVisible())
        {
            CloseGetFullGameMenu();
        }
    }

    private void CloseGetFullGameMenu()
    {
        // Every follow-up waits for the hide to finish, and the game is unpaused before the branch
        // is chosen.
        UIManager.Main.HideMenu<GetFullGameMenu>(() =>
        {
            GameManager.Main.UnPauseGame();

            if (!GameManager.Main.IsPlaying())
            {
                UIManager.Main.ShowMenu<GameOverMenu>();
            }
            else
            {
                if (GameManager.Main.HasPassedTrialDistance()) {
					// Passing the trial distance ends the run through a crash with the TrialEnded
					// reason.
					Player.Main.Crash(CrashReason.TrialEnded);
				}
                else
                {
                    UIManager.Main.HideMenu<DimmerMenu>();
                }
            }
        });
    }
}
