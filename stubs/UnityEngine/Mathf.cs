// Stand-in for UnityEngine.Mathf.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180.0);

		public static int RoundToInt(float f)
		{
			return (int)Math.Round(f);
		}

		public static float Round(float f)
		{
			return (float)Math.Round(f);
		}

		public static float Ceil(float f)
		{
			return (float)Math.Ceiling(f);
		}

		public static int CeilToInt(float f)
		{
			return (int)Math.Ceiling(f);
		}

		public static float Abs(float f)
		{
			return Math.Abs(f);
		}

		public static float Clamp01(float value)
		{
			return value < 0f ? 0f : (value > 1f ? 1f : value);
		}

		public static float Sin(float f)
		{
			return (float)Math.Sin(f);
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}
	}
}
