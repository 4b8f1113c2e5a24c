/*
 * A settable user type that implements IUserType. It carries the audit fields, a description and
 * tag, option flags, a notes-per-listing count, a search count with its window in hours, and
 * market buyer and seller options. Unlike User, it has no ModifyPlatform field.
 */
using System;
using Elravan.API.Data.User;

namespace Elravan.API.Generic
{
	public class UserType : IUserType
	{
		#region IDataObject

		public Guid RowId { get; set; }
		public DateTimeOffset CreateDate { get; set; }
		public Guid CreateUserId { get; set; }
		public DateTimeOffset? ModifyDate { get; set; }
		public Guid? ModifyUserId { get; set; }

		#endregion IDataObject

		public string Description { get; set; }
		public string Tag { get; set; }
		public UserTypeOptions Options { get; set; }
		public int NotesPerListingCount { get; set; }
		public int SearchesPerTimeSpan { get; set; }
		public int SearchLimitTimeSpanInHours { get; set; }
		public MarketBuyerOptions MarketBuyerOption { get; set; }
		public MarketSellerOptions MarketSellerOption { get; set; }
	}
}
