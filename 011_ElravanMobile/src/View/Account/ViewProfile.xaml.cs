/*
 * Shows the current user's profile by binding a view model whose Item follows the database's
 * current user. The page subscribes to the database UserChanged event only while visible, so each
 * appearance adds one handler and each disappearance removes it.
 */
using Elravan.Mobile.ViewModel.Account;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewProfile : CustomContentPage
    {
        #region Private Variables


        /// <summary>
        /// Created once per page and kept as BindingContext; only its Item is swapped when the user
        /// changes.
        /// </summary>
        private readonly ViewProfileModel _model;


        #endregion

        #region Constructors

        public ViewProfile()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _model = new ViewProfileModel();
            BindingContext = _model;
        }

        #endregion

        #region Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing before reading User means a change arriving right after the read still
            // reaches the view model.
            Elravan.Couchbase.Database.Current.UserChanged += Current_UserChanged;
            _model.Item = Elravan.Couchbase.Database.Current.User;
            SetBackButton(true);
        }

        private void Current_UserChanged(object sender, Elravan.Couchbase.UserChangedEventArgs e)
        {
            _model.Item = e.User;
        }

        protected override void OnDisappearing()
        {
            // Removing the handler here stops a static event source from keeping the hidden page
            // alive, and prevents duplicate handlers when the page appears again.
            Elravan.Couchbase.Database.Current.UserChanged -= Current_UserChanged;
            base.OnDisappearing();
        }


        #endregion


    }
}
