/*
 * API response carrying one listing of the directory type L.
 */
using DorvaLix.CMS.API;
using Elravan.API.Data;

namespace Elravan.API.ServiceLayer
{
    public class ListingResponse<L> : ApiResponse where L : IDirectory
    {
        public L Listing { get; set; }
    }
}
