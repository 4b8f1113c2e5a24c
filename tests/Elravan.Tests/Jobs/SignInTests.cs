/*
 * Covers the sign-in page's paths and what each leaves in Settings and the local databases. The
 * paths are a sign-in with volume install, validation errors, the password request, a user held
 * for lacking the current volume, account creation, and replication across app sleep and resume.
 * Tests either begin signed in through SignIn or at the sign-in page through Start, both from the
 * statically imported AppSession, then drive the screens by visible text. Syncing is the shared
 * check that a database's replicator exists and has not stopped.
 */
using System;
using System.IO;
using System.Linq;
using Couchbase.Lite.Sync;
using Elravan.Couchbase;
using Elravan.Mobile;
using Elravan.Mobile.View.Init;
using Elravan.Mobile.View.Public;
using Elravan.Mobile.ViewModel.Account;
using Elravan.Mobile.ViewModel.Public;
using Elravan.Tests.Server;
using FormsPlatform;
using Xunit;
using static Elravan.Tests.Jobs.AppSession;

namespace Elravan.Tests.Jobs
{
    /// <summary>LoginModel's sign-in and password request, CreateAccount, NeedsCurrentVolume, the volume install, sign out, App sleep and resume.</summary>
    [Collection("Phone")]
    public class SignInTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture _server;
        public SignInTests(ServerFixture server) => _server = server;

        /// <summary>
        /// A database without a replicator counts as not syncing, as does one whose replicator has
        /// stopped.
        /// </summary>
        static bool Syncing(DorvaLix.Couchbase.DatabaseBase d) =>
            d.Replicator != null && d.Replicator.Status.Activity != ReplicatorActivityLevel.Stopped;

        [Fact]
        public void SignInInstallsTheVolumeThenSignOutAndInAgainReopensTheUserData()
        {
            SignIn(_server);
            Assert.Contains("Search RED BOOK", Screen.Text());
            // A completed install clears the download flag, records volume J as in use, and leaves
            // the e-book database folder under EBookPath.
            Assert.False(Settings.VolumeNeedsDownload);
            Assert.Equal('J', Settings.VolumeInUse);
            Assert.True(Directory.Exists(Path.Combine(Settings.EBookPath, Database.Current.EBookCB.DatabaseName + ".cblite2")));

            Tap("More");
            Tap("Sign out");
            // Sign out returns to the sign-in page, clears the user id and stops the core
            // database's replication.
            Assert.IsType<Frame>(Screen.CurrentPage);
            Assert.Equal(Guid.Empty, Settings.UserId);
            Assert.False(Syncing(Database.Current.CoreCB));

            Type("enter your email address", Agent);
            Type("enter your password", AgentPassword);
            Tap("Sign In");
            Assert.Contains("Search RED BOOK", Screen.Text());
            // Signing in again reopens the core database and restarts its replication.
            Assert.True(Database.Current.CoreCB.IsDatabaseOpen);
            Assert.True(Syncing(Database.Current.CoreCB));
        }

        [Fact]
        public void SignInShowsItsErrorsAndAllowsARetry()
        {
            Start(_server);
            Tap("Sign In");
            // Signing in with no email shows this error, which Close dismisses.
            Assert.Contains("Email address is required.", Screen.Text());
            Tap("Close");

            Type("enter your email address", Agent);
            Type("enter your password", "wrong1");
            Tap("Sign In");
            // A wrong password keeps the app on the sign-in page, so a retry with the right
            // password can follow on the same page.
            Assert.Contains("The email or password is not correct.", Screen.Text());
            Assert.IsType<Frame>(Screen.CurrentPage);

            Type("enter your password", AgentPassword);
            Tap("Sign In");
            // The sample agent's user id is stored once sign-in succeeds.
            Assert.Equal(new Guid("20000000-0000-0000-0000-000000000001"), Settings.UserId);
        }

        [Fact]
        public void RequestPasswordAsksForTheEmailFirst()
        {
            Start(_server);
            // Asking for the password email with no address entered first asks for the address.
            Tap("Check your inbox");
            Assert.Contains("Please enter your e-RED BOOK account email address.", Screen.Text());
            Tap("OK");
            Type("enter your email address", Agent);
            Tap("Check your inbox");
            Assert.Contains("Please check your email for further instructions.", Screen.Text());
            Tap("OK");
        }

        [Fact]
        public void UserWithoutTheVolumeIsHeldThenSignsOut()
        {
            SignIn(_server, "novolume@example.com", "novol123");
            // A user without the current volume is held on NeedsCurrentVolume, and Attempt Access
            // keeps them there.
            Assert.IsType<NeedsCurrentVolume>(Screen.CurrentPage);
            Assert.Contains("Email: novolume@example.com", Screen.Text());
            Tap("Attempt Access");
            Assert.IsType<NeedsCurrentVolume>(Screen.CurrentPage);

            Tap("Sign Out");
            Assert.IsType<Frame>(Screen.CurrentPage);
            Assert.Equal(Guid.Empty, Settings.UserId);
            // Signing out from the hold page also clears the current user.
            Assert.Null(Database.Current.User);
        }

        [Fact]
        public void CreateAccountFromTheSignInPageJoinsAFirm()
        {
            // The test uses one fixed address, so the second Create Account below finds it already
            // taken.
            const string email = "joiner11@example.com";
            Start(_server);
            ((LoginModel)Screen.CurrentPage.BindingContext).CreateAccountCommand.Execute(null);
            Settle();
            Assert.Contains("Let's Begin", Screen.Text());
            Type("enter your email address", email);
            Tap("I Want to Join an Existing Firm");
            var model = (CreateAccountModel)Screen.CurrentPage.BindingContext;
            // Running the join command loads the professional roles. The next assertion checks
            // that no role appears twice.
            model.EmailExistsJoinExistingCompanyCommand.Execute(null);
            Settle();
            Assert.Equal(model.UserTypes.Select(t => t.RowId).Distinct().Count(), model.UserTypes.Count);

            Type("(enter your first name)", "Jo");
            Type("(enter your last name)", "Iner");
            Type("(enter your phone number)", "555-0111");
            Type("enter your password", "join11");
            Type("(confirm your password)", "join11");
            Type("(select your professional role)", "Agent");
            // Settle returns the screen's text, which should no longer ask for a role once one is
            // chosen.
            Assert.DoesNotContain("Please select a Professional role", Settle());
            Type("(your company administrator's email)", Agent);
            Tap("Create Account");
            // The first attempt finishes, leaving the model not busy and holding the new account's
            // email.
            Assert.False(model.IsBusy, Screen.Text());
            Assert.Equal(email, model.Item?.Email);
            // A second attempt with the same email reports that it already exists and also leaves
            // the model not busy.
            Tap("Create Account");
            Assert.Contains("The email " + email + " is already in our system.", Screen.Text());
            Assert.False(model.IsBusy);
        }

        [Fact]
        public void ResumeRestartsEveryReplicatorStoppedOnSleep()
        {
            var app = SignIn(_server);
            var db = Database.Current;
            Assert.True(Syncing(db.EBookCB) && Syncing(db.LogCB));
            // Sleep stops the e-book and log replicators but leaves the core database syncing.
            app.SendSleep();
            Settle();
            Assert.False(Syncing(db.EBookCB) || Syncing(db.LogCB));
            Assert.True(Syncing(db.CoreCB));

            // Resume restarts the two stopped replicators while the core one keeps running.
            app.SendResume();
            Settle();
            Assert.True(Syncing(db.EBookCB) && Syncing(db.LogCB) && Syncing(db.CoreCB));
        }
    }
}
