/*
 * An observable list tied to an owner item; OwnerId copies the owner's UniqueID once, at
 * construction, and is 0 for a null owner.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace DorvaLix.CMS.API.Data
{
	public class CmsDataItemList<T, TO> : ObservableCollection<T> where T : CmsDataItem where TO : CmsDataItem
	{
		public CmsDataItemList(TO owner)
		{
			Owner = owner;
			OwnerId = owner?.UniqueID ?? 0;
		}

		[JsonIgnore]
		public TO Owner { get; }

		public int OwnerId { get; }

		public T FindByID(int id)
		{
			foreach (var t in this)
			{
				if (t.UniqueID == id)
					return t;
			}

			return default(T);
		}
	}
}
