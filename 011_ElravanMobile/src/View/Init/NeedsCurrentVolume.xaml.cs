using System;
using DorvaLix.Core;
using Elravan.API.Data.User;
using Elravan.API.ServiceLayer;
using Elravan.Couchbase;
using Elravan.Couchbase.User;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Init
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NeedsCurrentVolume : CustomContentPage
	{
		public NeedsCurrentVolume()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, true);
			NavigationPage.SetHasBackButton(this, false);

			VolumeTitle.Text = Elravan.Document.Document.BookTitle(Database.CurrentVolume);
			VolumeMessage.Html = Properties.Resources.NeedVolume_Message;

			// Copied from settings so the local user lookup in OnAppearing reads the signed-in
			// member.
			Database.Current.UserId = Settings.UserId;
		}

		/// <summary>
		/// Runs as async void, so nothing awaits it; every failure is caught below and shown on the
		/// page.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();

			try
			{
				// Attempt to get user from database (should always be there since we need to access it)
				User user = Database.Current.User as User;

				// If it is not, get it from api
				if (user == null)
				{
					MemberHttpClient httpClient = new MemberHttpClient(Settings.ApiUrl.AbsoluteUri, App.Client);

					UserRequest request = new UserRequest { UserId = Database.Current.UserId, Token = "YOUR-API-TOKEN" };
					var response = await httpClient.GetUser<User>(request);

					// Any other response code throws, and the catch below shows code and message
					// in InfoLabel.
					if (response.ResponseCode == DorvaLix.CMS.API.ApiResonseCode.OK)
					{
						user = response.User;
						// Kept in local storage so later visits can find the user without the
						// online service.
						await Database.Current.SetUserAsync(response.User, true);
					}
					else
						throw new Exception($"{response.ResponseCode}: {response.Error?.Message ?? response.Message}");
				}

				// Create the StringBuilder to display
				var builder = new System.Text.StringBuilder();

				// Ensure we have the user
				if (user == null)
					builder.Append("** USER MISSING **");
				else
				{
					// Attempt to validate the current volume
					UserVolume volume = user.HasVolume(Database.CurrentVolume[0]);

					// Create the view with the available data 
					builder.Append($"Email: {user.Email}");
					builder.AppendLine();					
					builder.AppendToken(user.FullName(), Environment.NewLine);
					builder.AppendToken(user.CompanyName, Environment.NewLine);

					// If a volume was found, set the content to the new main page
					if (volume != null)
						((App)App.Current).SetMainPage();
				}

				// Reached whether or not a volume was found, so the details are shown even if the
				// main page stays.
				InfoLabel.Text = builder.ToString();
			}
			catch (Exception ex)
			{
				InfoLabel.Text = $"Information: {ex.Message}{Environment.NewLine}{ex.StackTrace}";
			}
		}

		private void AttemptAccess_OnClicked(object sender, EventArgs e)
		{
			// With no stored user, the saved id is cleared to Guid.Empty before reopening the main
			// page.
			if (Database.Current.User == null)
				Settings.UserId = Guid.Empty;
			((App)App.Current).SetMainPage();
		}

		private async void SignOut_OnClicked(object sender, EventArgs e)
		{
			// As More's Sign out: the user and the stored id are cleared, the databases closed,
			// then the sign-in page is shown.
			await Database.Current.SetUserAsync(null, true);
			Settings.UserId = Guid.Empty;
			await Database.Current.CloseAndStopSync();
			((App)App.Current).SetMainPage();
		}
	}
}
