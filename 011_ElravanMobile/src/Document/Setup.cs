using DorvaLix.Core;
using Elravan.API.EBook;
using Elravan.Document;
using Elravan.Document.Drawing;
using System;
using System.Collections.Generic;
using System.Text;

namespace Elravan.Mobile.Document
{
	public class Setup : DocumentSetup
	{
		private Font _sectionFont;
		private Font _font;
		private Font _fontItalic;
		private Font _fontBold;
		private Font _font65;
		private Font _fontBold65;
		private Font _fontBold76;
		private Font _fontItalic76;
		private Font _fontMicro;
		private Font _fontStateName;
		private Font _fontStateNameSmall;
		private Font _fontFiller;
		private Font _fontIcon;

		public Setup(BookFormats format) : base(format)
		{
			// Listing icons are shown only on devices the app marks as fast.
			ShowListingIcons = App.IsFastDevice;
		}

		#region Properties

		public static float PageHeightFactor = 1.4866256f;
		public static float AdMargin = 3;

		#region Managed Margins / Sizes

		/// <summary>
		/// The distance between the top of the page and the Y coordinate for drawable objects
		/// </summary>
		public override float TopMargin => 0;

		/// <summary>
		/// The distance between the bottom of the page and the Y coordinate for drawable objects
		/// </summary>
		public override float BottomMargin => 0;

		public override float ContinuationGap => 8;

		/// <summary>
		/// The distance between the left of the page and the X coordinate for drawable objects
		/// </summary>
		public override float LeftMargin => 0;

		/// <summary>
		/// The distance between the right of the page and the X coordinate for drawable objects
		/// </summary>
		public override float RightMargin => 0;

		/// <summary>
		/// The height of the page header
		/// </summary>
		public override float PageHeaderHeight => 0f;

		/// <summary>
		/// The size of the gap between columns
		/// </summary>
		public override float ColumnGap => 9; // this is real portrait orientation ad gap

		#region Dimensions

		public override float PageWidth => 486;

		public override float PageHeight => 722.5f;

		#endregion

		#endregion

		#region Cards

		public override float MinFillerAdHeight => 35f;

		public override float ListingIndent => 4f;

		public override float MinInlineAdHeight => 4.1f;

		public override float AdFitFudgeFactor => 8f;

		public override float HtmlListIndent => 10f;

		/// <summary>
		/// Space between numbers and list items
		/// </summary>
		public override float NumberGap => 2;

		public override float HighlightPadding => 1f;

		#region Fonts

		public override IFont SectionFont => _sectionFont ?? (_sectionFont = new Font(true) { Size = 24 });

		public override IFont Font => _font ?? (_font = new Font() { Size = 7.1 });

		public override IFont FontItalic => _fontItalic ?? (_fontItalic = new Font(false, true) { Size = 7.1 });

		public override IFont FontBold => _fontBold ?? (_fontBold = new Font(true) { Size = 7.2 });

		public override IFont Font65 => _font65 ?? (_font65 = new Font() { Size = 6.5 });

		public override IFont FontBold65 => _fontBold65 ?? (_fontBold65 = new Font(true) { Size = 6.5 });

		public override IFont FontBold76 => _fontBold76 ?? (_fontBold76 = new Font(true) { Size = 7.6 });

		public override IFont FontItalic76 => _fontItalic76 ?? (_fontItalic76 = new Font(false, true) { Size = 7.6 });

		public override IFont FontMicro => _fontMicro ?? (_fontMicro = new Font() { Size = 2 });

		public override IFont StateNameFont => _fontStateName ?? (_fontStateName = new Font(true) { Size = 17 });

		public override IFont StateNameFontSmall => _fontStateNameSmall ?? (_fontStateNameSmall = new Font(true) { Size = 15 });

		public override IFont FontContinuation => FontBold65;

		public override IFont FontFiller => _fontFiller ?? (_fontFiller = new FontSerif(true) { Size = 100f });

		/// <summary>
		/// These fonts are not used in this layout and throw if asked for.
		/// </summary>
		public override IFont FontBookEdition => throw new NotImplementedException("FontBookEdition should not be needed");

		public override IFont FontPageHeader => throw new NotImplementedException("FontPageHeader should not be needed");

		public override IFont FontIcon => _fontIcon ?? (_fontIcon = new FontIcon { Size = 5.5f });

		#endregion

		#endregion

		#region Public Utility Methods

		public override IFont GetFontVariant(IFont fontBase, double size) => new Font(fontBase as Font, size);

		public override List<string> BreakText(string text, float width, IFont font, bool keepBlankLines = false, bool wrapEvenIfNoSpaces = false)
			=> BreakText(text, width, font, ' ', keepBlankLines, wrapEvenIfNoSpaces);

