using UnityEngine;

/// <summary>
/// target is the object the event was sent to, or null for one sent only to global listeners.
/// </summary>
public abstract class InputEvent {
    public GameObject target;
}

public class TapEvent : InputEvent {
    public InputKey previousInputState;
    public InputKey inputState;
    public float distanceMoved;
    public float tapDuration;
    public InputPoint point;
}

public class DownEvent : InputEvent {
    public Vector2 position;
    public InputKey buttonsPressed;
}

/// <summary>
/// delta is this frame's move, in normalised units.
/// </summary>
public class DragEvent : InputEvent {
    public Vector2 delta;
    public InputKey buttons;
}

public class ReleaseEvent : InputEvent {
    public Vector2 position;
    public InputKey buttonsReleased;
}

/// <summary>
/// Sent to an object when a point comes over it (isOver true) and when it leaves (false).
/// </summary>
public class HoverEvent : InputEvent {
    public bool isOver;
}

public class MotionEvent : InputEvent {
    public MotionState state;
    public float stateStartTime;
    public float timeSpentInState;
    public Vector2 stateStartPosition;
    public float distanceMoved;
    public Vector2 delta;
    public InputPoint point;
}

public class ScrollEvent : InputEvent {
    public Vector2 delta;
}

public class SwipeEvent : InputEvent {
    public float distance;
    public Vector2 directionVector;
    public float velocity;
    public SwipeDirection direction;
    public Vector2 startPosition;
    public float deviation;
}

public class PinchEvent : InputEvent {
    public float delta;
    public float pinchGap;
    public PinchDirection pinchDirection;
}

public class TwistEvent : InputEvent {
    public TwistDirection twistDirection;
    public float totalRotation;
    public float totalClockwiseRotation;
    public float totalCounterClockwiseRotation;
    public float deltaRotation;
}
