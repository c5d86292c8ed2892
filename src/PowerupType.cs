/// <summary>
/// The kinds of power-up: a multiplier, a high jump and a head start.
/// </summary>
public enum PowerupType {
    Multiplier,
    HighJump,
    HeadStart
}
