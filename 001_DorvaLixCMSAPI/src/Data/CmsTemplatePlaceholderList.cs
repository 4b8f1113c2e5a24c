/*
 * Placeholder list whose only constructor takes the owning template, so an owner argument is
 * always supplied.
 */
namespace DorvaLix.CMS.API.Data
{
    public class CmsTemplatePlaceholderList : CmsDataItemList<CmsTemplatePlaceholder, CmsTemplate>
    {
        #region Constructors

        public CmsTemplatePlaceholderList(CmsTemplate owner)
            : base(owner)
        {
        }

        #endregion Constructors
    }
}
