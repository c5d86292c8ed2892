/*
 * Awake stores the latest instance in the static Main field.
 */
using UnityEngine;

public class BackPack : MonoBehaviour {
	public static BackPack Main = null;
	public Joint playerAttachJoint;

	void Awake() {
		Main = this;
	}
}
