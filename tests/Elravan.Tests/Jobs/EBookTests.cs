/*
 * Drives the signed-in app through its e-book screens and checks what each screen shows, draws or
 * hands to the device. Each test signs in first, then taps or types by visible text. Open waits
 * for a results page to finish laying out, and Listings then reads that page's document as text.
 * Dialing, mail and opened links are written to the StringWriter that the constructor installs as
 * Launcher.Log, and tests compare its lines after each action. Back, Touch and AssertAdDrawn
 * bundle the steps that recur: navigate, settle and check.
 */
using System.IO;
using System.Linq;
using Elravan.Mobile.View.Private;
using Elravan.Mobile.View.Private.Accounting;
using Elravan.Mobile.View.Private.BookHelpers;
using Elravan.Mobile.ViewModel.Private;
using Elravan.Tests.Server;
using ElravanMobileHost;
using FormsPlatform;
using SkiaSharp;
using Xamarin.Essentials;
using Xunit;

namespace Elravan.Tests.Jobs
{
    /// <summary>
    /// The e-book pages on the volume the server's data file syncs to a new phone: EBook's search,
    /// EBookContents, EBookResultsList, EBookResultsPdf, actions on a listing and a city, rotating ads, MyAds.
    /// </summary>
    [Collection("Phone")]
    public class EBookTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture _server;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with an empty log.
        /// </summary>
        readonly StringWriter _log = new StringWriter();

        public EBookTests(ServerFixture server)
        {
            _server = server;
            // Launcher.Log is static, so this replaces the writer of any earlier test. The "Phone"
            // collection keeps these tests from running in parallel and overwriting each other's
            // writer.
            Launcher.Log = _log;
        }

        /// <summary>Taps what opens a result page and waits until it has laid out its pages or given up.</summary>
        static void Open(string text)
        {
            AppSession.Tap(text);
            // The condition reads Screen.CurrentPage again on each round. The loop ends at once if
            // the tap led to a page without an EBookResultsModel. Otherwise it ends when the model
            // has laid out its pages (IsActivated), when it offers another search
            // (CanSearchAgain), or after 200 rounds.
            for (int i = 0; i < 200 && Screen.CurrentPage.BindingContext is EBookResultsModel m && !m.IsActivated && !m.CanSearchAgain; i++)
                Phone.Settle(50, 100);
            // This final settle runs however the loop ended, including when it reached its
            // 200-round cap.
            AppSession.Settle();
        }

        static void Back()
        {
            // A false result means there was no page to go back to, and the test fails here rather
            // than at a later assertion.
            Assert.True(Screen.Back());
            AppSession.Settle();
        }

        /// <summary>
        /// The cast throws if the current page is not bound to an EBookResultsModel, so use this
        /// only after Open has reached a results page.
        /// </summary>
        static Elravan.Document.Document Results() => ((EBookResultsModel)Screen.CurrentPage.BindingContext).Document;

        /// <summary>
        /// Each page's own elements come before its columns' elements, and string.Join uses each
        /// element's ToString. Assertions therefore match on element text, and StartsWith checks
        /// the first element of the first page.
        /// </summary>
        static string Listings() => string.Join("|", Results().Pages.Cast<Elravan.Document.Page>()
            .SelectMany(p => p.Elements.Cast<object>().Concat(p.Columns.SelectMany(c => c.Elements))));

        /// <summary>The listing's ad (the data file's half-green pixel) fills its box on the drawn page.</summary>
        static void AssertAdDrawn()
        {
            // Saves the drawn screen to a temporary PNG and decodes it with SkiaSharp. The test
            // then samples pixel (50, 120), which must lie inside the ad box. It needs full green
            // with red and blue both below 0xC0.
            var file = Path.GetTempFileName();
            Assert.True(Program.SavePng(file));
            using var bitmap = SKBitmap.Decode(file);
            var c = bitmap.GetPixel(50, 120);
            Assert.True(c.Green == 0xFF && c.Red < 0xC0 && c.Blue < 0xC0, c.ToString());
        }

        /// <summary>
        /// Taps a point on the drawn page and settles so that the point's action menu appears. It
        /// then opens the named action through Open, so a results page that the action leads to is
        /// laid out before the caller asserts.
        /// </summary>
        void Touch(float x, float y, string action)
        {
            Assert.True(Program.Touch(x, y));
            AppSession.Settle();
            Open(action);
        }

        [Fact]
        public void SearchDrawsTheFoundListingWithItsAd()
        {
            AppSession.SignIn(_server);
            AppSession.Type("name of the firm", "Lee");
            Open("Search Volume J");
            Assert.IsType<EBookResults>(Screen.CurrentPage);
            Assert.Contains("Lee Funeral Home", Listings());
            Assert.DoesNotContain("Capitol Chapel", Listings());
            AssertAdDrawn();

            // The second search uses a name that matches nothing. The results model reports
            // "Nothing found." and offers a new search instead of laying out pages.
            Back();
            AppSession.Type("name of the firm", "Zzz");
            Open("Search Volume J");
            Assert.Equal("Nothing found.", ((EBookResultsModel)Screen.CurrentPage.BindingContext).BusyMessage);
            Assert.Contains("[Search Again]", Screen.Text());
            // The search is also written to the database log, phrased as the volume, the field and
            // the typed text.
            Assert.Contains(Elravan.Couchbase.Database.Current.Log.GetLogEntries(true), l => l.Data == "USA Funeral Homes and Card Name contains Lee (or similar)");

            Back();
            // An empty firm name is rejected as not specific enough.
            AppSession.Type("name of the firm", "");
            Open("Search Volume J");
            Assert.Contains("Your search is not specific enough.", Screen.Text());
        }

