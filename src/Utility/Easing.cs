using System;

public enum EaseType
{
    QuadraticOut,
    QuadraticInOut
}

/// <summary>
/// Easing curves over time.
/// </summary>
public static class Easing
{
    /// <summary>
    /// The eased value between start and end at the given time; time is clamped to
    /// [0, duration], and a zero duration gives end.
    /// </summary>
    public static float Ease(float start, float end, float duration, float time, EaseType easeType)
    {
        float t = duration > 0f ? Math.Min(Math.Max(time / duration, 0f), 1f) : 1f;
        switch (easeType)
        {
            case EaseType.QuadraticOut:
                t = t * (2f - t);
                break;
            case EaseType.QuadraticInOut:
                t = t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                break;
        }
        return start + (end - start) * t;
    }
}
