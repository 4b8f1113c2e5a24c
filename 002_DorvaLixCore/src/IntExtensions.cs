using System;
using System.Text;

namespace DorvaLix.Core
{
	/// <summary>
	/// Represents extensions to the integer type.
	/// </summary>
	public static class IntExtensions
	{
		/// <summary>
		/// Convers the specified number of minutes to a string in the format of hh:mm (or whatever units are specified)
		/// </summary>
		/// <param name="Value"></param>
		/// <returns></returns>
		public static string ToHHMM(this Int32 Value)
		{
			// Negative values are not handled... :P
			if (Value <= 0)
			{
				// Zero and negative minutes give an empty string, not "0:00".
				return string.Empty;
			}

			StringBuilder sb = new StringBuilder();

			// For example, 125 gives "2:05". Hours are not capped: 60000 gives "1,000:00", grouped
			// per the current culture.
			int hours = Value / 60;
			int minutes = Value % 60;

			sb.Append(hours.ToString("#,##0"));
			sb.AppendToken(minutes.ToString("00"), ':');
			return sb.ToString();
		}

		/// <summary>
		/// Convers the specified number of minutes to a string in the format of hh:mm (or whatever units are specified)
		/// </summary>
		/// <param name="Value"></param>
		/// <returns></returns>
		public static string ToHHMM(this Int32? Value)
		{
			// Null is treated as 0, which gives an empty string.
			return ToHHMM(Value.GetValueOrDefault(0));
		}
		