		/// <summary>
		/// Lines are split first on explicit newlines, then on breakCharacter. A line with no break
		/// character is cut and ends with "..." unless wrapEvenIfNoSpaces is set.
		/// </summary>
		private List<string> BreakText(string text, float width, IFont font, char breakCharacter, bool keepBlankLines = false, bool wrapEvenIfNoSpaces = false)
		{
			var brokenText = new List<string>();

			// split based on notion of manually breaking
			foreach (var line in text.Split('\n'))
			{
				var split = line.Replace('\r'.ToString(), "").Split(breakCharacter);

				// if there's only a single break, we can just check for if it fits or else the "..." version
				if (split.Length == 1)
				{
					if (!wrapEvenIfNoSpaces)
					{
						if (CalculateStringWidth(split[0], font) <= width)
						{
							brokenText.Add(split[0]);
						}
						else
						{
							// iteratively remove a character from the end until it fits
							var widthWithPeriods = width - CalculateStringWidth("...", font);
							var chars = new ReadOnlySpan<char>(split[0].ToCharArray());
							var i = 1;
							var v = 0.0f;
							// Finds the longest prefix that fits with "..." added. If even one
							// character does not fit, i drops to 0 and the line is left out
							// entirely.
							for (; i < chars.Length; i++)
							{
								v = CalculateStringWidth(chars.Slice(0, i), font);
								if (v > widthWithPeriods)
								{
									i--;
									break;
								}
							}
							if (i >= 1)
							{
								brokenText.Add(chars.Slice(0, i).ToString() + "...");
							}
						}
					}
					else
					{
						AddBrokenLine(split[0], ref brokenText, width, font, breakCharacter, keepBlankLines);
					}
				}
				// if there's multiple breaks, see if the whole thing fits and, if not, iteratively add chunks 
				else
				{
					var lineSofar = new StringBuilder();
					var checkSofar = new StringBuilder();

					foreach (var checkPiece in split)
					{
						// checkSofar holds the candidate line including the current piece. When it
						// gets too wide, the line built so far is emitted without that piece, and
						// the piece then starts the next line.
						checkSofar.AppendToken(checkPiece, breakCharacter);

						// found a break, so we need to move that much onto a new line
						if (width < CalculateStringWidth(checkSofar.ToString(), font))
						{
							// Splitting removed the break character, so a non-space one such as
							// "/" is put back at the end of the line.
							if (breakCharacter != ' ')
							{
								lineSofar.Append(breakCharacter);
							}

							AddBrokenLine(lineSofar.ToString(), ref brokenText, width, font, breakCharacter, keepBlankLines);
							checkSofar.Clear();
							lineSofar.Clear();
							checkSofar.AppendToken(checkPiece, breakCharacter);
						}

						lineSofar.AppendToken(checkPiece, breakCharacter);
					}

					AddBrokenLine(lineSofar.ToString(), ref brokenText, width, font, breakCharacter, keepBlankLines);
				}
			}

			return brokenText;
		}

		private void AddBrokenLine(string lineText, ref List<string> lines, float width, IFont font, char charLineWasBrokenOn, bool keepBlankLines = false)
		{
			if (!keepBlankLines && string.IsNullOrWhiteSpace(lineText)) { return; }
			if (CalculateStringWidth(lineText, font) > width)
			{
				// if we already broke it on a space, break it next on a "/" or similar, else just leave it as the line we were given 
				var listToAdd = (charLineWasBrokenOn == ' ') ? BreakText(lineText, width, font, '/') : new List<string> { lineText };

				// sadly, this is how it was done in mono
				foreach (var thisLine in listToAdd)
				{
					var lineChars = new ReadOnlySpan<char>(thisLine.ToCharArray());
					var lastBreakPoint = 0;

					// Scanning starts at 2, so each cut chunk holds at least two characters, and
					// it is emitted as soon as it is wider than width, so chunks can overflow
					// slightly.
					for (var i = 2; i < lineChars.Length && lastBreakPoint < lineChars.Length; i++)
					{
						if (CalculateStringWidth(lineChars.Slice(lastBreakPoint, i - lastBreakPoint), font) > width)
						{
							lines.Add(lineChars.Slice(lastBreakPoint, i - lastBreakPoint).ToString());
							lastBreakPoint = i;
						}
					}
					// The last remainder is added whenever any characters are left.
					if (lastBreakPoint < thisLine.Length)
					{
						lines.Add(thisLine.Substring(lastBreakPoint));
					}
				}
			}
			else
			{
				lines.Add(lineText);
			}
		}


		/// <summary>
		/// calculate how high a string would be if it were to fit inside text using this DocumentSetup
		/// NOTES:
		///  (1) text is wrapped if it goes past the width (use \n to skip that)
		///  (2) text is broken on spaces (and not/never broken inside words)
		/// </summary>
		/// <param name="text">Text to check</param>
		/// <param name="width">Width that text should try to fit inside</param>
		/// <param name="font">Font text will use when drawn</param>
		/// <returns></returns>
		public override float CalculateStringHeight(string text, float width, IFont font, TextBox textbox = null)
		{
			if (string.IsNullOrEmpty(text)) { return 0; }

			if (!(font is Font licliFont)) { return 0; }

			// Height is the font's line height times the wrapped line count. Text with no newlines
			// that fits counts as one line.
			var numLines = 1;

			// check for broken lines, but still make sure they don't go over the width, since the html parse sometimes includes newlines in the text
			var widthOfText = licliFont.Paint.MeasureText(text);
			if (text.Contains("\n"))
			{
				var lines = new List<string>();
				foreach (var line in text.Split('\n'))
				{
					if (line.Length > 0)
					{
						// Only a trailing CR is removed before wrapping, and empty lines add no
						// height.
						var lineTrimmed = (line[line.Length - 1] == '\r') ? line.Substring(0, line.Length - 1).TrimEnd() : line;
						foreach (var breakLine in BreakText(lineTrimmed, width, font))
						{
							lines.Add(breakLine);
						}
					}
				}
				numLines = lines.Count;
			}
			else if (widthOfText > width)
			{
				numLines = BreakText(text, width, font).Count;
			}

			// just KISSY for now
			return licliFont.DefaultHeight * numLines;
		}

		public override float CalculateStringWidth(string text, IFont font)
		{
			if (string.IsNullOrEmpty(text)) { return 0; }
			return ((Font)font).Paint.MeasureText(text);
		}

		public float CalculateStringWidth(ReadOnlySpan<char> text, IFont font)
		{
			// Comparing a span with null is true only for an empty span, so this matches the
			// Length check.
			if (text == null || text.Length == 0) { return 0; }
			return ((Font)font).Paint.MeasureText(text);
		}

		#endregion

		#endregion
	}
}
