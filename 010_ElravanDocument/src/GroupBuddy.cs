/*
 * Builds the element that follows a group. Only the Cemeteries code gets drawn content: a legend
 * between two rules, with right-aligned keys in a column as wide as the widest key and
 * descriptions wrapped into the rest of the column. Every other code produces only bottom padding.
 * The remaining types are minimal IState, IBusinessType and IDirectory implementations. They hold
 * settable values or fixed empty, null or false answers, so synthetic states, business types and
 * directory entries can pass through code that expects the real interfaces.
 */
using Elravan.API.Data;
using System.Collections.Generic;
using System.Linq;
using static Elravan.Document.Consts;

namespace Elravan.Document
{
	public class GroupBuddy : DataElement<IDirectoryGroup>
	{
		public GroupBuddy(Document document, IDirectoryGroup group) : base(document, group)
		{
			switch (group.GroupCode)
			{
				case DirectoryGroupCodes.Cemeteries:
					// get the legend entries and their descriptions
					var snippets = document.Database.GetCemeteryLegend(group);

					// get a line
					var line = AddLine(document, 2);

					// This is the running vertical offset for the description lines, starting 6
					// below the element top. It carries across all keys, so each description
					// starts below the previous one.
					var top = 6f;

					// calculate the widest one
					var width = 0.0f;
					// The first pass finds the widest key so that all keys share one right-aligned
					// column. For example, key widths of 5 and 11 give a column width of 11.
					foreach (string art in snippets.Keys)
					{
						width = System.Math.Max(width, document.Setup.CalculateStringWidth(art, document.Setup.FontBold65));
					}

					var index = 0;
					foreach (string art in snippets.Keys)
					{
						// add the legend key
						var textBox = AddText(document, art, document.Setup.FontBold65, HorizontalAlignments.Right, VerticalAlignments.Top);
						textBox.Width = width;
						// Only the first key gets an explicit Top. Later keys keep the Top that
						// AddText assigns.
						if (index == 0) textBox.Top = top;
						++index;

						// add the blurb
						float left = width + 2;
						List<Drawing.TextBox> texts = AddParagraph(document, snippets[art], document.Setup.ColumnWidth - left, document.Setup.FontBold65, HorizontalAlignments.Left, VerticalAlignments.Top, false);
						foreach (var txt in texts)
						{
							// The wrapped lines are stacked by hand. Each line is placed at the
							// running offset, which then advances by that line's height.
							txt.Top = top;
							txt.Left = left;
							top += txt.Height;
						}
					}
					line = AddLine(document, 2);
					// This pushes the closing rule 4 units further down than AddLine placed it.
					line.Top += 4;

					break;
			}
			// This runs for every group code, including those that draw nothing.
			PaddingBottom = 6;
		}
	}

	/// <summary>
	/// Presents a country as a state. The abbreviation falls back to the country name when
	/// CountryAbbr is null. The constructor does not set CountryGuid or StateAssn.
	/// </summary>
	public class CountryStateOwner : IState
	{
		public CountryStateOwner(ICountry country)
		{
			RowId = country.RowId;
			StateName = country.CountryName;
			StateAbbr = country.CountryAbbr ?? country.CountryName;
		}

		public System.Guid CountryGuid { get; set; }

		public string StateName { get; set; }

		public string StateAbbr { get; set; }

		public string StateAssn { get; set; }

		public System.Guid RowId { get; set; }
	}

	public class FakeState : IState
	{
		public FakeState(BusinessType busType)
		{
			// A null or empty DataItemId is replaced by a fresh Guid. In that case two FakeStates
			// built from the same business type get different RowIds.
			RowId = busType.DataItemId ?? System.Guid.NewGuid();
			if (RowId == System.Guid.Empty) RowId = System.Guid.NewGuid();
			// The name and the abbreviation are both the business type's PageHeaderSort value.
			StateName = busType.PageHeaderSort;
			StateAbbr = busType.PageHeaderSort;
		}

		public System.Guid CountryGuid { get; set; }

		public string StateName { get; set; }

		public string StateAbbr { get; set; }

		public string StateAssn { get; set; }

		public System.Guid RowId { get; set; }
	}

	/// <summary>
	/// Name is reused unchanged as BookName and BookNameNoSpaces. Every type flag is false.
	/// </summary>
	public class FakeBusinessType : IBusinessType
	{
		public string Name { get; set; }

		public int DisplayOrder { get; set; }

		public bool IsDefault => false;

		public bool IsBuyersGuide => false;

		public bool IsSeeAlso => false;

		public bool IsOrderStateCity => false;

		public string BookName => Name;

		public string BookSubName => "";

		public string BookNameNoSpaces => Name;

		public System.Guid RowId { get; set; }
	}

	public class FakeDirectory : IDirectory
	{
		public float AdHeight { get; set; }

		public AdWidths AdWidth { get; set; }

		public byte[]? AdImage { get; set; }

		public string AdFilename => "";

		public string? AdEmails => null;

		public string? AdWebsites => null;

		public string StateAbbrCityName => "";

		public string CompanyNameAddress => "";

		public string AddressFull => "";

		public string CityNameStateAbbr => "";

		public string? MailingAddress => null;

		public DirectoryOptions Options { get; set; }

		public System.Guid? ElravanGuid { get; set; }

		public System.Guid GroupGuid { get; set; }

		/// <summary>
		/// The null-forgiving initializer means this holds null until a caller assigns it, even
		/// though the type says non-null. The same applies to Numbering.
		/// </summary>
		public ICardGroup Group { get; set; } = null!;

		public string? CardName { get; set; }

		public string? Volume { get; set; }

		public string? Address1 { get; set; }

		public string? Address2 { get; set; }

		public System.Guid? CityGuid { get; set; }

		public string? CityName { get; set; }
		public ICity? City { get; set; }

		public System.Guid? StateGuid { get; set; }

		public string? StateName { get; set; }

		public string? StateAbbr { get; set; }

		public string? PostalCode { get; set; }

		public string? County { get; set; }

		public System.Guid? CountryGuid { get; set; }

		public string? CountryName { get; set; }

		public string? ContactName { get; set; }

		public string? Phone { get; set; }

		public string? AltPhone { get; set; }

		public string? MobilePhone { get; set; }

		public string? Fax { get; set; }

		public string? Email { get; set; }

		public string? Website { get; set; }

		public string? Notes { get; set; }

		public System.Guid RowId { get; set; }

		public string? BusinessTypeName { get; set; }

		public System.Guid? BusinessTypeGuid { get; set; }

		public string? SpecialRequirements { get; set; }

		public string? ConsulateCountry => null;

		public System.Guid? ServingCityGuid { get; set; }

		public string? ServingCityName { get; set; }
		public INumberedObject Numbering { get; set; } = null!;
		public Elravan.API.Data.User.MarketSellerOptions MarketSellerOption { get; set; }
		public Elravan.API.Data.User.MarketBuyerOptions MarketBuyerOption { get; set; }

		// IDirectory (IMapItem)
		public double Latitude { get; set; }
		public double Longitude { get; set; }

		/// <summary>Returns the company name (or individual name).</summary>
		public string SortName => CardName;

		/// <summary>
		/// This is always empty, unlike the group-based book names used elsewhere.
		/// </summary>
		public string BookName => string.Empty;

		/// <summary>
		/// There is nothing to initialize. The returned task is already complete and the cache is
		/// not touched.
		/// </summary>
		public async System.Threading.Tasks.Task InitializeForBookAsync(Cache cache)
		{
			await System.Threading.Tasks.Task.CompletedTask;
		}
	}
}
