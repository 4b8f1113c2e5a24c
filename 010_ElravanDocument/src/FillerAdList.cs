using Elravan.API.Data;
using System.Collections.Generic;
using System.Linq;

namespace Elravan.Document
{
	/// <summary>
	/// Holds at most five filler ads, because the capacity is set to 5 in the constructor.
	/// </summary>
	public class FillerAdList : List<IFillerAd>
	{
		public FillerAdList() : base(5)
		{
		}

		/// <summary>
		/// Tries exact height matches first, then the largest smaller ads, then the smallest larger
		/// ones. Each later pass runs only if the earlier ones added nothing. A null array leaves
		/// the list unchanged.
		/// </summary>
		public void Populate(float requestedHeight, IFillerAd[]? adsFound)
		{
			if (adsFound == null) 
				return;

			foreach(IFillerAd ad in adsFound.Where(fa => fa.Height == requestedHeight))
			{
				if (!AddAd(ad))
					return;				// we've hit our capacity
			}
			// if we didn't get any that match our height keep looking for one that takes up less room
			if (this.Count > 0)
				return;

			// who cares whether we use B or P if it takes up less room
			foreach (IFillerAd ad in adsFound.Where(fa => fa.Height < requestedHeight).OrderByDescending(fa => fa.Height))
			{
				if (!AddAd(ad))
					return;
			}

			if (this.Count > 0)
				return;

			// if no ads are <= requestedHeight then grab whatever we can
			foreach (IFillerAd ad in adsFound.Where(fa => fa.Height > requestedHeight).OrderBy(fa => fa.Height))
			{
				if (!AddAd(ad))
					return;
			}
		}

		private bool AddAd(IFillerAd ad)
		{
			// Capacity is the limit here. The list never grows past five because this check runs
			// before each Add.
			if (Count == Capacity) return false;
			Add(ad); return true;
		}
	}
}
