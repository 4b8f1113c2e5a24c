/*
 * Client for the "invoices" controller.
 */
using DorvaLix.CMS.API;
using System.Net.Http;
using System.Threading.Tasks;

namespace Elravan.API.ServiceLayer
{
    public class InvoiceHttpClient: ApiHttpClient
    {
        public InvoiceHttpClient(string endpoint, HttpClient client = null)
        : base(endpoint, "invoices", client)
        {
        }

        /// <summary>
        /// Posts the print request to the print action and returns only the generic API response,
        /// with no typed payload.
        /// </summary>
        public async Task<ApiResponse> Print(InvoicePrintRequest request)
        {
            return await Post<ApiResponse>(request, "print");
        }
    }
}
