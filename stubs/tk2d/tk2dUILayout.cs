// Stands in for 2D Toolkit's tk2dUILayout and tk2dUILayoutItem: boxes that are laid out side by
// side along x.
using UnityEngine;

public class tk2dUILayout : MonoBehaviour
{
    /// <summary>
    /// The layout's box, relative to its transform.
    /// </summary>
    public Vector3 bMin = Vector3.zero;
    public Vector3 bMax = Vector3.one;

    /// <summary>
    /// Places a child layout just after the rightmost of the other child layouts.
    /// </summary>
    public void AddLayout(tk2dUILayout layout, tk2dUILayoutItem item)
    {
        float right = 0f;
        foreach (Transform child in transform)
        {
            tk2dUILayout other = child.GetComponent<tk2dUILayout>();
            if (other != null && other != layout)
            {
                right = Mathf.Max(right, child.localPosition.x + other.bMax.x);
            }
        }
        Vector3 position = layout.transform.localPosition;
        position.x = right - layout.bMin.x;
        layout.transform.localPosition = position;
    }
}

[System.Serializable]
public class tk2dUILayoutItem
{
    /// <summary>
    /// The item keeps its own size; this layout never resizes items.
    /// </summary>
    public bool fixedSize;
}
