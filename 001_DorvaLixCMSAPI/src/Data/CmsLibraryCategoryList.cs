/*
 * A category list owned by a library, adding one method that turns its category names into a
 * single text.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using System.Linq;
using System.Text;

namespace DorvaLix.CMS.API.Data
{
    public class CmsLibraryCategoryList : CmsDataItemList<CmsLibraryCategory, CmsLibrary>
    {
        #region Constructors

        public CmsLibraryCategoryList()
            : base(null)
        {
        }

        public CmsLibraryCategoryList(CmsLibrary owner)
            : base(owner)
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Walks the categories sorted by CategoryName with the default string comparer and passes
        /// each name to AppendToken with the given delimiter. The list's own order is not changed,
        /// and an empty list returns an empty string.
        /// </summary>
        public string NamesToDelimitedString(string delimiter = ", ")
        {
            StringBuilder Ret = new StringBuilder();

            foreach (CmsLibraryCategory nextC in this.OrderBy(
                    c => c.CategoryName))
            {
                Ret.AppendToken(nextC.CategoryName, delimiter);
            }

            return Ret.ToString();
        }
        #endregion
    }
}
