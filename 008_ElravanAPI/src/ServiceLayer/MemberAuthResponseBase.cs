/*
 * Membership authorization reply: it pairs the User profile with a caller-typed user record and
 * listing, plus the resolved market buyer and seller options.
 */
using DorvaLix.CMS.API.ServiceLayer;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.Security;

namespace Elravan.API.ServiceLayer
{
    public class MemberAuthResponseBase<T, L> : CmsMembershipAuthResponse
        where T : IUserBase
        where L : IDirectory
    {
        public MarketBuyerOptions BuyerOptionResolved { get; set; }
        public MarketSellerOptions SellerOptionResolved { get; set; }
        public User User { get; set; }
        public T UserCB { get; set; }
        public L Listing { get; set; }
    }
}
