/*
 * Invoice editor contract: paired commit and cancel calls for line-item and payment view models,
 * plus a read-only IDatabaseManager.
 */
using System.Runtime.CompilerServices;

using DorvaLix.Core;

using Elravan.API.Data;
using Elravan.API.Data.User;

namespace Elravan.API.Models.Accounting
{
    public interface IInvoiceEditorModel
    {
        IDatabaseManager Manager
        {
            get;
        }

        void CommitEdit(InvoiceEditorLineItemViewModel item);

        void CancelEdit(InvoiceEditorLineItemViewModel item);

        void CommitPayment(InvoiceEditorPaymentViewModel payment);

        void CancelPayment(InvoiceEditorPaymentViewModel payment);
    }
}
