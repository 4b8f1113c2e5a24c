using System;
using System.Text;
using System.Linq;

namespace DorvaLix.Core
{
	public static class StringBuilderExtensions
	{
		/// <summary>
		/// Appends a string token to a string builder with the specified separator
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="Token"></param>
		/// <param name="Separator"></param>
		public static void AppendToken(this StringBuilder sb, string Token, char Separator)
		{
			// Null or empty tokens are dropped entirely, and the separator is written only between
			// tokens.
			if (string.IsNullOrEmpty(Token))
				return;
			if (sb.Length > 0)
				sb.Append(Separator);
			sb.Append(Token);
		}

		/// <summary>
		/// Appends a string token to a string builder on a new line
		/// </summary>
		public static void AppendToken(this StringBuilder sb, string Token)
		{
			sb.AppendToken(Token, Environment.NewLine);
		}

		/// <summary>
		/// Appends a string token to a string builder with the specified separator
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="Token"></param>
		/// <param name="Separator"></param>
		public static void AppendToken(this StringBuilder sb, string Token, string Separator)
		{
			if (string.IsNullOrEmpty(Token))
				return;
			if (sb.Length > 0)
				sb.Append(Separator);
			sb.Append(Token);
		}

		/// <summary>
		/// Adds in quotes for tokens that CONTAIN a comma or a quote
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="Token"></param>
		/// <param name="Separator"></param>
		public static void AppendTokenForCSV(this StringBuilder sb, string Token, char Separator = ',')
		{
			AppendTokenForCSV(sb, Token, Separator.ToString());
		}

		/// <summary>
		/// Adds in quotes for tokens that CONTAIN a comma or a quote
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="Token"></param>
		/// <param name="Separator"></param>
		public static void AppendTokenForCSV(this StringBuilder sb, string Token, string Separator)
		{
			// A blank token still adds a separator so that column positions are kept; in the first
			// column an empty quoted field is written instead.
			if (string.IsNullOrWhiteSpace(Token))
			{
				if (sb.Length > 0)
					sb.Append(Separator);
				else
					sb.Append("\"\"");
				return;
			}
			// Only commas and quotes trigger quoting. Embedded quotes are doubled, and other
			// separators are not checked.
			if ((Token.Contains(",")) ||
				(Token.Contains("\"")))
				Token = string.Format("\"{0}\"", Token.Replace("\"", "\"\""));
			sb.AppendToken(Token, Separator);
		}

		public static int IndexOf(this StringBuilder sb, char CharacterToFind)
		{
			return sb.ToString().IndexOf(CharacterToFind);
		}
	}
}
