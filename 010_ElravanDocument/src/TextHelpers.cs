/*
 * Pulls emails, website addresses and fax numbers out of free text by splitting it on single
 * spaces and testing each word.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Elravan.Document
{
    public static class TextHelpers
    {

		public static string[] GetEmailsFromString(string text)
		{
			var list = new List<string>();
			if (string.IsNullOrWhiteSpace(text) == false)
			{
				var words = text.Split(new char[] { ' ' });
				// Case-insensitive; each word yields at most its first address, because the
				// trailing .* consumes the rest of the word and NextMatch then fails.
				var regex = new Regex(@".*?(\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,4}\b).*", RegexOptions.IgnoreCase);


				foreach (var word in words)
				{
					var match = regex.Match(word.Trim());
					while (match.Success)
					{
						list.Add(match.Groups[1].Value);
						match = match.NextMatch();
					}
				}
			}

			return list.ToArray();
		}

        public static string[] GetWebsitesFromString(string text)
		{
			var list = new List<string>();
			foreach (var word in text.Split(new char[] { ' ' }))
			{
				var s = word.ToLower().Trim();

				if (s.StartsWith("www"))
					list.Add(s);
				else if (s.StartsWith("http://"))
					list.Add(s.Replace("http://", ""));
				else if (s.StartsWith("https://"))
					list.Add(s.Replace("https://", ""));
			}

			return list.ToArray();
		}


		/// <summary>
		/// A fax is a word with a parenthesised three-character code right after a word starting
		/// with Fax; the following word is appended and skipped, e.g. Fax (555) 123-4567 gives
		/// 555-123-4567.
		/// </summary>
		public static string[] GetFaxesFromString(string text)
		{
			var result = new List<string>();
			var splits = text.Split(new char[] { ' ' });

			for (var i = 0; i < splits.Length; i++)
			{
				var split = splits[i];

				if (split.Length < 2 || split[0] != '(')
					continue;

				if (split.Length < 5)
					continue;

				if (split[4] != ')')
					continue;

				if (i <= 0 || i >= splits.Length - 1)  // number should have stuff before and after it
					continue;			   

				// Only an area code right after a word starting with "Fax" is taken.
				if (!splits[i-1].StartsWith("Fax", System.StringComparison.OrdinalIgnoreCase))
					continue;				

				var number = split.Substring(1, 3) + "-" + splits[i + 1];
				i++;

				result.Add(number);
			}

			return result.ToArray();
		}
    }
}
