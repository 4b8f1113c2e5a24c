/*
 * Base for CMS data items: an integer id, a Guid row id and a permissions string, each stored
 * through SetProperty. HasAccess is always true here and is left out of JSON.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using System;

namespace DorvaLix.CMS.API.Data
{
	public class CmsDataItem : BindableBase
	{
		private int _uniqueID;
		public int UniqueID
		{
			get { return _uniqueID; }
			set { SetProperty(ref _uniqueID, value); }
		}

		private Guid _rowId;
		public Guid RowId
		{
			get { return _rowId; }
			set { SetProperty(ref _rowId, value); }
		}


		[JsonIgnore]
		public virtual bool HasAccess { get { return true; } }

		private string _permissions;
		public string Permissions
		{
			get { return _permissions; }
			set { SetProperty(ref _permissions, value); }
		}

	}
}
