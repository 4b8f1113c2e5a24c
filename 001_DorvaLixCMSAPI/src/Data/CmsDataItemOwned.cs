/*
 * An item that links to an owner: OwnerID copies the owner's UniqueID and is serialized, but
 * Json.NET skips Owner, so it stays null after reading.
 */
using Newtonsoft.Json;

namespace DorvaLix.CMS.API.Data
{
	public class CmsDataItemOwned<TO> : CmsDataItem where TO : CmsDataItem
	{
		public CmsDataItemOwned()
		{
			Owner = default(TO);
		}

		public CmsDataItemOwned(TO owner)
		{
			Owner = owner;

			if (owner != null)
				OwnerID = owner.UniqueID;
		}

		[JsonIgnore]
		public TO Owner { get; set; }

		private int _ownerID;
		public int OwnerID
		{
			get { return _ownerID; }
			set { SetProperty(ref _ownerID, value); }
		}
	}
}
