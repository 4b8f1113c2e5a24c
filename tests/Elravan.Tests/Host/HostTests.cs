/*
 * Tests the mobile host's Program.Prepare and the app's start and page routing. Prepare takes a
 * data folder and an optional server URL, and settings stay with the folder: a new folder starts
 * from defaults, and returning to the old one restores them. SetMainPage chooses the sign-in Frame
 * when there is no user and NeedsCurrentVolume for a user without the current volume. It chooses
 * Init while the volume needs download, and MainShell once the volume is in use.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DorvaLix.Xamarin.Forms.UI;
using Elravan.Couchbase;
using Elravan.Mobile;
using Elravan.Mobile.View.Init;
using Elravan.Mobile.View.Private;
using ElravanMobileHost;
using FormsPlatform;
using Xamarin.Forms;
using Xunit;

namespace Elravan.Tests.Host
{
    [Collection("Phone")]
    public class HostTests
    {
        /// <summary>
        /// Each call gives an empty folder, so no earlier test's settings carry over.
        /// </summary>
        static string NewFolder() => Directory.CreateTempSubdirectory("host").FullName;

        [Fact]
        public void AppStartsWithTheSplashThenTheSignInPage()
        {
            Program.Prepare(NewFolder(), null);
            var app = new Mobile.App();
            Phone.Pump();
            var splash = Assert.IsType<StartupPage>(Screen.CurrentPage);
            var image = ((Layout<Xamarin.Forms.View>)splash.Content).Children.OfType<ResourceImage>().Single();
            // Reading the stream shows that the splash image's resource is found.
            Assert.NotNull(((StreamImageSource)image.Source).Stream(CancellationToken.None).Result);

            // Application.SendStart runs the app's OnStart, which moves the app past the splash.
            app.SendStart();
            Phone.Pump();
            Assert.IsType<Mobile.View.Public.Frame>(Screen.CurrentPage);
            Assert.True(Screen.Type("enter your email address", "agent@example.com"));
            Assert.True(Screen.Type("enter your password", "agent123"));
            Assert.Contains("[Sign In]", Screen.Text());
        }

        [Fact]
        public void PreferencesAndServerStayWithTheDataFolder()
        {
            var data = NewFolder();
            Program.Prepare(data, "http://127.0.0.1:5999");
            var user = Guid.NewGuid();
            Settings.UserId = user;
            Settings.VolumeNeedsDownload = false;
            // The database address is the server URL with http replaced by ws, keeping the same
            // host and port.
            Assert.Equal("ws://127.0.0.1:5999", Settings.DatabaseServerAddress);

            Program.Prepare(NewFolder(), null);
            Assert.Equal(Guid.Empty, Settings.UserId);
            Assert.True(Settings.VolumeNeedsDownload);
            Assert.Equal("https://api.listings.example/", Settings.ApiUrl.ToString());

            Program.Prepare(data, null);
            Assert.Equal(user, Settings.UserId);
            Assert.False(Settings.VolumeNeedsDownload);
            // The stored URL comes back with a trailing slash, since Uri writes an empty path as
            // /.
            Assert.Equal("http://127.0.0.1:5999/", Settings.ApiUrl.ToString());
        }

        [Fact]
        public void SetMainPageRoutesBySignInThenVolumeThenDownload()
        {
            Program.Prepare(NewFolder(), null);
            var app = new Mobile.App();
            // MainPage may be wrapped in a NavigationPage, so the root page is the one compared.
            Page Root() => app.MainPage is NavigationPage n ? n.RootPage : app.MainPage;

            app.SetMainPage();
            Assert.IsType<Mobile.View.Public.Frame>(Root());

            var user = new Elravan.Couchbase.User.User { RowId = Guid.NewGuid() };
            Settings.UserId = user.RowId;
            Database.Current.SetUserAsync(user, false).Wait();
            app.SetMainPage();
            Assert.IsType<NeedsCurrentVolume>(Root());

            user.AddUpdateVolume(Database.Current.CurrentVolumeLetter, 1, user.RowId);
            app.SetMainPage();
            Assert.IsType<Init>(Root());

            Settings.VolumeNeedsDownload = false;
            // Both settings are needed: while VolumeNeedsDownload is true, the route stops at
            // Init.
            Settings.VolumeInUse = Database.CurrentVolume[0];
            app.SetMainPage();
            Assert.IsType<MainShell>(Root());
        }
    }
}
