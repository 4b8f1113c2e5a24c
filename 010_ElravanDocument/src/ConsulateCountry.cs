/*
 * A City variant headed by a country name in uppercase bold, with 2 points of top padding and an
 * empty page header text.
 */
using System;
using Elravan.API.Data;
using Elravan.Document.Drawing;

namespace Elravan.Document
{
	public class ConsulateCountry
		: City
	{
		#region .: Init :.

		public ConsulateCountry(Document document, string countryName, Group group = null)
			: base(document, null, group, null, true)
		{
			this.PaddingTop = 2;
			_cityName = this.AddText(document, countryName.ToUpper(), document.Setup.FontBold, HorizontalAlignments.Left, VerticalAlignments.Top);
		}
		#endregion

		#region .: Properties :.

		public override string PageHeaderText
		{
			get { return String.Empty; }
		}

		public override string PageHeaderLabel
		{
			get { return this.OwnerGroup.BookName; }
		}

		/// <summary>
		/// Sort key and item text are the uppercased name as held in the text box, so ordering
		/// follows the uppercased form. The header label comes from the owning group's book name.
		/// </summary>
		public override string PageHeaderSort
		{
			get { return _cityName.Text; }
		}

		public override string ItemText
		{
			get { return _cityName.Text; }
		}
		#endregion
	}
}
