/*
 * Builds the heading block for a country: a rule, the uppercased country name, an optional country
 * code line and a second rule. The block is sized to span as many columns as the data asks for,
 * and only a single-column heading is inline. PageHeaderText uses the country options to choose
 * between nothing, the country name and the International label. Render zeroes the document's city
 * counter before drawing.
 */
using System;
using Elravan.API.Data;
using Elravan.Document.Drawing;
using Elravan.Document.Interaction;

namespace Elravan.Document
{
	public class Country
		: DataElement<API.Data.ICountry>
	{
		private readonly TextBox _countryCode;

		#region .: Init :.

		public Country(Document document, API.Data.ICountry item, bool isCompact = false)
			: base(document, item)
		{
			// Spans the requested columns and the gaps between them: 3 columns of 180 with gap 12
			// give 564.
			if(item.BookHeaderColumnCount > 1)
				this.Width = (document.Setup.ColumnWidth * item.BookHeaderColumnCount) + (document.Setup.ColumnGap * (item.BookHeaderColumnCount - 1));

			this.IsInline = (item.BookHeaderColumnCount == 1);

			this.CountryName = item.CountryName;
			this.Options = item.Options;
			this.StateOwner = new CountryStateOwner(item);

			this.PaddingTop = 3;

			Line line1 = AddLine(document, 2);
			line1.PaddingBottom = 3;
			line1.Width = this.Width;

			// A blank name makes the element invisible, so its Height is 0, and construction stops
			// after the first rule.
			if(string.IsNullOrWhiteSpace(item.CountryName))
			{
				this.Visible = false;
				return;
			}

			TextBox countryName = document.ElementFactory.CreateTextBox(item.CountryName.ToUpper(), true);

			// Compact headings use the smaller state name font, a 20-point box, middle alignment
			// and no code line.
			if(isCompact)
				countryName.Font = document.Setup.StateNameFontSmall;
			else
				countryName.Font = (item.BookHeaderColumnCount == 1 ? document.Setup.StateNameFont : document.Setup.SectionFont);

			countryName.ClassName = "name";
			countryName.HorizontalAlignment = HorizontalAlignments.Center;
			countryName.VerticalAlignment = (isCompact ? VerticalAlignments.Middle : VerticalAlignments.Top);

			countryName.Height = (isCompact ? 20 : 30);
			countryName.Width = this.Width;

			countryName.AdjustFontSizeUntilTextFits(true);

			DrawingElements.Add(countryName);

			if(!isCompact)
			{
				if(item.CountryCode != null)
				{
					// The code is shown with at least two digits, so 1 becomes 01.
					_countryCode = document.ElementFactory.CreateTextBox($"COUNTRY CODE ({item.CountryCode.Value:00})", true);
					_countryCode.Font = document.Setup.FontBold;
					_countryCode.HorizontalAlignment = HorizontalAlignments.Center;
					_countryCode.VerticalAlignment = VerticalAlignments.Middle;
					_countryCode.Height = 22.5f;
					_countryCode.Width = this.Width;
					_countryCode.ClassName = "code";

					DrawingElements.Add(_countryCode);
				}
				else
				{
					// Without a code, the name box takes over the code line's space: 22.5 × 2 +
					// 7.5 = 52.5, centered vertically.
					countryName.VerticalAlignment = VerticalAlignments.Middle;
					countryName.Height = 22.5f * 2 + 7.5f;
					countryName.ClassName = "name only";
				}
			}

			Line line2 = AddLine(document, 2);
			line2.PaddingTop = 3;
			line2.Width = this.Width;

			// Multi-column headings get 5 points of bottom padding instead of 3.
			this.PaddingBottom = item.BookHeaderColumnCount == 1 ? 3 : 5;
		}
		#endregion

		#region .: Properties :.

		public string CountryName { get; }

		public string CountryCode
		{
			get { return _countryCode?.Text; }
		}

		public CountryOptions Options { get; }

		public bool IsDefault
		{
			get { return (this.Options & CountryOptions.IsDefault) == CountryOptions.IsDefault; }
		}

		public override string PageHeaderText
		{
			get
			{
				// The default country shows no header text. Countries allowing calls from the US
				// or flagged UsInternational show their name, and all others show the
				// International label.
				if(this.IsDefault)
					return String.Empty;

				if((this.Options & CountryOptions.AllowsCallsFromUs) == CountryOptions.AllowsCallsFromUs || (this.Options & CountryOptions.UsInternational) == CountryOptions.UsInternational)
					return this.CountryName;

				return Consts.International;
			}
		}

		public override API.Data.IState StateOwner { get; }
		#endregion

		#region .: Methods :.

		public override void Render(DocumentRenderer renderer)
		{
			// Zeroes CityNumber on the renderer's document before this heading is drawn.
			renderer.Document.CityNumber = 0;

			base.Render(renderer);
		}

		public override string ToString()
		{
			return "Country: " + this.CountryName + (this.Buddy == null ? "" : "; " + this.Buddy);
		}
		#endregion
	}
}
