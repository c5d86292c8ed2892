/// <summary>
/// Describes one reward as a type, an unlockable and an amount.
/// </summary>
public class PlayerReward {
  public enum RewardType {
    Item,
    Brains,
    Powerup
  }

  public RewardType type;
  public IUnlockable unlockable;
  public int amount;
}