		/// <summary>
		/// Converts the specified number of minutes to a string in the format of x hours and x minutes.
		/// </summary>
		/// <param name="Value"></param>
		/// <param name="HoursString"></param>
		/// <param name="MinutesString"></param>
		/// <param name="SeparatorString"></param>
		/// <returns></returns>
		public static string ToHoursMinutes(this Int32 Value, 
			string HoursString = "hours", 
			string MinutesString = "minutes", 
			string SeparatorString = " and ")
		{
			// Negative values are not supported... just return empty string :)
			if (Value <= 0)
				return string.Empty;

			StringBuilder sb = new StringBuilder();

			int hours = Value / 60;
			int minutes = Value % 60;

			if (hours > 0)
			{
				string hoursString = HoursString;
				// A trailing 's' is dropped only for a count of 1. For example, 61 gives "1 hour
				// and 1 minute", and 60 gives "1 hour" with no separator.
				if (hours == 1 && hoursString.EndsWith("s", StringComparison.OrdinalIgnoreCase))
					hoursString = hoursString.Substring(0, hoursString.Length - 1);

				sb.AppendFormat("{0} {1}", hours.ToString("#,##0"), hoursString);
			}

			if (minutes > 0)
			{
				if (hours > 0)
					sb.Append(SeparatorString);

				string minutesString = MinutesString;
				if (minutes == 1 && minutesString.EndsWith("s", StringComparison.OrdinalIgnoreCase))
					minutesString = minutesString.Substring(0, minutesString.Length - 1);

				sb.AppendFormat("{0} {1}", minutes.ToString("0"), minutesString);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Converts the specified number of minutes to a string in the format of x hours and x minutes.
		/// </summary>
		/// <param name="Value"></param>
		/// <param name="HoursString"></param>
		/// <param name="MinutesString"></param>
		/// <param name="SeparatorString"></param>
		/// <returns></returns>
		public static string ToHoursMinutes(this Int32? Value,
			string HoursString = "hours",
			string MinutesString = "minutes",
			string SeparatorString = " and ")
		{
			return ToHoursMinutes(Value.GetValueOrDefault(0), HoursString, MinutesString, SeparatorString);
		}

        /// <summary>
        /// Represents the value as an uppercase Roman Numeral.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToRomanNumeral(this int value)
        {
            // Zero passes this check and returns an empty string. There is no upper bound: 4000
            // gives "MMMM".
            if (value < 0)
                throw new ArgumentOutOfRangeException(nameof(value), "Please use a positive integer greater than zero.");

            StringBuilder sb = new StringBuilder();

            // Greedy subtraction from the largest value. For example, 1994 gives M, CM, XC, IV =
            // "MCMXCIV".
            int val = value;
            while (val > 0)
            {
                if (val >= 1000)
                {
                    sb.Append("M");
                    val -= 1000;
                }
                else if (val >= 900)
                {
                    sb.Append("CM");
                    val -= 900;
                }
                else if (val >= 500)
                {
                    sb.Append("D");
                    val -= 500;
                }
                else if (val >= 400)
                {
                    sb.Append("CD");
                    val -= 400;
                }
                else if (val >= 100)
                {
                    sb.Append("C");
                    val -= 100;
                }
                else if (val >= 90)
                {
                    sb.Append("XC");
                    val -= 90;
                }
                else if (val >= 50)
                {
                    sb.Append("L");
                    val -= 50;
                }
                else if (val >= 40)
                {
                    sb.Append("XL");
                    val -= 40;
                }
                else if (val >= 10)
                {
                    sb.Append("X");
                    val -= 10;
                }
                else if (val >= 9)
                {
                    sb.Append("IX");
                    val -= 9;
                }
                else if (val >= 5)
                {
                    sb.Append("V");
                    val -= 5;
                }
                else if (val >= 4)
                {
                    sb.Append("IV");
                    val -= 4;
                }
                else if (val >= 1)
                {
                    sb.Append("I");
                    val--;
                }
                else
                    throw new Exception("Unexpected error.");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Represents the value as Alphabetical value (where A = 1, B = 2, C = 3, Y = 25, Z = 26, AA = 27, AB = 28, ...).
        /// </summary>
        /// <param name="value"></param>
        /// <param name="isUppercase"></param>
        /// <returns></returns>
        public static string ToLetters(this int value, bool isUppercase = false)
        {
            string result = string.Empty;
            char firstChar = isUppercase ? 'A' : 'a';
            // watch out because its a pretest loop
            while (--value >= 0)
            {
                // The value is decremented before each digit, so there is no zero digit. For
                // example, 28 gives 27 -> 'b', then 1 -> 0 -> 'a', so "ab". Zero or negative gives
                // an empty string.
                result = ((char)(firstChar + value % 26)) + result;
                value /= 26;
            }
            return result;
        }

		/// <summary>
		/// Converts the specified number to a file size string in the format of Petabytes, Terabytes, Gigabytes, Megabytes, Kilobytes, or Bytes.
		/// </summary>
		/// <param name="size"></param>
		/// <param name="decimalPlaces"></param>
		/// <returns></returns>
		public static string ToFileSize(this Int32 size, int decimalPlaces = 0)
		{
			// Widened so both overloads share one set of thresholds.
			return ToFileSize((Int64)size, decimalPlaces);
		}

		/// <summary>
		/// Converts the specified number to a file size string in the format of Petabytes, Terabytes, Gigabytes, Megabytes, Kilobytes, or Bytes.
		/// </summary>
		/// <param name="size"></param>
		/// <param name="decimalPlaces"></param>
		/// <returns></returns>
		public static string ToFileSize(this Int64 size, int decimalPlaces = 0)
		{
			// PB
			if (size >= 1125899906842624D)
			{
				return $"{Math.Round((size / 1125899906842624D), decimalPlaces)}PB";
			}

            // TB
            if (size >= 1099511627776D)
            {
                return $"{Math.Round((size / 1099511627776D), decimalPlaces)}TB";
            }

			// GB
			if (size >= 1073741824L)
			{                    
                return $"{Math.Round((size / 1073741824D), decimalPlaces)}GB";
			}

			// MB
            if (size >= 1048576L)
			{
				return $"{Math.Round((size / 1048576D), decimalPlaces)}MB";
			}

			// KB
            if (size >= 1024L)
			{
				return $"{Math.Round((size / 1024D), decimalPlaces)}KB";
			}

            // B
            return $"{Math.Round((double)size, decimalPlaces)}B";
		}
	}
}
