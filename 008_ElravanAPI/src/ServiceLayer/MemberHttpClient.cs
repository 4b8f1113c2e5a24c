/*
 * Client for the "member" controller, built on the CMS membership client. Each method sends its
 * request to a named action and deserializes a typed reply. The caller picks the user and
 * directory types through generic parameters.
 */
using DorvaLix.CMS.API;
using DorvaLix.CMS.API.ServiceLayer;
using Newtonsoft.Json;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.Generic;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Elravan.API.ServiceLayer
{
    public class MemberHttpClient : CmsMembershipHttpClient
    {
        public MemberHttpClient(string endpoint, HttpClient client = null)
        : base(endpoint, "member", client)
        {
        }

        public async Task<MemberAuthResponseBase<T, L>> Authorize<T, L>(MembershipAuthRequest request) 
            where T : IUserBase
            where L : IDirectory
        {
            // The action name is built from the method name: "Authorize" lowercased is
            // "authorize", and with "rb" appended the request goes to "authorizerb".
            return await Post<MemberAuthResponseBase<T, L>>(request, nameof(Authorize).ToLowerInvariant() + "rb");
        }

        public async Task<UserResponse<T>> GetUser<T>(UserRequest request) where T:IUserBase
        {
            // The action name resolves to "getuser" in the same way.
            return await Post<UserResponse<T>>(request, nameof(GetUser).ToLowerInvariant());
        }

        public async Task<ApiListResponse<Directory>> GetMyAds(RequestBase request)
        {
            return await Post<ApiListResponse<Directory>>(request, "myads");
        }

        /// <summary>
        /// Unlike the other calls, this one uses Get and wraps the email in a new
        /// CmsMembershipAuthRequest with no other fields set.
        /// </summary>
        public async Task<EmailExistsResponse<T>> EmailExists<T>(string email) where T : IUserType
        {
            return await Get<EmailExistsResponse<T>>(new CmsMembershipAuthRequest()
            {
                Email = email
            }, "exists");
        }


        /// <summary>
        /// Posts to the "create" action and returns the new account as user type T.
        /// </summary>
        public async Task<UserResponse<T>> CreateAccount<T>(CreateAccountRequest request) where T:IUserBase
        {
            return await Post<UserResponse<T>>(request, "create");
        }
    }
}
