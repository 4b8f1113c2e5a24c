/*
 * Drives the sign-in screen: it validates the email and password against their data annotations,
 * authenticates with the membership API and, on success, stores the user and rebuilds the main
 * page. Connectivity change events keep IsConnected current, and sign-in refuses to run when it is
 * false. The model also sends password-reset requests and opens the create-account page.
 */
using DorvaLix.Core.ViewModels;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.API.ServiceLayer;
using Elravan.Mobile.Properties;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elravan.Mobile.ViewModel.Public
{
    public class LoginModel : ViewModelBase
    {
        private string _email;
        private string _password;
        /// <summary>
        /// Ignores repeat sign-in taps while one is in progress; the finally block clears it.
        /// </summary>
        private bool _isInSignin;

        public LoginModel()
        {
            NeedsConnectivity = true;
            // The model starts out assuming a connection, and only the connectivity event changes
            // this.
            IsConnected = true;

            SigninCommand = new Command(async () => await Signin());
            PasswordCommand = new Command(async () => await DoPassword());
            CreateAccountCommand = new Command(async () => await DoCreateAccount());

            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e) => IsConnected = App.IsConnected(e.NetworkAccess);

        /// <summary>
        /// These attributes drive Validate(). For example, "ab" fails the minimum length of 3.
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "Email address is required.")]
        [EmailAddress(ErrorMessage = "Please enter a valid email address")]
        [StringLength(256, MinimumLength = 3, ErrorMessage = "Please enter a valid email address")]
        [Display(Name = "Email Address", Prompt = "enter your email address")]
        public string Email { get => _email; set => SetProperty(ref _email, value); }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Password is required.")]
        [StringLength(50, MinimumLength = 4, ErrorMessage = "Enter a valid password at least 4 characters long")]
        [DataType(DataType.Password)]
        [Display(Name = "Enter Password", Prompt = "enter your password")]
        public string Password { get => _password; set => SetProperty(ref _password, value); }

        public Command SigninCommand { get; }

        private async Task Signin()
        {
            if (_isInSignin) return;

            // Validate returns null when every rule passes; otherwise the messages are shown on
            // the main thread and sign-in stops.
            var messages = Validate();

            if (messages != null)
            {
                var md = new MessageDisplay();
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await md.DisplayValidationResults(messages));
                return;
            }

            try
            {
                _isInSignin = true;
                // When offline, this throws into the catch block, so the message appears as
                // BusyMessage and the finally block still runs.
                if (!IsConnected) throw new Exception(Resources.NoInternet);
                CanRetry = false;
                IsBusy = true;
                BusyMessage = "Authenticating...";
                var api = new MemberHttpClient(Settings.ApiUrl.OriginalString, App.Client);
                var request = new MembershipAuthRequest() { Version = ApiVersions.VolI_2021, Email = Email, Password = Password };
                var r = await api.Authorize<Couchbase.User.User, Couchbase.Data.Directory>(request);

                if (r.ResponseCode == DorvaLix.CMS.API.ApiResonseCode.OK)
                {
                    IsBusy = false;
                    BusyMessage = null;
                    CanRetry = false;
                    var user = r.UserCB;

                    // An OK response with no user is treated as bad credentials.
                    if (user == null)
                    {
                        CanRetry = true;
                        this.BusyMessage = Resources.Login_InvalidCredentials;
                        return;
                    }

                    // When the device already holds data for a different firm, local user data is
                    // deleted before the new user is stored. An error from the deletion is
                    // swallowed, so sign-in continues.
                    if (Couchbase.Database.Current.FirmId != Guid.Empty && Couchbase.Database.Current.FirmId != user.FirmGuid)
                        try { await Couchbase.Database.Current.DeleteUserData(); } catch { }

                    Settings.UserId = user.RowId;
                    await Couchbase.Database.Current.SetUserAsync(user, true);

                    // Refresh key main page elements
                    ((App)App.Current).SetMainPage();
                }
                else
                {
                    // For any other response code, the server's message is shown and retry is
                    // allowed.
                    BusyMessage = r.Message;
                    CanRetry = true;
                }
            }
            catch (Exception exS)
            {
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.BusyMessage = exS.Message;
                });
            }
            finally
            {
                // Runs on every path, including the early returns inside the try block.
                Couchbase.Database.Current.CloseForServer();
                IsBusy = false;
                _isInSignin = false;
            }
        }

        public Command PasswordCommand { get; }

        private async Task DoPassword()
        {
            try
            {
                // Checks only the Email property; any message means the address is missing or
                // invalid.
                var em = Validate("Email");
                if (em?.Count > 0)
                {
                    await App.Current.MainPage.DisplayAlert("Password Request", "Please enter your e-RED BOOK account email address.", "OK");
                    return;
                }

                await Couchbase.Database.Current.Core.RequestPassword(this.Email, Settings.ApiUrl);
                await App.Current.MainPage.DisplayAlert("Password Request", "Please check your email for further instructions.", "OK");
            }
            catch (Exception exDO)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => this.BusyMessage = exDO.Message);
            }
        }

        public Command CreateAccountCommand { get; }

        private async Task DoCreateAccount()
            => await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new View.Public.CreateAccount());
    }
}
