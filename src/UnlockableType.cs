/// <summary>
/// The catalog groups of UnlockablesService, one per store.
/// </summary>
public enum UnlockableType {
    Player,
    Pogo,
    Accessory,
    Powerup
}
