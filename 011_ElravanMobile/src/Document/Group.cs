/*
 * Builds a directory group for the mobile document; Locations groups are hidden with no page
 * header, and all others use the item's group name as the header.
 */
using Elravan.API.Data;
using Elravan.Document;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.Document
{
    public class Group : Elravan.Document.Group
    {
        public Group(Elravan.Document.Document document, IDirectoryGroup item, GroupLabelTypes labelType = GroupLabelTypes.Header)
            : base(document, item, labelType)
        {
            if (GroupCode == DirectoryGroupCodes.Locations)
            {
                Visible = false;
                PageHeaderText = string.Empty;
            }
            else
                PageHeaderText = item.GroupName;


        }
    }
}
