/*
 * Presents a business type as a city-like heading. In a states group it draws a centered state
 * banner between two rule lines. Otherwise it draws the upper-cased book name in bold, with an
 * italic sub-name, and keeps a header text without trailing punctuation. Its state owner is a
 * FakeState, created on first request.
 */
using System.Text.RegularExpressions;
using Elravan.API.Data;

namespace Elravan.Document
{
	public class BusinessType : City
	{
		private readonly IBusinessType _bt;
		private readonly string _headerText;
		private FakeState _fakeState;
		public BusinessType(Document document, IBusinessType dataItem, Group owner = null)
			: base(document, null, owner, null, true)
		{
			this._bt = dataItem;
			_dataItem = _bt;
			DataItemId = _bt.RowId;
			this.PageHeaderSort = this._bt.BookNameNoSpaces;
			// Entries in the states group take the banner path and return early, so they get no
			// name text and no header text.
			if (owner != null && owner.GroupCode == DirectoryGroupCodes.States)
			{
				CreateAsState(document);
				return;
			}
			PaddingTop = 2f;
			var bookName = this._bt.BookName ?? string.Empty;
			var bookSubName = this._bt.BookSubName ?? string.Empty;
			var tb = AddText(document, bookName.ToUpper(), document.Setup.FontBold, HorizontalAlignments.Left, VerticalAlignments.Top);
			if (tb != null)
			{
				tb.ClassName = "nm";
				if (!string.IsNullOrWhiteSpace(bookSubName))
				{
					var tb2 = AddText(document, bookSubName, document.Setup.FontItalic, HorizontalAlignments.Left, VerticalAlignments.Top);
					tb2.ClassName = "sn";
					// The sub-name goes on the same line, 3 points to the right of the name, only
					// when both widths fit within Width - 3; otherwise it keeps the position
					// AddText gave it.
					if ((Width - 3) >= tb.StringWidth + tb2.StringWidth)
					{
						tb2.Top = tb.Top;
						tb2.Left = tb.StringWidth + 3;
					}
				}
			}
			this._headerText = bookName;
			// One trailing ',', '-' or '/' is dropped, so "PLUMBERS," becomes "PLUMBERS"; a
			// single-character name is left as it is.
			if (this._headerText.Length > 1)
			{
				var lastChar = this._headerText[this._headerText.Length - 1];
				if (lastChar == ',' || lastChar == '-' || lastChar == '/')
					this._headerText = this._headerText.Substring(0, this._headerText.Length - 1);
			}
		}

		/// <summary>
		/// Draws a 2-point line, then one centered upper-case line for each newline-separated part
		/// of the name without spaces, then a second line, all with padding.
		/// </summary>
		private void CreateAsState(Document document)
		{
			this.PaddingTop = 3f;
			var line = AddLine(document, 2f);
			line.PaddingBottom = 10f;
			if (this.OwnerGroup.GroupCode == DirectoryGroupCodes.States)
			{
				var f = document.Setup.StateNameFont;
				// each newline is a level
				foreach (var state in this._bt.BookNameNoSpaces.Split(new[] { '\n' }))
				{
					AddText(document, state.ToUpper(), f, HorizontalAlignments.Center, VerticalAlignments.Top);
				}
			}
			line = AddLine(document, 2f);
			line.PaddingTop = 10f;
			PaddingBottom = 3f;
			this.IsState = true;
		}

		public override string PageHeaderLabel => string.Empty;

		public override string PageHeaderSort { get; }

		public override string PageHeaderText => this._headerText;

		/// <summary>
		/// The item text is the sort key, which is the book name without spaces.
		/// </summary>
		public override string ItemText => this.PageHeaderSort;


		/// <summary>
		/// The FakeState is created on the first read and reused afterwards.
		/// </summary>
		public override IState StateOwner => this._fakeState ?? (this._fakeState = new FakeState(this));

		public bool IsState { get; protected set; }
	}
}
