/*
 * API request carrying a token string to GetUser.
 */
using DorvaLix.CMS.API;

namespace Elravan.API.ServiceLayer
{
    public class UserRequest : ApiRequest
    {
        public string Token { get; set; }
    }
}
