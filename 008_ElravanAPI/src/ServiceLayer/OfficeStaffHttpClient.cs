/*
 * Client for the "staff" controller, which drives e-book supply and account provisioning. Supply
 * calls go through init, save and verify actions, all posted. The account-details actions load
 * with a GET and save through the supply_provision action. The save and provision calls both
 * return the empty verify response type.
 */
using DorvaLix.CMS.API;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace Elravan.API.ServiceLayer
{
    public class OfficeStaffHttpClient : ApiHttpClient
    {
        public OfficeStaffHttpClient(string endpoint, HttpClient client = null)
        : base(endpoint, "staff", client)
        {
        }

        /// <summary>
        /// Posts to supply_init; deserializerSettings, when given, replace the default JSON
        /// handling of the reply.
        /// </summary>
        public async Task<SupplyEBookResponse> SupplyEBook_Initialize(SupplyEBookRequest request, 
            JsonSerializerSettings deserializerSettings = null)
        {
            return await Post<SupplyEBookResponse>(request, "supply_init", deserializerSettings);
        }

        /// <summary>
        /// The response's NewUserId is what SupplyEBookVerifyRequest later carries.
        /// </summary>
        public async Task<SupplyEBookSaveResponse> SupplyEBook_Save(SupplyEBookSaveRequest request)
        {
            return await Post<SupplyEBookSaveResponse>(request, "supply_save");
        }

        public async Task<SupplyEBookVerifyResponse> SupplyEBook_Verify(SupplyEBookVerifyRequest request)
        {
            return await Post<SupplyEBookVerifyResponse>(request, "supply_verify");
        }

        public async Task<AccountDetailsResponse> AccountDetails_Initialize(AccountDetailsRequest request)
        {
            // Uses Get rather than Post, so the request goes out through its query-string form,
            // which includes ListingId and Volume.
            return await Get<AccountDetailsResponse>(request, "account_details");
        }

        /// <summary>
        /// Posts to supply_provision and reuses the verify response type, which has no fields of
        /// its own.
        /// </summary>
        public async Task<SupplyEBookVerifyResponse> AccountDetails_Save(AccountDetailsProvisionRequest request)
        {
            return await Post<SupplyEBookVerifyResponse>(request, "supply_provision");
        }
    }
}
