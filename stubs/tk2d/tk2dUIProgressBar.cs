// Stands in for 2D Toolkit's tk2dUIProgressBar: keeps its fill fraction; nothing is rendered.
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
    [SerializeField]
    private float percent;

    public float Value
    {
        get { return percent; }
        set { percent = Mathf.Clamp01(value); }
    }
}
