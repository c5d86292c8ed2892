/*
 * StartBoxingClove plays this object's BoxingCloveStart tween and boxRod's ScaleRod tween.
 */
using UnityEngine;

public class BoxingClove : MonoBehaviour {
	public GameObject boxRod;

	void StartBoxingClove () {
		iTweenEvent.GetEvent(gameObject, "BoxingCloveStart").Play();
		iTweenEvent.GetEvent(boxRod, "ScaleRod").Play();
	}
}
