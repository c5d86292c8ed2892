using Cydalor.Core;

/// <summary>
/// Keeps how many of each powerup type the player owns, in PlayerConfig.
/// </summary>
public class PowerupService : Service<PowerupService>
{
	public int GetPowerupQuantity(PowerupType type) {
		return PlayerConfig.Get<int>("Powerups-" + type, 0);
	}

	public void AddPowerups(PowerupType type, int amount) {
		PlayerConfig.Set<int>("Powerups-" + type, GetPowerupQuantity(type) + amount);
	}

	public void RemovePowerups(PowerupType type, int amount) {
		AddPowerups(type, -amount);
	}
}
