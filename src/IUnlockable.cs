/// <summary>
/// A store item from the catalog. Locked and Active are the player's state, read from PlayerConfig.
/// </summary>
public interface IUnlockable {
    string Id { get; }
    string Name { get; }
    string Description { get; }
    string SubDescription { get; }
    int Cost { get; }
    string SpriteName { get; }
    string PrefabName { get; }
    bool Locked { get; }
    bool CanBeUnlocked { get; }
    bool Active { get; }
}
