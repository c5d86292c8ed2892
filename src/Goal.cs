/*
 * Runs a goal ladder from two persisted values: the last passed goal score and its reward. The
 * current goal always sits one fixed score increment and one reward increment above them, and
 * AdvanceToNextGoal moves both up by one step. Display scores are raw scores multiplied by a
 * configured distance multiplier and rounded, while raw scores feed the comparisons.
 */
using UnityEngine;
using System.Collections.Generic;

public class Goal
{
    /// <summary>
    /// Display value: the raw score times the distance multiplier, rounded; targetScoreRaw holds
    /// the unscaled score.
    /// </summary>
    public float targetScore;
    public float targetScoreRaw;
    public int reward;

    public Goal(float scoreValue, float scoreValueRaw, int rewardValue)
    {
        targetScore = scoreValue;
        reward = rewardValue;
        targetScoreRaw = scoreValueRaw;
    }
}

public class GoalManager
{
    /// <summary>
    /// Defaults that the constructor replaces with configured values when they are present.
    /// </summary>
    private float goalScoreIncrement = 25f;
    private int goalRewardIncrement = 5;

    public GoalManager()
    {
        goalScoreIncrement = AppConfig.Get<float>("Gameplay.Goals.ScoreIncrement", goalScoreIncrement);
        goalRewardIncrement = AppConfig.Get<int>("Gameplay.Goals.RewardIncrement", goalRewardIncrement);
    }

    public bool HasPassedAllGoals()
    {
        // Always false, so DidReachNewGoal never exits early.
        return false;
    }

    public bool HasPassedAnyGoals()
    {
        // Any stored score above zero means at least one goal has been passed.
        return (PlayerConfig.Get("LastPassedGoalScore", 0f) > Mathf.Epsilon);
    }

    public bool DidReachNewGoal(float score)
    {
        if (HasPassedAllGoals())
        {
            return false;
        }

        float lastPassedGoalScore = PlayerConfig.Get("LastPassedGoalScore", 0f);

        // Strictly greater. Example: last goal 50 with increment 25 needs a score above 75.
        if (score > lastPassedGoalScore + goalScoreIncrement)
        {
            return true;
        }
        return false;
    }

    public Goal GetCurrentGoal()
    {
        // Example: last goal 50, increment 25 and multiplier 2 give a raw score of 75 and a
        // display of 150.
        float goalScore = PlayerConfig.Get("LastPassedGoalScore", 0f) + goalScoreIncrement;
        float distanceMultiplier = AppConfig.Get<float>("Gameplay.DistanceTravelledDisplayMultiplier", 1f);
        float goalScoreDisplay = Mathf.RoundToInt(goalScore * distanceMultiplier);
        int goalReward = PlayerConfig.Get<int>("LastPassedGoalReward", 0) + goalRewardIncrement;
        return new Goal(goalScoreDisplay, goalScore, goalReward);
    }

    public Goal GetLastGoal()
    {
        if (!HasPassedAnyGoals())
        {
            return null;
        }

        float goalScore = PlayerConfig.Get<float>("LastPassedGoalScore", 0f);
        float distanceMultiplier = AppConfig.Get<float>("Gameplay.DistanceTravelledDisplayMultiplier", 1f);
        float goalScoreDisplay = Mathf.RoundToInt(goalScore * distanceMultiplier);
        int goalReward = PlayerConfig.Get<int>("LastPassedGoalReward", 0);
        return new Goal(goalScoreDisplay, goalScore, goalReward);
    }

    public void AdvanceToNextGoal()
    {
        float lastPassedGoalScore = PlayerConfig.Get<float>("LastPassedGoalScore", 0f);
        int lastPassedGoalReward = PlayerConfig.Get<int>("LastPassedGoalReward", 0);

        // Both values step together, so the reward stays in line with the score ladder.
        lastPassedGoalScore += goalScoreIncrement;
        lastPassedGoalReward += goalRewardIncrement;

        PlayerConfig.Set<float>("LastPassedGoalScore", lastPassedGoalScore);
        PlayerConfig.Set<int>("LastPassedGoalReward", lastPassedGoalReward);
    }

    public Dictionary<string, object> GetRewardAdPreloadParams()
    {
        Dictionary<string, object> goal = new Dictionary<string, object>()
        {
            { "CurrentScore", GameManager.Main.GetDistanceTravelledDisplay() },
            { "PassedGoal", GetCurrentGoal().targetScore },
            { "PassedGoalReward", GetCurrentGoal().reward },
            { "NextGoal", (float)Mathf.RoundToInt((GetCurrentGoal().targetScoreRaw + goalScoreIncrement) * AppConfig.Get<float>("Gameplay.DistanceTravelledDisplayMultiplier", 1f)) },
            { "NextGoalReward", GetCurrentGoal().reward + goalRewardIncrement }
        };
        return goal;
    }
}
