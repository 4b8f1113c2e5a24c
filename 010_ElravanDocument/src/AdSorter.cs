using System.Collections.Generic;

namespace Elravan.Document
{
	public class AdSorter : IComparer<Advertisement>
	{
		private readonly bool _useNames;
		public AdSorter(bool useNames = true)
		{
			this._useNames = useNames;
		}
		/// <summary>
		/// Widest first; ties are ordered by state, city and card name.
		/// </summary>
		public int Compare(Advertisement x, Advertisement y)
		{
			// always sort on width
			if (x.Width.CompareTo(y.Width) != 0)
				return x.Width.CompareTo(y.Width) * -1;
			var n = 0;
			if (this._useNames)
			{
				string s1 = x.Parent.StateAbbrCityName + x.Parent.CardName;
				string s2 = y.Parent.StateAbbrCityName + y.Parent.CardName;
				n = s1.CompareTo(s2);
			}
			return n;
		}
	}
}
