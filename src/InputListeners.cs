using System;

/// <summary>
/// A listener is added to a processor; callback is called with each event that matches it.
/// </summary>
public abstract class InputListener<TEvent> {
    public Action<TEvent> callback;
}

public class TapListener : InputListener<TapEvent> {
    public float moveTolerance;
    public float maxTapDuration;
    public float minTapDuration;
    public InputKey keyMask = InputKey.Any;
}

public class DownListener : InputListener<DownEvent> {
    public InputKey keyMask = InputKey.Any;
}

public class DragListener : InputListener<DragEvent> {
    public InputKey keyMask = InputKey.Any;
}

public class ReleaseListener : InputListener<ReleaseEvent> {
    public InputKey keyMask = InputKey.Any;
}

public class HoverListener : InputListener<HoverEvent> {
}

/// <summary>
/// A continuous listener hears every event of its states; otherwise it hears one per stay in a
/// state, once the state has lasted delay seconds.
/// </summary>
public class MotionListener : InputListener<MotionEvent> {
    public MotionState state;
    public bool continuous;
    public float delay;
}

public class ScrollListener : InputListener<ScrollEvent> {
}

/// <summary>
/// Distances are in normalised units (the longer screen side is 1024) and velocities in those
/// units per second; the deviation is how far the swipe is off its direction.
/// </summary>
public class SwipeListener : InputListener<SwipeEvent> {
    public SwipeDirection direction;
    public float minDistance;
    public float minVelocity;
    public float maxDeviation = 180f;
    public bool requireReleaseForNewSwipes;
}

public class PinchListener : InputListener<PinchEvent> {
    public PinchDirection pinchDirection;
}

/// <summary>
/// The threshold is in degrees of rotation, counted both ways.
/// </summary>
public class TwistListener : InputListener<TwistEvent> {
    public TwistDirection twistDirection;
    public float rotationThreshold;
}
