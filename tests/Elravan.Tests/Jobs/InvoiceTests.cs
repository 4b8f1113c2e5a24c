/*
 * Exercises invoicing end to end through the app's screens, then reads the saved results back from
 * the database. Tests sign in and navigate by visible text, and they check totals on
 * InvoiceEditorModel. Invoices and Product query the database's async finders. Run drives each
 * task to completion on the phone loop instead of awaiting it. Every query is scoped to Firm, and
 * the expected counts assume the fixture's sample invoice and products as the starting data.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Elravan.API.Data.Accounting;
using Elravan.API.Search;
using Elravan.Couchbase;
using Elravan.Couchbase.Accounting;
using Elravan.Document.Interaction;
using Elravan.Mobile.ViewModel.Private.Accounting;
using Elravan.Mobile.ViewModel.Private.BookHelpers;
using Elravan.Tests.Server;
using FormsPlatform;
using Xunit;

namespace Elravan.Tests.Jobs
{
    /// <summary>
    /// Invoices, the invoice editor, print and mail, products and invoice settings, run from the
    /// app's start as the agent (firm J's admin) against the server's sample data (invoice 1001 to
    /// Capitol Chapel for two Flowers, less a payment of 50).
    /// </summary>
    [Collection("Phone")]
    public class InvoiceTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// The firm that every invoice, product and settings query in these tests is scoped to.
        /// </summary>
        static readonly Guid Firm = new Guid("30000000-0000-0000-0000-000000000001");
        readonly ServerFixture _server;

        public InvoiceTests(ServerFixture server) => _server = server;

        static void OpenInvoices()
        {
            AppSession.Tap("More");
            AppSession.Tap("Invoices");
        }

        /// <summary>The app's task, finished on the phone's main-thread loop the test runs on.</summary>
        static T Run<T>(Task<T> task)
        {
            // Pumps the phone's loop until the task completes, with 20000 as the limit for
            // RunUntil. GetAwaiter().GetResult() then returns the result, or rethrows the task's
            // own exception rather than an AggregateException.
            Phone.RunUntil(() => task.IsCompleted, 20000);
            return task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// All invoice headers of Firm that are linked to the given listing.
        /// </summary>
        static IHeaderBase[] Invoices(Guid listing) =>
            Run(Database.Current.Core.FindInvoicesAsync(new InvoiceSearchOptions { FirmGuid = Firm, ListingId = listing })).ToArray();

        /// <summary>
        /// Single throws when no product or more than one product has the name, so each call also
        /// asserts that the name is unique.
        /// </summary>
        static IProduct Product(string name) =>
            Run(Database.Current.Core.FindProductsAsync(new ProductOptions { FirmGuid = Firm, ProductName = name })).Single();

        [Fact]
        public void InvoiceFromAListingIsLinkedAndTotalsItsLinesAndPayments()
        {
            AppSession.SignIn(_server);
            // The listing is made here: on a second app start in one test process the e-book's
            // listings do not arrive by sync (the e-book install's part).
            var listing = new Elravan.Couchbase.Data.Directory { RowId = Guid.NewGuid(), GroupGuid = Guid.NewGuid(), CardName = "Lee Funeral Home", Address1 = "1 Main St", CityName = "Springfield" };
            Database.Current.EBookCB.Save(listing);
            // Builds the listing's actions for its city, the current user and the core database.
            // The Create Invoice action is then run as though it had been tapped.
            var actions = Run(listing.GetActionsAsync(listing.City, Database.Current.User, Database.Current.Core));
            ElementInteraction.DoAction(actions.First(a => a.ActionType == ActionTypes.CreateInvoice));
            // The new invoice's company name comes prefilled from the listing's CardName.
            Assert.Contains("[(company name): Lee Funeral Home]", AppSession.Settle());
            var editor = (InvoiceEditorModel)Screen.CurrentPage.BindingContext;

            AppSession.Tap("(add line item)");
            // Saving an empty line reports both missing fields in one dialog and leaves the line
            // in edit mode.
            AppSession.Tap("Save Changes");
            var line = editor.LineItems.Single();
            Assert.True(line.IsEditing);
            Assert.Contains("Please select a product", Screen.OpenDialog?.Message);
            Assert.Contains("Please enter an amount", Screen.OpenDialog?.Message);
            AppSession.Tap("Close");
            // Typing part of a product name offers matching products. Tapping Flowers picks it.
            AppSession.Type("(enter the description)", "Flow");
            AppSession.Tap("Flowers");
            AppSession.Type("(choose quantity)", "2");
            AppSession.Tap("Save Changes");
            AppSession.Tap("(add payment)");
            AppSession.Type("(enter reference #)", "chk 12");
            AppSession.Type("Amount", "61");
            AppSession.Tap("Save Changes");
            Assert.Contains("Please select the payment date", Screen.OpenDialog?.Message);
            AppSession.Tap("Close");
            // The host gives a date entry no Return key, so the date is set on the row.
            editor.PaymentList.Single().PaymentDate = DateTimeOffset.Now;
            AppSession.Tap("Save Changes");
            // Two Flowers at 80.5 each give 161, and 161 less the 61 paid leaves a balance of 100.
            Assert.Equal((161d, 61d, 100d), (editor.Total, editor.Payments, editor.BalanceDue));
            // A blank line and a blank payment are added before the final save. The saved invoice
            // below still has one line and one payment.
            AppSession.Tap("(add line item)");
            AppSession.Tap("(add payment)");
            // An empty company name blocks the save until it is typed again.
            AppSession.Type("(company name)", "");
            AppSession.Tap("Save");
            Assert.Contains("Please enter a company name", Screen.OpenDialog?.Message);
            AppSession.Tap("Close");
            AppSession.Type("(company name)", "Lee Funeral Home");
            AppSession.Tap("Save");

            // The header is cast to Header to reach its company name, lines and payments. The line
            // keeps the unit amount 80.5 and the quantity 2.
            var saved = (Header)Invoices(listing.RowId).Single();
            Assert.Equal(("Lee Funeral Home", 2, 80.5, 100d), (saved.CompanyName, (int)saved.LineItems.Single().Quantity, saved.LineItems.Single().Amount, saved.BalanceDue()));
            Assert.Single(saved.Payments);
        }

        [Fact]
        public void InvoicesFilterPrintMailCopyShowAsPdfAndDelete()
        {
            // The listing that the sample invoice 1001 belongs to.
            var chapel = new Guid("30000000-0000-0000-0000-000000000004");
            AppSession.SignIn(_server);
            OpenInvoices();
            Assert.Contains("Capitol Chapel", AppSession.Settle());
            // Filtering by Paid hides the open sample invoice. Open brings it back before the row
            // is tapped.
            AppSession.Type("Status", "Paid");
            Assert.DoesNotContain("Capitol Chapel", AppSession.Settle());
            AppSession.Type("Status", "Open");

            AppSession.Tap("Capitol Chapel");
            AppSession.Tap("Print");
            // Print from the list sends the PDF by email and only shows this message.
            Assert.Equal("Please check your email for a PDF copy.", Screen.OpenDialog?.Message);
            AppSession.Tap("Ok");

            AppSession.Tap("Capitol Chapel");
            AppSession.Tap("Edit");
            Assert.Contains("[Payment Terms: Net 30]", Screen.Text());
            var editor = (InvoiceEditorModel)Screen.CurrentPage.BindingContext;
            // The sample invoice: 161 in lines, less 50 paid, leaves 111.
            Assert.Equal((161d, 50d, 111d), (editor.Total, editor.Payments, editor.BalanceDue));
            // Print from the editor shows the PDF on screen. Back and then Cancel leave the editor
            // without saving.
            AppSession.Tap("Print");
            Assert.Contains("Page 1 of 1", AppSession.Settle());
            Screen.Back();
            AppSession.Tap("Cancel");

            AppSession.Tap("Capitol Chapel");
            // A copy saved under a new number is a second invoice for the same listing with its
            // own RowId, so the listing then has two.
            AppSession.Tap("Copy");
            AppSession.Type("(your invoice #)", "1002");
            AppSession.Tap("Save");
            var both = Invoices(chapel);
            Assert.Equal(new[] { "1001", "1002" }, both.Select(h => h.InvoiceNumber).OrderBy(n => n));
            Assert.Equal(2, both.Select(h => h.RowId).Distinct().Count());

            AppSession.Tap("Capitol Chapel");
            // Deleting one of the two leaves a single invoice for the listing.
            AppSession.Tap("Delete");
            AppSession.Tap("Yes");
            Assert.Single(Invoices(chapel));
        }

        [Fact]
        public void ProductsAreAddedEditedDeactivatedAndActivated()
        {
            AppSession.SignIn(_server);
            OpenInvoices();
            AppSession.Tap("Products");
            // A new product starts tax-exempt and active, as the edit page shows.
            AppSession.Tap("Add");
            AppSession.Type("Product Name", "Urn");
            AppSession.Type("Price", "300");
            AppSession.Tap("Save");
            AppSession.Tap("Urn");
            AppSession.Tap("Edit");
            Assert.Contains("[Taxable?: No - Tax-Exempt]", Screen.Text());
            Assert.Contains("[Active: Active]", Screen.Text());
            AppSession.Type("Price", "250");
            AppSession.Tap("Save");
            var urn = Product("Urn");
            // The edited price is checked both in the database and in the product list's text.
            Assert.Equal(250, urn.Price);
            Assert.Contains("250.00", AppSession.Settle());

            AppSession.Tap("Urn");
            // After deactivation the product drops out of the list, which shows active products.
            AppSession.Tap("Deactivate");
            AppSession.Tap("Yes");
            Assert.DoesNotContain("Urn", AppSession.Settle());
            var products = (ProductsModel)Screen.CurrentPage.BindingContext;
            // Switching the filter to its inactive option on the model lists the product again, so
            // it can be activated.
            products.Options.IsActive = products.Options.IsActiveOptions.Single(o => o.Value == false);
            AppSession.Settle();
            AppSession.Tap("Urn");
            AppSession.Tap("Activate");
            Assert.True(Product("Urn").IsActive);

            var flowers = Product("Flowers");
            // Flowers is used by the sample invoice and the new product is not. This decides what
            // Delete does below.
            Assert.True(Database.Current.Core.IsProductInUse(flowers));
            Assert.False(Database.Current.Core.IsProductInUse(urn));

            // Delete removes an unused product and offers to deactivate one in use.
            products.Options.IsActive = products.Options.IsActiveOptions.Single(o => o.Value == true);
            AppSession.Settle();
            AppSession.Tap("Flowers");
            AppSession.Tap("Delete");
            // Deleting a product in use offers to deactivate it instead. "No" leaves it unchanged.
            Assert.Equal("Flowers is in use. Do you want to mark it as inactive?", Screen.OpenDialog?.Message);
            AppSession.Tap("No");
            AppSession.Tap("Urn");
            AppSession.Tap("Delete");
            AppSession.Tap("Yes");
            // FindProductsAsync is called directly because Product's Single would throw on an
            // empty result.
            Assert.Empty(Run(Database.Current.Core.FindProductsAsync(new ProductOptions { FirmGuid = Firm, ProductName = "Urn" })));
        }

        [Fact]
        public void SettingsOfAFirmWithoutThemAreMadeWithTheOfferedLogo()
        {
            // A few bytes are written to a temporary file, which the media picker then offers as
            // the chosen logo.
            var logo = Path.GetTempFileName();
            File.WriteAllBytes(logo, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' });
            Plugin.Media.CrossMedia.Current.OfferedFile = logo;
            try
            {
                AppSession.SignIn(_server);
                // The firm starts with no invoice settings, so saving the page creates them.
                Assert.Null(Run(Database.Current.Core.GetInvoiceSettingsAsync(Firm)));
                OpenInvoices();
                AppSession.Tap("Settings");
                AppSession.Type("Business Phone", "555-0100");
                AppSession.Tap("Select Your Logo");
                AppSession.Tap("Save");
                var settings = (InvoiceSettings)Run(Database.Current.Core.GetInvoiceSettingsAsync(Firm));
                // The settings id is "InvoiceSettings~" followed by the firm's guid in its default
                // string form.
                Assert.Equal(("InvoiceSettings~" + Firm, "555-0100"), (settings.Id, settings.BusinessPhone));
                // The logo is stored as the file's bytes, unchanged.
                Assert.Equal(File.ReadAllBytes(logo), settings.Logo);
            }
            finally
            {
                // The reset is in finally so that later tests are not offered this file even if an
                // assertion fails.
                Plugin.Media.CrossMedia.Current.OfferedFile = null;
            }
        }
    }
}
