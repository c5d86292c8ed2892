// Stands in for the DebugDraw helper: debug lines, circles and screen texts; it draws nothing.
using UnityEngine;

public static class DebugDraw
{
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, float width = 1f)
    {
    }

    public static void DrawCircle(Vector3 center, float radius, Vector3 normal, Color color, float duration, float width = 1f)
    {
    }

    public static void DrawText(string text, Vector3 screenPosition, Vector2 size, Color color, int fontSize, TextAnchor anchor, float duration = 0f, float depth = 0f)
    {
    }
}
