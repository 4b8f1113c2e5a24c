using Elravan.API.Data.User;

namespace Elravan.API.Data
{
    public static class ContactExtensions
    {
        /// <summary>
        /// Only the owner firm, or the user who created the contact, may edit it.
        /// </summary>
        public static bool CanEdit(this IContact contact, IUserBase user)
        {
            return user != null && (contact.OwnerFirmGuid == user.FirmGuid || contact.CreateUserId == user.RowId);
        }
    }
}
