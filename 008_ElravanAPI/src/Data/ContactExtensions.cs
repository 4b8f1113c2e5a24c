using Elravan.API.Data.User;

namespace Elravan.API.Data
{
    public static class ContactExtensions
    {
        /// <summary>
        /// Always allows the edit; the user is not checked.
        /// </summary>
        public static bool CanEdit(this IContact contact, IUserBase user)
        {
            return true;
        }
    }
}
