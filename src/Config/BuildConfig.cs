public enum GameBuildProfile
{
    DEBUG,
    RELEASE
}

/// <summary>
/// Settings of this build. It is a release build, so the debug controls are off.
/// </summary>
public static class BuildConfig
{
    public static readonly GameBuildProfile Profile = GameBuildProfile.RELEASE;

    public static bool DebugDrawEnabled = false;

    /// <summary>
    /// Whether analytics calls are echoed to the app log.
    /// </summary>
    public static bool LoggingEnabled = true;

    /// <summary>
    /// A trial until the platform's licence check says otherwise (see Platform).
    /// </summary>
    static bool sIsTrial = true;

    public static bool IsTrial()
    {
        return sIsTrial;
    }

    public static void SetIsTrial(bool isTrial)
    {
        sIsTrial = isTrial;
    }
}
