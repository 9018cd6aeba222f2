/*
 * Draws a debug star of four lines along a cube's diagonals through centerpos, shown for duration
 * seconds. Each arm reaches length × √3 from the center.
 */
using UnityEngine;

public static class Utilities
{
    public static void DrawCross(Vector3 centerpos, float length, Color color, float duration)
    {
        Debug.DrawLine(centerpos - new Vector3(-1, 1, -1) * length, centerpos + new Vector3(-1, 1, -1) * length, color, duration);
        Debug.DrawLine(centerpos - Vector3.one * length, centerpos + Vector3.one * length, color, duration);
        Debug.DrawLine(centerpos - new Vector3(1, 1, -1) * length, centerpos + new Vector3(1, 1, -1) * length, color, duration);
        Debug.DrawLine(centerpos - new Vector3(-1, 1, 1) * length, centerpos + new Vector3(-1, 1, 1) * length, color, duration);
    }
}
