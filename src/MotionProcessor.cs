/*
 * Classifies each input point as moving or stationary and reports it to motion listeners.
 * Per-point anchors and the accumulated distance live in the point's user data. The two
 * handled-listener sets belong to the processor and let non-continuous listeners fire only once
 * per stretch of moving or stationary time. Entering either state clears the other state's set, so
 * a listener can fire again after the point changes state.
 */
using UnityEngine;
using System.Collections.Generic;

public class MotionProcessor : InputProcessor<MotionListener, MotionEvent> {
    private const string STATIONARY_START_TIME = "motion.stationaryStartTime";
    private const string STATIONARY_START_POSITION = "motion.stationaryStartPosition";
    private const string MOVING_START_TIME = "motion.movingStartTime";
    private const string MOVING_START_POSITION = "motion.movingStartPosition";
    private const string DISTANCE_MOVED_KEY = "motion.distanceMoved";

    /// <summary>
    /// The threshold is in normalised units, which is about one pixel on a 1920-pixel-wide screen.
    /// Nearly any frame-to-frame change therefore counts as movement.
    /// </summary>
    private const float MOVEMENT_DISTANCE_THRESHOLD = 0.5f;
    private const float MOVEMENT_TIME_THRESHOLD = 0.1f;

    private HashSet<MotionListener> movementHandledListeners = new HashSet<MotionListener>();
    private HashSet<MotionListener> stationaryHandledListeners = new HashSet<MotionListener>();

    protected override void ProcessPoint(MotionListener listener, InputPoint point) {
        Vector2 stationaryStartPosition = point.GetValue<Vector2>(STATIONARY_START_POSITION);
        float stationaryStartTime = point.GetValue<float>(STATIONARY_START_TIME);
        // Distance is measured in normalised units from the stationary anchor. A new point has no
        // stored anchor yet, so it takes the moving branch, which anchors it where it lands.
        bool isNewPoint = point.GetValue<object>(STATIONARY_START_TIME) == null;
        float distanceMoved = Vector2.Distance(stationaryStartPosition, point.normalizedPosition);
        float timeSinceStart = Time.time - stationaryStartTime;
        if (!isNewPoint && distanceMoved < MOVEMENT_DISTANCE_THRESHOLD) {
            // Waits for the point to stay in place for a certain amount of time
            if (timeSinceStart > MOVEMENT_TIME_THRESHOLD) {
                GameObject target = point.GetTopTarget();
                // Fires on every call while the point stays still. The stationary anchor is not
                // moved here, so timeSpentInState keeps growing. The moving anchor is reset to
                // this spot with distance zeroed, so the next moving stretch counts from here.
                TriggerEvent(target, point, MotionState.Stationary, stationaryStartTime, stationaryStartPosition, Vector2.zero);
                movementHandledListeners.Clear();
                point.SetValue(MOVING_START_POSITION, point.normalizedPosition);
                point.SetValue(MOVING_START_TIME, Time.time);
                point.SetValue(DISTANCE_MOVED_KEY, 0f);
            }

        } else {
            if (isNewPoint) {
                point.SetValue(MOVING_START_POSITION, point.normalizedPosition);
                point.SetValue(MOVING_START_TIME, Time.time);
            }
            float movingStartTime = point.GetValue<float>(MOVING_START_TIME);
            Vector2 movingStartPosition = point.GetValue<Vector2>(MOVING_START_POSITION);
            float distanceAlreadyMoved = point.GetValue<float>(DISTANCE_MOVED_KEY);
            // Moving events wait until the point has more than two history entries, so a newly
            // appeared point's first frames only set anchors.
            if (point.previousPositions.Count > 2) {
                GameObject target = point.GetTopTarget();
                // The delta is this frame's step measured against last frame's normalised
                // position.
                Vector2 delta = point.normalizedPosition - point.previousPositions[0].normalizedPosition;
                TriggerEvent(target, point, MotionState.Moving, movingStartTime, movingStartPosition, delta);
                // TriggerEvent reads the stored distance before this line adds the current step,
                // so an event's distanceMoved excludes the current frame.
                distanceAlreadyMoved += Vector2.Distance(point.normalizedPosition, point.previousPositions[0].normalizedPosition);
            }

            stationaryHandledListeners.Clear();
            // Re-anchoring on every moving frame means a stationary event needs the point to stay
            // within the threshold of its last moving position for longer than
            // MOVEMENT_TIME_THRESHOLD. Example: after moving until t=2.00 and then resting, the
            // first stationary event comes on the first frame after t=2.10.
            point.SetValue(STATIONARY_START_POSITION, point.normalizedPosition);
            point.SetValue(STATIONARY_START_TIME, Time.time);
            point.SetValue(DISTANCE_MOVED_KEY, distanceAlreadyMoved);
        }
    }

    private void TriggerEvent(GameObject target, InputPoint point, MotionState state, float startTime, Vector2 startPosition, Vector2 delta) {
        MotionEvent evt = new MotionEvent();
        evt.state = state;
        evt.stateStartTime = startTime;
        evt.timeSpentInState = Time.time - startTime;
        evt.stateStartPosition = startPosition;
        evt.distanceMoved = point.GetValue<float>(DISTANCE_MOVED_KEY);
        evt.delta = delta;
        evt.point = point;
        Dispatch(evt, target);
    }

    protected override bool DoesEventMatchListener(MotionListener listener, MotionEvent evt) {
        // MotionState is used as flags, so a listener may subscribe to both states.
        if ((evt.state & listener.state) == 0) {
            return false;
        }

        HashSet<MotionListener> listenersSet = null;
        if (evt.state == MotionState.Stationary) {
            listenersSet = stationaryHandledListeners;
        } else {
            listenersSet = movementHandledListeners;
        }

        if (!listener.continuous && listenersSet.Contains(listener)) {
            return false;
        }

        // A listener rejected for delay is not recorded as handled. It can still fire later in the
        // same stretch once timeSpentInState reaches its delay.
        if (evt.timeSpentInState < listener.delay) {
            return false;
        }

        if (!listener.continuous) {
            listenersSet.Add(listener);
        }

        return true;
    }
}
