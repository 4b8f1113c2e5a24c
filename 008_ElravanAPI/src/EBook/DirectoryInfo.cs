/*
 * Wraps a listing with three per-user flags. IsEmpty is true only when none of favorite, notes or
 * contacts is set.
 */
using Elravan.API.Data;

namespace Elravan.API.EBook
{
	public class DirectoryInfo
	{
		public DirectoryInfo(IDirectory listing)
		{
			Listing = listing;
		}

		public IDirectory Listing { get; }
		public bool IsFavorite { get; set; }
		public bool HasNotes { get; set; }
		public bool HasContacts { get; set; }

		public bool IsEmpty
		{
			get
			{
				if (IsFavorite)
					return false;
				if (HasNotes)
					return false;
				if (HasContacts)
					return false;

				return true;
			}
		}
	}
}
