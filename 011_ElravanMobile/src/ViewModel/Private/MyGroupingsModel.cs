using Elravan.API.Data;
using Elravan.API.Search;
using Elravan.Couchbase;
using Elravan.Couchbase.Data;
using Elravan.Mobile.View.Private;
using Elravan.Mobile.View.Private.Editors;
using System;
using System.Linq;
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
    public MyGroupingsModel() : base(Database.Current.CoreCB, new[] { "UserCardGroup~" })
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
      // A null group means adding a new one.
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
        // Follow the group documents (the base also updates the date/time stamp to now)
        await base.DoInitNowThatDatabaseIsOpen();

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
          var items = await Database.Current.Core
            .FindUserCardGroupsAsync(Options);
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
          IsBusy = false;
          SetError(e);
        }
      });
    }
    #endregion

    #region DocumentChanged
    /// <summary>
    /// Groups saved, renamed, set inactive or deleted anywhere (editor, row menu, sync) update the
    /// list; the list is checked and changed on the main thread.
    /// </summary>
    protected override void DocumentChanged(string documentId)
    {
      var inDb = Database.Current.CoreCB.Get<UserCardGroup>(documentId);
      var isDeleted = Database.Current.CoreCB.IsDeleted(documentId);
      MainThread.BeginInvokeOnMainThread(() =>
      {
        var inList = Items.FirstOrDefault(g => ((UserCardGroup)g).Id == documentId);
        var show = inDb != null && !isDeleted && inDb.OwnerFirmGuid == Options.FirmGuid
          && (Options.IsActive == null || inDb.IsActive == Options.IsActive);
        if (inList != null && !show)
          Items.Remove(inList);
        else if (inList != null)
          Items[Items.IndexOf(inList)] = inDb;
        else if (show)
          Items.Add(inDb);
        HasItems = Items.Count > 0;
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
      // A null group means adding a new one; saved groups reach Items through DocumentChanged.
      var page = new UserGroupEditor(group, null);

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
              // A group set to inactive leaves the list when the search is limited to active
              // groups.
              if (Options.IsActive == true)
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
