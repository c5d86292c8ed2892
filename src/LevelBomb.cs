/*
 * Blows up a bomb obstacle. Landing on it always crashes the player, while any trigger entry
 * crashes the player only within maxExplosionKillRadius. Either way the bomb hides, spawns its
 * effect, destroys itself after the effect's particle start lifetime, and 0.1 s later plays its
 * sound and pushes nearby rigidbodies.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class LevelBomb : MonoBehaviour {
	public AudioClip explosionSound;
	public GameObject explosionEffect;
	public float maxExplosionKillRadius = 20.0f;

	void OnPlayerLandedOn(RaycastHit hit) {
		Player.Main.Crash(CrashReason.ObstacleExplosion);
		GetComponent<Renderer>().enabled=false;
		// With the collider off, a later trigger or landing cannot set the explosion off a second
		// time.
		GetComponent<Collider>().enabled=false;
		GameObject particleFX = (GameObject)Instantiate(explosionEffect, transform.position, transform.rotation);
		float particleKillDelay = particleFX.GetComponent<ParticleSystem>().startLifetime;
		Destroy(gameObject, particleKillDelay);
		Invoke ("Explosion" , 0.1f);
	}

	void OnTriggerEnter(Collider other) {
		if (Vector3.Distance(Player.Main.transform.position, transform.position) < maxExplosionKillRadius) {
			Player.Main.Crash(CrashReason.ObstacleExplosion);
		}
		GetComponent<Renderer>().enabled=false;
		// With the collider off, a later trigger or landing cannot set the explosion off a second
		// time.
		GetComponent<Collider>().enabled=false;
		GameObject particleFX = (GameObject)Instantiate(explosionEffect, transform.position, transform.rotation);
		float particleKillDelay = particleFX.GetComponent<ParticleSystem>().startLifetime;
		Destroy(gameObject, particleKillDelay);
		Invoke ("Explosion" , 0.1f);
	}

	void Explosion() {
		MasterAudio.PlaySound3DAtTransform(explosionSound.name, null);
		// Apply an explosion force to every rigidbody within the kill radius.
		Vector3 explosionPos = transform.position;
		Collider[] colliders = Physics.OverlapSphere (explosionPos, maxExplosionKillRadius);
		foreach (Collider hit in colliders) {
			if (hit && hit.GetComponent<Rigidbody>()) {
				// Force 2000 fades with distance out to the kill radius; the upwards modifier 3
				// adds lift to the push.
				hit.GetComponent<Rigidbody>().AddExplosionForce(2000, explosionPos, maxExplosionKillRadius, 3.0f);
			}
		}
	}
}
