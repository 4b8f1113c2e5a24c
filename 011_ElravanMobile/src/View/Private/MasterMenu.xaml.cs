/*
 * Builds a side menu page that lists navigation tabs and grouped navigation items from the shared
 * frame model, each shown as a tappable entry bound to its item. The list is rebuilt from scratch
 * at construction and whenever any group's contents change.
 */
using System.Collections.Specialized;
using DorvaLix.Core.ViewModels;
using Elravan.Mobile.View.Private.Controls;
using Elravan.Mobile.ViewModel.Private;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterMenu : ContentPage
    {
        public MasterMenu()
        {
            InitializeComponent();

            // Evaluated once; a null Navigation makes the lifted comparison false.
            CanNavigateBack = FrameModel.Current.Navigation?.NavigationStack.Count > 0;
            NavigateBackCommand = new Command(
                async () => await FrameModel.Current.Navigation.PopAsync(),
                () => CanNavigateBack );

            // The page is its own binding context, so the markup can bind to CanNavigateBack and
            // NavigateBackCommand.
            this.BindingContext = this;
            foreach(NavigationItemGroup grp in FrameModel.Current.Items)
            grp.CollectionChanged += Grp_CollectionChanged;
            
            if (!Settings.IsPC)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            AddItems();
        }
        
        
      
        private void Grp_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            AddItems();
        }

        private void AddItems()
        {
            // Clearing first keeps repeated rebuilds from duplicating entries.
            NavList.Children.Clear();
            NavList.Children.Add(new LeftTabHeader(Properties.Resources.eElraVan));
            foreach (NavigationItem item in FrameModel.Current.Tabs)
                if ((!Settings.IsPC && item.Target != typeof(More)) || Settings.IsPC)
                {
                    NavList.Children.Add(new LeftTab() {BindingContext = item});
                }
                   
            foreach (NavigationItemGroup i in FrameModel.Current.Items)
            {
                // A group named like the top header gets no second header.
                if(!Equals(i.GroupName, Properties.Resources.eElraVan)) NavList.Children.Add(new LeftTabHeader (i.GroupName));
                foreach (NavigationItem item in i)
                    NavList.Children.Add(new LeftTab(){BindingContext = item});
            }
        }
        
        public bool CanNavigateBack { get; set; }
        public Command NavigateBackCommand { get; }
    }
}
