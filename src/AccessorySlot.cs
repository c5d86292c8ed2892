/// <summary>
/// Where an accessory is worn on the player.
/// </summary>
public enum AccessorySlot {
    Hat,
    Eyeware,
    Backpack
}
