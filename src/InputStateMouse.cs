/*
 * Represents the mouse as a single input point with id 1 that persists across frames. Buttons 0 to
 * 4 map onto InputKey bits and the scroll wheel maps onto scrollDelta.y.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class InputStateMouse : InputState {
    public override void ProcessInputState() {
        InputPoint point = null;

        // The first call creates the point without a history entry. Later calls record last
        // frame's position before it is overwritten.
        if (inputPoints.Count > 0) {
            point = inputPoints[0];
            point.AddPreviousPosition(point.position);
        } else {
            point = new InputPoint();
            point.id = 1;
            point.startPosition = new InputPosition(Input.mousePosition);
            inputPoints.Add(point);
        }

        point.position = Input.mousePosition;
        point.normalizedPosition = InputPosition.DeviceCoordToScreenCoord(Input.mousePosition);
        // Saving the old bits before rebuilding them lets processors detect press and release
        // edges.
        point.previousInputState = point.inputState;
        point.inputState = InputKey.None;
        
        if (Input.GetMouseButton(0)) {
            // Any is set alongside each button's own bit, so listeners masking on Any react to
            // every button.
            point.inputState |= InputKey.Any | InputKey.Primary;
        }
        
        if (Input.GetMouseButton(1)) {
            point.inputState |= InputKey.Any | InputKey.Secondary;
        }
        
        if (Input.GetMouseButton(2)) {
            point.inputState |= InputKey.Any | InputKey.Input3;
        }
        
        if (Input.GetMouseButton(3)) {
            point.inputState |= InputKey.Any | InputKey.Input4;
        }
        
        if (Input.GetMouseButton(4)) {
            point.inputState |= InputKey.Any | InputKey.Input5;
        }
        
        // Only the y component is written; x keeps whatever value it already held.
        scrollDelta.y = Input.GetAxis("Mouse ScrollWheel");
    }
}
