using UnityEngine;

/// <summary>
/// A drag runs from a press to its release. Every frame the point moves while held, an event goes
/// to the object under the press, or globally when nothing was hit.
/// </summary>
public class DragProcessor : InputProcessor<DragListener, DragEvent> {
    private const string TARGET_ON_DOWN_KEY = "drag.targetOnDown";

    protected override void ProcessPoint(DragListener listener, InputPoint point) {
        if (point.ClickedDown(InputKey.Any)) {
            point.SetValue(TARGET_ON_DOWN_KEY, point.GetTopTarget());
        } else if (point.IsInputDown(InputKey.Any) && point.previousPositions.Count > 0) {
            // The newest previous position is last frame's.
            Vector2 delta = point.normalizedPosition - point.previousPositions[0].normalizedPosition;
            if (delta == Vector2.zero) {
                return;
            }

            DragEvent evt = new DragEvent();
            evt.delta = delta;
            evt.buttons = point.inputState;
            Dispatch(evt, point.GetValue<GameObject>(TARGET_ON_DOWN_KEY));
        }
    }

    protected override bool DoesEventMatchListener(DragListener listener, DragEvent evt) {
        if ((evt.buttons & listener.keyMask) == 0) {
            return false;
        }

        return true;
    }
}
