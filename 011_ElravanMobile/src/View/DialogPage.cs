/*
 * Builds a content page that, when modal, wraps the supplied content under a title bar with Cancel
 * and Save labels. Content assigned to DialogContent goes through a property-changed callback.
 * That callback puts it in the grid's second row, or makes it the whole page when no grid exists.
 * The page's binding context is pushed down to that content both when the content is set and
 * whenever the context changes. Taps on Cancel and Save run the matching command of an
 * IViewModelItem bound as the context, if it can execute.
 */
using DorvaLix.Core.ViewModels;
using DorvaLix.Xamarin.Forms.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Elravan.Mobile.View
{
    using View = Xamarin.Forms.View;

    /// <summary>
    /// Lets child elements written in XAML for this page be assigned to DialogContent directly.
    /// </summary>
    [ContentProperty("DialogContent")]
    public class DialogPage : ContentPage
    {
        #region Fields

        /// <summary>
        /// The change callback runs on every value change, so the layout is updated whenever
        /// DialogContent is reassigned, by code or by a binding.
        /// </summary>
        public static readonly BindableProperty DialogContentProperty = BindableProperty.Create(nameof(DialogContent), typeof(View), typeof(DialogPage), default(View), BindingMode.OneWay, null, DialogContent_Changed);

        #endregion

        #region Constructors

        /// <summary>
        /// When isModal is false no layout is built: LayoutGrid stays null and DialogContent is the
        /// page's content, with no title bar.
        /// </summary>
        public DialogPage(bool isModal = true)
        {
            if (isModal)
            {
                // iOS-only settings: present the page full screen and keep its content inside the
                // safe area.
                this.On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.FullScreen);
                this.On<iOS>().SetUseSafeArea(true);

                // The page draws its own title bar, so the navigation bar and back button are
                // hidden.
                Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
                Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

                var nav = new Styles.Navigation();
                // Merging makes the keyed lookups below, such as nav["NavBarLight"], resolve, and
                // exposes these styles to the hosted content.
                Resources.MergedDictionaries.Add(nav);

                var form = new Styles.Forms();
                Resources.MergedDictionaries.Add(form);

                // Row 0 sizes to the title bar; row 1 takes the remaining height and receives
                // DialogContent.
                LayoutGrid = new Grid() { ColumnSpacing = 0, RowSpacing = 0 };
                LayoutGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                LayoutGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });

                // Three columns: Cancel on the left, the title filling the middle, Save on the
                // right.
                var navGrid = new Grid() { ColumnSpacing = 5, Style = (Style)nav["NavBarLight"] };
                navGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                navGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                navGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

                var titleLabel = new Label() { Style = (Style)nav["NavBarTitleLight"] };
                // The path resolves against the inherited binding context, the bound view model,
                // not against the page itself.
                titleLabel.SetBinding(Label.TextProperty, nameof(Title));
                navGrid.Children.Add(titleLabel, 1, 0);

                var cancelTap = new TapBehavior();
                cancelTap.Tapped += CancelTap_Tapped;
                var cancelLabel = new Label() { Text = Properties.Resources.Cancel, Style = (Style)nav["NavBarCommandButton"] };
                cancelLabel.Behaviors.Add(cancelTap);
                navGrid.Children.Add(cancelLabel, 0, 0);

                var saveTap = new TapBehavior();
                saveTap.Tapped += SaveTap_Tapped;
                var saveLabel = new Label() { Text = Properties.Resources.Save, Style = (Style)nav["NavBarCommandButton"] };
                saveLabel.Behaviors.Add(saveTap);
                SaveButton = saveLabel;
                navGrid.Children.Add(SaveButton, 2, 0);

                LayoutGrid.Children.Add(navGrid, 0, 0);

                this.Content = LayoutGrid;
            }
        }

        #endregion

        #region Properties

        private Grid LayoutGrid { get; }
        protected Label SaveButton { get; }

        public View DialogContent
        {
            get => (View)GetValue(DialogContentProperty);
            set => SetValue(DialogContentProperty, value);
        }

        #endregion

        #region Methods

        private static void DialogContent_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            // A non-modal page has no grid and shows the content alone.
            if (bindable is DialogPage plain && plain.LayoutGrid == null)
                plain.Content = newValue as View;
            else if (bindable is DialogPage page)
            {
                // The old view is removed only if it is still in the grid, so the title bar row is
                // never touched.
                if (oldValue is View oldView && page.LayoutGrid.Children.Contains(oldView))
                {
                    page.LayoutGrid.Children.Remove(oldView);
                }

                if (newValue is View newView)
                {
                    page.LayoutGrid.Children.Add(newView, 0, 1);
                    // Content set after the context gets it here; later context changes are
                    // handled by OnBindingContextChanged.
                    newView.BindingContext = page.BindingContext;
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (DialogContent != null)
            {
                DialogContent.BindingContext = BindingContext;
            }
        }

        private void CancelTap_Tapped(object sender, System.EventArgs e)
        {
            // Nothing happens unless the context is an IViewModelItem whose CancelCommand can
            // execute with a null parameter.
            if (this.BindingContext is IViewModelItem item && item.CancelCommand.CanExecute(null))
            {
                item.CancelCommand.Execute(null);
            }
        }

        private void SaveTap_Tapped(object sender, System.EventArgs e)
        {
            if (this.BindingContext is IViewModelItem item && item.SaveCommand.CanExecute(null))
            {
                item.SaveCommand.Execute(null);
            }
        }

        #endregion
    }
}
