/*
 * Tests the application's data services end to end on a local database in a fresh temporary
 * folder. OpenAsync creates the Database, opens it, saves a user who belongs to one firm and signs
 * that user in; Dispose closes the database and deletes the folder. Each test writes documents
 * through the CoreCB or EBookCB stores and reads them back through the Core, EBook and Log
 * services. The checks cover firm scoping, search text, ordering, paging, status filters, and the
 * side effects of sign-in, deletion and message logging. Documents of another firm, card or state
 * are saved alongside, so each query is shown to leave them out.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Elravan.API.Data;
using Elravan.API.Data.Accounting;
using Elravan.API.Data.Communication;
using Elravan.API.Data.Tracking;
using Elravan.API.Search;
using Elravan.Couchbase;
using Elravan.Couchbase.Accounting;
using Elravan.Couchbase.Data;
using Xunit;
using User = Elravan.Couchbase.User.User;
using Directory = Elravan.Couchbase.Data.Directory;
using SearchOptions = Elravan.Couchbase.EBook.SearchOptions;

namespace Elravan.Tests.Data
{
    // The data layer in mobile mode on the Couchbase.Lite stand-in, with a signed-in user of one firm.
    public class DataTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder and firm id, so documents from different tests
        /// never mix.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "eldata-" + Guid.NewGuid());
        private readonly Guid _firm = Guid.NewGuid();
        /// <summary>
        /// Kept in a field so Dispose can close whichever database the test opened.
        /// </summary>
        private Database _db;

        private async Task<Database> OpenAsync(bool withFirm = true)
        {
            // The positional constructor arguments are used as they stand. UserId is set before
            // opening and reused as the saved user's RowId, so the signed-in user matches the
            // database's own id.
            _db = new Database("http://localhost:4984/", false, true, false, false, 'J', true, true) { UserId = Guid.NewGuid() };
            var userId = _db.UserId;
            await _db.OpenAsync(_dir);
            // The user is saved and then signed in. Its FirmGuid is the firm that every
            // firm-scoped query below uses.
            var user = new User { RowId = userId, UserName = "ann", Email = "Ann@Firm.test", FirmGuid = withFirm ? _firm : null };
            await _db.CoreCB.SaveUserAsync(user);
            await _db.SetUserAsync(user, false);
            return _db;
        }

        public void Dispose()
        {
            // Dispose here is synchronous, so closing is waited on before the folder is deleted.
            _db?.CloseAsync().GetAwaiter().GetResult();
            if (System.IO.Directory.Exists(_dir))
                System.IO.Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Each card gets a new RowId and GroupGuid and belongs to the test's firm.
        /// </summary>
        private UserCard Card(string name) => new UserCard { RowId = Guid.NewGuid(), OwnerFirmGuid = _firm, GroupGuid = Guid.NewGuid(), CardName = name };

        [Fact]
        public async Task FavouritesAreAddedListedWithTheirCardsAndRemoved()
        {
            var db = await OpenAsync();
            var card = Card("Lee Funeral Home");
            db.CoreCB.Save(card);

            // AddFavorite returns true only when it changes something. The first add succeeds, and
            // adding the same card again returns false.
            Assert.True(await db.Core.AddFavorite(card.RowId, true));
            Assert.False(await db.Core.AddFavorite(card.RowId, true));
            // A favourite whose e-book listing is missing is left out when the cards are loaded.
            Assert.True(await db.Core.AddFavorite(Guid.NewGuid(), false));
            // With LoadCards set, the favourite without a listing is dropped and one remains.
            // Without it, both favourites are counted.
            var favs = (await db.Core.GetFavorites(new MyFavoritesSearchOptions { LoadCards = true })).ToList();
            Assert.Equal("Lee Funeral Home", Assert.Single(favs).Listing.CardName);
            Assert.Equal(2, (await db.Core.GetFavorites(new MyFavoritesSearchOptions())).Count());

            // With remove set, the favourite is deleted, and a second removal reports false
            // because none is left. GetFavorite then returns null.
            Assert.True(await db.Core.AddFavorite(card.RowId, true, remove: true));
            Assert.False(await db.Core.AddFavorite(card.RowId, true, remove: true));
            Assert.Null(await db.Core.GetFavorite(card.RowId));
        }

        [Fact]
        public async Task NotesAndContactsAreFoundByCardWithOrderAndPaging()
        {
            var db = await OpenAsync();
            Guid cardA = Guid.NewGuid(), cardB = Guid.NewGuid();
            // Three contacts go on card A, one on card B, and one on card A under another firm,
            // which the firm filter must exclude.
            foreach (var (card, name) in new[] { (cardA, "Zed"), (cardA, "Amy"), (cardA, "Max"), (cardB, "Bob") })
                db.CoreCB.Save(new Contact { RowId = Guid.NewGuid(), OwnerFirmGuid = _firm, CardGuid = card, ContactName = name });
            db.CoreCB.Save(new Contact { RowId = Guid.NewGuid(), OwnerFirmGuid = Guid.NewGuid(), CardGuid = cardA, ContactName = "Other firm" });
            for (var i = 0; i < 3; i++)
                db.CoreCB.Save(new Note { RowId = Guid.NewGuid(), OwnerFirmGuid = _firm, CardGuid = cardA, NoteText = $"Call {i}" });
            db.CoreCB.Save(new Note { RowId = Guid.NewGuid(), OwnerFirmGuid = _firm, CardGuid = cardB, NoteText = "Other card" });

            // Sorted by name, card A's contacts are Amy, Max and Zed. With a page size of 2, index
            // 1 is the second page and holds only Zed, so PageIndex counts from zero.
            var page = await db.Core.FindContactsAsync(new ContactSearchOptions { OwnerFirmGuid = _firm, CardGuid = cardA, Ordering = ContactOrderings.ByName, PageSize = 2, PageIndex = 1 });
            Assert.Equal(new[] { "Zed" }, page.Select(c => c.ContactName));
            // The lower-case search text finds the one contact whose name matches it.
            var found = await db.Core.FindContactsAsync(new ContactSearchOptions { OwnerFirmGuid = _firm, SearchText = "max" });
            Assert.Equal("Max", Assert.Single(found).ContactName);
            // The listing query counts only this firm's contacts on the card: three, not four.
            Assert.Equal(3, (await db.Core.GetContactsForListingAsync(cardA, _firm)).Count());

            // Card A's three notes split into pages of two and one, while the note on card B is
            // never included.
            Assert.Equal(2, (await db.Core.FindNotesAsync(new NoteSearchOptions { OwnerFirmGuid = _firm, CardGuid = cardA, PageSize = 2 })).Count());
            Assert.Single(await db.Core.FindNotesAsync(new NoteSearchOptions { OwnerFirmGuid = _firm, CardGuid = cardA, PageSize = 2, PageIndex = 1 }));
            Assert.Equal(3, (await db.Core.GetNotesForCardAsync(cardA, _firm)).Count());
            Assert.True(db.Core.NotesExist(cardB));
        }

        [Fact]
        public async Task CardGroupListsItsCardsByNameAndNeedsTheUsersFirm()
        {
            var db = await OpenAsync();
            // There is one active group and three cards. Only the first two cards are linked to
            // the group by UserCardGrouping records.
            var group = new UserCardGroup { RowId = Guid.NewGuid(), OwnerFirmGuid = _firm, GroupName = "Florists", IsActive = true };
            db.CoreCB.Save(group);
            var cards = new[] { Card("Rose Shop"), Card("Aster Flowers"), Card("Not grouped") };
            foreach (var card in cards)
                db.CoreCB.Save(card);
            foreach (var card in cards.Take(2))
                db.CoreCB.Save(new UserCardGrouping { RowId = Guid.NewGuid(), OwnerFirmGuid = _firm, GroupGuid = group.RowId, CardGuid = card.RowId, IsUserCard = true });

            Assert.Equal("Florists", Assert.Single(await db.Core.FindUserCardGroupsAsync(new UserCardGroupSearchOptions(_firm))).GroupName);
            var all = await db.Core.FindCardsInGroupAsync(new UserCardGroupingSearchOptions { GroupId = group.RowId });
            // Cards in the group come back ordered by card name, so the card saved second comes
            // first and the ungrouped card is absent.
            Assert.Equal(new[] { "Aster Flowers", "Rose Shop" }, all.Select(c => c.CardName));
            // A page size of 1 with index 1 gives the second card by name.
            var second = await db.Core.FindCardsInGroupAsync(new UserCardGroupingSearchOptions { GroupId = group.RowId, PageSize = 1, PageIndex = 1 });
            Assert.Equal("Rose Shop", Assert.Single(second).CardName);

            // Signing in again as a user with no FirmGuid makes the grouped-card search fail, so
            // that query depends on the signed-in user's firm.
            await db.SetUserAsync(new User { RowId = db.UserId }, false);
            await Assert.ThrowsAnyAsync<Exception>(() => db.Core.FindCardsInGroupAsync(new UserCardGroupingSearchOptions { GroupId = group.RowId }));
        }

        [Fact]
        public async Task ProductsAndInvoicesAreFoundWithTheirOptions()
        {
            var db = await OpenAsync();
            // Of the three products, only the active one in this firm matches by default: one is
            // inactive and the third belongs to another firm.
            var widget = new Product { RowId = Guid.NewGuid(), OwnerFirmId = _firm, ProductName = "Widget", Price = 5, IsActive = true };
            db.CoreCB.Save(widget);
            db.CoreCB.Save(new Product { RowId = Guid.NewGuid(), OwnerFirmId = _firm, ProductName = "Old widget", IsActive = false });
            db.CoreCB.Save(new Product { RowId = Guid.NewGuid(), OwnerFirmId = Guid.NewGuid(), ProductName = "Widget", IsActive = true });

            // A partial, lower-case name finds the product.
            Assert.Equal("Widget", Assert.Single(await db.Core.FindProductsAsync(new ProductOptions { FirmGuid = _firm, ProductName = "widg" })).ProductName);
            var all = new ProductOptions { FirmGuid = _firm };
            // The IsActive option whose Value is null lifts the active filter, so both of the
            // firm's products are found.
            all.IsActive = all.IsActiveOptions.First(o => o.Value == null);
            Assert.Equal(2, (await db.Core.FindProductsAsync(all)).Count());
            Assert.False(db.Core.IsProductInUse(widget));

            // The invoice has one line and a payment equal to it. The quote below has a line but
            // no payment. The status filters place them under Paid and Open.
            var paid = new Header { RowId = Guid.NewGuid(), OwnerFirmId = _firm, InvoiceType = InvoiceTypes.Invoice };
            ((System.Collections.Generic.ICollection<LineItem>)paid.LineItems).Add(new LineItem(paid) { Description = "Widget", Amount = 5, Quantity = 1 });
            ((System.Collections.Generic.ICollection<Payment>)paid.Payments).Add(new Payment(paid) { Amount = 5 });
            var open = new Header { RowId = Guid.NewGuid(), OwnerFirmId = _firm, InvoiceType = InvoiceTypes.Quote };
            ((System.Collections.Generic.ICollection<LineItem>)open.LineItems).Add(new LineItem(open) { Description = "Service", Amount = 7, Quantity = 1 });
            db.CoreCB.Save(paid);
            db.CoreCB.Save(open);

            // Once an invoice with a line described by the product's name is saved, IsProductInUse
            // turns true.
            Assert.True(db.Core.IsProductInUse(widget));
            // InvoiceType NotSet matches any type and Status NotSet matches any status. The last
            // query pages the two invoices one at a time, so index 1 holds the second.
            Assert.Equal(open.RowId, Assert.Single(await db.Core.FindInvoicesAsync(new InvoiceSearchOptions { FirmGuid = _firm, Status = InvoiceStatuses.Open, InvoiceType = InvoiceTypes.NotSet })).RowId);
            Assert.Equal(paid.RowId, Assert.Single(await db.Core.FindInvoicesAsync(new InvoiceSearchOptions { FirmGuid = _firm, Status = InvoiceStatuses.Paid, InvoiceType = InvoiceTypes.NotSet })).RowId);
            Assert.Single(await db.Core.FindInvoicesAsync(new InvoiceSearchOptions { FirmGuid = _firm, Status = InvoiceStatuses.NotSet, InvoiceType = InvoiceTypes.Quote }));
            Assert.Single(await db.Core.FindInvoicesAsync(new InvoiceSearchOptions { FirmGuid = _firm, Status = InvoiceStatuses.NotSet, InvoiceType = InvoiceTypes.NotSet, PageSize = 1, PageIndex = 1 }));
        }

        [Fact]
        public async Task EBookSearchFillsTheDocumentWithTheGroupsVisibleListingsInTheState()
        {
            var db = await OpenAsync();
            var eb = db.EBookCB;
            // The e-book data is a country, a state, a city and two directory groups, all saved
            // through EBookCB.
            var country = new Country { RowId = Guid.NewGuid(), CountryName = "USA", Options = CountryOptions.IsDefault | CountryOptions.CanHaveStates };
            var state = new State { RowId = Guid.NewGuid(), CountryGuid = country.RowId, StateName = "Texas", StateAbbr = "TX" };
            var city = new City { RowId = Guid.NewGuid(), Name = "Austin", StateGuid = state.RowId, CountryGuid = country.RowId };
            var cemeteries = new DirectoryGroup { RowId = Guid.NewGuid(), GroupCode = DirectoryGroupCodes.Cemeteries, GroupName = "Cemeteries", BookName = "Cemeteries", IsActive = true };
            var crematories = new DirectoryGroup { RowId = Guid.NewGuid(), GroupCode = DirectoryGroupCodes.Crematories, GroupName = "Crematories", BookName = "Crematories", IsActive = true };
            foreach (DorvaLix.Couchbase.DocumentBase d in new DorvaLix.Couchbase.DocumentBase[] { country, state, city, cemeteries, crematories })
                eb.Save(d);
            // Local helper that builds a listing in the city. The state id is a parameter, so a
            // listing can be placed in another state.
            Directory Listing(DirectoryGroup g, string name, Guid? stateGuid, DirectoryOptions options = DirectoryOptions.None) => new Directory
            {
                RowId = Guid.NewGuid(), GroupGuid = g.RowId, CardName = name, CityGuid = city.RowId, CityName = city.Name, StateGuid = stateGuid, StateName = "Texas", CountryName = "USA",
                CountryGuid = country.RowId, Phone = "512-555-0100", Options = options,
            };
            // Five listings: two visible cemeteries in the state, one cemetery in another state,
            // one crematory, and one cemetery marked Transparent.
            foreach (var l in new[] { Listing(cemeteries, "Oak Hill", state.RowId), Listing(cemeteries, "Pine Rest", state.RowId),
                Listing(cemeteries, "Elsewhere", Guid.NewGuid()), Listing(crematories, "Ember", state.RowId), Listing(cemeteries, "Hidden", state.RowId, DirectoryOptions.Transparent) })
                eb.Save(l);

            var doc = new Elravan.Document.Document(eb, new Layout.TestSetup(), null, new Cache(eb));
            var options = new SearchOptions(db.UserId) { GroupCode = DirectoryGroupCodes.Cemeteries, StateGuid = state.RowId };
            // Searching cemeteries in the state adds a Listing element for each match. The other
            // state, the crematory and the Transparent listing are all left out.
            Assert.True(await eb.PopulateDocumentFromSearchAsync(options, doc));
            Assert.Equal(new[] { "Oak Hill", "Pine Rest" }, doc.Elements.OfType<Elravan.Document.Listing>().Select(l => l.DataItem.CardName).OrderBy(n => n));
            // Without a document the listings found are only written out.
            Assert.True(await eb.PopulateDocumentFromSearchAsync(new SearchOptions(db.UserId) { GroupCode = DirectoryGroupCodes.Crematories }, null));

            // No listing is in this new state, so the search returns false.
            options = new SearchOptions(db.UserId) { GroupCode = DirectoryGroupCodes.Crematories, StateGuid = Guid.NewGuid() };
            Assert.False(await eb.PopulateDocumentFromSearchAsync(options, new Elravan.Document.Document(eb, new Layout.TestSetup(), null, new Cache(eb))));
        }

        [Fact]
        public async Task UsersAreFoundByNameOrEmailCheckedByPasswordAndKeptWhileInUse()
        {
            var db = await OpenAsync();
            var bob = new User { RowId = Guid.NewGuid(), UserName = "bob", Email = "bob@firm.test", FirmGuid = _firm };
            // NetworkCredential turns the plain string into the SecureString that SetPassword
            // takes.
            bob.SetPassword(new System.Net.NetworkCredential("", "s3cret").SecurePassword);
            await db.Core.SaveUserAsync(bob);

            // Lookup by e-mail ignores case.
            Assert.Equal(bob.RowId, (await db.Core.GetUserAsync("BOB@firm.test")).RowId);
            // A wrong password gives null. The right one signs the user in and sets LastLoginDate
            // on the stored user.
            Assert.Null(await db.Core.GetUserAsync("bob", new System.Net.NetworkCredential("", "wrong").SecurePassword));
            var signedIn = await db.Core.GetUserAsync("bob", new System.Net.NetworkCredential("", "s3cret").SecurePassword);
            Assert.NotNull(((User)await db.Core.GetUserAsync(signedIn.RowId)).LastLoginDate);
            Assert.True(await db.Core.EmailExistsAsync("bob@firm.test"));
            // Passing the user's own id excludes that user, so their own e-mail does not count as
            // taken.
            Assert.False(await db.Core.EmailExistsAsync("bob@firm.test", bob.RowId));
            // The firm now has two users: the one signed in by OpenAsync and this one.
            Assert.Equal(2, (await db.Core.GetUsersInCompanyAsync(_firm)).Count());

            // A note that names the user as NoteUserId puts the user in use. DeleteUserAsync still
            // returns true, and the record is kept with the user locked out.
            Assert.False(await db.Core.IsUserInUseAsync(bob.RowId));
            db.CoreCB.Save(new Note { RowId = Guid.NewGuid(), OwnerFirmGuid = _firm, CardGuid = Guid.NewGuid(), NoteUserId = bob.RowId });
            Assert.True(await db.Core.IsUserInUseAsync(bob.RowId));
            Assert.True(await db.CoreCB.DeleteUserAsync(bob.RowId));
            Assert.True(((User)await db.Core.GetUserAsync(bob.RowId)).IsLockedOut);
        }

        [Fact]
        public async Task MessagesAreFoundByAreaDateAndVersionUntilTheUserClearsThem()
        {
            var db = await OpenAsync();
            var now = DateTimeOffset.Now;
            // Local helper that makes a message for an area, shown between two day offsets from
            // now and optionally tied to a version.
            Elravan.Couchbase.Communication.Message Msg(MessageAreas area, int fromDays, int toDays, string version = null) =>
                new() { RowId = Guid.NewGuid(), Area = area, StartDate = now.AddDays(fromDays), EndDate = now.AddDays(toDays), Version = version, Markdown = "hi" };
            var current = Msg(MessageAreas.AppStart, -1, 1);
            // Of the four messages, only the current AppStart one without a version matches. One
            // ended two days ago, one is for version 0.9 while the search asks for 1.0, and one is
            // in another area.
            foreach (var m in new[] { current, Msg(MessageAreas.AppStart, -3, -2), Msg(MessageAreas.AppStart, -1, 1, "0.9"), Msg(MessageAreas.EBookSearch, -1, 1) })
                db.CoreCB.Save(m);
            var search = new MessageSearchOptions { UserId = db.UserId, Area = MessageAreas.AppStart, StartDate = now, EndDate = now, Version = "1.0" };

            Assert.Equal(current.RowId, Assert.Single(await db.Core.FindMessagesAsync(search)).RowId);
            // Logging with false keeps the message listed. Logging with true clears it, and the
            // search no longer returns it for this user.
            db.Core.LogMessage(current, false);
            Assert.Single(await db.Core.FindMessagesAsync(search));
            db.Core.LogMessage(current, true);
            Assert.Empty(await db.Core.FindMessagesAsync(search));
        }

        [Fact]
        public async Task VolumesAdImagesAndInvoiceSettingsReadBackWhatWasSaved()
        {
            var db = await OpenAsync();
            // The signed-in user's firm id is used as the directory listing id.
            var listingId = db.User.FirmGuid.Value;
            // Saving a volume with the user in the list ties it to that user, which makes
            // HasCurrentVolume true. Saving it again with an empty list removes it from the user's
            // volumes.
            await db.Core.UpdateDirectoryVolumeAsync(new DirectoryVolume(listingId) { Volume = "J", Quantity = 2 }, new() { db.User });
            var volume = (await db.Core.GetVolumesForDirectoryAsync(listingId)).Single();
            Assert.Equal(("J", 2), (volume.Volume, volume.Quantity));
            Assert.True(db.HasCurrentVolume);
            await db.Core.UpdateDirectoryVolumeAsync((IDirectoryVolume)volume, new());
            Assert.Empty(((User)await db.Core.GetUserAsync(db.UserId)).Volumes);

            var listing = new Directory { RowId = Guid.NewGuid(), GroupGuid = Guid.NewGuid(), CardName = "Ad Co", AdWidth = AdWidths.Two, AdHeight = 3 };
            db.EBookCB.Save(listing);
            // A listing has no ad image until a DirectoryAd for it is saved. GetListingAsync then
            // loads the image bytes, and an unknown id gives null.
            Assert.Null(((Directory)await db.EBook.GetListingAsync(listing.RowId)).AdImage);
            db.EBookCB.Save(new DirectoryAd(listing) { Image = new byte[] { 1, 2, 3 } });
            Assert.Equal(new byte[] { 1, 2, 3 }, ((Directory)await db.EBook.GetListingAsync(listing.RowId)).AdImage.Image);
            Assert.Null(await db.EBook.GetListingAsync(Guid.NewGuid()));

            // Invoice settings are keyed by firm. None exist at first, and after saving they read
            // back with the logo bytes intact.
            Assert.Null(await db.Core.GetInvoiceSettingsAsync(_firm));
            Assert.True(await db.Core.SaveInvoiceSettingsAsync(new InvoiceSettings { RowId = _firm, FirmGuid = _firm, Logo = new byte[] { 9, 8 } }));
            Assert.Equal(new byte[] { 9, 8 }, (await db.Core.GetInvoiceSettingsAsync(_firm)).Logo);
        }

        [Fact]
        public async Task LogEntriesAreWrittenAndReadByOutcomeAndArea()
        {
            var db = await OpenAsync();
            // Two successes and one failure are logged. GetLogEntries with no arguments returns
            // all three, false returns only failures, and true with an area returns that area's
            // successes.
            db.Log.LogSuccess(LogAreas.Initialize, "started");
            db.Log.LogFailure(LogAreas.Initialize, "sync failed", new InvalidOperationException("offline"));
            db.Log.LogSuccess(LogAreas.Search, "found 3");

            Assert.Equal(3, db.Log.GetLogEntries().Count());
            Assert.Equal("sync failed", Assert.Single(db.Log.GetLogEntries(false)).Data);
            Assert.Equal("started", Assert.Single(db.Log.GetLogEntries(true, LogAreas.Initialize)).Data);
        }
    }
}
