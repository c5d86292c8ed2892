/// <summary>
/// The version of this build.
/// </summary>
public static class BuildVersion
{
    /// <summary>
    /// The game assembly's version, e.g. "1.0.0.0".
    /// </summary>
    public static string BuildId()
    {
        return typeof(BuildVersion).Assembly.GetName().Version.ToString();
    }
}
