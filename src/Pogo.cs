using UnityEngine;

/// <summary>
/// The pogo stick under the player. It rides in the player's tree with its body kinematic until a
/// crash sets it loose; after each landing its spring lets the rider sink and come back up before
/// the player launches.
/// </summary>
public class Pogo : MonoBehaviour {
    public GameObject pogoBody;
    public float forceMultiplier = 1f;
    // Seconds from touching down to launching again, and how deep the rider sinks meanwhile.
    private const float kCompressionDuration = 0.15f;
    private const float kCompressionDepth = 0.1f;

    private Rigidbody[] riderBodies;
    private float compressionTime;
    private float currentSink;

    public void AttachToPlayer(Rigidbody leftHand, Rigidbody rightHand, Rigidbody leftFoot, Rigidbody rightFoot, Rigidbody ass) {
        riderBodies = new Rigidbody[] { leftHand, rightHand, leftFoot, rightFoot, ass };
        pogoBody.GetComponent<Rigidbody>().isKinematic = true;
    }

    /// <summary>
    /// Called each frame the player is landed. Answers true while the spring is still working and
    /// false on the frame the player should launch, which also readies it for the next landing.
    /// </summary>
    public bool DoPogoBounce() {
        compressionTime += Time.deltaTime;
        float t = Mathf.Clamp01(compressionTime / kCompressionDuration);
        if (t < 1f) {
            SetSink(Mathf.Sin(t * Mathf.PI) * kCompressionDepth);
            return true;
        }

        SetSink(0f);
        compressionTime = 0f;
        return false;
    }

    /// <summary>
    /// Leaves the player's tree and falls as a free body.
    /// </summary>
    public void Detach() {
        transform.parent = null;
        pogoBody.GetComponent<Rigidbody>().isKinematic = false;
    }

    private void SetSink(float sink) {
        Vector3 delta = -transform.up * (sink - currentSink);
        foreach (Rigidbody body in riderBodies) {
            body.transform.position += delta;
        }
        currentSink = sink;
    }
}
