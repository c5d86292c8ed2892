/*
 * Tracks one pointer or finger across frames. It holds the current and previous button bits, the
 * position in pixels and in the normalised units from InputPosition, newest-first histories of
 * recent positions, this frame's filtered raycast hits, and a key-value store that processors use
 * for per-point gesture state. The input state classes fill it each frame, calling
 * AddPreviousPosition with the old position before overwriting it. Processors then read edges,
 * direction and targets from it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System.Collections.Generic;
using System.Linq;

public class InputPoint {
    public int id;
    public Vector2 position;
    public Vector2 normalizedPosition;
    public InputPosition startPosition;
    public bool movedDiscreteDistance;
    public InputKey inputState;
    public InputKey previousInputState;

    /// <summary>
    /// Both histories hold the newest entry at index 0 and are cut to NUM_PREVIOUS_POSITIONS_KEPT
    /// entries.
    /// </summary>
    public List<InputPosition> previousPositions = new List<InputPosition>();
    public List<InputPosition> previousDiscretePositions = new List<InputPosition>();
    public List<RaycastResult> raycastResults = new List<RaycastResult>();
    private Dictionary<string, object> userData = new Dictionary<string, object>();

    private const int NUM_PREVIOUS_POSITIONS_KEPT = 50;
    /// <summary>
    /// This distance is in device pixels, because AddPreviousPosition compares raw positions, not
    /// normalised ones.
    /// </summary>
    private const float DISCRETE_MOVEMENT_DISTANCE = 10f;

    public bool IsInputDown(InputKey key) {
        // InputKey is used as bit flags, so this is true when any bit of key is set. Passing Any,
        // or several flags, asks whether at least one of them is down.
        return (inputState & key) != 0;
    }

    public bool WasInputDown(InputKey key) {
        return (previousInputState & key) != 0;
    }

    public GameObject GetTopTarget() {
        if (raycastResults != null && raycastResults.Count > 0) {
            return raycastResults[0].gameObject;
        }
        return null;
    }

    public void SetValue(string userDataKey, object value) {
        if (userData.ContainsKey(userDataKey)) {
            userData[userDataKey] = value;
        } else {
            userData.Add(userDataKey, value);
        }
        
    }

    /// <summary>
    /// A missing key yields default(T), so numeric keys read as zero and objects as null. A stored
    /// value must be unboxable or castable to T.
    /// </summary>
    public T GetValue<T>(string userDataKey) {
        if (userData.ContainsKey(userDataKey)) {
            return (T)userData[userDataKey];
        }

        return default(T);
    }

    public void AddPreviousPosition(Vector2 previousPosition) {
        // This flag is cleared on every call, so it only reports movement recorded by the most
        // recent call.
        movedDiscreteDistance = false;

        previousPositions.Insert(0, new InputPosition(previousPosition));

        // Example: with the last discrete entry at (100,100), a previous position of (106,108) is
        // exactly 10 pixels away and is not recorded. A position of (107,108) is about 10.6 pixels
        // away and becomes a new discrete entry.
        if (previousDiscretePositions.Count > 0) {
            Vector2 lastDiscretePosition = previousDiscretePositions[0].position;
            float discreteDist = Vector2.Distance(previousPosition, lastDiscretePosition);
            if (discreteDist > DISCRETE_MOVEMENT_DISTANCE) {
                movedDiscreteDistance = true;
                previousDiscretePositions.Insert(0, new InputPosition(previousPosition));
            }
        } else {
            //add to discrete list since we don't have any points
            previousDiscretePositions.Insert(0, new InputPosition(previousPosition));
        }


        previousPositions.Truncate(NUM_PREVIOUS_POSITIONS_KEPT);
        previousDiscretePositions.Truncate(NUM_PREVIOUS_POSITIONS_KEPT);
    }

    public bool HasMovedRecently(float timespanToCheck) {
        if (previousDiscretePositions.Count <= 0) {
            return false;
        }

        // The newest discrete entry is stamped when the point last travelled more than
        // DISCRETE_MOVEMENT_DISTANCE pixels, so small jitter does not count as recent movement.
        if (Time.time - previousDiscretePositions[0].timestamp <= timespanToCheck) {
            return true;
        }

        return false;
    }

    public Vector2 GetDirection() {
        // Uses the two newest discrete entries, so the direction reflects the last step of more
        // than ten pixels rather than per-frame jitter. Fewer than two entries gives a zero
        // vector.
        if (previousDiscretePositions.Count < 2) {
            return Vector2.zero;
        }

        Vector2 pos1 = previousDiscretePositions[0].normalizedPosition;
        Vector2 pos2 = previousDiscretePositions[1].normalizedPosition;
        return (pos1 - pos2).normalized;
    }

    public bool ClickedDown(InputKey key) {
        // Both edge tests are true only on the single frame where the bit differs between
        // previousInputState and inputState.
        return (IsInputDown(key) && !WasInputDown(key));
    }

    public bool ClickedUp(InputKey key) {
        return (!IsInputDown(key) && WasInputDown(key));
    }
}
