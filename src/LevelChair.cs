using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;

public class LevelChair : MonoBehaviour {
	public AudioClip schirSound;

	private float playerCurrentJumpForce = 0;
	private float playerJumpForceMultiplier = 1.5f;

	void Start() {
		playerJumpForceMultiplier = AppConfig.Get("Player.ChairJumpForceMultiplier", playerJumpForceMultiplier);
	}

	/// <summary>
	/// Boosts the player's jump force for one second each landing.
	/// </summary>
	void OnPlayerLandedOn (RaycastHit hit) {
		StopCoroutine("AddMoreForeForPlayer");
		StartCoroutine("AddMoreForeForPlayer");
		MasterAudio.PlaySound3DAtTransform(schirSound.name, null);
		GetComponent<Animation>().Play("LevelChair_Anim");
	}

	IEnumerator AddMoreForeForPlayer() {
		// The saved value is restored one second after the last landing; a landing within that
		// second restarts the wait and keeps the force saved before the boost.
		if (playerCurrentJumpForce == 0) {
			playerCurrentJumpForce = Player.Main.force;
		}
		Player.Main.force = playerCurrentJumpForce * playerJumpForceMultiplier;
	
		yield return new WaitForSeconds(1.0f);
		Player.Main.force = playerCurrentJumpForce;
		playerCurrentJumpForce = 0;
		StopCoroutine("AddMoreForeForPlayer");
	}
}
