/// <summary>
/// A theme choice for GameManager: the theme names for the main panner and the background panner.
/// </summary>
[System.Serializable]
public class LevelTheme {
    public string level;
    public string background;
}
