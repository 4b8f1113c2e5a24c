/*
 * Handles the view and delete actions of a favorite's menu, hiding the menu first in both. Viewing
 * is delegated to FavoritesModel.DoViewFavorite, and deleting asks for confirmation on the current
 * page before removing the record.
 */
using System.Threading.Tasks;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.API.Data;
using Elravan.API.Models;
using Elravan.Couchbase;
using Elravan.Couchbase.EBook;

namespace Elravan.Mobile.ViewModel.Private.Controls
{
    public class FavoriteActionsModel : FavoriteActionsViewModel
    {
        #region Constructors

        public FavoriteActionsModel()
            : base(new CommandCreator())
        {
        }
        #endregion Constructors


        #region Methods

        protected override async Task DoView(IFavorite favorite)
        {
            AreActionsDisplayed = false;

            await FavoritesModel.DoViewFavorite(favorite); 
        }

        protected override async Task DoDelete(IFavorite favorite)
        {
            AreActionsDisplayed = false;

            if (favorite == null)
            {
                return;
            }

            if (!await FrameModel.Current.CurrentPage.DisplayAlert("Delete Favorite", $"Are you sure you want to delete this favorite?", "YES", "No"))
            {
                return;
            }

            // Deletion goes through the Couchbase store and requires the favorite to be a Favorite
            // instance, or the cast throws.
            Database.Current.CoreCB.Delete((Favorite)favorite);            
        }
        #endregion Methods
    }
}
