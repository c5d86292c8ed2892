/// <summary>
/// Buttons held on an input point. Any is set together with every button.
/// </summary>
[System.Flags]
public enum InputKey {
    None = 0,
    Any = 1,
    Primary = 2,
    Secondary = 4,
    Input3 = 8,
    Input4 = 16,
    Input5 = 32
}
