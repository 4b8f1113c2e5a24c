/*
 * Carries out the base class's product actions. Each action first hides the action display. Edit
 * opens a ProductEditor modally; activate and deactivate flip IsActive on a concrete Product and
 * save it to the store. Delete is passed to the current page's ProductsModel.
 */
using Elravan.API.Models.Accounting;
using Elravan.API.Data.Accounting;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.Mobile.View.Private.Accounting;
using Elravan.Couchbase.Accounting;
using System.Threading.Tasks;

namespace Elravan.Mobile.ViewModel.Private.Accounting
{
    public class ProductActionsModel : ProductActionsViewModel
    {
     



        public ProductActionsModel() : base(new CommandCreator())
        {


        }



        protected override async Task DoEdit(IProduct product)
        {
            AreActionsDisplayed = false;
            if (product == null)
            {
                return;
            }
            var p = new ProductEditor(product);
            await FrameModel.Current.Navigation.PushModalAsync(p);

        }

        protected override async Task DoDeactivate(IProduct product)
        {
            AreActionsDisplayed = false;
            // Only a concrete Product can be changed and saved; other IProduct instances are
            // ignored.
            if (!(product is Product p))
            {
                return;
            }
            var md = new DorvaLix.Xamarin.Forms.Model.MessageDisplay();
            var isConfirmed = await md.DisplayAlert($"Are you sure you wan to deactivate {product.ProductName}?", "Confirm Delete", "Yes", "No");
            // Anything other than an explicit "Yes" leaves the product unchanged.
            if (isConfirmed != true)
            {
                return;
            }
            p.IsActive = false;
            Elravan.Couchbase.Database.Current.CoreCB.Save(p);
        }

        protected async override Task DoActivate(IProduct product)
        {
            AreActionsDisplayed = false;
            if (!(product is Product p))
            {
                return;
            }
            p.IsActive = true;
            Elravan.Couchbase.Database.Current.CoreCB.Save(p);
            await Task.CompletedTask;
        }

        protected override async Task DoDelete(IProduct product)
        {
            AreActionsDisplayed = false;
            // The products page's model deletes it, or offers to deactivate a product in use.
            (App.CurrentPage.BindingContext as ProductsModel)?.DeleteProductCommand.Execute(product);
            await Task.CompletedTask;
        }
    }


}
