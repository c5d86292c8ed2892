using System;
using Cydalor.Core;
using Cydalor.Core.Event;

/// <summary>
/// Counts collected brains towards the next player level. The level and the brains towards it are
/// kept in PlayerConfig; each level's brains and reward come from the app config's PlayerLevels,
/// whose last entry repeats past the end.
/// </summary>
public class PlayerLevelService : Service<PlayerLevelService>
{
	private EventHandle<CollectedBrainsEvent> _collectedBrainsHandle;

	protected override void OnEnable() {
		base.OnEnable();
		_collectedBrainsHandle = GetContext().GetEventDispatcher().Subscribe<CollectedBrainsEvent>(OnCollectedBrains);
	}

	protected override void OnDisable() {
		base.OnDisable();
		GetContext().GetEventDispatcher().Unsubscribe<CollectedBrainsEvent>(_collectedBrainsHandle);
	}

	public PlayerLevelRequirements GetNextLevelRequirements() {
		return new PlayerLevelRequirements() {
			BrainsRequired = GetLevelConfig(GetLevel()).Get<int>("BrainsRequired")
		};
	}

	public int GetCurrentBrainsAmount() {
		return PlayerConfig.Get<int>("PlayerLevel-Brains", 0);
	}

	/// <summary>
	/// The reward of the level reached last. An item reward with nothing left to unlock gives its
	/// amount of brains instead.
	/// </summary>
	public PlayerReward GetRewardForCurrentLevel() {
		Config cfg = GetLevelConfig(GetLevel() - 1);
		PlayerReward reward = new PlayerReward() {
			type = (PlayerReward.RewardType)Enum.Parse(typeof(PlayerReward.RewardType), cfg.Get<string>("Reward")),
			amount = cfg.Get<int>("Amount", 0)
		};

		if (reward.type != PlayerReward.RewardType.Brains) {
			reward.unlockable = GetContext().GetService<UnlockablesService>().GetRandomUnlockableItem(reward.type);
			if (reward.unlockable == null) {
				reward.type = PlayerReward.RewardType.Brains;
			}
		}
		return reward;
	}

	/// <summary>
	/// Raises the level without touching the brains; the caller decides whether it is a level up.
	/// </summary>
	public void IncrementLevel() {
		PlayerConfig.Set<int>("PlayerLevel", GetLevel() + 1);
	}

	private int GetLevel() {
		return PlayerConfig.Get<int>("PlayerLevel", 0);
	}

	private Config GetLevelConfig(int level) {
		Config[] levels = AppConfig.Get<Config[]>("PlayerLevels");
		return levels[Math.Min(level, levels.Length - 1)];
	}

	/// <summary>
	/// Brains past the requirement carry over to the next level.
	/// </summary>
	private void OnCollectedBrains(CollectedBrainsEvent evt) {
		int brains = GetCurrentBrainsAmount() + evt.Amount;
		int required = GetNextLevelRequirements().BrainsRequired;
		bool leveledUp = brains >= required;
		if (leveledUp) {
			brains -= required;
			IncrementLevel();
		}
		PlayerConfig.Set<int>("PlayerLevel-Brains", brains);

		if (leveledUp) {
			GetContext().GetEventDispatcher().DispatchEvent(new LeveledUpEvent() { NewLevel = GetLevel() });
		}
		GetContext().GetEventDispatcher().DispatchEvent(new BrainsLevelIncremented() { Delta = evt.Amount, Total = brains });
	}
}