        [Fact]
        public void ContentsLeadToTheirResultsAndPdf()
        {
            AppSession.SignIn(_server);
            AppSession.Tap("Table of Contents");
            Open("Illinois");
            Assert.Contains("Sangamon County Clerk", Listings());
            Back();
            Open("Funeral Homes");
            Assert.Contains("Decatur Memorial", Listings());
            Back();
            AppSession.Tap("State laws");
            Assert.IsType<EBookResultsPdf>(Screen.CurrentPage);
            Assert.Contains("Page 1 of 1", AppSession.Settle());
        }

        [Fact]
        public void ListLoadsAndActsOnItsListing()
        {
            AppSession.SignIn(_server);
            ((EBookSearchModel)Screen.CurrentPage.BindingContext).SelectedFormat = Elravan.API.EBook.BookFormats.List;
            AppSession.Type("city name", "Spring");
            Open("Search Volume J");
            Assert.IsType<EBookResultsList>(Screen.CurrentPage);
            var text = Screen.Text();
            Assert.True(text.IndexOf("Capitol Chapel") < text.IndexOf("Lee Funeral Home"), text);
            Assert.Contains("FAX 217-555-0101", text);
            AppSession.Tap("Call");
            // Only one entry has been logged so far, so the whole trimmed log equals that one
            // line.
            Assert.Equal("[dial] 217-555-0199", _log.ToString().Trim());
            ((EBookResultsListModel)Screen.CurrentPage.BindingContext).Items[0].TappedCommand.Execute(null);
            AppSession.Settle();
            AppSession.Tap("View / Edit Notes");
            Assert.Equal("Capitol Chapel", Screen.CurrentPage.Title);
        }

        [Fact]
        public void ListingAndCityActionsReachTheirTargets()
        {
            AppSession.SignIn(_server);
            AppSession.Type("name of the firm", "Lee");
            Open("Search Volume J");
            // The page instance is kept so that the test can later check that backing out of every
            // action returns to this same page.
            var results = Screen.CurrentPage;
            foreach (var action in new[] { "Call", "Email", "Visit", "Map" })
                Touch(40, 65, action);
            // The four actions each add one log line, in the order they ran. Splitting on the
            // writer's own NewLine yields them as an array.
            Assert.Equal(new[] { "[dial] 217-555-0100", "[email] to: agent@example.com; subject: ; body: ", "[open] http://www.lee.example/",
                "[open] geo:0,0?q=1+Main+St%0ASpringfield%2C+IL++62701" }, _log.ToString().Trim().Split(_log.NewLine));
            // The data file has the listing among the agent's favourites already.
            Touch(40, 65, "Add to Favorites");
            Assert.Contains("Your favorite was NOT added.", Screen.Text());
            AppSession.Tap("Close");
            Touch(40, 65, "Notes");
            Assert.Equal("Lee Funeral Home", Screen.CurrentPage.Title);
            Back();
            Touch(40, 65, "Create Invoice");
            Assert.IsType<InvoiceEditor>(Screen.CurrentPage);
            Back();
            Touch(40, 65, "Provision Account");
            Assert.Equal("My Firm", Screen.CurrentPage.Title);
            Back();
            Assert.Same(results, Screen.CurrentPage);

            // The point (15, 45) falls on the city heading, whose Map action queries the city and
            // state. EndsWith is used because the listing's entries are still in the log.
            Touch(15, 45, "Map");
            Assert.EndsWith("[open] geo:0,0?q=Springfield%2C+Illinois%2C+United+States", _log.ToString().Trim());
            Touch(15, 45, "View Airport");
            Assert.Contains("SPI", Screen.Text());
            Back();
            Touch(15, 45, "View Newspaper");
            Assert.IsType<NewspapersForState>(Screen.CurrentPage);
            Assert.DoesNotContain("Decatur Herald", Listings());
            // Toggle widens the newspaper list, so after it the first element is a group heading.
            Open("Toggle");
            Assert.Contains("Decatur Herald", Listings());
            Assert.StartsWith("Group:", Listings());
        }

        [Fact]
        public void RotatingAdLinksOutAndMyAdsShowTheFirmsAd()
        {
            AppSession.SignIn(_server);
            AppSession.Tap("Table of Contents");
            AppSession.Tap("Search");
            // The page's "Ads" view holds exactly one rotating ad, and tapping its image opens
            // that ad's link in the browser.
            Assert.Single(((RotatingAdsModel)((Xamarin.Forms.View)Screen.CurrentPage.FindByName("Ads")).BindingContext).Items);
            AppSession.Tap("image");
            Assert.Equal("[browser] https://www.example.com/", _log.ToString().Trim());

            AppSession.Tap("More");
            AppSession.Tap("My Ads");
            Open("View My Ads");
            Assert.Equal("My Ads (for Proofing ONLY)", Screen.CurrentPage.Title);
            Assert.Contains("Lee Funeral Home", Listings());
            AssertAdDrawn();
        }
    }
}
