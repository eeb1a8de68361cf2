/*
 * Rotations in the screen plane (about the z axis) for 2D effects: by an angle in degrees, or so
 * that the local x axis points along a direction, turned further by an offset in radians.
 */
using UnityEngine;

public static class Quaternion2DHelper
{
    public static Quaternion RotationWithDegrees(float degrees)
    {
        return Quaternion.Euler(0f, 0f, degrees);
    }

    public static Quaternion RotationWithDirection(Vector3 direction, float offsetRadians)
    {
        double radians = System.Math.Atan2(direction.y, direction.x) + offsetRadians;
        return RotationWithDegrees((float)(radians * 180.0 / System.Math.PI));
    }
}
