/*
 * Marker whose passed flag is set by the checkpoint manager; in the editor it draws a one-unit
 * cross along all three axes at its position.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    public bool passed = false;

    void OnDrawGizmos()
    {
        float lineSize = 0.5f;

        Gizmos.color = Color.white;
        Gizmos.DrawLine(transform.position - (Vector3.up * lineSize), transform.position + (Vector3.up * lineSize));
        Gizmos.DrawLine(transform.position - (Vector3.left * lineSize), transform.position + (Vector3.left * lineSize));
        Gizmos.DrawLine(transform.position - (Vector3.forward * lineSize), transform.position + (Vector3.forward * lineSize));
    }
}
