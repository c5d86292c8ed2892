/*
 * Fires copies of a rigidbody from a target transform at a fixed interval once started. Each shot
 * is pushed along its negative local x axis and plays a 3D sound. The copy is destroyed two
 * seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class TennisMachine : MonoBehaviour {
	public GameObject targerWhereToShoot;
	
	public Rigidbody whatToShoot;
	
	/// <summary>
	/// Applied as a force in a single call, not as a velocity.
	/// </summary>
	public float tennisBallVelocity = 10000;
	
	public float howManyToShoot = 5;
	
	public float delayBeforeFirstShoot = 1;
	
	public float shootInterval = 1;
	
	public AudioClip playSoundOnShoot;
	
	Rigidbody clone;
	
	
	
	void StartTennisMachine()
	{
		StartCoroutine("TimeTheShooting");
	}

	IEnumerator TimeTheShooting()
	{
		

		yield return new WaitForSeconds (delayBeforeFirstShoot);
		// The count is a float that drops by one per shot, so a value of 5 fires five shots and
		// 2.5 fires three. The field itself counts down, so starting the machine again after it
		// finishes fires nothing.
		while (howManyToShoot > 0)
		{
			


			//instantiate clone, direction
			clone = Instantiate(whatToShoot, targerWhereToShoot.transform.position, targerWhereToShoot.transform.rotation) as Rigidbody;
			// Shots are parented to the scene root of this object, not to the machine.
			clone.transform.parent = transform.root;
			
			//shoot
			clone.AddRelativeForce(-tennisBallVelocity,0,0);


			MasterAudio.PlaySound3DAtTransform (playSoundOnShoot.name, null);
			
			
			howManyToShoot--;
			
			DestroyClone();

			

			yield return new WaitForSeconds (shootInterval);
			
		}

		

	}
	
	/// <summary>
	/// Destroys the most recent clone after two seconds, which runs before the next shot replaces
	/// the field.
	/// </summary>
	void DestroyClone()
	{
		Destroy(clone.gameObject, 2);
		
		
	}
}
