/*
 * LetGoCraneHook destroys this object's hinge joint, freeing the beam from its hook.
 */
using UnityEngine;

public class LevelCraneMetalBeam : MonoBehaviour {

	void LetGoCraneHook () {
		HingeJoint hingeToDestroy = gameObject.GetComponent<HingeJoint>();
		Destroy(hingeToDestroy);
	}
}
