/*
 * Mobile advertisement element that is built entirely by its base constructor and returns the base
 * class's action list unchanged, so it adds no behavior of its own.
 */
using System.Threading.Tasks;

using Elravan.API.Data;
using Elravan.Document.Interaction;

namespace Elravan.Mobile.Document
{
    public class Advertisement : Elravan.Document.Advertisement
    {
        public Advertisement(Elravan.Document.Document document, IDirectory dataItem, Elravan.Document.Listing parent)
            : base(document, dataItem, parent)
        {
        }

        public async override Task<ActionItemList> GetActionsAsync(Elravan.Document.Document document)
        {
            return await base.GetActionsAsync(document).ConfigureAwait(false);
        }
    }
}
