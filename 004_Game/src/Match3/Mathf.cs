/*
 * Float and int helpers for Match3 built on System.Math. Inside Match3 they take precedence over
 * UnityEngine.Mathf.
 */
using System;
using UnityEngine;

namespace Match3
{
	internal static class Mathf
	{
		#region Static

		public static int Abs(int value)
		{
			// Negating int.MinValue overflows in unchecked code, so Abs(int.MinValue) returns
			// int.MinValue.
			return value < 0 ? -value : value;
		}

		public static float Abs(float value)
		{
			return value < 0 ? -value : value;
		}

		public static int Min(int a, int b)
		{
			return a < b ? a : b;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		public static int Clamp(int value, int min, int max)
		{
			// When min exceeds max the min check wins, so Clamp(5, 10, 0) returns 10.
			return value < min ? min : value > max ? max : value;
		}

		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : value > max ? max : value;
		}

		public static int RoundToInt(float value)
		{
			return (int)Round(value);
		}

		public static int FloorToInt(float value)
		{
			return (int)Floor(value);
		}

		public static int CeilToInt(float value)
		{
			return (int)Ceil(value);
		}

		public static float Round(float value)
		{
			// Midpoints round away from zero, so 2.5 gives 3 and -2.5 gives -3, where the default
			// of Math.Round would give 2 and -2.
			return (float)Math.Round(value, MidpointRounding.AwayFromZero);
		}

		public static float Floor(float value)
		{
			return (float)Math.Floor(value);
		}

		public static float Ceil(float value)
		{
			return (float)Math.Ceiling(value);
		}

		#endregion
	}
}
