/*
 * Comment list owned by a library item; the parameterless constructor leaves it without an owner.
 */
namespace DorvaLix.CMS.API.Data
{
    public class CmsLibraryItemCommentList : CmsDataItemList<CmsLibraryItemComment, CmsLibraryItem>
    {
        public CmsLibraryItemCommentList() : base(null) { }
        public CmsLibraryItemCommentList(CmsLibraryItem owner) : base(owner) { }
    }
}
