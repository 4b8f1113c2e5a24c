using Elravan.API.Data;
using Elravan.API.Search;
using Elravan.Couchbase;
using Elravan.Mobile.View.Private;
using Elravan.Mobile.View.Private.Editors;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using DorvaLix.Core;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.Mobile.Properties;

namespace Elravan.Mobile.ViewModel.Private
{
  public class MyGroupingsModel : CollectionViewModelBase<IUserCardGroup>
  {
    #region Constructor
    public MyGroupingsModel() : base(Database.Current.CoreCB, null)
    {
      Title = Resources.MyGroupings_Title;

      // Load the options
      Items = new ObservableCollectionExtended<IUserCardGroup>();
      // Without a firm id a fresh random Guid is used, which presumably matches no groups, so the
      // list comes back empty.
      Options = new UserCardGroupSearchOptions(Database.Current.FirmId ?? Guid.NewGuid())
      {
        PageSize = 10
      };

      // Set up the commands
      AddGroupCommand = new Command(async () => await AddEditGroupCommandHandler(null));
      // The editor gets the live Items collection, and a null group means adding a new one.
      EditCommand = new Command<IUserCardGroup>(
        async (g) => await AddEditGroupCommandHandler(g),
        (g) => g != null);
      ViewGroupCommand = new Command<IUserCardGroup>(
        async (g) => await ViewGroupCommandHandler(g),
        (g) => g != null);
      DeleteGroupCommand = new Command<IUserCardGroup>(
        async (g) => await DeleteGroupCommandHandler(g),
        (g) => g != null);
    }

    /// <summary>
    /// Loads the first page only before the first successful load; later calls do not reload.
    /// </summary>
    protected override async Task DoInitNowThatDatabaseIsOpen()
    {
      if (!IsActivated)
      {
        // Update the date/time stamp to now (since the user is actively interacting with the app)
        Database.Current.UpdateLastActivityDate();

        // Get the data
        await GetItems();
      }
    }
    #endregion

    #region Options
    public UserCardGroupSearchOptions Options { get; }
    #endregion

    #region GetItems
    /// <summary>
    /// Pages are 10 items; with clearAll false the next page is appended using the current
    /// PageIndex.
    /// </summary>
    protected override async Task GetItems(bool clearAll = true, bool insertNotAppend = false)
    {
      await MainThread.InvokeOnMainThreadAsync(async () =>
      {
        try
        {
          // Set the IsBusy flag
          IsBusy = true;

          // Clear out all the groups?
          if (clearAll)
          {
            Items.Clear();

            // Clear the page index too
            Options.PageIndex = 0;
          }

          int itemCount = 0;
          // ConfigureAwait(false) can resume the rest of this lambda off the main thread, so the
          // Items and flag updates that follow are not guaranteed to run there.
          var items = await Database.Current.Core
            .FindUserCardGroupsAsync(Options)
            .ConfigureAwait(false);
          foreach (var i in items)
          {
            Items.Add(i);
            itemCount++;
          }

          // Some logic to see if there's more
          HasItems = (Items.Count > 0);
          // A full page means there may be more; an exact multiple of 10 (for example 20 groups)
          // costs one extra, empty fetch before HasMoreItems turns false.
          Options.PageIndex++;
          HasMoreItems = itemCount >= Options.PageSize;

          // Unset the IsBusy flag
          IsBusy = false;

          // Finish by setting the IsActivated flag
          IsActivated = true;
        }
        catch (Exception e)
        {
          // IsBusy is not reset here, so a failure leaves it true.
          SetError(e);
        }
      });
    }
    #endregion

    #region AddGroupCommand
    public Command AddGroupCommand { get; }
    #endregion

    #region EditCommand
    public Command<IUserCardGroup> EditCommand { get; }
    private async Task AddEditGroupCommandHandler(IUserCardGroup group)
    {
      // The editor gets the live Items collection; a null group means adding a new one.
      var page = new UserGroupEditor(group, Items);

      // Show the editor
      await FrameModel.Current.Navigation.PushModalAsync(page);
    }
    #endregion

    #region ViewCommand
    public Command<IUserCardGroup> ViewGroupCommand { get; }
    private async Task ViewGroupCommandHandler(IUserCardGroup group)
    {
      if (group == null)
        return;

      await FrameModel.Current.Navigation.PushAsync(new MyGroup(group));
    }
    #endregion

    #region DeleteCommand
    public Command<IUserCardGroup> DeleteGroupCommand { get; }
    private async Task DeleteGroupCommandHandler(IUserCardGroup group)
    {
      if (group == null)
        return;

      await MainThread.InvokeOnMainThreadAsync(async () =>
      {
        var md = new MessageDisplay();
        try
        {
          // Ask to see if they really want to do this
          var result = await md.DisplayAlert(Resources.Confirm, $"Are you sure you want to delete '{group.GroupName}'?", "Yes", "No");
          if (result != true)
            return;

          // OK, delete it
          var deleteResult = await Database.Current.Core.DeleteGroupAsync(group.RowId);
          // Any other result leaves the list unchanged and shows nothing.
          switch (deleteResult)
          {
            case DeleteResults.Success:
              Items.Remove(group);
              break;
            case DeleteResults.SetInactive:
              await md.DisplayAlert(Resources.Message, "The group has one or more cards in it so it was set to inactive rather than being deleted.", "OK", "No");
              // A group set to inactive stays listed only when the search is limited to active
              // groups.
              if (Options.IsActive != true)
                Items.Remove(group);
              break;
          }
        }
        catch (Exception e)
        {
          // Display the error
          await md.DisplayError(e);
        }
      });
    }
    #endregion
  }
}
