/*
 * Runs the cancel and save steps of one invoice payment row on the main thread. After a save it
 * checks whether the row is still being edited and, if so, shows the error message from the base
 * save in a dialog.
 */
using System.Threading.Tasks;
using DorvaLix.Core.ViewModels;
using Elravan.API.Data.Accounting;
using Elravan.API.Models.Accounting;
using DorvaLix.Xamarin.Forms.Model;
using Xamarin.Essentials;

namespace Elravan.Mobile.ViewModel.Private.Accounting
{
    public class InvoiceEditorPaymentModel : InvoiceEditorPaymentViewModel
    {
        public InvoiceEditorPaymentModel(IInvoiceEditorModel owner, IPayment item, ICommandCreator creator) : base(owner, item, creator)
        {
        }

        protected override async Task DoCancel()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await base.DoCancel();
            });
        }

        protected override async Task SaveItem()
        {
            // IsEditing is read only after the base save has finished on the UI thread.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await base.SaveItem();
            });
            // A refused payment stays open; its reasons are shown as the other editors show theirs.
            if (IsEditing)
                await new MessageDisplay().DisplayMessage(ErrorMessage, "Please Correct the Following", "Close");
        }
    }
}
