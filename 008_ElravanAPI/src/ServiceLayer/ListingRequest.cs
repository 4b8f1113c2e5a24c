/*
 * API request that may name one listing by its Guid.
 */
using DorvaLix.CMS.API;
using System;

namespace Elravan.API.ServiceLayer
{
    public class ListingRequest : ApiRequest
    {
        public Guid? ListingId { get; set; }
    }
}
