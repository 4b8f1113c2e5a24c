using Elravan.API.Data;
using Elravan.API.Data.Accounting;
using Elravan.API.Models.Accounting;
using DorvaLix.Core.ViewModels;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Elravan.Mobile.ViewModel.Private.Accounting
{
    /// <summary>
    /// Line item editor that runs cancel and save on the main thread.
    /// </summary>
    public class InvoiceEditorLineItemModel : InvoiceEditorLineItemViewModel
    {
        public InvoiceEditorLineItemModel(IInvoiceEditorModel owner, ILineItem item, ICommandCreator creator, IDatabaseManager manager) : base(owner, item, creator, manager)
        {
        }
        protected override async Task DoCancel()
        {
            // Base cancel and save touch bound state, so they run on the main thread whichever
            // thread calls them.
            await MainThread.InvokeOnMainThreadAsync(async () => { await base.DoCancel(); });
        }

        protected override async Task SaveItem()
        {
            await MainThread.InvokeOnMainThreadAsync(async () => { await base.SaveItem(); });
        }
    }
}
