/*
 * Detects a two-finger rotation by measuring how the line between the fingers turns. It requires
 * exactly two points that have both moved recently in roughly opposite directions. It then
 * compares the current finger-to-finger direction with the one from two history entries back and,
 * if the line turned, sends an untargeted event with the signed change and running totals. The
 * totals are processor fields that reset whenever the point count is not two, so they cover one
 * two-finger gesture.
 */
using System.Collections.Generic;
using UnityEngine;

public class TwistProcessor : InputProcessor<TwistListener, TwistEvent> {
    private const float MOVEMENT_CHECK_TIME = 0.5f;
    /// <summary>
    /// A dot product below -0.5 means the directions are more than 120 degrees apart.
    /// </summary>
    private const float TWIST_MIN_DOT = -0.5f;

    private float totalRotation;
    private float totalClockwiseRotation;
    private float totalCounterClockwiseRotation;

    protected override void Process(TwistListener listener, InputState state) {
        List<InputPoint> points = state.GetInputPoints();
        if (points.Count != 2) {
            // The other early returns keep the totals, so they only clear when the number of
            // points differs from two.
            totalRotation = 0;
            totalClockwiseRotation = 0;
            totalCounterClockwiseRotation = 0;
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

        if (point0.previousPositions.Count > 1 && point1.previousPositions.Count > 1) {
            // Index 1 is the position from two calls back, since index 0 holds last frame's
            // position.
            float deltaRotation = SignedAngularGap(point0, point1, point0.previousPositions[1], point1.previousPositions[1]);

            // Changes no larger than float epsilon produce no event.
            if (Mathf.Abs(deltaRotation) > Mathf.Epsilon) {
                TwistEvent evt = new TwistEvent();
                totalRotation += deltaRotation;
                // Negative means clockwise in screen space, where y grows upward.
                if (deltaRotation < 0) {
                    totalClockwiseRotation += Mathf.Abs(deltaRotation);
                    evt.twistDirection = TwistDirection.Clockwise;
                } else {
                    totalCounterClockwiseRotation += Mathf.Abs(deltaRotation);
                    evt.twistDirection = TwistDirection.CounterClockwise;
                }
                evt.totalRotation = totalRotation;
                evt.totalClockwiseRotation = totalClockwiseRotation;
                evt.totalCounterClockwiseRotation = totalCounterClockwiseRotation;
                evt.deltaRotation = deltaRotation;
                Dispatch(evt, null);
            }
        }
    }

    private bool ArePointsMovingInOppositeDirections(InputPoint point1, InputPoint point2) {
        Vector2 point1Dir = point1.GetDirection();
        Vector2 point2Dir = point2.GetDirection();
        float dot = Vector2.Dot(point1Dir, point2Dir);
        if (dot < TWIST_MIN_DOT) {
            return true;
        }
        return false;
    }

    private float SignedAngle(Vector2 from, Vector2 to) {
        // The z of the 2D cross product gives the sine term and the dot product gives the cosine
        // term, so Atan2 returns the angle in radians from -pi to pi, positive when turning
        // counterclockwise. Example: from (1,0) to (0,1) gives crossZ 1 and dot 0, which is pi/2,
        // or 90 degrees after conversion.
        float crossZ = from.x * to.y - from.y * to.x;
        return Mathf.Atan2(crossZ, Vector2.Dot(from, to));
    }

    private float SignedAngularGap(InputPoint finger0, InputPoint finger1, InputPosition refPos0, InputPosition refPos1) {
        Vector2 dir = (finger0.normalizedPosition - finger1.normalizedPosition).normalized;
        Vector2 refDir = (refPos0.normalizedPosition - refPos1.normalizedPosition).normalized;
        return Mathf.Rad2Deg * SignedAngle(refDir, dir);
    }

    protected override bool DoesEventMatchListener(TwistListener listener, TwistEvent evt) {
        if ((evt.twistDirection & listener.twistDirection) == 0) {
            return false;
        }

        // The threshold is compared with the sum of both directions, so back-and-forth wobble also
        // counts towards it.
        if (evt.totalClockwiseRotation + evt.totalCounterClockwiseRotation < listener.rotationThreshold) {
            return false;
        }

        return true;
    }
}
