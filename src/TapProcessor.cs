/*
 * Recognises taps per point. The press edge stores the subscribed target, normalised position and
 * time in the point's user data. The release edge builds an event with the travel distance and
 * hold time. The event goes to the press target only if the same object is on top at release;
 * otherwise it is dispatched with no target. Listener filters then decide by distance, duration
 * and button.
 */
using UnityEngine;


public class TapProcessor : InputProcessor<TapListener, TapEvent> {
    private const string TARGET_ON_DOWN_KEY = "tap.targetOnDown";
    private const string DOWN_POSITION_KEY = "tap.downPosition";
    private const string DOWN_TIME_KEY = "tap.downTime";

    /// <summary>
    /// This flag is processor-wide rather than per point. CancelAll suppresses the pending release
    /// of every point until some point is pressed again.
    /// </summary>
    private bool cancelTap;

    protected override void ProcessPoint(TapListener listener, InputPoint point) {
        if (point.IsInputDown(InputKey.Any) && !point.WasInputDown(InputKey.Any)) {
            point.SetValue(TARGET_ON_DOWN_KEY, point.GetTopTarget());
            point.SetValue(DOWN_POSITION_KEY, point.normalizedPosition);
            point.SetValue(DOWN_TIME_KEY, Time.time);
            cancelTap = false;
        } else if (!point.IsInputDown(InputKey.Any) && point.WasInputDown(InputKey.Any) && !cancelTap) {
            GameObject newTarget = point.GetTopTarget();
            GameObject oldTarget = point.GetValue<GameObject>(TARGET_ON_DOWN_KEY);

            if (oldTarget != newTarget) {
                newTarget = null;
            }

            TriggerEvent(newTarget, point);
        }
    }

    public override void CancelAll() {
        base.CancelAll();
        cancelTap = true;
    }

    protected override bool DoesEventMatchListener(TapListener listener, TapEvent evt) {
        if (listener.moveTolerance > 0 && evt.distanceMoved > listener.moveTolerance) {
            return false;
        }

        // A limit of zero or less disables that check. Example: with maxTapDuration set to 0.3, a
        // 0.45-second hold is rejected.
        if ((listener.maxTapDuration > 0 && evt.tapDuration > listener.maxTapDuration) || (listener.minTapDuration > 0 && evt.tapDuration < listener.minTapDuration)) {
            return false;
        }

        // Tested against the bits held before release, since inputState is already clear on the
        // release frame.
        if ((evt.previousInputState & listener.keyMask) == 0) {
            return false;
        }

        return true;
    }

    private void TriggerEvent(GameObject target, InputPoint point) {
        float downTime = point.GetValue<float>(DOWN_TIME_KEY);
        Vector2 downPosition = point.GetValue<Vector2>(DOWN_POSITION_KEY);
        
        TapEvent evt = new TapEvent();
        evt.previousInputState = point.previousInputState;
        evt.inputState = point.inputState;
        // Straight-line distance from press to release in normalised units, ignoring the path in
        // between.
        evt.distanceMoved = Vector2.Distance(point.normalizedPosition, downPosition);
        evt.tapDuration = Time.time - downTime;
        evt.point = point;
        Dispatch(evt, target);
    }
}
