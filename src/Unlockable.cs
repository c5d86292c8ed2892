/*
 * Config-backed store items. Unlockable reads its fields once in the constructor, and its Locked
 * and Active values are recomputed from PlayerConfig on every read, so unlocking or equipping
 * takes effect without rebuilding the object. The player, pogo and accessory subclasses each
 * report Active by comparing their Id with the id saved under their PlayerDef key.
 * UnlockablePowerup implements IUnlockable directly: it is always locked, so it can be bought
 * repeatedly, and it is never active.
 */
using System;
using UnityEngine;

public class Unlockable : IUnlockable
{
	private Config _cfg;

	public Unlockable(Config cfg)
	{
		_cfg = cfg;

		// read in all standard properties
		this.Id = cfg.Get<string>("Id");
		this.Name = cfg.Get<string>("Name");
		this.Description = cfg.Get<string>("Description");
		this.SubDescription = cfg.Get<string>("SubDescription");
		this.Cost = cfg.Get<int>("Cost", 0);
		this.SpriteName = cfg.Get<string>("Sprite");
		this.PrefabName = cfg.Get<string>("Prefab");
		this.CanBeUnlocked = cfg.Get<bool>("CanBeUnlocked", true);
	}

	public string Id { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
	public string SubDescription { get; set; }
	public int Cost { get; set; }
	public string SpriteName { get; set; }
	public string PrefabName { get; set; }

	public bool Locked
	{
		// For an Id X, the key is "X-Locked"; when nothing has been saved under it, the item's
		// config "Locked" value is used, and that defaults to true.
		get { return PlayerConfig.Get<bool>(Id + "-Locked", _cfg.Get<bool>("Locked", true)); }
	}

	public bool CanBeUnlocked { get; set; }

	public virtual bool Active
	{
		get { return false; }
		set { /* no op */}
	}
}

// ===================================================================

public class UnlockablePlayer : Unlockable
{
	public UnlockablePlayer(Config cfg) : base(cfg)
	{
	}

	public override bool Active
	{
		// With no saved id, defaultPlayer counts as equipped, so that player shows as active on a
		// fresh profile.
		get { return PlayerConfig.Get<string>("PlayerDef-PlayerId", UnlockablesService.defaultPlayer).Equals(Id); }
		set { /* no op */}
	}

}

// ===================================================================

public class UnlockablePogo : Unlockable
{
	public UnlockablePogo(Config cfg) : base(cfg)
	{
		GivesExtraLife = cfg.Get<bool>("GivesExtraLife", false);
	}

	public bool GivesExtraLife { get; set; }

	public override bool Active
	{
		get { return PlayerConfig.Get<string>("PlayerDef-PogoId", UnlockablesService.defaultPogo).Equals(Id); }
		set { /* no op */}
	}
}

// ===================================================================

public class UnlockableAccessory : Unlockable
{
	public AccessorySlot Slot;

	public UnlockableAccessory(Config cfg) : base(cfg)
	{
		// A missing Slot falls back to "Hat"; "Hat" and "Backpack" match the enum names, "Goggles"
		// maps to Eyeware, and any other text leaves Slot at its default value.
		string accessoryType = cfg.Get<string>("Slot", "Hat");
		if (AccessorySlot.Hat.ToString().Equals(accessoryType)) {
			Slot = AccessorySlot.Hat;
		} else if ("Goggles".Equals(accessoryType)) {
			Slot = AccessorySlot.Eyeware;
		} else if (AccessorySlot.Backpack.ToString().Equals(accessoryType)) {
			Slot = AccessorySlot.Backpack;
		}
	}

	public override bool Active
	{
		get {
			if (AccessorySlot.Hat == Slot) {
				// The null default means no accessory counts as active in a slot where nothing has
				// been saved; string == compares by value.
				return PlayerConfig.Get<string>("PlayerDef-HatId", null) == Id;
			} else if (AccessorySlot.Eyeware == Slot) {
				return PlayerConfig.Get<string>("PlayerDef-GogglesId", null) == Id;
			} else if (AccessorySlot.Backpack == Slot) {
				return PlayerConfig.Get<string>("PlayerDef-BackpackId", null) == Id;
			} else {
				return false; //no op
			}
		}
		set { /* no op */}
	}
}

// ================================================================

public class UnlockablePowerup : IUnlockable
{
	public UnlockablePowerup(Config cfg) {
		Id = cfg.Get<string>("Id");
		Name = cfg.Get<string>("Name");
		Description = cfg.Get<string>("Description");
		SubDescription = cfg.Get<string>("SubDescription");
		this.Cost = cfg.Get<int>("Cost", 0);
		this.SpriteName = cfg.Get<string>("Sprite");

		// Type text other than these three leaves PowerupType at its default value.
		string type = cfg.Get<string>("Type");
		if (type == "Headstart") {
			this.PowerupType = global::PowerupType.HeadStart;
		} else if (type == "Highjump") {
			this.PowerupType = global::PowerupType.HighJump;
		} else if (type == "Multiplier") {
			this.PowerupType = global::PowerupType.Multiplier;
		}

		// The number of powerups added per purchase, which defaults to 1.
		Quantity = cfg.Get<int>("Quantity", 1);
	}

	public string Id { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
	public string SubDescription { get; set; }
	public int Cost { get; set; }
	public int Quantity { get;set; }	
	public string SpriteName { get; set; }
	public string PrefabName { get { return null; } set {} }
	
	public PowerupType PowerupType { get; set; }

	public bool Locked { get { return true; } set {} } // powerups can always be purchased
	
	public bool CanBeUnlocked { get { return false; } set {} } // power ups cannot be aquired via daily gift
	
	public bool Active { get { return false; } set {} } // powerups cannot be active

}
