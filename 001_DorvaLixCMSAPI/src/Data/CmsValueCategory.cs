/*
 * A category of CMS values: its settings, the titles and editor control types of five user-defined
 * fields, and a child list of values that this category owns. The list is created in the
 * constructor and cannot be replaced afterwards. NextDisplayOrder is computed from that list and
 * is never serialized.
 */
using System;
using System.Linq;

using Newtonsoft.Json;

namespace DorvaLix.CMS.API.Data
{
	public class CmsValueCategory : CmsDataItem
	{
		public CmsValueCategory() {
			// The category passes itself as the owner, so each list is bound to the category that
			// created it.
			Values = new CmsValueList(this);
		}

		#region String / Integer Properties
		public Guid CategoryGuid { get; set; }
		public string CategoryName { get; set; }
		public string CategoryKey { get; set; }
		public int? ParentCategoryID { get; set; }
		public string ValueNameTitle { get; set; }
		public string ParentValueTitle { get; set; }
		public string UserDefined1Title { get; set; }
		public EditorGroupControlTypes UserDefined1Type { get; set; }
		public string UserDefined2Title { get; set; }
		public EditorGroupControlTypes UserDefined2Type { get; set; }
		public string UserDefined3Title { get; set; }
		public EditorGroupControlTypes UserDefined3Type { get; set; }
		public string UserDefined4Title { get; set; }
		public EditorGroupControlTypes UserDefined4Type { get; set; }
		public string UserDefined5Title { get; set; }
		public EditorGroupControlTypes UserDefined5Type { get; set; }
		public int? TemplatePageID { get; set; }
		public bool? AllowValueReorder { get; set; }
		public bool AllowValueDelete { get; set; }
		public bool AllowValueAdd { get; set; }
		public DateTime? LastModified { get; set; }
		#endregion

		#region Child Value Lists
		public CmsValueList Values { get; }
		#endregion

        #region Generated Properties
        /// <summary>
        /// The value is computed and excluded from JSON, so it is never read back from serialized
        /// data.
        /// </summary>
        [JsonIgnore]
        public short NextDisplayOrder
        {
            get
            {
                // Null display orders count as 0 when finding the highest. For orders 3, null and
                // 5 the last item has 5, and the result is 6.
                var lastItem = Values.OrderByDescending(v => v.DisplayOrder ?? 0).FirstOrDefault();
                // An empty list starts numbering at 1. A list whose orders are all null also
                // yields 0 + 1 = 1.
                if (lastItem == null) { return 1; }

                return (short)((lastItem.DisplayOrder ?? 0) + 1);
            }
        }
        #endregion
    }
}
