/*
 * Acts as a one-shot button that changes its sprite, plays a sound and sends a message to a
 * listener, then disables its own collider.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class LevelRedButton : MonoBehaviour {
	
	
	public AudioClip soundToPlay;
	
	public GameObject messageListener;
	
	public string messageToSend;

	public bool isGreenButton;

	tk2dSprite mySprite;
	// Use this for initialization
	void Start () {
		mySprite = GetComponent<tk2dSprite> ();


		// Green buttons start on a different sprite id than the one set in the editor.
		if (isGreenButton) {
			mySprite = GetComponent<tk2dSprite> ();
			mySprite.spriteId = 70;
		}
		
	}
	void OnPlayerLandedOn(RaycastHit hit)
	{
		
		// A landing only counts when the hit collider is tagged RedButton. Any collision triggers
		// the button with no tag check.
		if (hit.collider.gameObject.tag == "RedButton")
		{
			
			if (isGreenButton) {
				mySprite.spriteId = 92;
			} else {
				mySprite.spriteId = 88;
			}
			MasterAudio.PlaySound(soundToPlay.name);
			messageListener.SendMessage(messageToSend);
			
			// Disabling the collider stops both triggers from firing again.
			GetComponent<Collider>().enabled = false;

			
		}
	}
	
	void OnCollisionEnter(Collision other)
	{
		if (isGreenButton) {
			mySprite.spriteId = 92;
		} else {
			mySprite.spriteId = 88;
		}
		MasterAudio.PlaySound(soundToPlay.name);
		messageListener.SendMessage(messageToSend);
		
		GetComponent<Collider>().enabled = false;
		
	}
	
	
	
	
}
