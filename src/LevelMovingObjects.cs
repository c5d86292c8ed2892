/*
 * Plays sounds for a hinged moving object as it enters and leaves the camera's view. Becoming
 * visible plays a start clip and then, after that clip's length, a loop clip; becoming invisible
 * stops the loop and plays an end clip.
 */
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;

public class LevelMovingObjects : MonoBehaviour {
	public HingeJoint objectToStart;
	public AudioClip startAudio;
	public AudioClip loopAudio;
	public AudioClip endAudio;
	
	void OnBecameVisible() {
		if ((objectToStart != null) && (startAudio != null)) {
			MasterAudio.PlaySound3DAtTransform(startAudio.name, null);
			StartCoroutine("StartLoop");
		}
	}

	IEnumerator StartLoop() {
		if ((loopAudio != null) && (startAudio != null)) {
			yield return new WaitForSeconds(startAudio.length);
			MasterAudio.PlaySound3DAtTransform(loopAudio.name, null);
		}
	}

	void OnBecameInvisible() {
		if ((objectToStart != null) && (loopAudio != null) && (endAudio != null)) {
			JointMotor motorHelper = objectToStart.motor;
			// Stopping the coroutine keeps a pending loop clip from starting after the end clip.
			StopCoroutine("StartLoop");
			motorHelper.targetVelocity = 0;
			MasterAudio.StopAllOfSound(loopAudio.name);
			MasterAudio.PlaySound3DAtTransform(endAudio.name, null);
		}
	}
}
