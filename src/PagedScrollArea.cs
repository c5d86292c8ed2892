/*
 * A tk2d scrollable area that snaps to whole pages. Each frame it averages the last five swipe
 * velocities. After a touch is released and the average falls below a threshold, it eases to the
 * item nearest the area horizontally. It then dispatches a selected event on that item and on
 * itself. When movement resumes from rest it dispatches a deselected event for the current item,
 * and AddItem parents new items into the layout container and grows the content length.
 */
using System.Collections.Generic;

public class ScrollPageSelectedItemEvent : Cydalor.Core.Event.EventHelper<ScrollPageSelectedItemEvent>
{
    public UnityEngine.GameObject item;
}

public class ScrollPageDeselectedItemEvent : Cydalor.Core.Event.EventHelper<ScrollPageDeselectedItemEvent>
{
    public UnityEngine.GameObject item;
}

public class PagedScrollArea : Cydalor.Core.CoreBehaviour
{
    public List<tk2dUILayout> Items = new List<tk2dUILayout>();

    private tk2dUIScrollableArea scrollArea;
    private int selectedIndex;
    /// <summary>
    /// True while settled on an item; cleared by the first measurable motion, which also fires the
    /// deselect event.
    /// </summary>
    private bool atRest = true;
    /// <summary>
    /// Set by a touch and cleared by the next snap, so each touch produces one snap rather than one
    /// per slow frame.
    /// </summary>
    private bool canSnap;
    private Queue<float> swipeVelocities;
    private static float kMinVelocity = 0.15f;
    /// <summary>
    /// Snap time grows with distance at 0.1 s per world unit, so an item 3 units away takes 0.3 s.
    /// </summary>
    private static float kScrollSnapSecondsPerUnit = 0.1f;

    // Awake is called when the script instance is being loaded.
    protected override void Awake()
    {
        base.Awake();

        swipeVelocities = new Queue<float>();
        scrollArea = GetComponentInChildren<tk2dUIScrollableArea>();
    }

    // Update is called once per frame
    public void Update()
    {
        if (scrollArea.isBackgroundButtonDown)
        {
            canSnap = true;

            // Touching cancels any running snap so the finger controls the scroll position.
            StopAllCoroutines();
        }

        swipeVelocities.Enqueue(scrollArea.swipeCurrVelocity);

        // A five-frame window damps single-frame spikes: velocities 0.4, 0.2, 0.1, 0.05 and 0
        // average 0.15, which is not below kMinVelocity.
        while (swipeVelocities.Count > 5)
        {
            swipeVelocities.Dequeue();
        }

        float avgVelocity = 0;
        foreach (float vel in swipeVelocities)
        {
            avgVelocity += vel;
        }
        avgVelocity /= swipeVelocities.Count;

        // Check if we're no longer swiping -- snap to the closest item
        if (UnityEngine.Mathf.Abs(avgVelocity) < kMinVelocity && !scrollArea.isBackgroundButtonDown && canSnap)
        {
            canSnap = false;
            atRest = true;

            // SnapToClosestItem sets selectedIndex through ScrollToItem before the event below
            // reads it.
            SnapToClosestItem();

            // Dispatch event for new selected item
            var item = Items[selectedIndex];
            var itemBehaviour = item.GetComponent<Cydalor.Core.CoreBehaviour>();
            var ev = new ScrollPageSelectedItemEvent() { item = itemBehaviour.gameObject };
            itemBehaviour.GetEventDispatcher().DispatchEvent<ScrollPageSelectedItemEvent>(ev);
            GetEventDispatcher().DispatchEvent<ScrollPageSelectedItemEvent>(new ScrollPageSelectedItemEvent() { item = itemBehaviour.gameObject });
        }

        // Check if we're moving away from a resting state
        if (atRest && UnityEngine.Mathf.Abs(scrollArea.swipeCurrVelocity) > 0.001f)
        {
            // The instantaneous velocity is used here, not the average, so the deselect fires on
            // the first frame of motion; ScrollTo zeroes the velocity when a snap starts.
            atRest = false;

            // Dispatch event saying we're no longer on an item
            var item = Items[selectedIndex];
            var itemBehaviour = item.GetComponent<Cydalor.Core.CoreBehaviour>();
            var ev = new ScrollPageDeselectedItemEvent() { item = itemBehaviour.gameObject };
            itemBehaviour.GetEventDispatcher().DispatchEvent<ScrollPageDeselectedItemEvent>(ev);
            GetEventDispatcher().DispatchEvent<ScrollPageDeselectedItemEvent>(new ScrollPageDeselectedItemEvent() { item = itemBehaviour.gameObject });
        }
    }

