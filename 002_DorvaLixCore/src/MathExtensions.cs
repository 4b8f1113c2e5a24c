using System;

namespace DorvaLix.Core
{
	public static class MathExtensions
	{
		/// <summary>
		/// Clamps a value to a range
		/// </summary>
		/// <typeparam name="T">Must be a comparable type</typeparam>
		/// <param name="orig">Only works with IComparable</param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static T Clamped<T>(this T orig, T min, T max) where T : IComparable<T>
		{
			// When min is greater than max, min wins, because it is checked last.
			T newT = orig;
			if (orig.CompareTo(max) > 0)
			{
				newT = max;
			}

			if (orig.CompareTo(min) < 0)
			{
				newT = min;
			}

			return newT;
		}

		/// <summary>
		/// Returns the next Up representation of a double.
		/// </summary>
		/// <param name="number"></param>
		/// <returns></returns>
		public static double NextUp(this double number)
		{
			var bits = BitConverter.DoubleToInt64Bits(number);
			long nextBits;
			// The next double above is found by stepping the raw bits. For positive values the bit
			// count rises; for negative values it falls toward zero, and -0.0 (the long.MinValue
			// bit pattern) steps to the smallest positive value.
			if (bits >= 0)
				nextBits = bits + 1;
			else if (bits == long.MinValue)
				nextBits = 1;
			else
				nextBits = bits - 1;
			return BitConverter.Int64BitsToDouble(nextBits);
		}

		/// <summary>
		/// Computes the number of miles between two lat/lon pairs.
		/// </summary>
		/// <param name="sourceLatitude"></param>
		/// <param name="sourceLongitude"></param>
		/// <param name="destinationLatitude"></param>
		/// <param name="destinationLongitude"></param>
		/// <returns></returns>
		public static Double EarthMilesBetweenPoints(
			Double sourceLatitude, Double sourceLongitude,
			Double destinationLatitude, Double destinationLongitude)
		{
			var lat1 = sourceLatitude * 3.141592653589793 / 180;
			var lon1 = sourceLongitude * 3.141592653589793 / 180;
			var lat2 = destinationLatitude * 3.141592653589793 / 180;
			var lon2 = destinationLongitude * 3.141592653589793 / 180;
			// This uses the spherical law of cosines. Rounding can push the cosine just past 1 for
			// identical points, and the clamp keeps Acos from returning NaN. The result is
			// multiplied by 3955 as the sphere's radius in miles.
			return Math.Acos((Math.Sin(lat1) * Math.Sin(lat2) +
					  Math.Cos(lat1) * Math.Cos(lat2) *
					  Math.Cos(lon1 - lon2)).Clamped(-1d, 1d)) * 3955;

		}
	}
}
