using System;
using System.Linq;
using System.Threading.Tasks;
using Elravan.API.Data;
using Elravan.API.Search;
using Elravan.Couchbase.EBook;
using Elravan.Mobile.View.Private.Editors;
using Xamarin.Essentials;
using Xamarin.Forms;
using Database = Elravan.Couchbase.Database;

namespace Elravan.Mobile.ViewModel.Private
{
	/// <summary>
	/// Lists the user's favourites sorted by firm then city, and keeps the list in step with
	/// database changes.
	/// </summary>
	public class FavoritesModel : CollectionViewModelBase<Favorite>
	{
		public FavoritesModel() : base(Database.Current.CoreCB, new[] { nameof(Favorite) })
		{
			Title = "My Favorites";
			Icon = "\uF164";
			HasMoreItems = true;
			Items = new DorvaLix.Core.ObservableCollectionExtended<Favorite>();
			Cache = new Cache(Database.Current.EBook);
			ViewCommand = new Command<IFavorite>(async (f) => await DoViewFavorite(f));
		}

		public Cache Cache { get; }

		public Command<IFavorite> ViewCommand { get; }

		protected override async Task DoInitNowThatDatabaseIsOpen()
		{
			// Loads once; a failed load leaves IsActivated false so it is retried.
			if (IsActivated)
				return;
			try
			{
				MainThread.BeginInvokeOnMainThread(() => IsBusy = true);
				await base.DoInitNowThatDatabaseIsOpen();
				var options = new MyFavoritesSearchOptions()
				{
					UserId = Database.Current.UserId,
					LoadCards = true
				};
				var favorites = await Database.Current.Core.GetFavorites(options);
				foreach (var fav in favorites.OrderBy(f => f.Listing?.CardName).ThenBy(f => f.Listing?.CityName))
				{
					Items.Add((Favorite)fav);
					// Each distinct group is fetched once and cached; later favourites take it from the
					// cache.
					if (Cache.Groups.TryGetValue(fav.Listing.GroupGuid, out var cached))
						fav.Listing.Group = cached;
					else
					{
						var cgrp = await Database.Current.GetGroupAsync(fav.Listing.GroupGuid);
						if (cgrp is IDirectoryGroup grp)
						{
							// Only results that are directory groups are cached, yet the raw
							// result is still assigned to the listing.
							Cache.Groups.Add(cgrp.RowId, grp);
						}
						fav.Listing.Group = cgrp;
					}
					HasItems = true;
					OnPropertyChanged(nameof(Items));
				}
				IsActivated = true;
			}
			catch (Exception ex)
			{
				SetError(ex);
			}
			finally
			{
				MainThread.BeginInvokeOnMainThread(() => IsBusy = false);
			}

			await Task.CompletedTask;
		}

		public static async Task DoViewFavorite(IFavorite favorite)
		{
			// A null favourite is ignored.
			if (favorite == null)
			{
				return;
			}
			var editor = new CardEditor(await Database.Current.Core.GetCardAsync(favorite.CardGuid, favorite.IsUserCard))
			{
				Title = "Favorite Viewer"
			};
			await FrameModel.Current.Navigation.PushModalAsync(editor);
		}

		protected override void DocumentChanged(string documentId)
		{
			// The database lookups run on the calling thread; the list is searched and changed on
			// the main thread.
			var isInDb = Database.Current.CoreCB.Get<Favorite>(documentId);
			var isDeleted = Database.Current.CoreCB.IsDeleted(documentId);
			MainThread.BeginInvokeOnMainThread(async () => {
				var isInList = Items.FirstOrDefault(f => f.Id == documentId);
				if (isInList != null)
				{
					// A favourite missing from the database or marked deleted is dropped from the
					// list; otherwise the list entry is replaced with the stored copy, which keeps
					// the card shown.
					if (isInDb == null || isDeleted)
					{
						Items.Remove(isInList);
					}
					else
					{
						isInDb.Listing = isInList.Listing;
						Items[Items.IndexOf(isInList)] = isInDb;
					}
				}
				else if (isInDb != null)
				{
					// Favourites not yet in the list are appended with their card, not inserted in
					// sorted order.
					isInDb.Listing = await Database.Current.GetCardAsync(isInDb.CardGuid, isInDb.IsUserCard);
					Items.Add(isInDb);
				}
				HasItems = Items.Count > 0;
			});
		}
	}
}
