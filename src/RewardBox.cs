/*
 * A reward box: PlayUnwrapAnimation sets a shake intensity that Update uses to jitter the box for
 * the given duration. It then snaps the box back, spawns the break effect and plays the win
 * sounds.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using Cydalor.Core.Utility;

public class RewardBox : MonoBehaviour
{
	public GameObject boxBreak;
	public Tween unselectedTween = new Tween();
	private float shakeIntensity;
	private Vector3 originPosition;	
	public void PlayUnselectedAnim()
	{
		this.unselectedTween.Play(base.gameObject);
	}

	public IEnumerator PlayUnwrapAnimation(float duration)
	{
		originPosition = transform.position;
		shakeIntensity = 0.15f;
		MasterAudio.PlaySound("Box_Shake");
		yield return new WaitForSeconds(duration); // delay		
		MasterAudio.StopAllOfSound("Box_Shake");
		shakeIntensity = 0f;
		transform.position = originPosition;
		Instantiate(boxBreak, transform.position, transform.rotation);
		MasterAudio.PlaySoundAndForget("CartonCrash");
		MasterAudio.PlaySound("Reward_Win", 1f, null, 0.2f);
	}

	public void Update()
	{
		if (shakeIntensity > 0)
		{
			// Each frame the box is placed at a new random point within a sphere around
			// originPosition, with a radius of 0.15 while shaking.
			transform.position = originPosition + (UnityEngine.Random.insideUnitSphere * shakeIntensity);
		}
	}
}
