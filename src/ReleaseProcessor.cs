/*
 * Reports the frame on which a point's last button goes up. It targets the subscribed object under
 * the point at release, not the one under it at press.
 */
using UnityEngine;

public class ReleaseProcessor : InputProcessor<ReleaseListener, ReleaseEvent> {
    protected override void ProcessPoint(ReleaseListener listener, InputPoint point) {
        if (!point.IsInputDown(InputKey.Any) && point.WasInputDown(InputKey.Any)) {
            GameObject target = point.GetTopTarget();
            ReleaseEvent evt = new ReleaseEvent();
            evt.position = point.position;
            // This holds every bit set on the previous frame, so a listener's keyMask matches if
            // any of its keys was held just before release.
            evt.buttonsReleased = point.previousInputState;
            Dispatch(evt, target);
        }
    }

    protected override bool DoesEventMatchListener(ReleaseListener listener, ReleaseEvent evt) {
        if ((evt.buttonsReleased & listener.keyMask) == 0) {
            return false;
        }

        return true;
    }
}
