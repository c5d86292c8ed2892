/*
 * On the first collision, launches a non-kinematic rigidbody up and sideways, with the side chosen
 * by its z rotation.
 */
using UnityEngine;

public class AddSmallExplosionForce : MonoBehaviour
{
    public float forceY = 100;

    public float forceX = 100;

    public bool addVelocityForce = true;

    public bool disableScriptAfterDone = true;

    void OnCollisionEnter(Collision collision)
	{
		if (GetComponent<Rigidbody>() && GetComponent<Rigidbody>().isKinematic == false)
		{
            if (addVelocityForce)
            {
                // Euler z runs 0 to 360, so a slight backward tilt of 350 counts as above 90 and
                // sends the body left. At exactly 90 neither branch sets a velocity.
                if (transform.rotation.eulerAngles.z > 90)
                {
                    GetComponent<Rigidbody>().velocity = new Vector3(-forceX, forceY);
                }
            }

            if (addVelocityForce)
            {
                if (transform.rotation.eulerAngles.z < 90)
                {
                    GetComponent<Rigidbody>().velocity = new Vector3(forceX, forceY);
                }
            }
        }

		// This removes only this component and runs whether or not a velocity was set.
		if(disableScriptAfterDone)
		{
			Destroy(this);
		}
	}

	
}
