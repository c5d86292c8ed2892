/// <summary>
/// The device's own services: the licence, system audio, the store page, sharing and reviews.
/// </summary>
public class Platform : SingletonBehaviour<Platform>
{
    bool mLicensed;

    /// <summary>
    /// The build's trial state starts from the licence answer.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        BuildConfig.SetIsTrial(IsTrialMode());
    }

    /// <summary>
    /// Asks the licence service on each call; the app stays in trial mode until it answers yes.
    /// </summary>
    public bool IsTrialMode()
    {
        PlayServices.Licensing.CheckLicense(licensed => mLicensed = licensed);
        return !mLicensed;
    }

    /// <summary>
    /// Whether another app (e.g. the music player) is playing audio.
    /// </summary>
    public bool IsSystemPlayingAudio()
    {
        return PlayServices.Device.IsMusicActive;
    }

    public void OpenMarketplacePage()
    {
        PlayServices.Device.OpenStorePage();
    }

    public void ShareLink(string link, string title, string message)
    {
        PlayServices.Device.Share(link, title, message);
    }

    public void ShowReviewUI()
    {
        PlayServices.Device.ShowReviewPrompt();
    }
}
