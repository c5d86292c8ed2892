/*
 * Keeps the catalogue of unlockable items and the player's equipped loadout. Awake builds one list
 * per category from AppConfig arrays, and every later lookup searches these lists by Id, so calls
 * must come after Awake. The loadout is stored as Id strings in PlayerConfig. GetPlayerDefinition
 * turns those Ids into items, SavePlayerDefinition writes them back, and ActivateItem wraps
 * PlayerDefinition.SetItem between the two. Random picks first choose a category that still has
 * locked items, then an item inside it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Cydalor.Core;

public class UnlockablesService : Service<UnlockablesService>
{
	public const string defaultPlayer = "Hubo";
	public const string defaultPogo = "DefaultPogo";
	public const string defaultHat = null;
	public const string defaultGoggles = "YellowGoggles";
	public const string defaultBackpack = null;

	/// <summary>
	/// Awake fills this with four keys: Player, Pogo, Accessory and Powerup. Indexing any other
	/// UnlockableType throws KeyNotFoundException.
	/// </summary>
	private Dictionary<UnlockableType, List<IUnlockable>> _unlockables = new Dictionary<UnlockableType, List<IUnlockable>>();

	// Player Definition

	public PlayerDefinition GetPlayerDefinition() {

		// The goggles default is written only on the first call. Afterwards goggles are read with
		// a null default, so a loadout saved without goggles stays without them instead of
		// returning to YellowGoggles.
		if (!PlayerConfig.Get("DefaultsSet", false)) {
			PlayerConfig.Set("DefaultsSet", true);
			PlayerConfig.Set("PlayerDef-GogglesId", defaultGoggles);
		}

		string playerId = PlayerConfig.Get<string>("PlayerDef-PlayerId", defaultPlayer);
		string pogoId = PlayerConfig.Get<string>("PlayerDef-PogoId", defaultPogo);
		string hatId = PlayerConfig.Get<string> ("PlayerDef-HatId", defaultHat);
		string gogglesId = PlayerConfig.Get<string> ("PlayerDef-GogglesId", null);
		string backpackId = PlayerConfig.Get<string> ("PlayerDef-BackpackId", defaultBackpack);

		// Player and pogo are required and throw when their stored Id matches no entry. Hat,
		// goggles and backpack are all searched in the Accessory list and stay null when not
		// found.
		IUnlockable player = _unlockables[UnlockableType.Player].Find(u=>u.Id.Equals(playerId));
		if (player == null) {
			throw new MissingReferenceException(string.Format("{0} not found. Player must be set.",playerId));
		}

		IUnlockable pogo = _unlockables[UnlockableType.Pogo].Find(u=>u.Id.Equals(pogoId));
		if (pogo == null) {
			throw new MissingReferenceException(string.Format("{0} not found. Pogo must be set.",pogoId));
		}

		IUnlockable hat = null;
		if (hatId != null) {
			hat = _unlockables[UnlockableType.Accessory].Find(u=>u.Id.Equals(hatId));
		}

		IUnlockable goggles = null;
		if (gogglesId != null) {
			goggles = _unlockables[UnlockableType.Accessory].Find(u=>u.Id.Equals(gogglesId));
		}

		IUnlockable backpack = null;
		if (backpackId != null) {
			backpack = _unlockables[UnlockableType.Accessory].Find(u=>u.Id.Equals(backpackId));
		}

		return new PlayerDefinition() {
			player = player,
			pogo = pogo,
			hat = hat,
			goggles = goggles,
			backpack = backpack
		};

	}

	public IUnlockable GetPromotionalItem() {

		// Passes false, so any locked item qualifies whether or not CanBeUnlocked is set.
		return GetRandomUnlockableItem(PlayerReward.RewardType.Item, false);

	}

	public void ActivateItem(IUnlockable unlockable) {
		// Loads, changes and saves the whole loadout, so the slots SetItem does not touch keep
		// their stored Ids.
		PlayerDefinition pd = GetPlayerDefinition();
		pd.SetItem(unlockable);
		SavePlayerDefinition(pd);
	}

	public void SavePlayerDefinition(PlayerDefinition playerDef) {

		// Player and pogo are dereferenced, so both must be non-null. A null accessory slot
		// removes its key instead of storing a value.
		PlayerConfig.Set("PlayerDef-PlayerId",playerDef.player.Id);
		PlayerConfig.Set("PlayerDef-PogoId",playerDef.pogo.Id);

		if (playerDef.hat == null) {
			PlayerConfig.Unset ("PlayerDef-HatId");
		} else {
			PlayerConfig.Set ("PlayerDef-HatId", playerDef.hat.Id);
		}
			
		if (playerDef.goggles == null) {
			PlayerConfig.Unset ("PlayerDef-GogglesId");
		} else {
			PlayerConfig.Set ("PlayerDef-GogglesId", playerDef.goggles.Id);
		}

		if (playerDef.backpack == null) {
			PlayerConfig.Unset ("PlayerDef-BackpackId");
		} else {
			PlayerConfig.Set ("PlayerDef-BackpackId", playerDef.backpack.Id);
		}
		
		PlayerConfig.Save ();
	}

	public void Unlock(IUnlockable unlockable) {
		// The key is the item's Id plus "-Locked", e.g. "Hubo-Locked".
		PlayerConfig.Set<bool>(unlockable.Id+"-Locked",false);
	}


	// -------------------------------------------------------

	protected override void Awake() {
		base.Awake();

		// Runs after base.Awake. Each list keeps the order of its config array.
		_unlockables[UnlockableType.Player] = CreatePlayers();
		_unlockables[UnlockableType.Pogo] = CreatePogos();
		_unlockables[UnlockableType.Accessory] = CreateAccessories();
		_unlockables[UnlockableType.Powerup] = CreatePowerups();
	}
		

	public List<IUnlockable> GetUnlockables(UnlockableType type) {
		return _unlockables[type];
	}

	private List<IUnlockable> CreatePlayers() {
		var list = new List<IUnlockable>();

		var configs = AppConfig.Get<Config[]>("Unlockables.Players", null);
		foreach(var config in configs) {
			list.Add(new UnlockablePlayer(config));
		}

		return list;
	}

	private List<IUnlockable> CreatePogos() {
		var list = new List<IUnlockable>();

		var configs = AppConfig.Get<Config[]>("Unlockables.Pogos", null);
		foreach(var config in configs) {
			list.Add(new UnlockablePogo(config));
		}

		return list;
	}

	private List<IUnlockable> CreateAccessories() {
		var list = new List<IUnlockable>();

		var configs = AppConfig.Get<Config[]>("Unlockables.Accessories", null);
		foreach(var config in configs) {
			list.Add(new UnlockableAccessory(config));
		}

		return list;
	}

	private List<IUnlockable> CreatePowerups() {
		var list = new List<IUnlockable>();

		var configs = AppConfig.Get<Config[]>("Unlockables.Powerups", null);
		foreach(var config in configs) {
			list.Add(new UnlockablePowerup(config));
		}

		return list;
	}

	// ----------------------------------------------------------------------
	public IUnlockable GetRandomUnlockableItem (PlayerReward.RewardType type, bool onlyCanBeRewarded=true) {

		// Powerups are picked uniformly from the whole list, locked or not.
		if (type == PlayerReward.RewardType.Powerup) {
			var powerups = _unlockables [UnlockableType.Powerup];
			int randomindex = UnityEngine.Random.Range (0, powerups.Count);
			return powerups [randomindex];
		} else if (type == PlayerReward.RewardType.Item) {
			// The category is chosen before the item, so each eligible category is equally likely
			// whatever its size. For example, with three eligible categories, a pogo that is the
			// only locked one is picked one time in three.
			List<IUnlockable> unlockables = GetRandomListOfAvailableItems (onlyCanBeRewarded);
			if (unlockables != null) {

				if (onlyCanBeRewarded) {
					// Uses the same filter that made this category eligible, so the filtered list
					// always has at least one item here.
					unlockables = unlockables.Where (u => u.Locked && u.CanBeUnlocked).ToList ();
				} else {
					unlockables = unlockables.Where (u => u.Locked).ToList ();
				}
			
				int randomindex = UnityEngine.Random.Range (0, unlockables.Count);
				return unlockables [randomindex];
			}
		}
		// Also reached for any other reward type, and when no category has a matching item.
		return null;
	}

	// ----------------------------------------------------------------------
	private List<IUnlockable> GetRandomListOfAvailableItems(bool onlyCanBeRewarded) {

		// Only Accessory, Pogo and Player are considered. Powerups never enter this pick.
		List<UnlockableType> availableTypes = new List<UnlockableType> ();

		if (CanBeUnlockedStill (UnlockableType.Accessory, onlyCanBeRewarded)) {
			availableTypes.Add (UnlockableType.Accessory);
		}

		if (CanBeUnlockedStill (UnlockableType.Pogo, onlyCanBeRewarded)) {
			availableTypes.Add (UnlockableType.Pogo);
		}

		if (CanBeUnlockedStill (UnlockableType.Player, onlyCanBeRewarded)) {
			availableTypes.Add (UnlockableType.Player);
		}

		if (availableTypes.Count <= 0) {
			return null;
		} else {
			
			UnlockableType type = availableTypes[UnityEngine.Random.Range(0,availableTypes.Count)];

			return _unlockables[type];
		}

	}

	// ----------------------------------------------------------------------
	private bool CanBeUnlockedStill(UnlockableType type, bool onlyCanBeRewarded) {
		// With onlyCanBeRewarded, an item counts only if it is both locked and marked
		// CanBeUnlocked.
		if (onlyCanBeRewarded) {
			return _unlockables[type].Any (u => u.Locked && u.CanBeUnlocked);
		} else {
			return _unlockables[type].Any (u => u.Locked);
		}
	}
}
