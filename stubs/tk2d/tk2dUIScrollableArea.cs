// Stands in for 2D Toolkit's tk2dUIScrollableArea: a horizontal scroll list whose Value (0..1)
// slides its content container over the content length less the visible length. A drag sets
// isBackgroundButtonDown and swipeCurrVelocity (content units per frame, positive raises Value);
// after release the velocity dies away.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public tk2dUILayout ContentLayoutContainer;
    public float VisibleAreaLength = 1f;
    public bool isBackgroundButtonDown;
    public float swipeCurrVelocity;

    [SerializeField]
    private float contentLength;
    [SerializeField]
    private float percent;

    public float ContentLength
    {
        get { return contentLength; }
        set { contentLength = value; MoveContent(); }
    }

    public float Value
    {
        get { return percent; }
        set { percent = Mathf.Clamp01(value); MoveContent(); }
    }

    public void SetScrollPercentWithoutEvent(float value)
    {
        Value = value;
    }

    /// <summary>
    /// The length along x from the leftmost to the rightmost edge of the container's layouts.
    /// </summary>
    public float MeasureContentLength()
    {
        float left = float.MaxValue, right = float.MinValue;
        foreach (Transform child in ContentLayoutContainer.transform)
        {
            tk2dUILayout layout = child.GetComponent<tk2dUILayout>();
            if (layout != null)
            {
                left = Mathf.Min(left, child.localPosition.x + layout.bMin.x);
                right = Mathf.Max(right, child.localPosition.x + layout.bMax.x);
            }
        }
        return right > left ? right - left : 0f;
    }

    private void Update()
    {
        if (swipeCurrVelocity == 0f)
        {
            return;
        }
        float range = contentLength - VisibleAreaLength;
        if (range > 0f)
        {
            Value = percent + swipeCurrVelocity / range;
        }
        if (!isBackgroundButtonDown)
        {
            swipeCurrVelocity = Mathf.Abs(swipeCurrVelocity) < 0.001f ? 0f : swipeCurrVelocity * 0.9f;
        }
    }

    private void MoveContent()
    {
        Vector3 position = ContentLayoutContainer.transform.localPosition;
        position.x = -percent * Mathf.Max(0f, contentLength - VisibleAreaLength);
        ContentLayoutContainer.transform.localPosition = position;
    }
}
