using DorvaLix.Core;
using DorvaLix.Core.ViewModels;
using DorvaLix.Xamarin.Forms.Model;
using Microsoft.AppCenter;
using Elravan.API.Data.User;
using Elravan.Couchbase;
using Elravan.Mobile.View.Account;
using Elravan.Mobile.View.Private;
using Elravan.Mobile.View.Private.Accounting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Elravan.Mobile.ViewModel.Private
{
  /// <summary>
  /// Singleton view model behind the tab bar and drawer; Items holds the drawer groups in order
  /// eBook, Tools (only once it has items), then Account.
  /// </summary>
  public class FrameModel : CollectionViewModel<NavigationItemGroup>
  {
    private static FrameModel _current;
    private bool _isDrawerOpen = false;
    private NavigationItem _selectedItem = null;
    private Page _currentPage = null;

    private readonly NavigationItemGroup _ebookGroup;
    private readonly NavigationItemGroup _toolsGroup;
    private NavigationItem _invoicesItem = null;

    #region Constructor
    public FrameModel() : base(new CommandCreator())
    {
      // Search uses this command instead of ItemCommand, so it pops back to the root page rather
      // than pushing a new one.
      HomeCommand = new Command(async () => await Current.Navigation.PopToRootAsync());

      ItemCommand = new Command<NavigationItem>(async (item) => await ItemCommandHandler(item));

      MoreCommand = new Command(MoreCommandHandler);

      SignoutCommand = new Command(async () => await DoSignout());

      // Create the Items
      Items = new ObservableCollectionExtended<NavigationItemGroup>();

      // Listen for user changes
      Database.Current.UserChanged += Database_UserChanged;

      // Add the tabs & tiles
      Tabs = new ObservableCollection<NavigationItem>
      {
        new NavigationItem("Search", "\uF002", typeof(EBook), NavigationItemOptions.Tabs | NavigationItemOptions.Tiles)
        {
          Command = HomeCommand
        },
        new NavigationItem("Contents-TOC", "\uF00B", typeof(EBookContents), NavigationItemOptions.Tabs | NavigationItemOptions.Tiles)
        {
          Command = ItemCommand
        },
        new NavigationItem("Contacts (New)", "\uF2BB", typeof(Contacts), NavigationItemOptions.Tabs | NavigationItemOptions.Tiles)
        {
          Command = ItemCommand
        },
        new NavigationItem("Notes / Tasks (New)", "\uF249", typeof(Tasks), NavigationItemOptions.Tabs | NavigationItemOptions.Tiles)
        {
          Command = ItemCommand
        }
      };

      // Add the More tab if we aren't on the desktop
      if (!Settings.IsPC)
        Tabs.Add(new NavigationItem("More", "\uF0C9", typeof(More), NavigationItemOptions.Tabs)
        {
          Command = MoreCommand
        });

      // Create our tools group (but don't display it until we find out what type of user this is)
      _toolsGroup = new NavigationItemGroup("Tools");

      // Add the eBook group
      _ebookGroup = new NavigationItemGroup(Properties.Resources.eElraVan)
      {
        new NavigationItem()
        {
          ItemName = "My Favorites",
          Icon = "\uF005",
          Target = typeof(Favorites),
          Command = ItemCommand
        },
        new NavigationItem()
        {
          ItemName = "My Groupings",
          Icon = "\uF5FD",
          Target = typeof(MyGroupings),
          Command = ItemCommand
        }
      };
      // The eBook group is added before Database_UserChanged runs, so Tools is appended after it
      // and before Account.
      Items.Add(_ebookGroup);

      //
      // Now ... what type of user is this?  Let's initialize our tools.
      //
      Database_UserChanged(this, null);

      // Finish by adding the account group
      Items.Add(new NavigationItemGroup("Account")
      {
        new NavigationItem()
        {
          ItemName = "My Firm",
          Icon = "\uF1AD",
          Command = ItemCommand,
          Target = typeof(MyFirm)
        },
        new NavigationItem()
        {
          ItemName = "My Ads",
          Icon = "\uF518",
          Command = ItemCommand,
          Target = typeof(MyAds)
        },
        new NavigationItem()
        {
          ItemName = "Profile",
          Icon = "\uF007",
          Command = ItemCommand,
          Target = typeof(ViewProfile)
        },
        new NavigationItem()
        {
          ItemName = "About",
          Icon = "\uF05A",
          Command = ItemCommand,
          Target = typeof(About)
        },
        new NavigationItem()
        {
          ItemName = "Sign out",
          Icon = "\uF2F5",
          Command = SignoutCommand
        }
      });
    }
    #endregion

    #region Database
    /// <summary>
    /// Runs once from the constructor and again on every user change; it only ever adds Invoices
    /// and Tools, so switching to a lower user type leaves them in place.
    /// </summary>
    private void Database_UserChanged(object sender, UserChangedEventArgs e)
    {
      // Invoicing is only for agents or higher
      if (Database.Current.UserType.IsAgentOrHigher())
      {
        // The null check keeps repeated user changes from adding Invoices to Tools more than once.
        if (_invoicesItem == null)
        {
          _invoicesItem = new NavigationItem()
          {
            ItemName = "Invoices (New)",
            Icon = "\uF658",
            Target = typeof(Invoices),
            Command = ItemCommand
          };
          _toolsGroup.Add(_invoicesItem);
        }
        // The Contains check keeps Tools from being added to the drawer twice.
        if ((_toolsGroup.Count > 0) && (!Items.Contains(_toolsGroup)))
          Items.Add(_toolsGroup);
      }
    }
    #endregion

    #region Current
    /// <summary>
    /// Created lazily on first access; the constructor subscribes to Database.Current.UserChanged,
    /// so the instance stays bound to that database object.
    /// </summary>
    public static FrameModel Current => _current ?? (_current = new FrameModel());
    #endregion

    #region Username
    public string Username => Database.Current.User?.FullName();
    #endregion

    #region IsDrawerOpen
    public bool IsDrawerOpen
    {
      get => _isDrawerOpen;
      set
      {
        // Skips both the change notification and the tab reselection when the value is unchanged.
        if (value != _isDrawerOpen)
        {
          SetProperty(ref _isDrawerOpen, value);
          UpdateDrawerUI();
        }
      }
    }
    #endregion

    #region CurrentPage
    public Page CurrentPage
    {
      get => _currentPage;
      // Marks every tab and drawer item whose Target matches the page type; a null page clears all
      // of them, and items with no Target, such as Sign out, then match as well.
      set
      {
        _currentPage = value;

        var type = _currentPage?.GetType();
        foreach (var tab in Tabs)
          tab.IsSelected = (tab.Target == type);
        foreach (var group in Items)
          foreach (var item in group)
            item.IsSelected = (item.Target == type);
      }
    }
    #endregion

    #region Tabs
    public ObservableCollection<NavigationItem> Tabs { get; }
    #endregion

    #region Tiles
    public IEnumerable<NavigationItem> Tiles => Tabs.Where((t) => t.IsTile);
    #endregion

    #region MoreCommand
    public Command MoreCommand { get; }
    private void MoreCommandHandler()
    {
      // Opening the drawer highlights the More tab through UpdateDrawerUI; off the desktop the
      // menu page is also pushed.
      IsDrawerOpen = !IsDrawerOpen;
      if (!Settings.IsPC)
        Navigation.PushAsync(new MasterMenu());
    }

    #region UpdateDrawerUI
    /// <summary>
    /// While the drawer is open only the More tab is highlighted; closing it restores the highlight
    /// on the last item chosen through ItemCommand.
    /// </summary>
    private void UpdateDrawerUI()
    {
      foreach (var item in Tabs)
      {
        if (!_isDrawerOpen)
          item.IsSelected = (item == _selectedItem);
        else
          item.IsSelected = item.Command == MoreCommand;
      }
    }
    #endregion
    #endregion

    #region HomeCommand
    public Command HomeCommand { get; }
    #endregion

    #region ItemCommand
    public Command<NavigationItem> ItemCommand { get; }
    private async Task ItemCommandHandler(NavigationItem item)
    {
      try
      {
        // Select this tab
        foreach (var tab in Tabs)
          tab.IsSelected = (tab == item);
        // Remembered so UpdateDrawerUI can restore this highlight when the drawer closes.
        _selectedItem = item;

        // Close the drawer
        IsDrawerOpen = false;

        // Create the page to navigate to
        var page = Activator.CreateInstance(item.Target, item.TargetArgs) as ContentPage;

        // Check the navigation stack
        if (Navigation.NavigationStack.Count > 0)
        {
          // Only the type is compared, so choosing the page already on top does nothing, although
          // the new instance has still been created.
          if (page?.GetType() == Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]?.GetType())
            return;
        }

        // Note the current page then push it
        CurrentPage = page;
        await Navigation.PushAsync(page);
      }
      catch (Exception e)
      {
        // Errors are logged to App Center and not shown to the user, so a failed navigation leaves
        // the current page in place.
        AppCenterLog.Error(nameof(FrameModel), nameof(ItemCommandHandler), e);
      }
    }
    #endregion

    #region Navigation
    public INavigation Navigation { get; set; }
    #endregion

    #region SignoutCommand
    public Command SignoutCommand { get; }
    private async Task DoSignout()
    {
      // Clears the user first, then the stored id, then closes the databases and stops sync, and
      // only then replaces the main page.
      await Database.Current.SetUserAsync(null, true);

      // Clear out the UserId
      Settings.UserId = Guid.Empty;

      // Close the databases
      await Database.Current.CloseAndStopSync();

      // Set the root page of this app
      ((App)Xamarin.Forms.Application.Current).SetMainPage();
    }
    #endregion

    #region Activate
    /// <summary>
    /// The first activation opens the first tab (Search) through ItemCommand, which pushes its
    /// page.
    /// </summary>
    public override async Task Activated(object sender = null)
    {
      if (!IsActivated)
      {
        // Invoke the home command
        ItemCommand.Execute(Tabs[0]);

        // Set the activated flag
        IsActivated = true;
      }

      // All done 
      await Task.FromResult(0);
    }
    #endregion
  }
}
