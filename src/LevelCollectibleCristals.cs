/*
 * When any collider enters its trigger, the crystal is reparented under the scene object named
 * Level_Balance.
 */
using UnityEngine;

public class LevelCollectibleCristals : MonoBehaviour {
	private Transform levelBalance;

	void Start () {
		levelBalance = GameObject.Find("Level_Balance").transform;
	}
	
	void OnTriggerEnter(Collider other) {
		GetComponent<Transform>().parent = levelBalance;
		MoveTheCristalToBalance();
	}

	void MoveTheCristalToBalance() {
	}
}
