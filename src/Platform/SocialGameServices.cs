using System;

/// <summary>
/// Sign-in, achievements and leaderboards of the play games service.
/// </summary>
public class SocialGameServices : SingletonBehaviour<SocialGameServices>
{
    /// <summary>
    /// True while the player is signed in.
    /// </summary>
    public bool IsAvailable()
    {
        return PlayServices.GamesClient.IsSignedIn;
    }

    /// <summary>
    /// onComplete gets whether sign-in succeeded. A silent sign-in is one the player did not ask for.
    /// </summary>
    public void SignIn(Action<bool> onComplete, bool silent)
    {
        Logger.Log(silent ? "Signing in to play games silently" : "Signing in to play games");
        PlayServices.GamesClient.SignIn(onComplete);
    }

    public void SignOut(Action onComplete)
    {
        PlayServices.GamesClient.SignOut();
        onComplete();
    }

    public void LogAchievement(string achievementId)
    {
        PlayServices.GamesClient.UnlockAchievement(achievementId);
    }

    /// <summary>
    /// progress runs from 0 to 1.
    /// </summary>
    public void LogAchievementProgress(string achievementId, float progress)
    {
        PlayServices.GamesClient.SetAchievementProgress(achievementId, progress);
    }

    public void ReportScore(string leaderboardId, long score)
    {
        PlayServices.GamesClient.SubmitScore(leaderboardId, score);
    }

    public void ShowLeaderboard(string leaderboardId)
    {
        PlayServices.GamesClient.ShowLeaderboard(leaderboardId);
    }

    public void ShowAchievements()
    {
        PlayServices.GamesClient.ShowAchievements();
    }
}
