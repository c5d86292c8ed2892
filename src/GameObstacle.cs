/*
 * Reacts to hits on an obstacle with sounds and particle effects. Hard collisions can smash
 * destructible obstacles, and a pogo landing can smash them if smashWithPogo is set. An optional
 * timer removes the obstacle after a set number of seconds. A smash shows the smash effect,
 * disables the collider and renderer at once, and destroys both the obstacle and the effect once
 * the effect's particle lifetime has passed. Melon smashes are counted in PlayerConfig toward
 * achievements.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class GameObstacle : MonoBehaviour
{
	public AudioClip impactAudio;
	public AudioClip soundToPlayOnPogoTrigger;

	public bool isDestructable;
	public GameObject smashedParticleEffect;
	public AudioClip smashAudio;
	public float destructableForce = 20;
	public GameObject impactParticleEffect;
	public GameObject pogoTriggerParticleEffect;
	public bool smashWithPogo;
	public bool destroyAfterSeconds;
	public float howManySecondsToWait = 30;
	public float smashAudioVolume = 1f;

	void Start()
	{
		if(destroyAfterSeconds)
		{
			StartCoroutine("DestroyObject");
		}
	}
	
	/// <summary>
	/// Handles a player landing on the obstacle, with the hit point used to place the pogo effect.
	/// </summary>
	void OnPlayerLandedOn(RaycastHit hit)
	{
        // Melons are recognised by the name of the smash effect. The count is persisted, and every
        // smash past 25 or 100 logs the matching achievement again.
        if (smashWithPogo && isDestructable && smashedParticleEffect != null && smashedParticleEffect.name == "Melon_Smash")
        {
            Debug.Log("SMASHED MELON");

            //accumulate number of melons smashed
            int numMelonsSmashed = PlayerConfig.Get<int>("NumMelonsSmashed", 0);

            numMelonsSmashed += 1;

            PlayerConfig.Set<int>("NumMelonsSmashed", numMelonsSmashed);

            if (numMelonsSmashed > 25)
            {
                SocialGameServices.Main.LogAchievement("SmashMelon1");
            }

            if (numMelonsSmashed > 100)
            {
                SocialGameServices.Main.LogAchievement("SmashMelon2");
            }
        }

		if(pogoTriggerParticleEffect)
		{
			GameObject newPogoTriggerParticleEffect = (GameObject) Instantiate(pogoTriggerParticleEffect, hit.point, transform.rotation);
			// Shares the obstacle's parent rather than being its child, so destroying the obstacle
			// does not remove the effect.
			newPogoTriggerParticleEffect.transform.parent = transform.parent;
			
			// The prefab's particle lifetime sets how long the spawned effect lives.
			float destroyTime = pogoTriggerParticleEffect.GetComponent<ParticleSystem>().startLifetime;
			Destroy(newPogoTriggerParticleEffect, destroyTime);
		}

		if(soundToPlayOnPogoTrigger)
		{
			MasterAudio.PlaySound3DAtTransform(soundToPlayOnPogoTrigger.name, transform);
		}
		
		if(smashWithPogo && smashedParticleEffect && isDestructable)
		{
			GameObject newSmashedParticleEffect = (GameObject) Instantiate(smashedParticleEffect, transform.position, transform.rotation);
			newSmashedParticleEffect.transform.parent = transform.parent;
			
			float destroyTime = smashedParticleEffect.GetComponent<ParticleSystem>().startLifetime;
			
			// Hidden and non-colliding at once, while destruction waits for the effect lifetime.
			gameObject.GetComponent<Collider>().enabled = false;
			gameObject.GetComponent<Renderer>().enabled = false;
			Destroy(gameObject, destroyTime);
			Destroy(newSmashedParticleEffect, destroyTime);
			
			if(smashAudio)
			{
				MasterAudio.PlaySound3DAtTransform(smashAudio.name, transform, smashAudioVolume);
			}
		}
	}
	
	void OnCollisionEnter(Collision collision) 
	{	
		// Only impacts faster than 10 make a sound, and volume scales with speed. Example: 15
		// gives a volume of 1.5.
		if (collision.relativeVelocity.magnitude > 10 && impactAudio != null)
        {
			MasterAudio.PlaySound3DAtTransform(impactAudio.name, transform, (collision.relativeVelocity.magnitude)/10);

			if(impactParticleEffect)
			{
				// The effect goes at the first contact point.
				ContactPoint contact = collision.contacts[0];
				Vector3 position = contact.point;

				GameObject newImpactParticleEffect = (GameObject) Instantiate(impactParticleEffect, position, transform.rotation);
				newImpactParticleEffect.transform.parent = transform.parent;
				
				float destroyTime = impactParticleEffect.GetComponent<ParticleSystem>().startLifetime;
				Destroy(newImpactParticleEffect, destroyTime);
			}
		}
		
		// A separate check from the sound: only speeds above destructableForce smash the obstacle.
		if(smashedParticleEffect && isDestructable)
		{
			if (collision.relativeVelocity.magnitude > destructableForce)
			{
				GameObject newSmashedParticleEffect = (GameObject) Instantiate(smashedParticleEffect, transform.position, transform.rotation);
				newSmashedParticleEffect.transform.parent = transform.parent;
				
				float destroyTime = smashedParticleEffect.GetComponent<ParticleSystem>().startLifetime;
				
				gameObject.GetComponent<Collider>().enabled = false;
				gameObject.GetComponent<Renderer>().enabled = false;
				Destroy(gameObject, destroyTime);
				Destroy(newSmashedParticleEffect, destroyTime);
				
				if(smashAudio)
				{
					MasterAudio.PlaySound3DAtTransform(smashAudio.name, transform, smashAudioVolume);
				}
			}
		}
	}

 	IEnumerator DestroyObject()
	{
		yield return new WaitForSeconds(howManySecondsToWait);

		// With a smash effect, removal matches a smash; without one, the obstacle goes at once.
		// Destroy takes effect after the frame, so the lines below still run.
		if(smashedParticleEffect != null)
		{
			GameObject newSmashedParticleEffect = (GameObject) Instantiate(smashedParticleEffect, transform.position, transform.rotation);
			newSmashedParticleEffect.transform.parent = transform.parent;
			
			float destroyTime = smashedParticleEffect.GetComponent<ParticleSystem>().startLifetime;
			
			gameObject.GetComponent<Collider>().enabled = false;
			gameObject.GetComponent<Renderer>().enabled = false;
			Destroy(newSmashedParticleEffect, destroyTime);
			Destroy(gameObject, destroyTime);
		}
		else
		{
			Destroy(gameObject);
		}
		
		if(smashAudio)
		{
			MasterAudio.PlaySound3DAtTransform(smashAudio.name, transform, smashAudioVolume);
		}

		if(GetComponent<ConstantForce>())
		{
			Destroy(gameObject.GetComponent<ConstantForce>());
		}
	}
}
