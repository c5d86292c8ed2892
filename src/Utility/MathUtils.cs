using System;
using UnityEngine;

public static class MathUtils
{
    /// <summary>
    /// Splits the circle into wedgeCount equal wedges, the first starting at offset degrees and
    /// counted clockwise (direction 1) or counter-clockwise (direction -1), and gives the index of
    /// the wedge holding angle. deviation is how many degrees angle lies from that wedge's centre.
    /// </summary>
    public static int GetAngleWedgeIndex(float angle, int wedgeCount, float offset, int direction, out float deviation)
    {
        float wedgeSize = 360f / wedgeCount;
        float local = ((angle - offset) * direction) % 360f;
        if (local < 0f)
        {
            local += 360f;
        }
        int index = (int)(local / wedgeSize) % wedgeCount;
        deviation = Math.Abs(local - (index + 0.5f) * wedgeSize);
        return index;
    }

    /// <summary>
    /// The direction's angle in degrees, clockwise from up (0 up, 90 right), in [0, 360).
    /// </summary>
    public static float Angle(this Vector2 direction)
    {
        float angle = (float)(Math.Atan2(direction.x, direction.y) * 180.0 / Math.PI);
        return angle < 0f ? angle + 360f : angle;
    }
}
