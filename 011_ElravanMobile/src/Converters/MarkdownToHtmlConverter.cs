/*
 * Turns Markdown into an HTML fragment one block at a time: each blank-line-separated block is
 * HTML-encoded, then bold, italic and links are rewritten, and the block becomes a heading or a
 * paragraph.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters
{
	/// <summary>
	/// A message's Markdown as HTML: # headings, paragraphs split on blank lines, line breaks,
	/// **bold**, *italic* and [text](link).
	/// </summary>
	public class MarkdownToHtmlConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var markdown = value as string;
			if (string.IsNullOrWhiteSpace(markdown))
				return string.Empty;

			var html = new StringBuilder();
			foreach (var block in Regex.Split(markdown.Replace("\r\n", "\n").Trim(), @"\n\s*\n"))
			{
				// Encoding comes before the tag replacements, so the inserted tags survive while
				// markup typed in the message is escaped.
				var text = WebUtility.HtmlEncode(block.Trim());
				text = Regex.Replace(text, @"\*\*(.+?)\*\*", "<b>$1</b>");
				// Bold runs first, so '**x**' is already <b>x</b> here and is not read as italics.
				text = Regex.Replace(text, @"\*(.+?)\*", "<i>$1</i>");
				text = Regex.Replace(text, @"\[([^\]]+)\]\(([^)]+)\)", "<a href=\"$2\">$1</a>");
				// '## Title' gives <h2>Title</h2>; five or more hashes fail the match and stay a
				// paragraph.
				var heading = Regex.Match(text, @"^(#{1,4})\s+(.*)$", RegexOptions.Singleline);
				if (heading.Success)
					html.Append($"<h{heading.Groups[1].Length}>{heading.Groups[2].Value}</h{heading.Groups[1].Length}>");
				else
					html.Append("<p>" + text.Replace("\n", "<br/>") + "</p>");
			}
			return html.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
