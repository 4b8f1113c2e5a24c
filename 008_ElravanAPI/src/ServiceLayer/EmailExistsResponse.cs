/*
 * List response of user types that also reports whether the queried email exists.
 */
using DorvaLix.CMS.API;
using Elravan.API.Data.User;

namespace Elravan.API.ServiceLayer
{
    public class EmailExistsResponse<T> : ApiListResponse<T> where T : IUserType
    {
        public bool EmailExists { get; set; }
    }
}
