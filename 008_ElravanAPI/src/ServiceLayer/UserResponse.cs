/*
 * API response carrying one user of the caller-chosen type T.
 */
using DorvaLix.CMS.API;
using Elravan.API.Data.User;

namespace Elravan.API.ServiceLayer
{
    public class UserResponse<T> : ApiResponse where T:IUserBase
    {
        public T User { get; set; }
    }
}
