/// <summary>
/// Holds the number of brains a player level requires.
/// </summary>
public class PlayerLevelRequirements {
  public int BrainsRequired;
}
