/*
 * Runs the shared line-item editor's cancel and save logic on the main thread through
 * MainThread.InvokeOnMainThreadAsync. After a save, a line that is still in edit mode has its
 * ErrorMessage shown in a dialog.
 */
using Elravan.API.Data;
using Elravan.API.Data.Accounting;
using Elravan.API.Models.Accounting;
using DorvaLix.Core.ViewModels;
using System.Threading.Tasks;
using DorvaLix.Xamarin.Forms.Model;
using Xamarin.Essentials;

namespace Elravan.Mobile.ViewModel.Private.Accounting
{
    public class InvoiceEditorLineItemModel : InvoiceEditorLineItemViewModel
    {
        public InvoiceEditorLineItemModel(IInvoiceEditorModel owner, ILineItem item, ICommandCreator creator, IDatabaseManager manager) : base(owner, item, creator, manager)
        {
        }
        protected override async Task DoCancel()
        {
            // The awaited call completes only after the base cancel has finished on the main
            // thread.
            await MainThread.InvokeOnMainThreadAsync(async () => { await base.DoCancel(); });
        }

        protected override async Task SaveItem()
        {
            // IsEditing is read only after the base save has completed, so it reflects that save's
            // result.
            await MainThread.InvokeOnMainThreadAsync(async () => { await base.SaveItem(); });
            // A refused line stays open; its reasons are shown as the other editors show theirs.
            if (IsEditing)
                await new MessageDisplay().DisplayMessage(ErrorMessage, "Please Correct the Following", "Close");
        }
    }
}
