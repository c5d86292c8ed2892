/// <summary>
/// Why GameManager moves the level back: a fresh run, a continue from the last checkpoint, or a
/// return to the play screen.
/// </summary>
public enum ResetReason {
    Restarted,
    Continued,
    GoToMainMenu
}
