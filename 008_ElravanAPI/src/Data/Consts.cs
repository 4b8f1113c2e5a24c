using System;

namespace Elravan.API.Data
{
	public static class Consts
	{
		public static readonly Guid DefaultGroupGuid = Guid.Parse("cb87110f-94e1-e511-80e5-002590701742");
		public static readonly Guid DefaultCountryGuid = Guid.Parse("2c48717e-f7e5-e511-80e5-002590701742");
		/// <summary>
		/// Volume value that marks the working copy; the volume helpers map it to book year -1.
		/// </summary>
		public const string BookVolume_WorkingCopy = "*";

		/// <summary>
		/// If someone is deleted from the system, they're moved to this "firm", so any records they created
		/// still keep who they were owned by.
		/// </summary>
		public static readonly Guid GhostedUsersFirmId = Guid.Parse("eb946abb-3e73-413b-853d-f4b4630018f4");
	}
}
