using UnityEngine;

/// <summary>
/// Tells an object when a point comes over it and when the point leaves it for another object or
/// for nothing. The object under each point is kept on the point.
/// </summary>
public class HoverProcessor : InputProcessor<HoverListener, HoverEvent> {
    private const string HOVER_TARGET_KEY = "hover.target";

    protected override void ProcessPoint(HoverListener listener, InputPoint point) {
        GameObject oldTarget = point.GetValue<GameObject>(HOVER_TARGET_KEY);
        GameObject newTarget = point.GetTopTarget();
        if (oldTarget == newTarget) {
            return;
        }

        point.SetValue(HOVER_TARGET_KEY, newTarget);
        if (oldTarget != null) {
            TriggerEvent(oldTarget, false);
        }
        if (newTarget != null) {
            TriggerEvent(newTarget, true);
        }
    }

    private void TriggerEvent(GameObject target, bool isOver) {
        HoverEvent evt = new HoverEvent();
        evt.isOver = isOver;
        Dispatch(evt, target);
    }
}
