using UnityEngine;

namespace Prinelix.Utilities
{
	public static class PrinelixMath
	{
		/// <summary>
		/// Square a float value.
		/// </summary>
		/// <param name="value">Value.</param>
		public static float Sqr(this float value)
		{
			return value * value;
		}

		/// <summary>
		/// Normalize the specified value, min, and max.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="min">Minimum.</param>
		/// <param name="max">Max.</param>
		public static float Normalize(this float value, float min, float max)
		{
			// Example: 5 between 0 and 10 gives 0.5; equal min and max divide by zero.
			return (value - min) / (max - min);
		}

		public static int IntWrap(int value, int min, int max)
		{
			// Wraps only by jumping to the other end: one below min gives max, however far out the
			// value is.
			if (value < min)
				return max;
			else if (value > max)
				return min;

			return value;
		}
	}
}
