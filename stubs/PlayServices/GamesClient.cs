// Stands in for the games service client (sign-in, achievements, leaderboards): it signs in
// locally and records achievements, their progress and the scores submitted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayServices
{
    /// <summary>
    /// SignIn calls back with success at once, a later score or progress for the same id replaces
    /// the earlier one, and the Show calls only log.
    /// </summary>
    public static class GamesClient
    {
        public static readonly HashSet<string> UnlockedAchievements = new HashSet<string>();
        public static readonly Dictionary<string, float> AchievementProgress = new Dictionary<string, float>();
        public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        public static bool IsSignedIn { get; private set; }

        public static void SignIn(Action<bool> done)
        {
            IsSignedIn = true;
            Log("signed in");
            done(true);
        }

        public static void SignOut()
        {
            IsSignedIn = false;
            Log("signed out");
        }

        public static void UnlockAchievement(string id)
        {
            UnlockedAchievements.Add(id);
            Log("achievement " + id + " unlocked");
        }

        public static void SetAchievementProgress(string id, float progress)
        {
            AchievementProgress[id] = progress;
            Log("achievement " + id + " progress " + progress);
        }

        public static void SubmitScore(string leaderboardId, long score)
        {
            Scores[leaderboardId] = score;
            Log("score " + score + " submitted to " + leaderboardId);
        }

        public static void ShowLeaderboard(string leaderboardId)
        {
            Log("leaderboard " + leaderboardId + " shown");
        }

        public static void ShowAchievements()
        {
            Log("achievements shown: " + string.Join(", ", UnlockedAchievements));
        }

        private static void Log(string text)
        {
            Debug.Log("GamesClient: " + text);
        }
    }
}
