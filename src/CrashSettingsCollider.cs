/*
 * Copies the stored enabled and trigger flags onto this object's Collider when Apply is called.
 */
using UnityEngine;

public class CrashSettingsCollider : CrashSettings {

	public bool Trigger;
	public bool ColliderEnabled=true;
	
	private Collider collider;
	
	private void Start()
	{
		collider = GetComponent<Collider>();	
	}

	/// <summary>
	/// Start must have run first and found a Collider; otherwise the collider field is still null.
	/// </summary>
	public override void Apply()
	{
		collider.enabled = ColliderEnabled;
		collider.isTrigger = Trigger;
	}
}
