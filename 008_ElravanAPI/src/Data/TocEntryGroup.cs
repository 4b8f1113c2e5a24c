/*
 * A list of table-of-contents entries that also carries a group name.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Elravan.API.Data
{
    public class TocEntryGroup : List<ITocEntry>
    {
		public string Name { get; set; }
    }
}
