/*
 * Tests the layout engine through documents built over an in-memory cache of fake countries,
 * states, cities and groups, mostly with no database behind them. Each test fills a document with
 * state, city, group or listing elements through the AddXAsync methods, then checks either the
 * element buffer directly or the pages produced by Generate with a TestRenderer. Tests that need
 * database answers rebuild the document over the first one's Setup and Cache with a Fake database
 * that answers only named calls. Other tests cover listing and state actions, mobile text
 * wrapping, search query building, fit rules and small sorter and action-list cases.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Elravan.API.Data;
using Elravan.API.Generic;
using Elravan.Document;
using Elravan.Document.Database;
using Elravan.Document.Interaction;
using Xunit;

namespace Elravan.Tests.Layout
{
    using Document = Elravan.Document.Document;

    public class LayoutTests
    {
        /// <summary>
        /// One master-list group shared by the whole class; NewDocument registers it in every cache
        /// so that a listing's GroupGuid resolves.
        /// </summary>
        private static readonly IDirectoryGroup FuneralHomes = Fake.Of<IDirectoryGroup>(new { RowId = Guid.NewGuid(), GroupCode = DirectoryGroupCodes.MasterList, BookName = "Funeral Homes" });

        // A document over a cache holding one state and one city, with no database behind it.
        private static (Document doc, IState state, ICity city) NewDocument(IDocumentDatabase db = null)
        {
            // The city refers to its state and country both by guid and by object, since the
            // layout code may reach them either way.
            var country = Fake.Of<ICountry>(new { RowId = Guid.NewGuid(), CountryName = "USA", IsDefault = true, CanHaveStates = true });
            var state = Fake.Of<IState>(new { RowId = Guid.NewGuid(), CountryGuid = country.RowId, StateName = "Texas", StateAbbr = "TX" });
            var city = Fake.Of<ICity>(new { RowId = Guid.NewGuid(), Name = "Austin", SortName = "Austin", StateGuid = (Guid?)state.RowId, CountryGuid = country.RowId, State = state, Country = country, AreaCode = "512" });
            // The database defaults to null and the element factory is passed as null; tests that
            // need a database wrap this document's Setup and Cache in a new Document.
            var doc = new Document(db, new TestSetup(), null, new Cache(null));
            doc.Cache.Countries[country.RowId] = country;
            doc.Cache.States[state.RowId] = state;
            doc.Cache.Cities[city.RowId] = city;
            doc.Cache.Groups[FuneralHomes.RowId] = FuneralHomes;
            return (doc, state, city);
        }

        /// <summary>
        /// Every listing gets the same address, postal code 78701 and phone 555-1234; the zero ad
        /// width and height produce no advertisement, as FitRules relies on.
        /// </summary>
        private static Directory NewListing(ICity city, string name, AdWidths adWidth = AdWidths.Zero, float adHeight = 0) =>
            new Directory(FuneralHomes)
            {
                RowId = Guid.NewGuid(), GroupGuid = FuneralHomes.RowId, Group = FuneralHomes, CardName = name, Address1 = "1 Main St",
                CityGuid = city.RowId, CityName = city.Name, StateGuid = city.StateGuid, CountryGuid = city.CountryGuid,
                PostalCode = "78701", Phone = "555-1234", AdWidth = adWidth, AdHeight = adHeight,
            };

        /// <summary>
        /// After Generate the element buffer is empty, so placed listings are found only by walking
        /// pages, then columns, then their elements.
        /// </summary>
        private static Listing[] PlacedListings(Document doc) =>
            doc.Pages.SelectMany(p => p.Columns).SelectMany(c => c.Elements).OfType<Listing>().ToArray();

        [Fact]
        public async Task StateCityListingsAndAdsAreGeneratedIntoPages()
        {
            var (doc, state, city) = NewDocument();
            // The :00 format pads names to Home 01 through Home 40, so their ordinal order matches
            // their numbers.
            var listings = Enumerable.Range(1, 40).Select(i => NewListing(city, $"Home {i:00}")).ToArray();
            // Indexes 1 and 2 are Home 02 and Home 03, the two listings that get 9-inch ads.
            listings[1].AdWidth = listings[2].AdWidth = AdWidths.Two;
            listings[1].AdHeight = listings[2].AdHeight = 9f;
            // A state that first had no city gets its heading when it is added again.
            Assert.Null(await doc.AddStateAsync(state, null, new Directory[0]));
            await doc.AddStateAsync(state, null, listings);
            // The selection is set before Generate, so it must survive generation into the
            // rendered pages.
            var selected = doc.Elements.OfType<Listing>().Single(l => l.DataItem.CardName == "Home 05");
            selected.IsSelected = true;
            var renderer = new TestRenderer(doc);

            Assert.True(await doc.Generate(renderer));

            Assert.Equal(2, doc.Pages.Count);
            Assert.Empty(doc.Elements);
            // Placed names are sorted before comparing, so the check covers every listing exactly
            // once whatever the column order.
            Assert.Equal(listings.Select(l => l.CardName), PlacedListings(doc).Select(l => l.DataItem.CardName).OrderBy(n => n));
            Assert.IsType<State>(doc.Pages[0].Columns[0].Elements[0]);
            // Two 9-inch ads cannot share a page: the second moves on to the next one.
            Assert.Equal("Home 02", doc.Pages[0].Elements.OfType<Advertisement>().Single().Parent.DataItem.CardName);
            Assert.Equal("Home 03", doc.Pages[1].Elements.OfType<Advertisement>().Single().Parent.DataItem.CardName);
            // The renderer may record null texts; t?.IndexOf gives null for them, and null >= 0 is
            // false.
            Assert.Contains(renderer.Texts, t => t?.IndexOf("Home 40", StringComparison.OrdinalIgnoreCase) >= 0);
            // The selection box is as tall on the first render as on later ones.
            doc.Render(renderer);
            // Selection boxes are told apart by their background colour; one comes from the render
            // inside Generate and one from the explicit Render call.
            var boxes = renderer.Rectangles.Where(r => r.BackgroundColor == Elravan.Document.Colors.Selected).ToArray();
            Assert.Equal(2, boxes.Length);
            // Both boxes must be HeightNoPadding minus Top tall, compared to three decimal places.
            Assert.All(boxes, b => Assert.Equal(selected.HeightNoPadding - selected.Top, b.Height, 3));
        }

        [Fact]
        public async Task ElementsLeftUnplacedInAnySectionAreReported()
        {
            var (doc, _, city) = NewDocument();
            // A second group gives the document a second section, so the check covers a failure in
            // one section while the other still lays out.
            var other = Fake.Of<IDirectoryGroup>(new { RowId = Guid.NewGuid(), GroupCode = DirectoryGroupCodes.StateAssociations, BookName = "State Associations" });
            doc.Cache.Groups[other.RowId] = other;
            var tooTall = NewListing(city, "Tall");
            // Three hundred repetitions of the word make the address too tall for any column.
            tooTall.Address1 = string.Join(" ", Enumerable.Repeat("Street", 300));
            var plain = NewListing(city, "Plain");
            plain.GroupGuid = other.RowId;
            await doc.AddGroupAsync(FuneralHomes, new[] { tooTall });
            await doc.AddGroupAsync(other, new[] { plain });
            string last = null;
            doc.LayoutProgress += (sender, e) => last = e.Message;

            // Generate still returns true with an element left unplaced; only the progress message
            // reports it.
            Assert.True(await doc.Generate());

            // The too tall listing of the first section stays unplaced and is reported.
            Assert.Equal(new[] { "Plain" }, PlacedListings(doc).Select(l => l.DataItem.CardName));
            Assert.Contains("element(s) could NOT placed!", last);
        }

        [Fact]
        public async Task BusinessTypesAsCitiesKeepTheLastTypesAds()
        {
            var (doc, _, city) = NewDocument();
            // Same RowId as the shared group but a buyers' guide with BusinessTypeAsCity, so
            // business types stand where city headings would.
            var group = Fake.Of<IDirectoryGroup>(new { RowId = FuneralHomes.RowId, GroupCode = DirectoryGroupCodes.BuyersGuide, Options = DirectoryGroupOptions.BusinessTypeAsCity });
            var types = new[] { "Caskets", "Vaults" }.Select(n => new FakeBusinessType { RowId = Guid.NewGuid(), Name = n }).ToArray();
            foreach (var t in types) doc.Cache.BusinessTypes[t.RowId] = t;
            // Only the Vaults listing carries an ad, one column wide and 2 tall.
            var listings = new[] { NewListing(city, "A Caskets"), NewListing(city, "B Vaults", AdWidths.One, 2f) };
            listings[0].BusinessTypeGuid = types[0].RowId;
            listings[1].BusinessTypeGuid = types[1].RowId;

            await doc.AddGroupAsync(group, listings);

            Assert.Equal(new[] { "Caskets", "Vaults" }, doc.Elements.OfType<BusinessType>().Select(b => ((IBusinessType)b.DataItem).Name));
            // The single ad belongs to the listing under the last business type.
            Assert.Equal("B Vaults", doc.Elements.OfType<Advertisement>().Single().Parent.DataItem.CardName);
        }

        [Fact]
        public async Task AirportsUnderABlankStateAddNoStateHeading()
        {
            var (doc, texas, _) = NewDocument();
            var blank = Fake.Of<IState>(new { RowId = Guid.NewGuid(), CountryGuid = texas.CountryGuid, StateName = "" });
            doc.Cache.States[blank.RowId] = blank;
            // One airport per state, numbered 1 for Texas and 2 for the blank state.
            var airports = new[] { texas, blank }.Select((st, i) => new NumberedAirport
            {
                State = st, Number = i + 1,
                Airport = Fake.Of<IAirport>(new { RowId = Guid.NewGuid(), StateGuid = st.RowId, AirportName = $"Field {i}" }),
            }).ToArray();
            // The fake database answers GetAirportsAsync with the airports and null for any other
            // call; the cache and setup are kept.
            doc = new Document(Fake.Of<IDocumentDatabase>(null, (name, args) => name == "GetAirportsAsync" ? airports : null), doc.Setup, null, doc.Cache);
            var group = Fake.Of<IDirectoryGroup>(new { RowId = FuneralHomes.RowId, GroupCode = DirectoryGroupCodes.Airports, Options = DirectoryGroupOptions.UseStateHeaders });

            // No directories are passed; the airports come from the database.
            await doc.AddGroupAsync(group, new IDirectory[0]);

            // Only Texas yields a heading; the state with an empty name adds none, though its
            // airport is still placed.
            Assert.Single(doc.Elements.OfType<State>());
            Assert.Equal(2, doc.Elements.OfType<Airport>().Count());

            // A country with states takes only its own listings' states.
            var (home, _, austin) = NewDocument();
            // Canada can have states but is not the default country.
            var canada = Fake.Of<ICountry>(new { RowId = Guid.NewGuid(), CountryName = "Canada", CanHaveStates = true });
            home.Cache.Countries[canada.RowId] = canada;
            var abroad = NewListing(austin, "Abroad");
            (abroad.StateGuid, abroad.CountryGuid) = (null, canada.RowId);
            // Home sits in Texas, and the abroad listing has no state, so neither gives Canada a
            // state.
            await home.AddCountryAsync(canada, null, new[] { NewListing(austin, "Home"), abroad });
            Assert.Empty(home.Elements.OfType<State>());
        }

        [Fact]
        public async Task ListingAndStateActions()
        {
            var (doc, state, city) = NewDocument();
            var item = NewListing(city, "Oak Chapel");
            item.Website = "www.oak.com";
            item.Fax = "555-0199";
            item.AltPhone = "555-0100";
            // The listing is added under a city element made by the factory from the Austin city.
            var listing = await doc.AddListingAsync(item, doc.ElementFactory.CreateCity(city));
            // ALT follows the FAX text on its line, 16 units after it.
            var fax = listing.DrawingElements.OfType<Elravan.Document.Drawing.TextBox>().Single(t => t.Text.StartsWith("FAX "));
            var alt = listing.DrawingElements.OfType<Elravan.Document.Drawing.TextBox>().Single(t => t.Text.StartsWith("ALT "));
            // If FAX starts at 10 and is 50 wide, ALT must start at 76.
            Assert.Equal(fax.Left + fax.StringWidth + 16, alt.Left);

            // The app's listing keeps the whole number when its city has no area code.
            FormsPlatform.Phone.Init();
            // A mobile document for the print format over the same cache, with no database;
            // Phone.Init must run before the mobile Setup is built.
            var app = new Document(null, new Elravan.Mobile.Document.Setup(Elravan.API.EBook.BookFormats.Print), new Elravan.Mobile.Document.ElementFactory(), doc.Cache);
            var noCode = Fake.Of<ICity>(new { RowId = Guid.NewGuid(), Name = "Bastrop", SortName = "Bastrop", StateGuid = (Guid?)state.RowId, CountryGuid = city.CountryGuid, State = state, Country = city.Country });
            var far = NewListing(noCode, "Far Chapel");
            far.Phone = "217-555-0111";
            var shown = await app.AddListingAsync(far, app.ElementFactory.CreateCity(noCode));
            // With no area code on the city, the number is shown as entered.
            Assert.Contains(shown.DrawingElements.OfType<Elravan.Document.Drawing.TextBox>(), t => t.Text.Contains("217-555-0111"));

            var actions = await listing.GetActionsAsync(doc);

            Assert.Equal("Oak Chapel", actions.ElementTitle);
            // The city's area code 512 is put in front of 555-1234.
            Assert.Equal("512-555-1234", actions.Single(a => a.ActionType == ActionTypes.Phone).Data);
            Assert.Equal("www.oak.com", actions.First(a => a.ActionType == ActionTypes.Website).Data);
            Assert.StartsWith("1 Main St", (string)actions.Single(a => a.ActionType == ActionTypes.Map).Data);

            // Free text holding a call number, a fax number, a web address and a mail address.
            state.StateAssn = "Call (512) 555-0100 Fax (512) 555-0199 www.tfda.org mail:front.desk@tfda.org";
            var stateActions = await doc.ElementFactory.CreateState(state, doc.Cache.Countries.Values.Single()).GetActionsAsync(doc);
            // The text yields exactly one Phone action, the fax, with its parentheses and space
            // turned into dashes.
            Assert.Equal("Send Fax to 512-555-0199", stateActions.Single(a => a.ActionType == ActionTypes.Phone).ActionName);
            // The mail: prefix is dropped from the address.
            Assert.Equal("front.desk@tfda.org", stateActions.Single(a => a.ActionType == ActionTypes.Email).Data);
        }

        [Theory]
        [InlineData("aaa aaa aaa aaa aaa", "aaa aaa", 0f)]
        [InlineData("x aa/abcde", "abcd", -0.01f)]
        public void AppSetupWrapsTextWithoutLosingCharacters(string text, string fits, float slack)
        {
            FormsPlatform.Phone.Init();
            var setup = new Elravan.Mobile.Document.Setup(Elravan.API.EBook.BookFormats.Print);

            // The width is that of the fits text plus slack; -0.01 makes the second case just too
            // narrow for abcd.
            var lines = setup.BreakText(text, setup.CalculateStringWidth(fits, setup.Font) + slack, setup.Font);

            // Spaces are removed on both sides, so the check covers only that no other character
            // is lost, added or reordered.
            Assert.Equal(text.Replace(" ", ""), string.Concat(lines).Replace(" ", ""));
        }

        [Fact]
        public async Task SearchOptionsFilters()
        {
            var (doc, _, city) = NewDocument();
            // The fake database exposes a Config and answers GetCitiesAsync with the Austin city,
            // so "Aus" resolves to its guid.
            var db = Fake.Of<IDocumentDatabase>(new { Config = new Config() }, (name, args) => name == "GetCitiesAsync" ? new[] { city } : null);
            doc = new Document(db, doc.Setup, null, doc.Cache);
            var options = new DocumentSearchOptions(Guid.Empty) { CityName = "Aus", CardName = "O'Neil Funeral Home", PostalCode = "78701" };

            var sql = await options.GetQueryStringAsync(doc);
            var config = new Config();
            Assert.StartsWith("SELECT s.*  FROM Search AS s WHERE ", sql);
            // The group and country filters come from Config's master-list group and default
            // country.
            Assert.Contains($"s.GroupGuid='{config.MasterListGroupGuid}' AND s.CountryGuid='{config.DefaultCountryGuid}'", sql);
            Assert.Contains($"s.CityGuid IN ('{city.RowId}')", sql);
            // The card name is lowercased, its apostrophe doubled, and only a trailing wildcard
            // added.
            Assert.Contains("s.CardName LIKE 'o''neil%'", sql);
            // Passing true returns the readable description instead of SQL.
            Assert.Equal("USA Funeral Homes and City contains Aus (or similar) and Card Name contains O'Neil Funeral Home (or similar) and Postal code starts with 78701",
                await options.GetQueryStringAsync(doc, true));

            options.PostalCodeRadius = PostalCodeRadiuses.Ten;
            Assert.EndsWith("Within 10 miles of 78701", await options.GetQueryStringAsync(doc, true));
            // A one-letter city name is rejected with a SearchOptionsException.
            await Assert.ThrowsAsync<SearchOptionsException>(() => new DocumentSearchOptions(Guid.Empty) { CityName = "A" }.GetQueryStringAsync(doc));
        }

        [Fact]
        public async Task FitRules()
        {
            var (doc, _, city) = NewDocument();
            var listings = new[] { NewListing(city, "A", AdWidths.One, 2f), NewListing(city, "B"), NewListing(city, "C"), NewListing(city, "D") };
            await doc.AddCityAsync(city, null, listings);
            var c = doc.Elements.OfType<City>().Single();
            var ad = doc.Elements.OfType<Advertisement>().Single();

            // An ad fits in its height less padding, within the fudge factor, and not in less.
            Assert.True(ad.DoesFit(ad.HeightNoPadding - 1, null));
            Assert.False(ad.DoesFit(ad.HeightNoPadding - 3, null));

            // The city needs its heading and its first MinChildCount elements after it, ads left out.
            var buffer = doc.Elements.ToList();
            // The ad takes one of the MinChildCount places after the heading but adds no height.
            var expected = c.Height + buffer.Skip(1).Take(c.MinChildCount).Where(e => !(e is Advertisement)).Sum(e => e.Height);
            Assert.Equal(expected, c.HeightNeededToFit(buffer));
            // Elements put before the city leave the result unchanged.
            buffer.InsertRange(0, listings.Select(l => doc.ElementFactory.CreateListing(l, null, FuneralHomes)));
            Assert.Equal(expected, c.HeightNeededToFit(buffer));
        }

        [Fact]
        public void SorterAndActionListEdges()
        {
            var (doc, _, city) = NewDocument();
            // Two ads, one column and three columns wide, each 1 tall.
            var ads = new[] { AdWidths.One, AdWidths.Three }.Select(w => doc.ElementFactory.CreateAdvertisement(NewListing(city, "X", w, 1f), null)).ToList();
            var sorter = new AdSorter(false);
            // An ad compares equal to itself.
            Assert.Equal(0, sorter.Compare(ads[0], ads[0]));
            ads.Sort(sorter);
            // After sorting, the widest ad comes first.
            Assert.Equal(AdWidths.Three, ads[0].AdWidth);

            var list = new ActionItemList();
            var first = list.AddAction(ActionTypes.NotSet, ActionPriorities.Primary, null);
            // Adding the same type and priority again returns the item already in the list rather
            // than a second one.
            Assert.Same(first, list.AddAction(ActionTypes.NotSet, ActionPriorities.Primary, null));
            Assert.Null(first.Icon);
        }
    }
}
