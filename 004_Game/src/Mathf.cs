/*
 * Scalar, vector and quaternion helpers in the global namespace. Magnitude, Distance, Normalized
 * and the vector MoveTowards overloads use a bit-level square root approximation instead of an
 * exact root. Trig, power, log and rounding forward to System.Math in double precision and cast
 * back to float. Members of an enclosing namespace are found before types imported by using
 * directives, so a file that imports UnityEngine still resolves the name Mathf to this class.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public static class Mathf
{
    /// <summary>
    /// Both fields sit at offset 0, so writing floatValue and reading intValue reinterprets the
    /// same four bytes with no numeric conversion.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 4)]
    private struct IntFloat
    {
        [FieldOffset(0)]
        public int intValue;
        [FieldOffset(0)]
        public float floatValue;
    }

    public const float PI = 3.141593f;
    public const float Deg2Rad = 0.017453294f;
    public const float Rad2Deg = 57.295773f;

    /// <summary>
    /// Approximate square root: gets a rough inverse square root from the float's bits, refines it
    /// with one Newton-Raphson step, then returns the reciprocal. For 4 the refined estimate is
    /// about 0.49915, so the result is about 2.0034 rather than 2.
    /// </summary>
    public static float FastSqrt(float value)
    {
        IntFloat t;
        // Assigning intValue first satisfies C#'s definite-assignment rule for a struct local; the
        // next line overwrites the same bytes.
        t.intValue = 0;
        t.floatValue = value;

        float xhalf = 0.5f * value;
        // The shift and subtraction form the initial 1/sqrt estimate from the bit pattern alone;
        // the return line applies one Newton-Raphson step to it.
        t.intValue = 0x5f3759df - (t.intValue >> 1);
        return 1.0f / (t.floatValue * (1.5f - xhalf * t.floatValue * t.floatValue));
    }

    /// <summary>
    /// Same estimate without the final reciprocal, so it returns about 1/sqrt(value); Normalized
    /// multiplies by it directly.
    /// </summary>
    private static float FastInvSqrt(float value)
    {
        IntFloat t;
        t.intValue = 0;
        t.floatValue = value;

        float xhalf = 0.5f * value;
        t.intValue = 0x5f3759df - (t.intValue >> 1);
        return t.floatValue * (1.5f - xhalf * t.floatValue * t.floatValue);
    }

    #region ======================================================== H E L P E R S S ==
    public static float Abs(float a) { return a < 0 ? -a : a; }
    public static int Abs(int a) { return a < 0 ? -a : a; }

    public static float Min(float a, float b) { return a < b ? a : b; }
    public static int Min(int a, int b) { return a < b ? a : b; }

    public static float Max(float a, float b) { return a > b ? a : b; }
    public static int Max(int a, int b) { return a > b ? a : b; }

    public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    public static float Clamp01(float value) { return value < 0 ? 0 : value > 1 ? 1 : value; }

    public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }

    /// <summary>
    /// Wraps into [0, max) for positive max, negative values included: Repeat(-1, 3) = -1 -
    /// Floor(-0.333) * 3 = 2.
    /// </summary>
    public static float Repeat(float value, float max) { return value - Floor(value / max) * max; }
    /// <summary>
    /// Integer division truncates toward zero, so this equals value % max and keeps the sign of
    /// value: Repeat(-1, 3) is -1, unlike the float overload. A max of 0 throws
    /// DivideByZeroException.
    /// </summary>
    public static int Repeat(int value, int max) { return value - (value / max) * max; }
    /// <summary>
    /// Fractional part above the floor: 2.75 gives 0.75 and -0.25 gives 0.75.
    /// </summary>
    public static float Repeat1(float value) { return value - Floor(value); }

    public static float Lerp(float a, float b, float weight) { return a + (b - a) * weight; }
    /// <summary>
    /// Weights outside [0, 1] return the exact endpoint, so LerpClamp(0, 10, 2) = 10.
    /// </summary>
    public static float LerpClamp(float a, float b, float weight) { return weight >= 1 ? b : weight <= 0 ? a : a + (b - a) * weight; }
    public static Vector2 Lerp(Vector2 a, Vector2 b, float weight) { a.x += (b.x - a.x) * weight; a.y += (b.y - a.y) * weight; return a; }
    public static Vector2 LerpClamp(Vector2 a, Vector2 b, float weight) { if (weight >= 1) return b; if (weight <= 0) return a; a.x += (b.x - a.x) * weight; a.y += (b.y - a.y) * weight; return a; }
    public static Vector3 Lerp(Vector3 a, Vector3 b, float weight) { a.x += (b.x - a.x) * weight; a.y += (b.y - a.y) * weight; a.z += (b.z - a.z) * weight; return a; }
    public static Vector3 LerpClamp(Vector3 a, Vector3 b, float weight) { if (weight >= 1) return b; if (weight <= 0) return a; a.x += (b.x - a.x) * weight; a.y += (b.y - a.y) * weight; a.z += (b.z - a.z) * weight; return a; }
    /// <summary>
    /// Blends the four components directly and does not renormalize, so results between the
    /// endpoints are generally not unit quaternions.
    /// </summary>
    public static Quaternion Lerp(Quaternion a, Quaternion b, float weight)
    {
        // A negative dot product puts b on the far side of a. Because -b is the same rotation and
        // a - (b + a) * weight equals a + (-b - a) * weight, the blend heads toward -b along the
        // shorter path.
        if ((a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) < 0)
        {
            a.x -= (b.x + a.x) * weight;
            a.y -= (b.y + a.y) * weight;
            a.z -= (b.z + a.z) * weight;
            a.w -= (b.w + a.w) * weight;
        }
        else
        {
            a.x += (b.x - a.x) * weight;
            a.y += (b.y - a.y) * weight;
            a.z += (b.z - a.z) * weight;
            a.w += (b.w - a.w) * weight;
        }
        return a;
    }
    public static Quaternion LerpClamp(Quaternion a, Quaternion b, float weight)
    {
        if (weight >= 1) return b; if (weight <= 0) return a;
        if ((a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) < 0)
        {
            a.x -= (b.x + a.x) * weight;
            a.y -= (b.y + a.y) * weight;
            a.z -= (b.z + a.z) * weight;
            a.w -= (b.w + a.w) * weight;
        }
        else
        {
            a.x += (b.x - a.x) * weight;
            a.y += (b.y - a.y) * weight;
            a.z += (b.z - a.z) * weight;
            a.w += (b.w - a.w) * weight;
        }
        return a;
    }
    #endregion
    #region ======================================================== V E C T O R S ==
    public static float Magnitude(Vector2 vector) { return FastSqrt(vector.x * vector.x + vector.y * vector.y); }
    public static float Magnitude(Vector3 vector) { return FastSqrt(vector.x * vector.x + vector.y * vector.y + vector.z * vector.z); }

    //> Extension

    public static float MagnitudeFast(this Vector2 vector) { return FastSqrt(vector.x * vector.x + vector.y * vector.y); }
    public static float MagnitudeFast(this Vector3 vector) { return FastSqrt(vector.x * vector.x + vector.y * vector.y + vector.z * vector.z); }

    public static float SqrMagnitude(Vector2 vector) { return vector.x * vector.x + vector.y * vector.y; }
    public static float SqrMagnitude(Vector3 vector) { return vector.x * vector.x + vector.y * vector.y + vector.z * vector.z; }

    public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
    public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

    /// <summary>
    /// Every Distance overload goes through FastSqrt. The mixed Vector2/Vector3 overloads subtract
    /// only x and y, so z never counts.
    /// </summary>
    public static float Distance(Vector2 a, Vector2 b) { a.x -= b.x; a.y -= b.y; return FastSqrt(a.x * a.x + a.y * a.y); }
    public static float Distance(Vector3 a, Vector2 b) { a.x -= b.x; a.y -= b.y; return FastSqrt(a.x * a.x + a.y * a.y); }
    public static float Distance(Vector2 a, Vector3 b) { a.x -= b.x; a.y -= b.y; return FastSqrt(a.x * a.x + a.y * a.y); }
    public static float Distance(Vector3 a, Vector3 b) { a.x -= b.x; a.y -= b.y; a.z -= b.z; return FastSqrt(a.x * a.x + a.y * a.y + a.z * a.z); }

    /// <summary>
    /// Scales by the approximate inverse square root, so the result's length is close to 1 but not
    /// exactly 1. A zero vector is returned as is.
    /// </summary>
    public static Vector2 Normalized(Vector2 vector)
    {
        float num = vector.x * vector.x + vector.y * vector.y;
        if (num == 0)
            return vector;

        num = FastInvSqrt(num);
        vector.x *= num;
        vector.y *= num;
        return vector;
    }

    /// <summary>
    /// Takes FastSqrt and then its reciprocal, which undoes FastSqrt's own reciprocal, so the
    /// factor matches FastInvSqrt up to float rounding. A zero vector is returned as is.
    /// </summary>
    public static Vector2 NormalizedSafe(Vector2 vector)
    {
        float num = vector.x * vector.x + vector.y * vector.y;
        if (num == 0) return vector;
        num = FastSqrt(num);
        num = 1 / num;
        vector.x *= num;
        vector.y *= num;
        return vector;
    }

    public static Vector3 Normalized(Vector3 vector)
    {
        float num = vector.x * vector.x + vector.y * vector.y + vector.z * vector.z;
        if (num == 0)
            return vector;
        num = FastInvSqrt(num);
        vector.x *= num;
        vector.y *= num;
        vector.z *= num;
        return vector;
    }

    public static Vector3 NormalizedSafe(Vector3 vector)
    {
        float num = vector.x * vector.x + vector.y * vector.y + vector.z * vector.z;
        if (num == 0) return vector;
        num = FastSqrt(num);
        num = 1 / num;
        vector.x *= num;
        vector.y *= num;
        vector.z *= num;
        return vector;
    }

    /// <summary>
    /// Moves by at most |delta| and lands on to when it is closer: MoveTowards(0, 10, 3) = 3,
    /// MoveTowards(0, 10, -3) = 3 and MoveTowards(0, 2, 3) = 2. A negative delta therefore never
    /// moves away.
    /// </summary>
    public static float MoveTowards(float from, float to, float delta)
    {
        to = to - from;
        float a = to < 0 ? -to : to;
        delta = delta < 0 ? -delta : delta;
        if (a > delta) to = to * delta / a;
        return from + to;
    }

    public static Vector2 MoveTowards(Vector2 from, Vector2 to, float delta)
    {
        to.x -= from.x;
        to.y -= from.y;

        float dist = FastSqrt(to.x * to.x + to.y * to.y);
        delta = delta < 0 ? -delta : delta;
        // Scales the offset down to delta only when the target is farther away. Since dist comes
        // from FastSqrt, the clamped step is only about delta long.
        if (dist > delta)
        {
            dist = delta / dist;
            to.x *= dist;
            to.y *= dist;
        }

        from.x += to.x;
        from.y += to.y;
        return from;
    }

    public static Vector3 MoveTowards(Vector3 from, Vector3 to, float delta)
    {
        to.x -= from.x;
        to.y -= from.y;
        to.z -= from.z;

        float dist = FastSqrt(to.x * to.x + to.y * to.y + to.z * to.z);
        delta = delta < 0 ? -delta : delta;
        if (dist > delta)
        {
            dist = delta / dist;
            to.x *= dist;
            to.y *= dist;
            to.z *= dist;
        }

        from.x += to.x;
        from.y += to.y;
        from.z += to.z;
        return from;
    }
    #endregion
    #region ======================================================== M A T H F ==
    public static float Sin(float f) { return (float)Math.Sin(f); }
    public static float Cos(float f) { return (float)Math.Cos(f); }
    public static float Tan(float f) { return (float)Math.Tan(f); }
    public static float Asin(float f) { return (float)Math.Asin(f); }
    public static float Acos(float f) { return (float)Math.Acos(f); }
    public static float Atan(float f) { return (float)Math.Atan(f); }
    public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
    public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
    public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    public static float Exp(float power) { return (float)Math.Exp(power); }
    /// <summary>
    /// p is the base: Log(8, 2) = 3.
    /// </summary>
    public static float Log(float f, float p) { return (float)Math.Log(f, p); }
    public static float Log(float f) { return (float)Math.Log(f); }
    public static float Log10(float f) { return (float)Math.Log10(f); }
    public static float Ceil(float f) { return (float)Math.Ceiling(f); }
    public static float Floor(float f) { return (float)Math.Floor(f); }
    /// <summary>
    /// Halves round away from zero, 2.5 to 3 and -2.5 to -3, rather than to the even neighbour as
    /// Math.Round does by default. RoundToInt below uses the same rule.
    /// </summary>
    public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.AwayFromZero); }
    public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.AwayFromZero); }
    #endregion
}
