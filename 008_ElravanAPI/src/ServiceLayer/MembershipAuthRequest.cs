/*
 * Membership authorization request; the constructor sets the defaults to API version Pre2020 with
 * no listing included.
 */
using DorvaLix.CMS.API.ServiceLayer;

namespace Elravan.API.ServiceLayer
{
    public class MembershipAuthRequest : CmsMembershipAuthRequest
    {
        public MembershipAuthRequest()
        {
            // Callers wanting a newer version or the listing must set these after construction.
            Version = ApiVersions.Pre2020;
            IncludeListing = false;
        }
        public ApiVersions Version { get; set; }
        public bool IncludeListing { get; set; }
    }
}
