/*
 * Creates a page's columns through the element factory and places them side by side. It also finds
 * the first or last element of a given type across those columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elravan.Document
{
	public class ColumnList
		: List<Column>
	{
		#region .: Init :.

		public ColumnList(Page owner)
			: base(owner.Owner.Setup.ColumnCount)
		{
			this.Owner = owner;
			Capacity = 3;
			for(int i = 0; i < owner.Owner.Setup.ColumnCount; i++)
			{
				Column column = owner.Owner.ElementFactory.CreateColumn(owner);
				// Column i starts at LeftMargin + i × (ColumnWidth + ColumnGap); with margin 36,
				// width 180 and gap 12, column 1 starts at 228.
				column.Left = owner.Owner.Setup.LeftMargin + (owner.Owner.Setup.ColumnWidth * i) + (owner.Owner.Setup.ColumnGap * i);

				this.Add(column);
			}
		}
		#endregion

		#region .: Properties :.

		public Page Owner { get; }
		#endregion

		#region .: Methods :.

		/// <summary>
		/// Scans columns left to right, or right to left when first is false. Returns the first or
		/// last match in the first column that has one, and default when none does.
		/// </summary>
		public T FindFirstLast<T>(bool first)
			where T : IDataElement
		{
			IEnumerable<Column> cols = this;
			if(first == false) cols = cols.Reverse();

			foreach(Column col in cols)
			{
				IEnumerable<T> matches = col.Elements.OfType<T>();

				T first1;
				if(first == true)
					first1 = matches.FirstOrDefault();
				else
					first1 = matches.LastOrDefault();

				if(first1 != null)
					return first1;
			}

			return default(T);
		}
		#endregion
	}
}
