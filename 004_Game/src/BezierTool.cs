/*
 * Point at t (0..1) on the cubic Bezier curve from a to d with control points b and c: the flight path
 * of runes' mana icons, ability shells and reward effects.
 */
using UnityEngine;

public static class BezierTool
{
    public static Vector3 CalculateBezier(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
    {
        float u = 1f - t;
        return u * u * u * a + 3f * u * u * t * b + 3f * u * t * t * c + t * t * t * d;
    }
}
