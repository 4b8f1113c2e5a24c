using Elravan.API.Data;
using Elravan.API.Search;
using Elravan.Couchbase;
using Elravan.Mobile.View.Private.Editors;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Elravan.Mobile.ViewModel.Private
{
  /// <summary>
  /// Paged list of the cards in one group; GetItems follows the same paging rules as
  /// MyGroupingsModel.
  /// </summary>
  public class MyGroupModel : CollectionViewModelBase<ICard>
  {
    public UserCardGroupingSearchOptions Options { get; } = 
      new UserCardGroupingSearchOptions();

    public Cache Cache { get; } = new Cache(Database.Current.EBook);

    #region Constructor
    /// <summary>
    /// group must not be null; its name becomes the title and its RowId filters the search.
    /// </summary>
    public MyGroupModel(IUserCardGroup group) : base(Database.Current.CoreCB, null)
    {
      // Initialize the properties
      Title = group.GroupName;
      Options.GroupId = group.RowId;
      Options.PageSize = 10;

      // Set up the commands
      ViewCardCommand = new Command<ICard>(
        async (c) => await ViewCardCommandHandler(c),
        (c) => c != null);

    }
    #endregion

    #region Overrides
    protected override async Task DoInitNowThatDatabaseIsOpen()
    {
      if (!IsActivated)
      {
        // Update the date/time stamp
        Database.Current.UpdateLastActivityDate();

        // Get the items
        await GetItems();
      }
    }
    #endregion

    #region GetItems
    protected override async Task GetItems(bool clearAll = true, bool insertNotAppend = false)
    {
      await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
      {
        try
        {
          if (clearAll)
          {
            Items.Clear();

            // Clear the page index too
            Options.PageIndex = 0;
          }

          // Get the cards for this group
          int itemCount = 0;
          var items = await Database.Current.Core
            .FindCardsInGroupAsync(Options);
          foreach (var i in items)
          {
            // Listings get their book name, which the list shows, as the e-book's listings do
            if (i is IDirectory listing)
              await listing.InitializeForBookAsync(Cache);
            Items.Add(i);
            itemCount++;
          }

          // Some logic to see if there's more
          HasItems = (Items.Count > 0);
          Options.PageIndex++;
          // A full page of 10 cards means there may be more; a short or empty page ends paging.
          HasMoreItems = itemCount >= Options.PageSize;

          // Set the IsActivated flag
          IsActivated = true;
        }
        catch (Exception e)
        {
          SetError(e);
        }
      });
    }
    #endregion

    #region ViewCardCommand
    public Command<ICard> ViewCardCommand { get; }
    private async Task ViewCardCommandHandler(ICard card)
    {
      if (card == null)
        return;

      // Show the edit page
      var editor = new CardEditor(card,Items);
      await FrameModel.Current.Navigation.PushModalAsync(editor);
    }
    #endregion
  }
}
