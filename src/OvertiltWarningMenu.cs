using UnityEngine;
using Cydalor.Core.UI;
using Cydalor.Core.Event;

/// <summary>
/// Pausing warning about tilting too far; Close resumes the game.
/// </summary>
public class OvertiltWarningMenu : UIMenu
{
    public tk2dTextMesh overleanMessage;

    /// <summary>
    /// The last time we showed an overlean message
    /// </summary>
    private float lastOverleanMessageShownTime = 0;

    protected override void Start()
    {
        base.Start();
        overleanMessage.text = AppConfig.Get<string>("Gameplay.OverleanTutorialMessage", "Do NOT hold too long!\nYou will overlean and crash!");
    }

    /// <summary>
    /// Whether it is OK to show an overlean message. This is true if no message is currently showing,
    /// and we haven't shown one within the last second
    /// </summary>
    /// <returns>Whether it is OK to show an overlean message</returns>
    public bool CanShowOverleanMessage()
    {
        if (isVisible)
        {
            return false;
        }

        // Strictly more than one second since the last close; e.g. closed at 10.0, allowed again
        // only after 11.0.
        return (Time.time - lastOverleanMessageShownTime) > 1;
    }

    public void Close()
    {
        // The time is taken on close, not on show, so the one-second gap runs from when the player
        // dismissed it.
        lastOverleanMessageShownTime = Time.time;
        UIManager.Main.HideMenu<OvertiltWarningMenu>();
        GameManager.Main.UnPauseGame();
    }
}
