/*
 * Turns a kinematic part into a free physics body with the configured mass and drag, and can kick
 * it away when a crash is applied.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CrashSettingsRigidBody : CrashSettings
{
    public float Mass = 1;

    public float Drag;

    public float AngularDrag;

    public bool addCrashForce = true;

    Rigidbody rigidbody;
	
	void Start ()
	{
		rigidbody = GetComponent<Rigidbody>();
	}
	
	/// <summary>
	/// Apply depends on Start having cached the rigidbody.
	/// </summary>
	public override void Apply()
	{
		rigidbody.mass = Mass;
		rigidbody.drag = Drag;
		rigidbody.angularDrag = AngularDrag;
		rigidbody.isKinematic = false;

        if (addCrashForce)
        {
            // If z is 120 the part goes to (-5, 10). If z is exactly 90, the else branch sends it
            // to (5, 10).
            if (transform.rotation.eulerAngles.z > 90)
            {
                rigidbody.velocity = new Vector3(-5, 10, 0);
            }
            else
            {
                rigidbody.velocity = new Vector3(5, 10, 0);
            }
        }
    }
}
