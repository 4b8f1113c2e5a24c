/*
 * Market authorization reply: a GenericUser response extended with the resolved buyer and seller
 * options and the related card listing.
 */
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.Security;

namespace Elravan.API.ServiceLayer
{
    public class MarketAuthorizeResponse : UserResponse<GenericUser>
    {
        public MarketSellerOptions SellerOptionResolved { get; set; }
        public MarketBuyerOptions BuyerOptionResolved { get; set; }
        public GenericCard Listing { get; set; }
    }
}
