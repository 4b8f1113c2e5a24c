/*
 * Request carrying an accounting header to print and the email address to send it to.
 */
using Elravan.API.Generic.Accounting;

namespace Elravan.API.ServiceLayer
{
    public class InvoicePrintRequest : RequestBase
    {
        public Header InvoiceToPrint { get; set; }
        public string DestinationEmail { get; set; }
    }
}
