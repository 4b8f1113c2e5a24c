/*
 * Builds the printable lines for one directory entry inside a city and ties that entry to its
 * advertisement. The constructor first decides whether there is a current ad, an old ad or only an
 * old-ad note. It then uses the group code to pick the normal layout (Populate), the shipping
 * layout (PopulateShippingReg) or no text at all, and finally registers the listing with its
 * parent city. Once pages and columns are assigned, PreRender fills in the city number and the ad
 * reference text. Render calls PreRender only while the rendered-once flag is clear, then draws
 * the contents and any ad the listing carries itself.
 */
namespace Elravan.Document
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Threading.Tasks;
	using API.Data;
	using API.EBook;
	using DorvaLix.Core;
	using Drawing;
	using Interaction;

	/// <summary>
	/// Represents an individual listing in a <see cref="City"/> in a <see cref="Document"/>
	/// </summary>
	public class Listing : DataElement<IDirectory>
	{
		#region Fields

		/// <summary>
		/// Created only when there is an ad that this listing does not place itself and the item is
		/// not transparent. PreRender rewrites its text, and HideAdReference removes it from the
		/// drawing elements.
		/// </summary>
		private readonly TextBox _adReference;
		/// <summary>
		/// Created with the placeholder "999" only when the owning group numbers its cities and the
		/// city already has listings. PreRender replaces its text.
		/// </summary>
		private TextBox _cityNumber;
		protected TextBox _phone;
		/// <summary>
		/// Set only for consulate and international shipping groups; in every other case
		/// PageHeaderSort falls back to the parent city.
		/// </summary>
		private readonly string _pageHeaderSort;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Listing"/> class.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <param name="item">The item.</param>
		/// <param name="group">The group.</param>
		/// <param name="parent">The parent.</param>
		public Listing(Document document, IDirectory item, IDirectoryGroup group, City parent)
			: base(document, item)
		{
			Parent = parent;
			RenderInParagraphs = true;

			// Holds the volume note for an old ad; when it is not blank, an italic "Approx Last
			// Ad" line is added.
			string adLast = null;

			IFont font = document.Setup.Font;
			IFont font65 = document.Setup.Font65;

			CardName = item.CardName;

			IsTransparent = item.IsTransparent();
			IsFiller = item.IsFiller();
			IsVisibleInBook = item.IsVisibleInBook();
			StateAbbrCityName = item.StateAbbrCityName;

			if (item.HasAd())
			{
				Ad = document.ElementFactory.CreateAdvertisement(item, this);
			}
			else if (document.Options.IncludeOldAds && !string.IsNullOrWhiteSpace(item.AdFilename))
			{
				Tuple<AdWidths, float> sizeInfo = document.Setup.GetAdSize(item);
				// If either the width or the height is zero, no ad element is made and only the
				// volume note is kept.
				if (sizeInfo.Item1 == 0 || sizeInfo.Item2 == 0)
				{
					adLast = $"Volume {((ICard)item).Volume}";
				}
				else
				{
					item.AdWidth = sizeInfo.Item1;
					item.AdHeight = sizeInfo.Item2;
					Ad = document.ElementFactory.CreateAdvertisement(item, this);
					// The height is shown 0.1 lower with one decimal, so a stored height of 4.1
					// prints as 4.0.
					adLast = $"Volume {((ICard)item).Volume} ({(int)sizeInfo.Item1}x{item.AdHeight - .1:#.0}\")";
				}
			}

			// Transparent and filler items get no text lines, but the ad handling above and below
			// still runs for them.
			bool populate = !item.IsTransparent();
			if (item.IsFiller()) populate = false;
			if (item.IsBold())
			{
				font = document.Setup.FontBold;
				font65 = document.Setup.FontBold65;
			}

			if (group != null)
			{
				switch (group.GroupCode)
				{
					case DirectoryGroupCodes.Consulates:
						// Sorts by SpecialRequirements and falls back to the consulate country
						// when it is blank; CardName is then replaced by the country.
						_pageHeaderSort = string.IsNullOrWhiteSpace(DataItem.SpecialRequirements)
							? DataItem.ConsulateCountry
							: DataItem.SpecialRequirements;

						if (populate) Populate(document, item, group, font, font65);
						CardName = DataItem.ConsulateCountry;
						break;

					case DirectoryGroupCodes.AdditionalListings:

						// The number is recorded on the parent even when the listing is not
						// populated, and only the first nonzero number is kept.
						if (DataItem.Numbering != null)
						{
							if (parent.CityNumberSpecific == 0) parent.CityNumberSpecific = DataItem.Numbering.Number;
							if (DataItem.Numbering.IsInUse) IsImportant = true;
						}

						if (!populate) break;
						Populate(document, item, group, font, font65);
						break;

					case DirectoryGroupCodes.InternationalShipping:
						_pageHeaderSort = DataItem.SpecialRequirements;
						if (populate) PopulateShippingReg(document, item, parent, group);
						break;

					default:
						if (populate) Populate(document, item, group, font, font65);
						break;
				}
			}

			if (Ad != null)
			{
				// Width-one ads shorter than MinInlineAdHeight travel with the listing: Height
				// adds the ad's height, PlacedOn passes through to it and Render draws it.
				if (item.AdWidth == AdWidths.One && item.AdHeight < document.Setup.MinInlineAdHeight)
				{
					Ad.PlacedBy = this; // add ad to bottom of listing
				}

				// "AD Reference goes here" text
				if (!item.IsTransparent() || !item.IsFiller())
				{
					// The reference text appears only when the ad is placed somewhere else, and it
					// is indented by two listing indents.
					if (!Equals(Ad.PlacedBy, this) && !item.IsTransparent())
					{
						_adReference = AddText(document,
							$"AD Reference goes here ({item.AdWidth}X{item.AdHeight})", font);
						_adReference.Left = document.Setup.ListingIndent * 2;
					}
				}
			}

			if (!string.IsNullOrWhiteSpace(adLast))
			{
				AddText(document, @"Approx Last Ad: " + adLast, document.Setup.FontItalic);
			}

			// Only listings that are visible in the book join the parent's Listings, and the first
			// of them becomes the parent's Buddy.
			if (item.IsVisibleInBook() && parent != null)
			{
				parent.Listings.Add(this);
				if (parent.Buddy == null) parent.Buddy = this;
			}
		}

		/// <summary>
		/// Lays out the normal listing: the name with leader dots and the phone right-aligned on
		/// the same line, then the address, city and postal code, fax and alt phone, email,
		/// website, notes, mailing address and text entries.
		/// </summary>
		private void Populate(Document doc, IDirectory item, IDirectoryGroup group, IFont font, IFont font65)
		{
			TextBox tbName;
			TextBox tbAddress = null;
			TextBox tbFax = null;

			string companyName = item.GetBookName(group);
			string phone = GetPhone(doc, item.Phone);
			// This stays false only for large print in groups other than item listings, consulates
			// and business-type-as-city groups; only in that case is the area code removed below.
			bool showCityZipOnSeparateLine = doc.Setup.Format != BookFormats.LargePrint;
			bool alwaysShowCityName = false;
			if (group.GroupCode == DirectoryGroupCodes.ItemListing)
			{
				// For an item listing under a business type marked IsOrderStateCity, the name line
				// shows the city and postal code instead, and the company name moves to the start
				// of the address block.
				if (Parent is BusinessType type && type.DataItem is IBusinessType bt) alwaysShowCityName = bt.IsOrderStateCity;
				showCityZipOnSeparateLine = true;
			}
			else if (group.GroupCode == DirectoryGroupCodes.Consulates)
			{
				showCityZipOnSeparateLine = true;
			}
			else if (group.BusinessTypeAsCity()) showCityZipOnSeparateLine = true;

			//// Eliminate design flaw where when area codes differ between CityOwner and an individual listing

			if (!showCityZipOnSeparateLine &&
				CityOwner != null &&
				(phone?.Length > 8) &&
				CityOwner.TheCity?.AreaCode != null)
			{
				// Drops the first four characters, so "555 123-4567" with area code "555" becomes
				// "123-4567".
				if (phone.StartsWith(CityOwner.TheCity?.AreaCode))
				{
					phone = phone.Substring(4);
				}
			}

			// The phone is measured before the name is laid out, so the space for the name can
			// leave room for it.
			float phoneWidth = doc.Setup.CalculateStringWidth(phone, font);
			float indent = doc.Setup.ListingIndent;

			// Assume NumberCities is not duplicated with showing a simple listing in 
			// this case DirectoryGroups ConsulateListing, AirlineListing, AdditionalListing (GroupCode.AssignNumber)
			// and businesses.

			if (!item.IsTransparent())
			{
				if (CityOwner?.OwnerGroup != null &&
					CityOwner.OwnerGroup.DataItem.NumberCities() &&
					CityOwner.Listings.Count > 0)
				{
					// The width is measured from the placeholder, and the name indent becomes that
					// width plus NumberGap.
					_cityNumber = AddText(doc, "999", doc.Setup.FontBold, HorizontalAlignments.Right);
					// Now, we remeasure the width of the number.  It is almost
					// always different than 3 characters
					_cityNumber.Left = 0;
					_cityNumber.Width = _cityNumber.StringWidth;
					indent = _cityNumber.StringWidth + doc.Setup.NumberGap;
				}
			}

			if (string.IsNullOrWhiteSpace(companyName))
			{
				// Every populated listing must have a book name.
				throw new Exception($"CompanyName unknown: {item}");
			}

			if (item.IsBlack()) companyName += @" (Blk)";

			if (!alwaysShowCityName)
			{
				tbName = AddText(doc, companyName, font);
			}
			else
			{
				tbName = AddText(doc, item.StateAbbrCityName + @"  " + item.PostalCode, font);
			}

			tbName.Top = 0;
			tbName.Left = indent;
			tbName.ClassName = @"name";

			// Width left for the name, for example column 200, indent 10 and phone 50 give 200 -
			// 10 - 50 - 2 = 138.
			float wName = doc.Setup.ColumnWidth - indent - phoneWidth - 2;
			float wListing = Width - doc.Setup.ListingIndent * 2;

			//// name line

			if (tbName.StringWidth > wName)
			{
				// Wrapped name lines copy the font and left edge of the first line; the phone
				// stays on the first line.
				var lines = tbName.BreakText(wName - doc.Setup.ListingIndent);
				if (lines.Count > 1)
				{
					tbName.Text = lines[0];
					for (int i = 1; i < lines.Count; i++)
					{
						TextBox n = AddText(doc, lines[i], font);
						n.Font = tbName.Font;
						n.Left = tbName.Left;
					}
				}
			}

			//// phone line

			_phone = AddText(doc, phone, font);
			// When AddText returns null, no phone position or leader dots are set.
			if (_phone != null)
			{
				_phone.ClassName = @"phone";
				_phone.Top = tbName.Top;
				_phone.Left = Width - _phone.StringWidth;
				_phone.Width = _phone.StringWidth;
				AddLeaderDots(doc, tbName, _phone);
			}

			//// address line

			StringBuilder sb = new StringBuilder();
			if (alwaysShowCityName)
			{
				sb.Append(companyName);
				sb.AppendLine();
			}

			// Airline code groups leave out Address1.
			if (group.GroupCode != DirectoryGroupCodes.AirlineCode)
			{
				sb.AppendToken(item.Address1, @"");
			}

			sb.AppendToken(item.Address2, @"; ");
			// The postal code goes inline only when the parent does not add a separate city line.
			if (Parent != null && !Parent.DoListingsNeedCityInfo && !alwaysShowCityName)
			{
				sb.AppendToken(item.PostalCode, ' ');
			}

			if (sb.Length > 0)
			{
				tbAddress = AddText(doc, sb.ToString(), font);
				tbAddress.Left = tbName.Left + doc.Setup.ListingIndent;

				// Notes and the mailing address later wrap at this width; without an address they
				// use Width minus two listing indents.
				wListing = doc.Setup.ColumnWidth - (tbAddress.Left - Left);

				var lines = tbAddress.BreakText(wListing);
				if (lines.Count > 1)
				{
					tbAddress.Text = lines[0];
					for (int i = 1; i < lines.Count; i++)
					{
						TextBox n = AddText(doc, lines[i], font);
						n.Left = tbAddress.Left;
						// tbAddress follows the last wrapped line, so the city can be placed after
						// it.
						tbAddress = n;
					}
				}
			}

			if (Parent != null && Parent.DoListingsNeedCityInfo && !alwaysShowCityName)
			{
				StringBuilder city = new StringBuilder();

				// The city name is shown only when the item's city differs from the parent city or
				// the owner group always shows the city.
				if (!Equals(Parent.DataItemId, ((ICard)DataItem).CityGuid) ||
										(Parent.OwnerGroup?.AlwaysShowCity ?? false))
				{
					city.AppendToken(((ICard)DataItem).CityNameStateAbbr);
				}

				city.AppendToken(((ICard)DataItem).PostalCode, @"  ");

				TextBox tbCity = AddText(doc, city.ToString(), font);
				if (tbCity != null) tbCity.Left = tbName.Left + doc.Setup.ListingIndent;

				if (tbAddress != null)
				{
					// The city moves onto the last address line when the column is wider than left
					// + city width + address width + 3. For example 20 + 40 + 100 + 3 = 163 fits a
					// column of 200. A null tbCity makes the comparison false.
					float av = doc.Setup.ColumnWidth;
					float? ae = tbAddress.Left + tbCity?.StringWidth;
					float? pe = ae + tbAddress.StringWidth + 3;

					if (av > pe)
					{
						tbCity.Top = tbAddress.Top;
						tbCity.Left = tbAddress.Left + tbAddress.StringWidth + 3;
					}
				}
			}

			// 2nd line

			if (!string.IsNullOrWhiteSpace(item.Fax))
			{
				tbFax = AddText(doc, @"FAX " + item.Fax, font);
				tbFax.Left = tbName.Left + doc.Setup.ListingIndent;
			}

			if (!string.IsNullOrWhiteSpace(item.AltPhone))
			{
				TextBox tb = AddText(doc, @"ALT " + GetPhone(doc, item.AltPhone), font);
				// The alt phone goes 16 units right of the fax on the same line, or on its own
				// line when there is no fax.
				if (tbFax == null)
				{
					tb.Left = tbName.Left + doc.Setup.ListingIndent;
				}
				else
				{
					tb.Top = tbFax.Top;
					tb.Left = tbFax.Left + tbFax.StringWidth + 16;
				}
			}

			// for emails & websites
			if (!string.IsNullOrWhiteSpace(item.Email))
			{
				// The last argument is the opposite of TruncateWebsites, and each resulting line
				// is indented under the name.
				AddParagraph(doc, item.Email, doc.Setup.ColumnWidth - tbName.Left - doc.Setup.ListingIndent, font65, HorizontalAlignments.Left, VerticalAlignments.Top, !doc.Options.TruncateWebsites).ForEach(l => { l.Left = tbName.Left + doc.Setup.ListingIndent; });
			}

			if (!string.IsNullOrWhiteSpace(item.Website))
			{
				AddParagraph(doc, item.Website, doc.Setup.ColumnWidth - tbName.Left - doc.Setup.ListingIndent, font65, HorizontalAlignments.Left, VerticalAlignments.Top, !doc.Options.TruncateWebsites).ForEach(l => { l.Left = tbName.Left + doc.Setup.ListingIndent; });
			}

			if (!string.IsNullOrWhiteSpace(item.Notes))
			{
				TextBox n = AddText(doc, item.Notes, font);
				n.Left = tbName.Left + doc.Setup.ListingIndent;

				// Notes wrap using the group's AllowBlankLines setting, and continuation lines
				// copy the first line's color.
				var lines = n.BreakText(wListing, group.AllowBlankLines());
				if (lines.Count > 1)
				{
					n.Text = lines[0];
					for (int i = 1; i < lines.Count; i++)
					{
						TextBox ntb = AddText(doc, lines[i], font);
						if (ntb != null)
						{
							ntb.Left = n.Left;
							ntb.TextColor = n.TextColor;
						}
					}
				}
			}

			// Shown only with ShowExtraInformation, in the smaller font.
			if (doc.Options.ShowExtraInformation && !string.IsNullOrWhiteSpace(item.MailingAddress))
			{
				TextBox n = AddText(doc, Consts.MailAddrHeader + " " + item.MailingAddress, font65);
				n.Left = tbName.Left + doc.Setup.ListingIndent;

				var lines = n.BreakText(wListing);
				if (lines.Count > 1)
				{
					n.Text = lines[0];
					for (int i = 1; i < lines.Count; i++)
					{
						AddText(doc, lines[i], font65).Left = tbName.Left + doc.Setup.ListingIndent;
					}
				}
			}

			// Each database text entry adds a bold header followed by its HTML contents.
			if (group.AllowsTextEntries())
			{
				// Get DirectoryTextEntry data
				var info = doc.Database.GetDirectoryTextEntries(item.RowId);
				if (info != null)
				{
					foreach (var entry in info)
					{
						AddText(doc, entry.Header, doc.Setup.FontBold);
						AddHtml(doc, entry.Contents);
					}
				}
			}
		}

		/// <summary>
		/// Identity hook used for both the main phone and the alt phone.
		/// </summary>
		protected virtual string GetPhone(Document doc, string phone) => phone;

		/// <summary>
		/// Appends " ." while the name ends left of the phone, and stops before a pair would cross
		/// the phone's left edge.
		/// </summary>
		protected virtual void AddLeaderDots(Document document, TextBox name, TextBox phone)
		{
			while (name.Left + name.StringWidth < phone.Left)
			{
				if (name.Left + document.Setup.CalculateStringWidth(name.Text + " .", name.Font) > phone.Left) break;
				name.Text += @" .";
			}
		}

		/// <summary>
		/// Hides the parent city, adds a consulate-country header, then text entries and a "Source"
		/// block.
		/// </summary>
		private void PopulateShippingReg(Document document, IDirectory item, City parent, IDirectoryGroup group)
		{
			// this apply listing fits inside a consulate header
			parent.Visible = false;

			DrawingElements.Add(document.ElementFactory.CreateConsulateCountry(item.SpecialRequirements));

			//// NOW POPULATE LINES

			if (group.AllowsTextEntries())
			{
				// Get DirectoryTextEntry data
				var info = document.Database.GetDirectoryTextEntries(item.RowId);
				if (info != null)
				{
					bool first = true;
					foreach (var entry in info)
					{
						// The first header gets 6 units of top padding and the others get 2.
						AddText(document, entry.Header, document.Setup.FontBold).PaddingTop = first ? 6 : 2;
						first = false;
						AddHtml(document, entry.Contents);
					}
				}
			}

			//// Source, card name, address line, phone / fax, email, website, notes

			TextBox tbPhone = null;
			List<TextBox> tbl = new List<TextBox>();

			AddText(document, "Source", document.Setup.FontBold).PaddingTop = 2;
			tbl.Add(AddText(document, item.CardName));
			tbl.Add(AddText(document, item.AddressFull));

			if (!string.IsNullOrWhiteSpace(item.Phone))
			{
				tbPhone = AddText(document, item.Phone);
				tbl.Add(tbPhone);
			}

			if (!string.IsNullOrWhiteSpace(item.Fax))
			{
				TextBox tbFax = AddText(document, Consts.FaxPrefix + item.Fax);
				// With a phone present, the fax shares its line in the right half, right-aligned.
				if (tbPhone != null)
				{
					tbFax.Top = tbPhone.Top;
					tbFax.Left = Width / 2;
					tbFax.Width = Width / 2;
					tbFax.HorizontalAlignment = HorizontalAlignments.Right;
				}
			}

			tbl.Add(AddText(document, item.Email));
			tbl.Add(AddText(document, item.Website));
			tbl.Add(AddText(document, item.Notes));

			// With the last line, pad the lines under source

			foreach (var t in tbl)
			{
				// Every source-block line is indented by ListingIndent and narrowed by the same
				// amount; null boxes are skipped.
				if (t == null) continue;
				t.Left = document.Setup.ListingIndent;
				t.Width -= document.Setup.ListingIndent;
			}

			PaddingBottom = 6; // spread out these listings just a little
		}

		/// <summary>
		/// Gets the parent of the listing.
		/// </summary>
		/// <value>The parent.</value>
		public City Parent { get; }

		public Advertisement Ad { get; }

		public string CardName { get; }

		public override float Height
		{
			get
			{
				var height = base.Height;
				if (Ad?.PlacedBy != null && Ad.PlacedBy == this) height += Ad.Height;
				return height;
			}
		}

		/// <summary>
		/// When no sort key was set, this relies on Parent being non-null.
		/// </summary>
		public override string PageHeaderSort => _pageHeaderSort ?? Parent.PageHeaderSort;

		public override string PageHeaderText => Parent.PageHeaderText;

		public override string PageHeaderLabel => Parent.PageHeaderLabel;

		public override City CityOwner => Parent;

		public override IState StateOwner => CityOwner?.StateOwner ?? base.StateOwner;

		public override object PlacedOn
		{
			get => base.PlacedOn;
			set
			{
				base.PlacedOn = value;
				if (Ad != null && Ad.PlacedBy == this) Ad.PlacedOn = value;
			}
		}

		public bool IsFiller { get; }

		public bool IsVisibleInBook { get; }

		public string StateAbbrCityName { get; }

		public string Phone => _phone?.Text;

		public override string ToString() => $@"Listing: {(DataItem == null ? @"UNKNOWN" : CardName)} {StateAbbrCityName} - ht: {Height}";

		#endregion Constructors

		/// <summary>
		/// The first visible listing in a numbered city gets a blank number. Later ones take their
		/// Numbering value or increment the document-wide CityNumber, so the numbers depend on
		/// render order.
		/// </summary>
		protected virtual void PreRender(DocumentRenderer renderer)
		{
			if (CityOwner?.OwnerGroup?.NumberCities == true && _cityNumber != null)
			{
				if (CityOwner.VisibleListings.IndexOf(this) > 0)
				{
					// this is a hack based on how numbered listings work in the catalog
					if (DataItem.Numbering != null)
					{
						if (CityOwner.CityNumberSpecific == 0) CityOwner.CityNumberSpecific = DataItem.Numbering.Number;
						_cityNumber.Text = DataItem.Numbering.Number.ToString(@"0");
					}
					else _cityNumber.Text = (++renderer.Document.CityNumber).ToString(@"0");
				}
				else _cityNumber.Text = string.Empty;
			}

			if (_adReference != null)
			{
				Column naCol = PlacedOn as Column;
				Column adCol = null;
				// Compares the page of the listing's column with where the ad ended up: a column,
				// a page, or PlacedBy cast to Page.
				int? naPage = naCol?.Owner.PageNumber;
				int adPage = 0;
				if (Ad.PlacedOn != null)
				{
					switch (Ad.PlacedOn)
					{
						case Column c:
							adPage = c.Owner.PageNumber;
							adCol = c;
							break;

						case Page p:
							adPage = p.PageNumber;
							break;
					}
				}
				else if (Ad.PlacedBy == null)
				{
					// An ad that has neither PlacedOn nor PlacedBy is flagged in red.
					_adReference.TextColor = Colors.Red;
					_adReference.Text = $@"** AD NOT PLACED ({Ad.Columns}x{Ad.AdHeight})**";
				}
				else adPage = ((Page)Ad.PlacedBy).PageNumber;

				if (adPage > 0)
				{
					if (naPage == adPage)
					{
						bool found = false;
						if (adCol != null)
						{
							int adIndex = adCol.Owner.Columns.IndexOf(adCol);
							int naIndex = naCol.Owner.Columns.IndexOf(naCol);
							// On the same page, the next-column text is used only when the ad's
							// column index is exactly one past the listing's. Other pages print
							// the number with grouping, so 1234 prints as "1,234".
							if (adIndex == naIndex + 1)
							{
								_adReference.Text = Consts.SeeOurAdNextColumn;
								found = true;
							}
						}
						if (!found) _adReference.Text = Consts.SeeOurAdThisPage;
					}
					else _adReference.Text = string.Format(Consts.SeeOurAdOnPage, adPage.ToString(@"#,##0"));
				}
			}
		}

		public override void Render(DocumentRenderer renderer)
		{
			// PreRender runs only before the rendered-once flag is set, so the CityNumber counter
			// is not advanced again on later renders.
			if ((Flags & DataElementFlags.HasBeenRenderedOnce) != DataElementFlags.HasBeenRenderedOnce)
			{
				PreRender(renderer);
			}
			RenderContents(renderer);
			if (Ad != null && Ad.PlacedBy == this)
			{
				Ad.Left = Left;
				if (IsTransparent || IsFiller) Ad.Top = Top;
				else Ad.Top = _drawingElements.Height;
				Ad.Render(renderer);
			}
		}

		public virtual void RenderContents(DocumentRenderer renderer) => base.Render(renderer);

		/// <summary>
		/// Returns true whenever the reference exists. The field stays set, so PreRender still
		/// updates its text.
		/// </summary>
		public bool HideAdReference()
		{
			if (_adReference != null)
			{
				DrawingElements.Remove(_adReference);
				return true;
			}

			return false;
		}

		public override async Task<ActionItemList> GetActionsAsync(Document document)
		{
			// Missing items and FakeDirectory items have no actions; the rest pass the owning
			// city's data (null if it is not an ICity) and the document's users.
			if (DataItem == null || DataItem is FakeDirectory) return null;
			return await DataItem.GetActionsAsync((CityOwner?.DataItem) as ICity, document.User, document.DatabaseUser).ConfigureAwait(false);
		}
	}
}
