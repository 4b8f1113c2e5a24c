using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace DorvaLix.Core
{
	public static class StringExtensions
	{
		/// <summary>
		/// Empty pairs, as after a trailing pair separator, are skipped. Each other pair must contain
		/// the name-value separator, or indexing throws. A duplicate name throws from Add. Any text
		/// after a second separator is dropped.
		/// </summary>
		public static Dictionary<string,string> ToDictionary( this string s, char PairSeparator, char NameValueSeparator )
		{
			var dict = new Dictionary<string,string>();
			if (string.IsNullOrEmpty(s))
				return dict;
			var pairs = s.Split( new char[] { PairSeparator }, StringSplitOptions.RemoveEmptyEntries );
			foreach( var p in pairs )
			{
				var nameValue = p.Split( new char[] { NameValueSeparator });
				dict.Add( nameValue[0], nameValue[1] );
			}
			return dict;
		}

		/// <summary>
		/// Converts a comma delimited string into a list of integers. Ignores things that don't parse. Duplicates are not checked.
		/// </summary>
		/// <param name="delimitedString"></param>
		/// <returns></returns>
		public static List<int> ToIntegerList( this string delimitedString, char delimiter = ',')
		{
			// The let clause copies tempInt per element, so each parsed value is captured before
			// the next TryParse overwrites it.
			var tempInt = 0;
			return
				(from s in (delimitedString ?? string.Empty).Split( delimiter )
				 let isint = int.TryParse(s, out tempInt)
				 let val = tempInt
				 where isint
				 select val).ToList();
		}

		/// <summary>
		/// Wraps a string with HTML paragraph markups
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		public static string GetHtmlString(this string input)
		{
			var sb = new StringBuilder();
			// Text is not HTML-encoded. With CRLF line endings, a "\r" is left at the end of each
			// paragraph.
			var paragraphs = input.Split('\n');
			foreach (var paragraph in paragraphs)
				sb.Append("<p>" + paragraph + "</p>");
			return sb.ToString();
		}

		public static string AddToken(this string input, string token, char delimiter, StringComparison comparison = StringComparison.OrdinalIgnoreCase)
		{
			if (string.IsNullOrEmpty(token))
				return input;
			var delimitedList = (input ?? string.Empty).Split(delimiter);
			var sb = new StringBuilder();
			var tokenFound = false;
			foreach (var listItem in delimitedList)
			{
				// Existing entries are re-joined through AppendToken, so empty entries such as
				// "a,,b" are collapsed to "a,b".
				if (listItem.Equals(token, comparison))
					tokenFound = true;
				sb.AppendToken(listItem, delimiter);
			}
			// Add in your token if it is not already there
			if (!tokenFound)
				sb.AppendToken(token, delimiter);
			return sb.ToString();
		}

		/// <summary>
		/// All matches are removed, and empty entries are collapsed, as in AddToken.
		/// </summary>
		public static string RemoveToken(this string input, string token, char delimiter, StringComparison comparison = StringComparison.OrdinalIgnoreCase)
		{
			if (string.IsNullOrEmpty(token))
				return input;
			var delimitedList = (input ?? string.Empty).Split(delimiter);
			var sb = new StringBuilder();
			foreach (var listItem in delimitedList)
				if (!listItem.Equals(token, comparison))
					sb.AppendToken(listItem, delimiter);
			return sb.ToString();
		}

		/// <summary>
		/// Removes straight-forward text formatting options (from currency, percentages, etc.)
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		public static string StripFormatting(this string input)
		{
			// Only "$", "," and "%" are removed, so other currency symbols and culture separators
			// are left in place.
			var sb = new StringBuilder(input);
			sb.Replace("$", "");
			sb.Replace(",", "");
			sb.Replace("%", "");
			return sb.ToString();
		}

		/// <summary>
		/// Formats a phone number with different types of punctuation. Assumes it's an American number, no international support.
		/// </summary>
		public static string FormatPhoneNumber(this string phone, char separator = '-')
		{
			if (string.IsNullOrWhiteSpace(phone))
				return phone;
			// Inputs of four characters or fewer are returned untouched, including their
			// punctuation.
			if (phone.Length <= 4)
				return phone;
			var sb = new StringBuilder();
			foreach (var c in phone)
				switch (c)
				{
					case ' ': // For starters, exclude the elements we wish to normalize
					case ')':
					case '(':
					case '-':
					case '.':
					case '[':
					case ']':
						break;
					default:
						sb.Append(c);
						break;
				}
			// Now format the resulting number
			var newPhone = new StringBuilder();
			var completePhone = sb.ToString();
			// A result shorter than seven characters is returned stripped but unformatted.
			if (completePhone.Length < 7)
				return completePhone;
			switch (completePhone.Length)
			{
				case 7:
					newPhone.Append(completePhone.Substring(0, 3));
					newPhone.Append(separator);
					newPhone.Append(completePhone.Substring(3));
					break;
				// Lengths 8–9 are treated as a 7-digit number plus an extension, e.g. "55512349"
				// becomes "555-1234 x9".
				case 8:
				case 9:
					newPhone.Append(completePhone.Substring(0, 3));
					newPhone.Append(separator);
					newPhone.Append(completePhone.Substring(3, 4));
					newPhone.AppendToken(completePhone.Substring(7), " x");
					break;
				case 10:
					newPhone.Append(completePhone.Substring(0, 3));
					newPhone.Append(separator);
					newPhone.Append(completePhone.Substring(3, 3));
					newPhone.Append(separator);
					newPhone.Append(completePhone.Substring(6));
					break;
				// Lengths over 10 are a 10-digit number plus an extension, e.g. "555123456789"
				// becomes "555-123-4567 x89".
				default:
					newPhone.Append(completePhone.Substring(0, 3));
					newPhone.Append(separator);
					newPhone.Append(completePhone.Substring(3, 3));
					newPhone.Append(separator);
					newPhone.Append(completePhone.Substring(6, 4));
					newPhone.AppendToken(completePhone.Substring(10), " x");
					break;
			}
			return newPhone.ToString();
		}
	}
}
