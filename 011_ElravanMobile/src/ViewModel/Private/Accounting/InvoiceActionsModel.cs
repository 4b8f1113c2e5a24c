/*
 * Backs the invoice action menu with Xamarin.Forms behavior. The base view model decides which
 * actions apply and calls these Do* overrides. They close the action panel and then open the
 * invoice editor, email a printed copy through the HTTP API, dial a phone number, or delete the
 * local record after the user confirms. All of them act on the shared SelectedItem. Copy reuses
 * edit by first swapping SelectedItem for its copy. Failures are shown to the user through
 * MessageDisplay.
 */
using Elravan.API.Data.Accounting;
using Elravan.API.Generic.Accounting;
using Elravan.Mobile.View.Private.Accounting;
using Elravan.API.ServiceLayer;
using Elravan.API.Models.Accounting;
using System;
using System.Threading.Tasks;
using DorvaLix.CMS.API;
using DorvaLix.Core;
using DorvaLix.Xamarin.Forms.Model;
using Xamarin.Essentials;

using Elravan.API.Data.User;

namespace Elravan.Mobile.ViewModel.Private.Accounting
{
    public class InvoiceActionsModel : InvoiceActionsViewModel
    {
        public InvoiceActionsModel() : base(new DorvaLix.Xamarin.Forms.Model.CommandCreator())
        {
        }
        public override void PopulateActions(IHeaderBase item, IUserBase user)
        {
            // The base fills the actions for this item and user first. After that, every command's
            // CanExecute is re-queried so bound buttons pick up the new state. The casts expect
            // the CommandCreator passed to the base to produce Xamarin.Forms.Command instances.
            base.PopulateActions(item, user);
            ((Xamarin.Forms.Command)EditCommand).ChangeCanExecute();
            ((Xamarin.Forms.Command)PrintCommand).ChangeCanExecute();
            ((Xamarin.Forms.Command)CopyCommand).ChangeCanExecute();
            ((Xamarin.Forms.Command)PaymentCommand).ChangeCanExecute();
            ((Xamarin.Forms.Command)EmailCommand).ChangeCanExecute();
            ((Xamarin.Forms.Command)CallCommand).ChangeCanExecute();
        }
        protected override async Task DoEdit()
        {
            AreActionsDisplayed = false;
            // The `as` cast hands the editor null when the selection is not a Couchbase accounting
            // header.
            var editor = new InvoiceEditor(SelectedItem as Couchbase.Accounting.Header);
            await FrameModel.Current.Navigation.PushModalAsync(editor);
        }

        protected override async Task DoPrint()
        {
            var client = new InvoiceHttpClient(Settings.ApiUrl.AbsoluteUri, App.Client);
            // The request carries the current user's id and volume letter, the selected header
            // converted to the generic model, and the user's email as the PDF destination. With no
            // user loaded, the email is null.
            var req = new InvoicePrintRequest
            {
                UserId = Couchbase.Database.Current.UserId,
                Volume = Couchbase.Database.Current.CurrentVolumeLetter,
                InvoiceToPrint = HeaderHelpers.ToGeneric(SelectedItem as Couchbase.Accounting.Header),
                DestinationEmail = Couchbase.Database.Current.User?.Email
            };
            AreActionsDisplayed = false;
            var md = new MessageDisplay();
            var response = await client.Print(req);
            // There are three outcomes. OK tells the user to check their email. A response with an
            // Error is shown as an exception, titled with the response code. Otherwise the
            // server's Message is shown under that code.
            if (response.ResponseCode == ApiResonseCode.OK)
            {
                await md.DisplayMessage("Please check your email for a PDF copy.", null, "Ok");
            }
            else if(response.Error != null)
            {
                await md.DisplayError((Exception)response.Error, response.ResponseCode.ToString(), "Ok");
            }
            else
            {
                await md.DisplayMessage(response.Message, response.ResponseCode.ToString(), "Ok");
            }
        }
        protected override async Task DoCopy()
        {
            try
            {
                AreActionsDisplayed = false;
                // Replacing SelectedItem before DoEdit makes the editor open the copy rather than
                // the original. A throw from Copy or from the editor push lands in the catch.
                var item = SelectedItem.Copy();
                SelectedItem = item;
                await DoEdit();
            }
            catch(Exception ex)
            {
                var md = new MessageDisplay();
                await md.DisplayError(ex, null, "Ok");
            }
        }

        protected override async Task DoPayment()
        {
            AreActionsDisplayed = false;
            await Task.CompletedTask;
        }

        protected override async Task DoEmail(string email)
        {
            await Task.CompletedTask;
        }

        protected override async Task DoCall(string phone)
        {
            // A null, empty or blank number does nothing.
            if (string.IsNullOrWhiteSpace(phone))
                return;
            PhoneDialer.Open(phone);
            await Task.CompletedTask;
        }
        protected override async Task DoDelete()
        {
            var md = new MessageDisplay();
            try
            {
                AreActionsDisplayed = false;
                var item = SelectedItem;
                // The pattern both checks that the selection is a Couchbase header and binds it
                // for the delete below.
                if(!(item is Couchbase.Accounting.Header invoice))
                {
                    await md.DisplayMessage("No invoice selected.", "Confirm Delete", "Ok");
                    return;
                }
                // The prompt is built from the selection's invoice type description, company name
                // and invoice date in short-date form. Only a "Yes" answer, which returns true,
                // deletes the record.
                if (await md.DisplayAlert($"Are you sure you want to delete the {SelectedItem.InvoiceType.GetDescription()} for {SelectedItem.CompanyName} dated {SelectedItem.InvoiceDate:d}", "Confirm Delete", "Yes", "No") == true)
                {
                    // The record is deleted through the local Couchbase database. Any exception is
                    // shown under the "Delete Message" title.
                    Couchbase.Database.Current.CoreCB.Delete(invoice);
                }
            }
            catch(Exception ex)
            {
                await md.DisplayError(ex, "Delete Message", "Ok");
            }
        }
    }
}
