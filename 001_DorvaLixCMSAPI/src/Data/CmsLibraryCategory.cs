/*
 * A category record owned by a CmsLibrary, with a name, a tag, an optional display order and an
 * optional library item ID. The parameterless constructor leaves the owner null.
 */
using Newtonsoft.Json;

namespace DorvaLix.CMS.API.Data
{
    public class CmsLibraryCategory : CmsDataItemOwned<CmsLibrary>
    {
        #region Constructors

        public CmsLibraryCategory() : base(null) { }
        public CmsLibraryCategory(CmsLibrary owner) : base(owner) { }

        #endregion

        #region Properties

        public string CategoryName { get; set; }

        public string Tag { get; set; }

        public int? LibraryItemId { get; set; }

        public int? DisplayOrder { get; set; }
        #endregion
    } // Close Class
}
