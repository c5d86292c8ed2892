/*
 * Maps each active touch to an input point keyed by finger id. Each frame it first drops points
 * whose finger has vanished, then creates or updates one point per touch, recording the previous
 * position and button bits so processors can see edges. A touch in its Ended or Canceled phase is
 * still present for one frame with its bits cleared, and processors see that frame as the release.
 * On the next frame its point is removed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System.Collections.Generic;
using System.Linq;

public class InputStateTouch : InputState {
    public override void ProcessInputState() {
        RemoveOldPoints();

        for (int i = 0; i < Input.touchCount; i++) {
            ProcessTouch(Input.touches[i]);
        }
    }

    private void ProcessTouch(Touch touch) {
        InputPoint point = GetInputPointById(touch.fingerId);

        // A new point starts at None, so a touch seen for the first time produces a press edge. A
        // touch that begins and ends within one frame produces no edge.
        if (point == null) {
            point = GetNewPointFromTouch(touch);
            inputPoints.Add(point);
        } else {
            point.AddPreviousPosition(point.position);
        }

        point.position = touch.position;
        point.normalizedPosition = InputPosition.DeviceCoordToScreenCoord(touch.position);
        point.previousInputState = point.inputState;

        if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) {
            point.inputState = InputKey.None;
        } else {
            point.inputState = InputKey.Any | InputKey.Primary;
        }
    }

    private InputPoint GetNewPointFromTouch(Touch touch) {
        return new InputPoint() {
            id = touch.fingerId,
            startPosition = new InputPosition(touch.position),
            inputState = InputKey.None
        };
    }

    private void RemoveOldPoints() {
        if (Input.touchCount == 0) {
            // With no touches, all points go at once, along with their histories and user data.
            inputPoints.Clear();
        } else {
            List<InputPoint> oldInputPoints = new List<InputPoint>();
            foreach (InputPoint point in inputPoints) {
                bool shouldRemove = true;
                for (int i = 0; i < Input.touchCount; i++) {
                    Touch touch = Input.touches[i];
                    if (touch.fingerId == point.id) {
                        shouldRemove = false;
                        break;
                    }
                }
                if (shouldRemove) {
                    oldInputPoints.Add(point);
                }
            }

            // The list is replaced rather than edited, so a list obtained earlier from
            // GetInputPoints no longer reflects the points that were kept.
            inputPoints = inputPoints.Except(oldInputPoints).ToList();
        }
    }
}
