/*
 * Holds the page geometry, fonts and text measurement that a layout format needs. Derived classes
 * supply the raw margins, sizes, fonts and measuring routines. The base class derives the content
 * area, column count, column width and split thresholds from those values. Column width is worked
 * out on first read and then cached, so the values it depends on must be final before anything
 * reads it.
 */
#nullable enable

using Elravan.API.Data;
using Elravan.API.EBook;
using Elravan.Document.Drawing;
using System.Collections.Generic;

namespace Elravan.Document
{
	public abstract class DocumentSetup
	{
		/// <summary>
		/// Cached result of ColumnWidth. Zero means "not yet computed", so a width that truly comes
		/// out as zero is recalculated on every read.
		/// </summary>
		private float _columnWidth;

		public abstract float TopMargin { get; }
		public abstract float BottomMargin { get; }
		public abstract float ContinuationGap { get; }
		public abstract float LeftMargin { get; }
		public abstract float RightMargin { get; }
		public abstract float PageHeaderHeight { get; }
		public abstract float ColumnGap { get; }
		public abstract float PageWidth { get; }
		public abstract float PageHeight { get; }
		public abstract float MinFillerAdHeight { get; }
		public abstract float ListingIndent { get; }
		public abstract float MinInlineAdHeight { get; }
		public abstract float AdFitFudgeFactor { get; }
		public abstract float HtmlListIndent { get; }
		public abstract float NumberGap { get; }
		public abstract float HighlightPadding { get; }
		public abstract IFont SectionFont { get; }
		public abstract IFont Font { get; }
		public abstract IFont FontItalic { get; }
		public abstract IFont FontBold { get; }
		public abstract IFont Font65 { get; }
		public abstract IFont FontBold65 { get; }
		public abstract IFont FontBold76 { get; }
		public abstract IFont FontItalic76 { get; }
		public abstract IFont FontMicro { get; }
		public abstract IFont StateNameFont { get; }
		public abstract IFont StateNameFontSmall { get; }
		public abstract IFont FontContinuation { get; }
		public abstract IFont FontBookEdition { get; }
		public abstract IFont FontPageHeader { get; }
		public abstract IFont FontFiller { get; }
		public abstract IFont FontIcon { get; }

		public abstract IFont GetFontVariant(IFont fontBase, double size);

		public virtual bool ShowListingIcons { get; set; } = true;

		public DocumentSetup(BookFormats format)
		{
			Format = format;
		}

		/// <summary>
		/// Settable, with no default assigned here, so it stays 0 unless a derived class or caller
		/// sets it.
		/// </summary>
		public virtual float Leading { get; set; }

		public BookFormats Format { get; }

		/// <summary>
		/// Only List lays out in a single column; every other format uses three.
		/// </summary>
		public virtual int ColumnCount
		{
			get
			{
				if (Format == BookFormats.List)
					return 1;
				else
					return 3;
			}
		}
		public virtual float ColumnWidth
		{
			get
			{
				if (_columnWidth == 0)
				{
					// Example: ContentWidth 540, ColumnGap 18 and three columns give (540 - 18 *
					// 2) / 3 = 168. A single column gets the whole content width, because no gap
					// is subtracted. Once cached, later changes to the margins or the gap are not
					// picked up.
					_columnWidth = (ContentWidth - (ColumnGap * (ColumnCount - 1))) / ColumnCount;
				}
				return _columnWidth;
			}
		}
		/// <summary>
		/// The usable height of one column. ContinuationGap is not subtracted here.
		/// </summary>
		public virtual float ContentHeight { get { return PageHeight - TopMargin - PageHeaderHeight - BottomMargin; } }

		/// <summary>
		/// The total column height on a blank page. For example, 3 columns of 700 give 2100.
		/// </summary>
		public virtual float ContentHeightEmptyPage { get { return ContentHeight * ColumnCount; } }

		public virtual float ContentWidth { get { return PageWidth - LeftMargin - RightMargin; } }
		public virtual float ContentTop { get { return TopMargin + PageHeaderHeight; } }

		// This is the height before an ad or city may be split
		public virtual float BufferHeight { get { return ContentHeight * (ColumnCount * 2); } }
		/// <summary>
		/// Half a column height. For example, a ContentHeight of 700 gives 350.
		/// </summary>
		public virtual float CityBreakMinimumHeight { get { return ContentHeight / 2; } }

		// The default is that page has no size restrictions; an ad may take an entire page. Therefin lies madness.
		public virtual System.Tuple<AdWidths, float> GetAdSize(IDirectory item) => new(AdWidths.Zero, 0f);

		/// <summary>
		/// Measurement depends on the font engine, so derived classes implement it. Layout
		/// decisions such as the cemetery legend key width rely on it.
		/// </summary>
		public abstract float CalculateStringWidth(string text, IFont font);

		public abstract float CalculateStringHeight(string text, float width, IFont font, TextBox? textBox = null);

		public abstract List<string> BreakText(string text, float width, IFont font, bool keepBlankLines = false, bool wrapEvenIfNoSpaces = false);
	}
}