    public void SnapToClosestItem()
    {
        var index = -1;
        var closestDistance = UnityEngine.Mathf.Infinity;
        var closestIndex = selectedIndex;

        foreach (var item in Items)
        {
            index++;
            // Only x positions are compared, so the horizontally nearest item wins and ties keep
            // the earlier one.
            var itemPos = new UnityEngine.Vector3(item.transform.position.x, 0);
            var scrollAreaPos = new UnityEngine.Vector3(scrollArea.transform.position.x, 0);
            float dist = UnityEngine.Vector3.Distance(itemPos, scrollAreaPos);
            if (dist < closestDistance)
            {
                closestIndex = index;
                closestDistance = dist;
            }
        }

        ScrollToItem(closestIndex, kScrollSnapSecondsPerUnit * closestDistance);
    }

    public void ScrollToItem(int index, float duration = 1f)
    {
        // Out-of-range indices are clamped to the first or last item before becoming
        // selectedIndex.
        if (index < 0)
        {
            index = 0;
        }
        else if (index > Items.Count - 1)
        {
            index = Items.Count - 1;
        }
        selectedIndex = index;

        // The index becomes a 0 to 1 scroll fraction: with 5 items, index 2 gives 2/4 = 0.5, and a
        // single item always scrolls to 0.
        var pct = Items.Count > 1 ? (float)index / ((float)Items.Count - 1) : 0f;
        ScrollTo(pct, duration);
    }

    public void ScrollTo(float pct, float duration = 1f)
    {
        // Keeps a single scroll animation running, though this also stops any other coroutine on
        // this behaviour.
        StopAllCoroutines();

        scrollArea.swipeCurrVelocity = 0;

        StartCoroutine(_ScrollTo(pct, duration));
    }

    public System.Collections.IEnumerator _ScrollTo(float pct, float duration = 1f)
    {
        var start = scrollArea.Value;
        var t = 0f;
        // Real time is used instead of scaled frame time, so snapping still moves when the time
        // scale is slowed or paused.
        var lastTime = UnityEngine.Time.realtimeSinceStartup;

        while(true)
        {
            float val = Easing.Ease(start, pct, duration, t, EaseType.QuadraticOut);
            float deltaTime = UnityEngine.Time.realtimeSinceStartup - lastTime;
            lastTime = UnityEngine.Time.realtimeSinceStartup;
            t += deltaTime;

            scrollArea.SetScrollPercentWithoutEvent(val);

            if (t >= duration)
            {
                break;
            }

            yield return null;
        }

        // Setting the exact target after the loop keeps the last eased step from leaving the
        // scroll short.
        scrollArea.SetScrollPercentWithoutEvent(pct);
    }

    public void AddItem(tk2dUILayout item)
    {
        // The first item is announced as selected at once, since no swipe has selected it.
        if (Items.Count <= 0)
        {
            var itemBehaviour = item.GetComponent<Cydalor.Core.CoreBehaviour>();
            var ev = new ScrollPageSelectedItemEvent() { item = itemBehaviour.gameObject };
            itemBehaviour.GetEventDispatcher().DispatchEvent<ScrollPageSelectedItemEvent>(ev);
            GetEventDispatcher().DispatchEvent<ScrollPageSelectedItemEvent>(new ScrollPageSelectedItemEvent() { item = itemBehaviour.gameObject });
        }

        Items.Add(item);

        var layoutItem = new tk2dUILayoutItem();
        layoutItem.fixedSize = true;
        item.gameObject.transform.parent = scrollArea.ContentLayoutContainer.transform;

        scrollArea.ContentLayoutContainer.AddLayout(item, layoutItem);
        scrollArea.ContentLength = scrollArea.MeasureContentLength() + 1;
    }
}
