/*
 * A comment attached to a library item, with its text, author name, creation date, optional rating
 * and optional ReCommentID. The parameterless constructor leaves the owning item null.
 */
using System;

namespace DorvaLix.CMS.API.Data
{
    public class CmsLibraryItemComment : CmsDataItemOwned<CmsLibraryItem>
    {
        #region Constructors

        public CmsLibraryItemComment() : base(null) { }
        public CmsLibraryItemComment(CmsLibraryItem owner) : base(owner) { }

        #endregion

        #region Properties

        public string Comment { get; set; }

        public DateTime? CreateDate
        {
            get;
            set;
        }

        public string CreateUserName
        {
            get;
            set;
        }

        public int? ReCommentID
        {
            get;
            set;
        }

        public int? Rating { get; set; }
        #endregion
    }
}
