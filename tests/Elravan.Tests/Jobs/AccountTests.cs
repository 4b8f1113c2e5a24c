/*
 * Drives the account pages through AppSession against the class's server. It covers profile view
 * and edit, My Firm's users and its limit on users per volume, the agent's and the staff's
 * Provision Account paths, and About with its logs. Each test signs in on a new app in a new data
 * folder. Provision fires the listing action for the Firm id, Open goes through More, Fill types
 * field and text pairs, and Model reads the shown page's binding context, its cast failing when
 * another page is shown.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Elravan.API.Data.Tracking;
using Elravan.API.Models.Account;
using Elravan.Couchbase;
using Elravan.Couchbase.User;
using Elravan.Document.Interaction;
using Elravan.Mobile.ViewModel.Account;
using Elravan.Mobile.ViewModel.OfficeStaff;
using Elravan.Mobile.ViewModel.Private.BookHelpers;
using Elravan.Tests.Server;
using FormsPlatform;
using Xunit;
using MyFirmModel = Elravan.Mobile.ViewModel.Account.MyFirmModel;

namespace Elravan.Tests.Jobs
{
    /// <summary>
    /// ViewProfile and EditProfile, MyFirm, About, and the OfficeStaff pages (AccountDetails, SupplyEBook). The staff pages open from a
    /// listing's Provision Account action, run here with the firm's listing id of the data file.
    /// </summary>
    [Collection("Phone")]
    public class AccountTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// The firm's listing id, passed to the Provision Account action and also awaited as a
        /// synced card.
        /// </summary>
        static readonly Guid Firm = new Guid("30000000-0000-0000-0000-000000000001");
        readonly ServerFixture _server;

        public AccountTests(ServerFixture server) => _server = server;

        // The firm's listing arrives with the e-book's sync; My Firm reads the firm from it.
        void SignInToTheFirm()
        {
            AppSession.SignIn(_server);
            // RunUntil returns false if the card never arrives, so the test fails here rather than
            // later inside My Firm.
            Assert.True(Phone.RunUntil(() => Database.Current.GetCardAsync(Firm).Result != null, 20000));
        }

        static void Open(string item)
        {
            AppSession.Tap("More");
            AppSession.Tap(item);
        }

        static void Provision(string staffPage = null)
        {
            // The returned task is not awaited; Settle lets its work run before the next step.
            _ = ElementInteraction.DoAction(new ActionItem { ActionType = ActionTypes.SupplyEBook, ActionName = "Provision Account", Data = Firm });
            AppSession.Settle();
            // With no staff page named, the test stays on the page the action opened, which for an
            // agent is My Firm.
            if (staffPage != null)
                AppSession.Tap(staffPage);
        }

        static T Model<T>() => (T)Screen.CurrentPage.BindingContext;

        static void Fill(params string[] fieldsAndTexts)
        {
            // Arguments come as field and text pairs, so their count must be even; an odd count
            // throws on the last index.
            for (var i = 0; i < fieldsAndTexts.Length; i += 2)
                AppSession.Type(fieldsAndTexts[i], fieldsAndTexts[i + 1]);
        }

        [Fact]
        public void ProfileIsShownAndEdited()
        {
            AppSession.SignIn(_server);
            Open("Profile");
            Assert.Contains("Volume J (2022 Edition", Screen.Text());
            AppSession.Tap("Update Account Information");
            Fill("(enter your phone number)", "555-0142");
            AppSession.Tap("Save");
            Assert.Equal("Profile", Screen.CurrentPage.Title);
            Assert.Contains("Phone: 555-0142", Screen.Text());
        }

        [Fact]
        public void ProfileKeepsTheEmailWhenTakenOrNotChecked()
        {
            AppSession.SignIn(_server);
            Open("Profile");
            AppSession.Tap("Update Account Information");
            // An email already used by another account is refused with a message.
            Fill("enter your email address", AppSession.Staff);
            AppSession.Tap("Save");
            Assert.Contains("staff@example.com is already in use.", Screen.Text());

            var api = Mobile.Settings.ApiUrl;
            // The relative missing/ is appended to the API base, so the email check fails and the
            // page reports that it could not validate. The finally block restores the URL for the
            // rest of the test.
            Mobile.Settings.ApiUrl = new Uri(api, "missing/");
            try
            {
                Fill("enter your email address", "ann@example.com");
                AppSession.Tap("Save");
            }
            finally
            {
                Mobile.Settings.ApiUrl = api;
            }
            Assert.Contains("Unable to validate your new email address.", Screen.Text());
            // Neither failure changes the stored email.
            Assert.Equal(AppSession.Agent, Database.Current.User.Email);
        }

        [Fact]
        public void MyFirmAddsEditsAndDeletesAUser()
        {
            SignInToTheFirm();
            Open("My Firm");
            AppSession.Tap("Add User");
            Fill("enter your email address", "eve@example.com", "(enter your first name)", "Eve", "(enter your last name)", "Ray",
                "(enter password)", "eve123", "(confirm password)", "eve123");
            AppSession.Tap("Save");
            var eve = Model<MyFirmModel>().VolumeModel.Items.Single(u => u.Email == "eve@example.com");
            // A user added in My Firm is selected and given volume J at once.
            Assert.True(eve.IsSelected);
            Assert.Contains(eve.User.Volumes, v => v.Volume == "J");

            AppSession.Tap("Eve Ray");
            AppSession.Tap("Edit User");
            Fill("(enter your phone number)", "555-0155");
            AppSession.Tap("Save");
            Assert.Contains("555-0155", Screen.Text());

            AppSession.Tap("Eve Ray");
            AppSession.Tap("Delete User");
            AppSession.Tap("Yes");
            Assert.DoesNotContain("Eve Ray", Screen.Text());
            // Deleting the user leaves one selected user on the volume.
            Assert.Equal(1, Model<MyFirmModel>().VolumeModel.SelectedUserCount);
        }

        [Fact]
        public void MyFirmRefusesAUserPastTheVolumesUsers()
        {
            SignInToTheFirm();
            Open("My Firm");
            var editor = Model<MyFirmModel>().VolumeModel;
            editor.Quantity = 0;
            var user = new UserWrapper<UserVolume>(new User { RowId = Guid.NewGuid() });
            editor.Items.Add(user);
            // With Quantity 0, the editor turns the selection back off at once and adds no volume.
            // The message still allows 1 of the 2 users.
            user.IsSelected = true;
            Assert.False(user.IsSelected);
            Assert.Empty(user.User.Volumes);
            Assert.Contains("[off]", AppSession.Settle());
            Assert.Contains("Only 1 of the 2 users may have access to this volume.", Screen.Text());
        }

        [Fact]
        public void VolumeEditorAllowsTheUsersOfItsBooks()
        {
            SignInToTheFirm();
            Open("My Firm");
            var editor = Model<MyFirmModel>().VolumeModel;
            editor.Items.Add(new UserWrapper<UserVolume>(new User { RowId = Guid.NewGuid() }) { IsSelected = true });
            // Traced: with Quantity 0, the two selected users are too many; with Quantity 1, the
            // same two pass. The message counts all Items.
            editor.Quantity = 0;
            Assert.True(editor.HasTooManyUsers);
            Assert.False(editor.IsValid(out var results));
            Assert.Equal($"Only 1 of the {editor.Items.Count} users may have access to this volume.", results.Single().ErrorMessage);
            editor.Quantity = 1;
            Assert.True(editor.IsValid(out _));
        }

        [Fact]
        public void ProvisionForAnAgentOpensTheFirmAndOutlivesTheServerDatabase()
        {
            AppSession.SignIn(_server);
            var app = Database.Current;
            Provision();
            var firm = Model<MyFirmModel>();
            // For an agent, the action opens My Firm. That page reports the server database as
            // unreachable without staying busy, and works on the app's own Database.Current. After
            // Back, that database is still ready.
            Assert.Contains("could not be reached", Screen.Text());
            Assert.False(firm.IsDatabaseBusy);
            Assert.Same(app, firm.Manager);
            Assert.True(Screen.Back());
            AppSession.Settle();
            Assert.True(app.IsReady);
        }

        [Fact]
        public void AboutShowsTheVersionSyncAndLogsOnce()
        {
            AppSession.SignIn(_server);
            // One logged failure carries an exception and the other only a message; both must show
            // in About.
            Database.Current.Log.LogFailure(LogAreas.Initialize, "sync failed", new Exception("no server"));
            Database.Current.Log.LogFailure(LogAreas.eBook, "Nothing found.");
            Open("About");
            Assert.Contains("Data Synchronization Status", Screen.Text());
            Assert.Contains(Xamarin.Essentials.AppInfo.VersionString, Screen.Text());
            AppSession.Tap("Show Logs");
            AppSession.Tap("Show Logs");
            // Tapping Show Logs twice still lists the failure only once.
            Assert.Single(Regex.Matches(Screen.Text(), "sync failed"));
            Assert.Contains("Nothing found.", Screen.Text());
        }

        [Fact]
        public void StaffProvisionsTheAccountDetails()
        {
            AppSession.SignIn(_server, AppSession.Staff, AppSession.StaffPassword);
            Provision("Account Details");
            Assert.Contains("[Select a Volume: e-RED BOOK 2022]", Screen.Text());
            Assert.Contains("Ann Lee", Screen.Text());
            Fill("(enter the street address)", "2 Main St");
            AppSession.Tap("Save");
            Assert.Contains("Information Saved", Screen.Text());
            AppSession.Tap("Ok");
            Screen.Back();
            // Reopening Account Details shows the saved street address.
            Provision("Account Details");
            Assert.Contains("[(enter the street address): 2 Main St]", Screen.Text());
        }

        [Fact]
        public void StaffSuppliesAnEBookToANewUser()
        {
            AppSession.SignIn(_server, AppSession.Staff, AppSession.StaffPassword);
            Provision("Supply e-Book");
            Assert.Contains("Springfield, IL  62701", Screen.Text());
            // The picker text chooses a new user, and "true" checks the volume, which clears the
            // volume message.
            Fill("Select a User", "NONE OF THESE - ADD SOMEONE NEW", "User's Email Address", "cy@example.com",
                "User's First Name", "Cy", "User's Last Name", "Fox", "Select the volume(s)", "true");
            Assert.DoesNotContain("Please select at least one volume.", Screen.Text());
            AppSession.Tap("Save Changes and Provide");
            Fill("Please enter your password", "cy12", "Please confirm your password", "cy12");
            AppSession.Tap("Grant Instant Access");
            Assert.Contains("Verification Complete", Screen.Text());
            AppSession.Tap("OK");

            // The new user signs in with the password just granted and reaches the Volume J
            // search.
            AppSession.SignIn(_server, "cy@example.com", "cy12");
            Assert.Contains("[Search Volume J]", Screen.Text());
        }

        [Fact]
        public void SupplyReportsSaveAndVerifyErrors()
        {
            AppSession.SignIn(_server, AppSession.Staff, AppSession.StaffPassword);
            Provision("Supply e-Book");
            Fill("Select a User", "NONE OF THESE - ADD SOMEONE NEW", "User's Email Address", AppSession.Staff,
                "User's First Name", "Sam", "User's Last Name", "Office", "Select the volume(s)", "true");
            AppSession.Tap("Save Changes and Provide");
            Assert.Contains("staff@example.com belongs to another firm.", Screen.Text());
            // After the other-firm refusal, No leaves the supply without verification.
            AppSession.Tap("No");
            var supply = Model<SupplyEBookModel>();
            Assert.False(supply.NeedsVerification);

            Fill("Select a User", AppSession.Agent);
            AppSession.Tap("Save Changes and Provide");
            Assert.True(supply.NeedsVerification);
            AppSession.Tap("Grant Instant Access");
            // No password was typed, so Grant Instant Access stops at the 4-character minimum.
            // After OK, the model is idle and Verify can run again.
            Assert.Contains("Please enter a password at least 4 characters long.", Screen.Text());
            AppSession.Tap("OK");
            Assert.False(supply.IsBusy);
            Assert.True(supply.VerifyCommand.CanExecute(null));
        }
    }
}
