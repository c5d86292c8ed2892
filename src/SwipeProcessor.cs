/*
 * Recognises single-finger swipes. A press edge anchors the start position, the start time and the
 * subscribed object under the finger. While the finger is held and far enough from that anchor,
 * each frame dispatches an event to the anchored object, with the latest movement direction
 * bucketed into eight directions. The anchor restarts when the path turns sharply, and the
 * handled-listener sets stop a listener from firing again until that restart or until the finger
 * lifts. A frame without exactly one point leaves all of this untouched.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwipeProcessor : InputProcessor<SwipeListener, SwipeEvent> {
    /// <summary>
    /// Measured in normalised units, straight from the anchor to the current position.
    /// </summary>
    private const float MIN_SWIPE_DISTANCE = 25f;
    /// <summary>
    /// The limit in degrees between the two most recent discrete movement steps.
    /// </summary>
    private const float DIRECTION_CHANGE_TO_RESET_SWIPES = 45f;

    private Vector2 startPosition = Vector2.zero;
    private float startTime;
    private GameObject startObject;
    private HashSet<SwipeListener> handledListeners = new HashSet<SwipeListener>();
    private HashSet<SwipeListener> handledListenersUntilRelease = new HashSet<SwipeListener>();

    /// <summary>
    /// Ordered clockwise starting from Up; a wedge index selects its entry directly.
    /// </summary>
    private readonly SwipeDirection[] AngleToDirectionMap = {
        SwipeDirection.Up, 
        SwipeDirection.UpperRightDiagonal, 
        SwipeDirection.Right,
        SwipeDirection.LowerRightDiagonal,
        SwipeDirection.Down,
        SwipeDirection.LowerLeftDiagonal,
        SwipeDirection.Left,
        SwipeDirection.UpperLeftDiagonal
    };

    protected override void Process(SwipeListener listener, InputState state) {
        List<InputPoint> points = state.GetInputPoints();
        if (points.Count != 1) {
            return;
        }

        InputPoint point = points[0];
        if (point.IsInputDown(InputKey.Any) && !point.WasInputDown(InputKey.Any)) {
            BeginSwipe(point);
        } else if (point.IsInputDown(InputKey.Any)) {
            UpdateSwipe(listener, point);
        } else {
            // This branch runs on every frame with a single unpressed point, not only on the
            // release frame.
            EndSwipe(true);
        }
    }

    private void BeginSwipe(InputPoint point) {
        startPosition = point.normalizedPosition;
        startTime = Time.time;
        startObject = point.GetTopTarget();
    }

    private void UpdateSwipe(SwipeListener listener, InputPoint point) {
        float distance = Vector2.Distance(startPosition, point.normalizedPosition);
        float timeTook = Time.time - startTime;
        // Velocity is in units per second, averaged over the whole time since the anchor was set.
        // It is zero when no time has passed.
        float velocity = timeTook > 0 ? distance / timeTook : 0;

        if (distance < MIN_SWIPE_DISTANCE) {
            return;
        }

        // A sharp turn moves the anchor to the current position. The distance and velocity
        // computed above still use the old anchor for this frame.
        ResetIfDirectionChanged(point);

        //most recent direction
        Vector2 dir = point.GetDirection();
        // GetDirection returns zero when fewer than two discrete positions exist.
        if (dir.sqrMagnitude == 0) {
            return;
        }

        float deviation = 0f;
        SwipeDirection swipeDirection = GetSwipeDirection(dir, out deviation);
        if (swipeDirection == SwipeDirection.None) {
            return;
        }
        
        SwipeEvent evt = new SwipeEvent();
        evt.distance = distance;
        evt.directionVector = dir.normalized;
        evt.velocity = velocity;
        evt.direction = swipeDirection;
        evt.startPosition = startPosition;
        evt.deviation = deviation;
        Dispatch(evt, startObject);
    }

    private void ResetIfDirectionChanged(InputPoint point) {
        // Only checked on frames that added a discrete entry, comparing the latest step with the
        // one before it. Example: a step east followed by a step north is 90 degrees, which
        // exceeds 45 and restarts the swipe from here.
        if (point.movedDiscreteDistance && point.previousDiscretePositions.Count >= 3) {
            Vector2 pos1 = point.previousDiscretePositions[0].normalizedPosition;
            Vector2 pos2 = point.previousDiscretePositions[1].normalizedPosition;
            Vector2 pos3 = point.previousDiscretePositions[2].normalizedPosition;
            Vector2 dir1 = pos1 - pos2;
            Vector2 dir2 = pos2 - pos3;
            float angle = Vector2.Angle(dir1, dir2);
            if (angle > DIRECTION_CHANGE_TO_RESET_SWIPES) {
                // Passing false keeps the until-release set, so listeners that require release
                // stay blocked after a turn.
                EndSwipe(false);
                BeginSwipe(point);
            }
        }
    }

    private void EndSwipe(bool releasedFinger) {
        startObject = null;
        if (releasedFinger) {
            handledListenersUntilRelease.Clear();
        }
        handledListeners.Clear();
    }

    private SwipeDirection GetSwipeDirection(Vector2 dir, out float deviation) {
        int buckets = 8;
        // This is 22.5 degrees, half of one 45-degree wedge, and it is passed negated as the wedge
        // offset.
        float bucketOffset = 360.0f / buckets / 2.0f;

        float angleToTest = dir.Angle();
        int wedgeIndex = MathUtils.GetAngleWedgeIndex(angleToTest, buckets, -bucketOffset, 1, out deviation);

        // An index outside the eight entries means no direction.
        if (wedgeIndex < 0 || wedgeIndex >= AngleToDirectionMap.Length) {
            return SwipeDirection.None;
        }

        return AngleToDirectionMap[wedgeIndex];
    }

    protected override bool DoesEventMatchListener(SwipeListener listener, SwipeEvent evt) {
        // A listener already served is rejected by either set. handledListeners blocks it until
        // the next restart or release, while handledListenersUntilRelease blocks it only until the
        // finger lifts.
        if (handledListeners.Contains(listener)) {
            return false;
        }

        if (handledListenersUntilRelease.Contains(listener)) {
            return false;
        }

        if ((evt.direction & listener.direction) == 0) {
            return false;
        }
        
        if (listener.minDistance > evt.distance) {
            return false;
        }
        
        if (listener.minVelocity > evt.velocity) {
            return false;
        }
        
        // Deviation comes from GetSwipeDirection; values above the listener's limit are rejected.
        if (listener.maxDeviation < evt.deviation) {
            return false;
        }
        
        // A matched listener is recorded here, so each swipe triggers it at most once.
        if (listener.requireReleaseForNewSwipes) {
            handledListenersUntilRelease.Add(listener);
        } else {
            handledListeners.Add(listener);
        }
        return true;
    }
}
