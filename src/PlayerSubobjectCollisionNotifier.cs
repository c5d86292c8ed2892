using UnityEngine;

/// <summary>
/// Sits on a body part of the player, or of its pogo, and tells the player when that part hits an
/// obstacle. Ground (tagged "Ground") and the player's own parts are not obstacles.
/// </summary>
public class PlayerSubobjectCollisionNotifier : MonoBehaviour {
    public delegate void OnObstacleCollisionDelegate(Collision collision);

    public OnObstacleCollisionDelegate onObstacleCollisionDelegate = delegate(Collision a) { };

    private void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.tag != "Ground" && collision.gameObject.GetComponentInParent<Player>() != GetComponentInParent<Player>()) {
            onObstacleCollisionDelegate(collision);
        }
    }
}
