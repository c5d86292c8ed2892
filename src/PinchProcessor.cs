/*
 * Detects a two-finger pinch. It requires exactly two points that have both moved more than the
 * discrete step within the last half second and are heading in roughly opposite directions. It
 * then sends an untargeted event with the current finger gap and its change since last frame, both
 * in normalised units.
 */
using System.Collections.Generic;
using UnityEngine;

public class PinchProcessor : InputProcessor<PinchListener, PinchEvent> {
    private const float MOVEMENT_CHECK_TIME = 0.5f;
    /// <summary>
    /// A dot product below -0.6 between the two unit directions means they are more than about 127
    /// degrees apart.
    /// </summary>
    private const float PINCH_MIN_DOT = -0.6f;

    private float currentPinchDistance;
    private float lastPinchDistance;

    protected override void Process(PinchListener listener, InputState state) {
        List<InputPoint> points = state.GetInputPoints();
        if (points.Count != 2) {
            return;
        }
        InputPoint point0 = points[0];
        InputPoint point1 = points[1];

        if (!point0.HasMovedRecently(MOVEMENT_CHECK_TIME) || !point1.HasMovedRecently(MOVEMENT_CHECK_TIME)) {
            return;
        }

        if (!ArePointsMovingInOppositeDirections(point0, point1)) {
            return;
        }

        currentPinchDistance = Vector2.Distance(point0.normalizedPosition, point1.normalizedPosition);

        PinchEvent evt = new PinchEvent();
        // The delta is against last frame's gap of the same two points, so the first event of a
        // gesture carries only that frame's change.
        lastPinchDistance = Vector2.Distance(point0.previousPositions[0].normalizedPosition, point1.previousPositions[0].normalizedPosition);
        // Example: a gap of 300 units against 290 last frame gives a delta of 10 and direction
        // Out.
        evt.delta = (currentPinchDistance - lastPinchDistance);
        evt.pinchGap = currentPinchDistance;

        // A zero delta is reported as In.
        if (evt.delta > 0) {
            evt.pinchDirection =  PinchDirection.Out;
        } else {
            evt.pinchDirection = PinchDirection.In;
        }

        Dispatch(evt, null);
    }

    private bool ArePointsMovingInOppositeDirections(InputPoint point1, InputPoint point2) {
        Vector2 point1Dir = point1.GetDirection();
        Vector2 point2Dir = point2.GetDirection();
        float dot = Vector2.Dot(point1Dir, point2Dir);
        if (dot < PINCH_MIN_DOT) {
            return true;
        }
        return false;
    }

    protected override bool DoesEventMatchListener(PinchListener listener, PinchEvent evt) {
        // PinchDirection is used as flags, so a listener can accept both directions.
        if ((evt.pinchDirection & listener.pinchDirection) == 0) {
            return false;
        }

        return true;
    }
}
