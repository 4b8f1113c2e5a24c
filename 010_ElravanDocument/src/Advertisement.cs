/*
 * Builds the page element for one directory advertisement, sized in whole columns and inches and
 * placed among the listings and business types. The constructor turns the data item's width and
 * height into a drawn rectangle, with padding, and adds placeholder text when ads are hidden, have
 * no file or the file is missing. Render first tries the renderer's ad image, then a filler label,
 * and otherwise a bordered text box. That box points to the owning listing and shows whether the
 * listing sits on the same page. RenderFillerWithoutImage draws a stored, randomly chosen
 * promotional message for filler ads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using DorvaLix.Core;
using Elravan.Document.Drawing;
using Rectangle = Elravan.Document.Drawing.Rectangle;
using Elravan.Document.Interaction;
using Elravan.API.Data;

namespace Elravan.Document
{
	public class Advertisement : DataElement<IDirectory>
	{
		// This is an element that is placed amidst the listings and business types.
		// It can take up many columns.

		public Advertisement(Document document, IDirectory dataItem, Listing parent) : base(document, dataItem)
		{
			Parent = parent;
			// Tolerance in points that DoesFit allows when the remaining space is slightly shorter
			// than the ad.
			this._fudgeFactor = document.Setup.AdFitFudgeFactor;
			IsInline = dataItem.AdWidth == AdWidths.One;
			this.AdWidth = dataItem.AdWidth;
			Filename = dataItem.AdFilename;
			// A three-column ad counts as full page when its requested height reaches 9.9, the
			// same cap applied to AdHeight on the next lines.
			IsFullPage = AdWidth == AdWidths.Three && dataItem.AdHeight >= 9.9f;
			var w = (int)dataItem.AdWidth;
			AdHeight = Math.Min(dataItem.AdHeight, 9.9f);
			// The width comes from the enum value cast to a column count, so a zero width or a
			// zero height after the cap is rejected before any size is computed.
			if (w == 0 || this.AdHeight == 0)
				throw new ArgumentException("Ad width and ad height cannot be 0");
			this._rect = new Rectangle(document.Setup, 0f);
			// Spans w columns plus the w - 1 gaps between them; for example, with a column width
			// of 100 and a gap of 12, a two-column ad is 100 * 2 + 12 * 1 = 212 points wide.
			Width = document.Setup.ColumnWidth * w + document.Setup.ColumnGap * (w - 1f);
			this._rect.Width = Width;
			// AdHeight is in inches, so it is converted to points at 72 per inch and clipped to
			// the page content height.
			this._rect.Height = Math.Min(document.Setup.ContentHeight, this.AdHeight * 72f);
			this.DrawingElements.Add(this._rect);
			// Only ads clearly shorter than the content area get padding, so a near-full-height ad
			// still fits in one column area; the bottom pad is added only when there is a parent
			// listing.
			if (this._rect.Height < document.Setup.ContentHeight - 6f)
			{
				this.PaddingTop = 3f;
				if (Parent != null)
					this.PaddingBottom = 3f;
			}
			if (this.Parent != null)
			{
				// Multi-column ads are also registered with the listing's owner, whose list
				// ignores an ad it already holds.
				if (w > 1)
					parent.Parent?.Ads.Add(this);
				if (parent.IsTransparent)
					this._rect.BackgroundColor = Colors.Gray;
				// When ads are hidden or no file name is set, a label with the row id, company and
				// size in columns by inches is laid over the rectangle; it is red only when ads
				// are shown.
				if (!document.Options.ShowAds || String.IsNullOrWhiteSpace(dataItem.AdFilename))
				{
					var txt = new TextBoxSpecificHeight($"{dataItem.RowId}: {this._dataItem.CompanyNameAddress}\n{w} x {Height / 72f}\"", document.Setup)
					{
						HorizontalAlignment = HorizontalAlignments.Center,
						VerticalAlignment = VerticalAlignments.Middle,
						Width = this._rect.Width,
						Height = this._rect.Height,
						UseStringWidthWhenRendering = false
					};
					this.DrawingElements.Add(txt);
					txt.Top = this._rect.Top;
					txt.Left = this._rect.Left;
					if (document.Options.ShowAds)
						txt.TextColor = Colors.Red;
				}
				else if (!Filename.Equals(bool.TrueString) && !File.Exists(Filename))
				{
					var txt = new TextBoxSpecificHeight($"{dataItem.CardName}\n{dataItem.StateAbbrCityName}\n{w} x {Height / 72f}\n\n{Filename} not found!", document.Setup)
					{
						HorizontalAlignment = HorizontalAlignments.Center, VerticalAlignment = VerticalAlignments.Bottom, Width = this._rect.Width, Height = this._rect.Height, UseStringWidthWhenRendering = false
					};
					this.DrawingElements.Add(txt);
					txt.Top = this._rect.Top;
					txt.Left = this._rect.Left;
					if (document.Options.ShowAds)
						txt.TextColor = Colors.Red;
				}
			}
			else
			{
				// An ad with no parent listing is drawn as a plain gray block.
				this._rect.BackgroundColor = Colors.Gray;
			}
		}

		public Listing Parent { get; }
		public string Filename { get; }

		/// <summary>
		/// The setter resizes only the drawn rectangle, while the getter reads the base element's
		/// height.
		/// </summary>
		public float Height
		{
			get => base.Height;
			set => this._rect.Height = value;
		}

		public float Width
		{
			get => base.Width;
			set {
				this._rect.Width = value;
				base.Width = value;
			}
		}
		/// <summary>
		/// For example, a two-column ad that is 200 points tall without padding reports 400.
		/// </summary>
		public override float TotalHeight =>
			this.HeightNoPadding * (int) this.AdWidth; // because they're packed sometimes onto other pages as sub-areas

		public int Columns => (int) this.AdWidth;

		public object PlacedBy { get; set; }
		public override string PageHeaderSort =>
			Parent.PageHeaderSort;
		public override string PageHeaderText =>
			Parent.PageHeaderText;
		public override string PageHeaderLabel =>
			Parent.PageHeaderLabel;
		/// <summary>
		/// True only for two- and three-column widths.
		/// </summary>
		public bool IsMultiColumn =>
			// ReSharper disable once SwitchStatementMissingSomeCases
			this.AdWidth switch
			{
				AdWidths.Two => true,
				AdWidths.Three => true,
				_ => false
			};

		/// <summary>
		/// Describes the ad for debugging, adding the listing's page number when the listing has
		/// been placed in a column.
		/// </summary>
		public override string ToString()
		{
			var s = new StringBuilder();
			if (this.Parent != null)
			{
				s.Append($"Advertisement: {Parent.CardName} [{Parent.StateAbbrCityName} - {this.AdWidth}x{this.AdHeight}] - ht: {this.TotalHeight}");
				// ReSharper disable once RedundantCast    File IS referenced in documentrenderer
				if (Parent.PlacedOn != null)
					s.AppendFormat(" - listing is on page {0}", ((Column) Parent.PlacedOn).Owner.PageNumber);
			}
			else
				s.Append($"Advertisement: [{this.AdWidth}x{this.AdHeight}] - ht: {this.TotalHeight}");
			return s.ToString();
		}

		public bool IsFiller { get; set; }
		public bool IsFullPage { get; }

		/// <summary>
		/// Messages for ads wider than one column, each with its foreground and background colors;
		/// the array is built on first use.
		/// </summary>
		private readonly Lazy<(string message, Colors foreground, Colors background)[]> _fillerContentWide = new Lazy<(string message, Colors foreground, Colors background)[]>(() => new[]
		{
			("Funeral Professionals Use Red Book", Colors.None, Colors.Black),
			("Use Red Book to Save Time & $$", Colors.White, Colors.Black),
			("Use Red Book to Save Time & $$", Colors.LightGray, Colors.Black),
			("Use Red Book to Save Time & $$", Colors.Black, Colors.White),
			("Willing to do Trade Work? Advertise it!", Colors.White, Colors.Black),
			("In Trade Work mention Red Book", Colors.White, Colors.Black),
			("Online ~ On Paper 24/7-365 – Red Book", Colors.White, Colors.Black),
			("Advertise Your Message – Red Book", Colors.White, Colors.Black),
			("Get Your Message Seen – Advertise Red Book", Colors.White, Colors.Black),
			("Questions? Call us 555-010-0199", Colors.White, Colors.Black),
			("When Calling Mention RED BOOK", Colors.Black, Colors.White),
			("Don’t Over Pay! Use Red Book.", Colors.White, Colors.Black)
		});

		/// <summary>
		/// Shorter messages used when the filler ad is a single column wide.
		/// </summary>
		private readonly Lazy<(string message, Colors foreground, Colors background)[]> _fillerContentSingle = new Lazy<(string message, Colors foreground, Colors background)[]>(() => new[]
		{
			("Use Red Book", Colors.Black, Colors.White),
			("Red Book", Colors.Black, Colors.White),
			("Red Book", Colors.White, Colors.Black),
			("Red Book", Colors.LightGray, Colors.Black),
			("Your Ad Here", Colors.Black, Colors.White),
			("Your Ad Here", Colors.LightGray, Colors.Black),
			("Your Ad Here", Colors.White, Colors.Black),
		});

		/// <summary>
		/// Attribute key that stores the chosen filler message index, so later renders reuse the
		/// same message.
		/// </summary>
		protected const string FillerAdIndex = "FillerIdx";

		/// <summary>
		/// For example, with 100 points left, a padded height of 103 and a fudge factor of 2, the
		/// first test fails (-3), but a height of 97 without padding passes (3).
		/// </summary>
		public override bool DoesFit(float height, List<IDataElement> buffer)
		{
			// Fits with its padding, else without it, allowing the fudge factor either way.
			if ((height - this.Height) >= -this._fudgeFactor)
				return true;
			return (height - this.HeightNoPadding) >= -this._fudgeFactor;
		}
		/// <summary>
		/// The city is the parent listing's own parent.
		/// </summary>
		public override City CityOwner => Parent.Parent;
		private readonly Rectangle _rect;
		private readonly float _fudgeFactor;
		public bool AdFound { get; protected set; }

		/// <summary>
		/// Gets the width of the ad that has been packed out
		/// </summary>
		/// <value>The width of the ad.</value>
		public AdWidths AdWidth { get; }

		/// <summary>
		/// Requested height in inches, capped at 9.9.
		/// </summary>
		public float AdHeight { get; }

		/// <summary>
		/// Renders the content of an ad to a page.
		/// </summary>
		public override void Render(DocumentRenderer renderer)
		{
			// When ads are hidden, the ad counts as found and nothing is drawn here.
			AdFound = false;
			if (!renderer.Document.Options.ShowAds)
			{
				AdFound = true;
				return;
			}

			// Attempt to find the ad file, and return if it could be rendered using an image
			if (renderer.DrawAdContent(this))
			{
				AdFound = true;
				return; //<-- NOTE: return
			}

			// A filler ad with no image gets the base rendering plus a red bold label with its
			// size in columns by inches.
			if (IsFiller)
			{
				base.Render(renderer);
				var text = new TextBoxSpecificHeight($"Filler: {this.AdWidth}x{(this._rect.Height)/72f}", renderer.Document.Setup)
				{
					Font = renderer.Document.Setup.FontBold,
					TextColor = Colors.Red, Left = Left, Top = Top + this.PaddingTop, Width = Width, Height = this._rect.Height,
					HorizontalAlignment = HorizontalAlignments.Center,
					VerticalAlignment = VerticalAlignments.Middle,
					BreakLongWords = true
				};
				renderer.DrawText(text);
				return;
			}
			AdFound = false; //<-- NOTE: we don't have a way to render ads yet
			// Stays as "NO LISTING" when the parent listing has not been placed anywhere.
			var buf = new StringBuilder("NO LISTING", 1024);
			var color = Colors.Red;
			// ownerPN is the ad's page, read from a Page or a Column; placedPN is the listing's
			// page, read from its column, or taken as the ad's page when the listing is placed on
			// the same object as the ad.
			if (Parent.PlacedOn != null)
			{
				// Since an advertisement can say which page it has been placed on and the parent
				// style listings can claim to be placed on the actual advertisement, we have to test where both are equal
				var ownerPN = 0;
				var placedPN = 0;
				// ReSharper disable once SwitchStatementMissingSomeCases
				switch (this.PlacedOn)
				{
					case Page pp:
						ownerPN = pp.PageNumber;
						break;
					case Column pc:
						ownerPN = pc.Owner.PageNumber;
						break;
				}
				if (Parent.PlacedOn is Column pc2)
					placedPN = pc2.Owner.PageNumber;
				else if(Parent.PlacedOn == this.PlacedOn)
					placedPN = ownerPN;
				// A match turns the debug text black; otherwise it stays red, and an unmatched
				// placement leaves placedPN at 0.
				if (placedPN == ownerPN)
					color = Colors.Black;
				if (renderer.Document.Options.IncludeDebugInformation)
				{
					buf.Clear();
					buf.AppendToken($"{Parent.CardName} - {Parent.StateAbbrCityName}", Environment.NewLine);
					// The same page reads "THIS PAGE"; otherwise the page number is shown with
					// thousands separators, such as "page 1,024".
					buf.AppendToken($"See listing on {(ownerPN == placedPN ? "THIS PAGE" : $"page {placedPN:#,##0}")}", Environment.NewLine);
					buf.AppendToken($"({PlacedOn})", '\n');
					// The ad file path is wrapped to the text box's inner width in the bold font,
					// one line per piece.
					var filename = Path.Combine(renderer.Document.Options.AdFilePath, Filename ?? string.Empty);
					foreach (var text in renderer.Document.Setup.BreakText(filename, Width - 10, renderer.Document.Setup.FontBold, false, true))
						buf.AppendLine(text);
				}
				else
				{
					// Without debug information, the box shows the listing's card name, city and
					// phone, followed by a fixed contact note.
					buf.Clear();
					buf.Append(Parent.CardName);
					buf.AppendToken(Parent.StateAbbrCityName, Environment.NewLine);
					buf.AppendToken(Parent.Phone, Environment.NewLine);
					buf.Append("Feel free to contact us" + Environment.NewLine + "- information downloading -");
				}
			}
			// Text is inset 5 points on every side, and below the top padding.
			var txt = new TextBoxSpecificHeight(buf.ToString(), renderer.Document.Setup)
			{
				Font = renderer.Document.Setup.FontBold,
				Left = Left + 5, Top = Top + this.PaddingTop + 5, Width = Width - 10, Height = Height - 10,
				HorizontalAlignment = HorizontalAlignments.Center 
			};
			// The match color is applied only in debug mode; otherwise the text box keeps its
			// default color.
			if(renderer.Document.Options.IncludeDebugInformation)
				txt.TextColor = color;
			var r = renderer.Document.ElementFactory.CreateRectangle(Height);
			// The border covers the ad's area between the top and bottom padding and is drawn
			// before the text so the text sits on top.
			r.Top = Top + PaddingTop; r.Left = Left; r.Width = Width; r.Height = Height - PaddingTop - PaddingBottom; 
			r.BorderWidth = 2.0F; // Set border width
			r.BorderColor = Colors.Black;//(Set border color to black)
			renderer.DrawRectangle(r);
			txt.Render(renderer);
		}

		/// <summary>
		/// Does nothing unless the ad is a filler ad.
		/// </summary>
		public void RenderFillerWithoutImage(DocumentRenderer renderer, string message = null)
		{
			if (!IsFiller)
				return;
			var rgen = new Random();
			string content;
			Colors background, foreground;
			var adIndex = -1;
			// A stored index is reused; otherwise a random index is picked from the list for this
			// width and saved in Attributes.
			if (this.Attributes.ContainsKey(FillerAdIndex))
			{
				adIndex = Int32.Parse(this.Attributes[FillerAdIndex]);
			}
			if (this.Columns == 1)
			{
				if (adIndex == -1)
				{
					adIndex = rgen.Next(this._fillerContentSingle.Value.Length);
					this.Attributes[FillerAdIndex] = adIndex.ToString();
				}

				(content, background, foreground) = this._fillerContentSingle.Value[adIndex];
			}
			else
			{
				if (adIndex == -1)
				{
					adIndex = rgen.Next(this._fillerContentWide.Value.Length);
					this.Attributes[FillerAdIndex] = adIndex.ToString();
				}

				(content, background, foreground) = this._fillerContentWide.Value[adIndex];
			}
			// The background block is inset 10 points from the left, right and top of the padded
			// area.
			var background_rect = new Rectangle(renderer.Document.Setup, HeightNoPadding - 10f)
			{
				BackgroundColor = background, Left = Left + 10f, Top = Top + this.PaddingTop + 10f, Width = Width - 20
			};
			renderer.DrawRectangle(background_rect);

			var filler = renderer.Document.Setup.FontFiller;
			filler.Size = 100;
			// An optional message is appended on a new line below the chosen text.
			if (message != null)
				content += "\n" + message;
			var words = new TextBoxSpecificHeight(content, renderer.Document.Setup)
			{
				HorizontalAlignment = HorizontalAlignments.Center,
				VerticalAlignment = VerticalAlignments.Middle,
				TextColor = foreground,
				Font = filler, Left = background_rect.Left + 5, Top = background_rect.Top + 5,
				Height = background_rect.Height - 10, Width = background_rect.Width - 10,
			};
			// Text starts at size 100 and is adjusted to fit; the height is then set again so the
			// box keeps the background's inner height.
			words.AdjustFontSizeUntilTextFits(false);
			words.Height = background_rect.Height - 10;
			renderer.DrawText(words);
		}

		/// <summary>
		/// Filler ads offer a single secondary promotional action; other ads return their listing's
		/// actions, or null with no listing.
		/// </summary>
		public override async Task<ActionItemList> GetActionsAsync(Document document)
		{
			if (IsFiller)
			{
				var items = new ActionItemList() { ElementTitle = "Red Book Advertisement" };
				items.AddAction(ActionTypes.NotSet, ActionPriorities.Secondary, null, "Your advertisement could go here!");
				return items;
			}
			return Parent != null ? await Parent.GetActionsAsync(document).ConfigureAwait(false) : null;
		}
	}
}
