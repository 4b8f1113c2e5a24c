/*
 * A value within a value category, with a Guid, a name, a tag, an optional parent value ID, a
 * short display order and ten free user-defined text slots.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using System;

namespace DorvaLix.CMS.API.Data
{
    public class CmsValue : CmsDataItemOwned<CmsValueCategory>
    {
        #region Constructors
        public CmsValue(CmsValueCategory owner)
            : base(owner)
        {

        }
        #endregion

        #region Properties
        public Guid ValueGuid { get; set; }

        /// <summary>
        /// Recomputed from ValueGuid on every read. Unlike the library's UrlGuid it has no
        /// JsonIgnore, so Newtonsoft writes it out along with the stored fields.
        /// </summary>
        public string UrlGuid => new ShortGuid(ValueGuid).ToString();

        public string ValueName { get; set; }

        public int? ParentValueID { get; set; }

        public string ValueTag { get; set; }

        public short? DisplayOrder { get; set; }

        public string UserDefined1 { get; set; }

        public string UserDefined2 { get; set; }

        public string UserDefined3 { get; set; }

        public string UserDefined4 { get; set; }

        public string UserDefined5 { get; set; }

        public string UserDefined6 { get; set; }

        public string UserDefined7 { get; set; }

        public string UserDefined8 { get; set; }

        public string UserDefined9 { get; set; }

        public string UserDefined10 { get; set; }
        #endregion
    }
}
