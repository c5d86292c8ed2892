/// <summary>
/// Bit flags for gesture directions and motion; each member is one bit, so values combine:
/// SwipeDirection Up | Right is 5.
/// </summary>
[System.Flags]
public enum SwipeDirection {
    None = 0,
    Up = 1,
    UpperRightDiagonal = 2,
    Right = 4,
    LowerRightDiagonal = 8,
    Down = 16,
    LowerLeftDiagonal = 32,
    Left = 64,
    UpperLeftDiagonal = 128
}

[System.Flags]
public enum PinchDirection {
    In = 1,
    Out = 2
}

[System.Flags]
public enum TwistDirection {
    Clockwise = 1,
    CounterClockwise = 2
}

[System.Flags]
public enum MotionState {
    Stationary = 1,
    Moving = 2
}
