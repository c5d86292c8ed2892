using Cydalor.Core.Event;

/// <summary>
/// Raised by GameManager once a spawned player is hooked up.
/// </summary>
public class PlayerSpawnedEvent : EventHelper<PlayerSpawnedEvent> {
    public Player player;
}

/// <summary>
/// Raised by a powerup bar button; GameManager spends one of that type or opens its store.
/// </summary>
public class PowerupUsedEvent : EventHelper<PowerupUsedEvent> {
    public PowerupType type;
}

/// <summary>
/// Raised when a spawned player becomes active.
/// </summary>
public class GameStartedEvent : EventHelper<GameStartedEvent> {
}

/// <summary>
/// Raised after a crash, once the score has been checked.
/// </summary>
public class GameEndedEvent : EventHelper<GameEndedEvent> {
}

/// <summary>
/// Raised when ads are turned off, so ad offers can be hidden.
/// </summary>
public class AdsDisabledEvent : EventHelper<AdsDisabledEvent> {
}
