/*
 * Gizmo drawing helpers.
 */
using UnityEngine;

public class GizmoUtil
{
    public static void DrawArrow(Vector3 from, Vector3 direction, float length)
    {
        Vector3 to = from + length * direction.normalized;
        Quaternion look = Quaternion.LookRotation(direction);
        float head = 0.25f * length;
        Gizmos.DrawLine(from, to);
        // Head strokes turn 160 degrees each way about the look rotation's up axis, so they sweep
        // back from the tip, each a quarter of the shaft length.
        Gizmos.DrawLine(to, to + head * (look * Quaternion.Euler(0f, 160f, 0f) * Vector3.forward));
        Gizmos.DrawLine(to, to + head * (look * Quaternion.Euler(0f, -160f, 0f) * Vector3.forward));
    }
}
