using Elravan.API.Data;
using Elravan.Document.Drawing;
using System;
using static Elravan.Document.Consts;

namespace Elravan.Document
{
	/// <summary>
	/// Section header for a directory group. Only a group with a non-blank book name draws a rule,
	/// the name and a second rule across the full content width.
	/// </summary>
	public class Group : DataElement<IDirectoryGroup>
	{
		public Group(Document document, IDirectoryGroup item, GroupLabelTypes labelType = GroupLabelTypes.NotSet) : base(document, item)
		{
			if (!string.IsNullOrWhiteSpace(item.BookName))
			{
				Width = document.Setup.ContentWidth;

				// line above book name
				var line = AddLine(document, 2);
				line.Width = document.Setup.ContentWidth;    // fills column

				// book name
				var textBox = AddText(document, item.BookName, document.Setup.SectionFont, HorizontalAlignments.Center, VerticalAlignments.Top);
				textBox.Top = textBox.Top + 16;  // matches mockup
				textBox.Width = document.Setup.ContentWidth;
				textBox.UseStringWidthWhenRendering = false;    // let the width control where the string breaks rather than just rendering what CalculateStringWidth tells us

				// line below book name
				line = AddLine(document, 2);
				line.Top = line.Top + 10;    // matches mockup
				line.Width = document.Setup.ContentWidth;

				PaddingBottom = 5;

				// hop off the "CONTINUED" from book names
				PageHeaderText = item.BookName.Replace(ContinuedUpper, string.Empty).TrimEnd();
			}

			BookName = item.BookName;
			PageHeaderShowsCities = item.PageHeaderShowsCities();
			GroupCode = item.GroupCode;
			Options = item.Options;
			LabelType = labelType;
			GroupBuddy = document.ElementFactory.CreateGroupBuddy(item);

			// Set explicitly so a group is always laid out as a block, not flowed inline.
			IsInline = false;	// groups are never inline

			// The document-wide no-numbering option overrides the group's own setting. Clearing
			// the flag here makes NumberCities false for every reader.
			if (document.Options.NoNumbering) 
				Options &= ~DirectoryGroupOptions.NumberCities;         // reset the NumberCities flag

			switch (item.GroupCode)
			{
				// These groups print the city on every entry rather than only once per city.
				case DirectoryGroupCodes.BuyersGuide:
				case DirectoryGroupCodes.FuneralServiceSocieties:
					AlwaysShowCity = true;
					break;
			}
		}

		public GroupBuddy GroupBuddy { get; }

		public GroupLabelTypes LabelType { get; }

		public string BookName { get; }

		public bool PageHeaderShowsCities { get; }

		public DirectoryGroupCodes GroupCode { get; }     // "raw" group code (loose with group types)

		public DirectoryGroupOptions Options { get; }

		public bool CompactCities
		{
			get => (Options & DirectoryGroupOptions.CompactCities) == DirectoryGroupOptions.CompactCities;
		}

		public bool NumberCities
		{
			get => (Options & DirectoryGroupOptions.NumberCities) == DirectoryGroupOptions.NumberCities;
		}

		public bool UseFillers
		{
			get => (Options & DirectoryGroupOptions.UseFillers) == DirectoryGroupOptions.UseFillers;
		}

		public override string PageHeaderText { get; protected set; }

		public bool AlwaysShowCity { get; }

		public override string ToString()
		{
			return $"Group: {PageHeaderText}";
		}
	}
}
