/*
 * Snapshots a position together with Time.time and a normalised copy. In the normalised copy the
 * longer screen axis spans 1024 units and the shorter axis is scaled by the aspect ratio, so
 * distances are comparable in both directions.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputPosition {
    public Vector2 position = Vector2.zero;
    public Vector2 normalizedPosition = Vector2.zero;
    public float timestamp;

    public InputPosition(Vector2 pos) {
        position = pos;
        normalizedPosition = DeviceCoordToScreenCoord(pos);
        timestamp = Time.time;
    }

    public static Vector2 DeviceCoordToScreenCoord(Vector2 pos) {
        Vector2 baseScreen = new Vector2(1024, 1024);

        if (Screen.width > Screen.height) {
            float normalizedAspect = Screen.height / (float)Screen.width;
            baseScreen.y *= normalizedAspect;
        } else {
            float normalizedAspect = Screen.width / (float)Screen.height;
            baseScreen.x *= normalizedAspect;
        }

        // Example on a 1920x1080 screen: the base becomes 1024x576, so pixel (960,540) maps to
        // (512,288), and one unit is 1.875 pixels on each axis.
        Vector2 normalized = new Vector2(pos.x / Screen.width * baseScreen.x, pos.y / Screen.height * baseScreen.y);
        return normalized;
    }
}
