/// <summary>
/// The player's vertical direction of travel.
/// </summary>
public enum Direction {
    Up,
    Down
}
