/*
 * Supplies the document system's configuration as four fixed Guid identifiers, assigned once in
 * the constructor and exposed read-only through IConfig, while RowId stays settable to satisfy
 * IDataObject.
 */
using Elravan.API.Data;
using System;

namespace Elravan.Document.Database
{
    /// <summary>
    /// Config items for the Elravan Document System
    /// </summary>
    public class Config : IConfig, IDataObject
	{
		public Config()
		{
			DefaultCountryGuid = Guid.Parse("2C48717E-F7E5-E511-80E5-002590701742");
			FuneralHomeBusinessTypeGuid = Guid.Parse("5045717E-F7E5-E511-80E5-002590701742");
			MasterListGroupGuid = Guid.Parse("CB87110F-94E1-E511-80E5-002590701742");
			BuyersGuideGroupGuid = Guid.Parse("C187110F-94E1-E511-80E5-002590701742");
		}

		public Guid RowId { get; set; }

		public Guid DefaultCountryGuid { get; }

		public Guid MasterListGroupGuid { get; }

		public Guid BuyersGuideGroupGuid { get; }

		public Guid FuneralHomeBusinessTypeGuid { get; }
    }
}
